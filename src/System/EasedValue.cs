/// <summary>
/// Interpolates from start_value to end_value through an easing function over an integer duration
/// advanced by update_time_with_delta. evaluate clamps progress to 0..1 before easing, so it holds
/// the end value once time passes the duration; is_finished turns true only when time strictly
/// exceeds the duration, and reset restarts from zero.
/// </summary>
public class EasedValue {

	private Easer m_easer;
	private int m_duration;
	private int m_current_time;
	private float m_start_value;
	private float m_end_value;

	public EasedValue(Easer easer, int duration, float start_value, float end_value) {
		m_easer = easer;
		m_duration = duration;
		m_current_time = 0;
		m_start_value = start_value;
		m_end_value = end_value;
	}

	public float get_end_value() {
		return m_end_value;
	}

	public void reset() {
		m_current_time = 0;
	}

	public void update_time_with_delta(int delta) {
		m_current_time += delta;
	}

	public float evaluate() {
		float progress = UnityEngine.Mathf.Max(0.0f, UnityEngine.Mathf.Min(1.0f, m_current_time / (1.0f * m_duration)));
		return m_easer(progress) * (m_end_value - m_start_value) + m_start_value;
	}

	public bool is_finished() {
		return m_current_time > m_duration;
	}
}
