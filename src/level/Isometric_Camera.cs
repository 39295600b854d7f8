/*
 * Position, Euler view angles and orthographic zoom each keep a current, a start and a target
 * value. The set_ and relative calls start a Transition from the current value, while snap_ calls
 * set current and target together, stop that Transition and apply at once. Update lerps each
 * running Transition by its eased progress, then apply writes all three out.
 */
using UnityEngine;
using N_combat_path;

/// <summary>
/// The camera rig: this transform is the focal point, turned to the view angles; the Unity camera is its child, set back
/// by the offset. Pans, rotations and zooms ease to their targets over the durations of the current easing parameters.
/// </summary>
public class Isometric_Camera : MonoBehaviour
{
	/// <summary>
	/// Durations are in seconds, and each is copied when a change starts. The ease type is read
	/// every frame, so changing it also bends changes already running.
	/// </summary>
	[System.Serializable]
	public class Easing_Parameters
	{
		public float translation_time = 0.5f;
		public float rotation_time = 0.5f;
		public float zoom_time = 0.5f;
		public EaseType ease_type = EaseType.CubeOut;
	}

	private class Transition
	{
		private float m_elapsed;
		private float m_duration;
		private bool m_is_running;

		public bool is_running()
		{
			return m_is_running;
		}

		public void start(float duration)
		{
			m_elapsed = 0f;
			m_duration = duration;
			m_is_running = true;
		}

		public void stop()
		{
			m_is_running = false;
		}

		// eased progress after dt more seconds; 1 once the duration is over
		public float advance(float dt, Easer easer)
		{
			m_elapsed += dt;
			// Example: 0.5 s at 60 fps ends after about 30 frames and returns exactly 1, so the
			// lerp lands on the target; a zero duration ends on the first advance without dividing
			// by zero.
			m_is_running = m_elapsed < m_duration;
			return m_is_running ? easer(m_elapsed / m_duration) : 1f;
		}
	}

	private Camera m_unity_camera;
	private Easing_Parameters m_easing_parameters = new Easing_Parameters();

	/// <summary>
	/// After a snap the to values equal the current ones, and the relative calls build on them; the
	/// from values matter only mid-transition.
	/// </summary>
	private Vector3 m_position, m_position_from, m_position_to;
	private Vector3 m_rotation, m_rotation_from, m_rotation_to;
	private float m_zoom, m_zoom_from, m_zoom_to;
	private Transition m_translation = new Transition();
	private Transition m_turn = new Transition();
	private Transition m_zooming = new Transition();

	void Awake()
	{
		// A Camera on this object or a child is required, because initialize reads its
		// orthographicSize.
		m_unity_camera = GetComponentInChildren<Camera>();
		initialize(transform.localPosition, transform.localRotation, m_unity_camera.orthographicSize);
	}

	void Update()
	{
		Easer easer = Ease.FromType(m_easing_parameters.ease_type);
		if (m_translation.is_running())
		{
			m_position = Vector3.LerpUnclamped(m_position_from, m_position_to, m_translation.advance(Time.deltaTime, easer));
		}
		if (m_turn.is_running())
		{
			m_rotation = Vector3.LerpUnclamped(m_rotation_from, m_rotation_to, m_turn.advance(Time.deltaTime, easer));
		}
		if (m_zooming.is_running())
		{
			m_zoom = Mathf.LerpUnclamped(m_zoom_from, m_zoom_to, m_zooming.advance(Time.deltaTime, easer));
		}
		apply();
	}

	public void initialize(Vector3 position, Quaternion rotation, float zoom)
	{
		m_position = m_position_to = position;
		m_rotation = m_rotation_to = rotation.eulerAngles;
		m_zoom = m_zoom_to = zoom;
		m_translation.stop();
		m_turn.stop();
		m_zooming.stop();
		apply();
	}

	public Camera get_unity_camera()
	{
		return m_unity_camera;
	}

	public void set_easing_parameters(Easing_Parameters easing_parameters)
	{
		m_easing_parameters = easing_parameters;
	}

	public void set_offset(float offset)
	{
		m_unity_camera.transform.localPosition = new Vector3(0f, 0f, offset);
	}

	public Vector3 get_current_position()
	{
		return m_position;
	}

	// the view angles, y in [0, 360)
	public Vector3 get_current_rotation()
	{
		// Example: a y of −30 reads as 330, and 400 reads as 40.
		return new Vector3(m_rotation.x, Mathf.Repeat(m_rotation.y, 360f), m_rotation.z);
	}

	public float get_current_desired_zoom_factor()
	{
		return m_zoom_to;
	}

	public bool is_translating()
	{
		return m_translation.is_running();
	}

	public bool is_rotating()
	{
		return m_turn.is_running();
	}

	public bool is_zooming()
	{
		return m_zooming.is_running();
	}

	public void set_target_position(Vector3 position, bool snap_to_ground)
	{
		// Starting from the current position keeps the motion smooth when a new target interrupts
		// a running pan.
		m_position_from = m_position;
		m_position_to = snap_to_ground ? get_ground_position(position) : position;
		m_translation.start(m_easing_parameters.translation_time);
	}

	public void snap_target_position(Vector3 position, bool snap_to_ground)
	{
		m_position = m_position_to = snap_to_ground ? get_ground_position(position) : position;
		m_translation.stop();
		apply();
	}

	// direction in the view's frame: forward is away from the viewer along the ground
	public void pan(Vector3 direction)
	{
		// Uses the target and only its yaw, so pans made during a transition add up and the move
		// stays level: yaw 90 and direction (0, 0, 1) move the target 1 along +x.
		set_target_position(m_position_to + Quaternion.Euler(0f, m_rotation_to.y, 0f) * direction, false);
	}

	public void immediate_pan(Vector3 translation)
	{
		snap_target_position(m_position + translation, false);
	}

	// turns the shorter way to the given view angles
	public void set_rotation(Vector3 rotation)
	{
		Vector3 target = rotation;
		// Example: current y 350 and requested y 10 give Repeat(−160, 360) = 200, and 200 − 180 =
		// 20, so the target is 370: a 20 degree turn instead of 340 degrees back.
		target.y = m_rotation.y + Mathf.Repeat(rotation.y - m_rotation.y + 180f, 360f) - 180f;
		start_rotation(target);
	}

	public void rotate(Vector3 delta)
	{
		// Adds to the target, so turns requested mid-turn add up; y is never wrapped here.
		start_rotation(m_rotation_to + delta);
	}

	public void snap_rotation(Vector3 rotation)
	{
		m_rotation = m_rotation_to = rotation;
		m_turn.stop();
		apply();
	}

	public void set_zoom(float zoom)
	{
		m_zoom_from = m_zoom;
		m_zoom_to = zoom;
		m_zooming.start(m_easing_parameters.zoom_time);
	}

	// a positive factor zooms in
	public void zoom(float factor)
	{
		// A smaller orthographic size shows less of the scene, so target 10 and factor 2 give 8.
		set_zoom(m_zoom_to - factor);
	}

	public void snap_zoom(float zoom)
	{
		m_zoom = m_zoom_to = zoom;
		m_zooming.stop();
		apply();
	}

	private void start_rotation(Vector3 target)
	{
		m_rotation_from = m_rotation;
		m_rotation_to = target;
		m_turn.start(m_easing_parameters.rotation_time);
	}

	// the top of the level's column under the position; the position itself off the level
	private Vector3 get_ground_position(Vector3 position)
	{
		Vector3 block_size = Base_Level.get_block_size();
		// World x and z are divided by the block size and rounded: with a block width of 2, x =
		// 3.2 gives column 2.
		Game_Position ground = Base_Level.GS().get_highest_game_position(new XZ_Position(Mathf.RoundToInt(position.x / block_size.x), Mathf.RoundToInt(position.z / block_size.z)));
		return ground == Game_Position.INVALID ? position : Base_Level.GS().get_world_position(ground);
	}

	private void apply()
	{
		transform.localPosition = m_position;
		transform.localRotation = Quaternion.Euler(m_rotation);
		m_unity_camera.orthographicSize = m_zoom;
	}
}
