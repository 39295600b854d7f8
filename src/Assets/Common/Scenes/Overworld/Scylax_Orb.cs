/*
 * Places an orb on a horizontal circle of m_radius at m_angle degrees, with a bounded random
 * height jitter, and drives its animator triggers; the outro animation's completion event makes
 * the orb deactivate itself on the next Update.
 */
using UnityEngine;

public class Scylax_Orb : Anim_Event_Forwarder_Target {

	[SerializeField]
	private Animator m_animator;

	[SerializeField]
	private float m_angle;
	/// <summary>
	/// Local Y is captured once in Start, and each frame's jitter is added to it.
	/// </summary>
	private float m_center_height;

	[SerializeField]
	private float m_radius = 1f;
	private Transform m_cached_transform;

	private int m_intro_trigger_hash;
	private int m_blue_intro_trigger_hash;
	private int m_blue_trigger_hash;
	private int m_outro_trigger_hash;

	private readonly static string C_TRIG_INTRO = "INTRO";
	private readonly static string C_TRIG_BLUE_INTRO = "BLUE_INTRO";
	private readonly static string C_TRIG_BLUE = "BLUE";
	private readonly static string C_TRIG_OUTRO = "OUTRO";

	private readonly static string C_ANIM_EVENT_OUTRO_COMPLETE = "OUTRO_COMPLETE";

	/// <summary>
	/// Trigger hashes are computed once here so the SetTrigger calls avoid hashing strings.
	/// </summary>
	void Awake() {
		m_cached_transform = transform;

		m_intro_trigger_hash = Animator.StringToHash( C_TRIG_INTRO );
		m_blue_intro_trigger_hash = Animator.StringToHash( C_TRIG_BLUE_INTRO );
		m_blue_trigger_hash = Animator.StringToHash( C_TRIG_BLUE );
		m_outro_trigger_hash = Animator.StringToHash( C_TRIG_OUTRO );
	}

	void Start() {
		m_center_height = m_cached_transform.localPosition.y;
	}

	float m_random_variation;
	[SerializeField] float m_rand_max;
	[SerializeField] float m_rand_min;
	[SerializeField] float m_rand_min_delta;
	[SerializeField] float m_rand_max_delta;

	private bool m_HACK_should_disable_self_next_frame = false;

	/// <summary>
	/// Clears a pending self-disable so an orb reactivated by start_intro is not switched off
	/// again.
	/// </summary>
	void OnEnable() {
		m_HACK_should_disable_self_next_frame = false;
	}

	public override void anim_string_event( string s ) {
		if( s == C_ANIM_EVENT_OUTRO_COMPLETE ) {
			m_HACK_should_disable_self_next_frame = true;
		}
	}

	public void start_intro() {
		this.gameObject.SetActive( true );
		m_animator.SetTrigger( m_intro_trigger_hash );
	}

	public void start_blue_intro() {
		this.gameObject.SetActive( true );
		m_animator.SetTrigger( m_blue_intro_trigger_hash );
	}

	public void go_blue() {
		m_animator.SetTrigger( m_blue_trigger_hash );
	}

	public void start_outro() {
		m_animator.SetTrigger( m_outro_trigger_hash );
	}

	public void set_angle( float angle ) {
		m_angle = angle;
	}

	void Update() {
		if( m_HACK_should_disable_self_next_frame ) {
			this.gameObject.SetActive(false);
			m_HACK_should_disable_self_next_frame = false;
		} else {
			// Random walk: a step of m_rand_min_delta to m_rand_max_delta in a random direction,
			// clamped to m_rand_min..m_rand_max; for example, 0.28 plus a 0.05 step with a max of
			// 0.3 gives 0.3.
			float rand_dir = Random.Range( 0.0f, 1.0f ) > 0.5f ? 1.0f : -1.0f;
			float delta = rand_dir * Random.Range( m_rand_min_delta, m_rand_max_delta );
			m_random_variation = Mathf.Max( m_rand_min, Mathf.Min( m_rand_max, m_random_variation + delta ) );
		}
	}

	void LateUpdate() {
		if( m_cached_transform != null ) {
			// 0.017453292 converts degrees to radians, so an angle of 90 puts the orb at x 0, z
			// m_radius.
			m_cached_transform.localPosition = new Vector3( m_radius * Mathf.Cos( 0.017453292f * m_angle ), m_center_height + m_random_variation, m_radius * Mathf.Sin( 0.017453292f * m_angle ) );
		}
	}
}
