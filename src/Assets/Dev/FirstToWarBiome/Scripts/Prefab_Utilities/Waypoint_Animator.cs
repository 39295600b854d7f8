/*
 * Fades two highlights in a repeating sawtooth over m_animation_interval_ms, in the set_color
 * colour, with the second half a cycle ahead. The second highlight is switched on once m_delay
 * seconds pass. The timer wraps at 1000 seconds, so a larger delay is never reached.
 */
using UnityEngine;

public class Waypoint_Animator : MonoBehaviour {	
	
	[SerializeField]
	int m_animation_interval_ms;

	[SerializeField]
	float m_delay;

	[SerializeField]
	GameObject[] m_highlights;
	
	bool m_started_animation;
	float m_timer;

	Color m_color = Color.white;
	public void set_color(Color color) {
		m_color = color;
	}

	void Update () {

		m_timer += Time.deltaTime;

		if(m_timer > 1000.0f) {
			m_timer -= 1000.0f;
			if(m_delay > 1000.0f) {
				Debug.LogWarning("Delay (>1000f) will never be hit by animator "+gameObject+"!");
			}
		}

		int elapsed_total_millis = (int)(m_timer * 1000.0f);
		int elapsed_local_millis = elapsed_total_millis % m_animation_interval_ms;
		
		int offset_elapsed_local_millis = elapsed_local_millis + (m_animation_interval_ms /2);

		// With a 1000 ms interval at 1.25 s, local time is 250 ms, giving alphas of 0.25 and 0.75.
		// The second alpha ranges from 0.5 to just under 1.5.
		float frac_elapsed = (float)elapsed_local_millis / (float)m_animation_interval_ms;
		float frac_offset_elapsed = (float)offset_elapsed_local_millis / (float)m_animation_interval_ms;

		Color color_immediate = m_color; 	
		Color color_offset = m_color;

		color_immediate.a = frac_elapsed;
		color_offset.a = frac_offset_elapsed;

		m_highlights[0].GetComponent<Renderer>().material.color = color_immediate;
		m_highlights[1].GetComponent<Renderer>().material.color = color_offset;

		if(!m_started_animation && m_timer > m_delay) {
			m_highlights[1].SetActive(true);
			m_started_animation  = true;
		}
	}
}
