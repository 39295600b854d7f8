/*
 * Moves a UI_Character_Portrait's local position and scale between two keyframes over 0.45
 * seconds, advanced by an external call to update each frame. set_pos_and_scale snaps the portrait
 * and sets both keyframes. setup_animation sets only the target, so a move starts from the last
 * snapped or finished keyframe rather than the live transform. When the time runs out, or
 * force_finish_animation is called mid-move, finish_animation snaps to the target, sets the anim
 * to EPA_APPEAR and clears the portrait if it was an exit animation.
 */
using UnityEngine;

/**
 * Helper class to maintain animation state
 */
public class Animated_Portrait {
	private const float             C_ANIMATION_DURATION = 0.45f;
	public string                   m_portrait_name;
	public UI_Character_Portrait    m_portrait;
	public E_Portrait_Anim          m_anim;
	public bool                     m_is_exit_animation;
	public struct Portrait_Keyframe {
		public Vector3 position;
		public Vector3 scale;
	}
	
	// Anim values
	private float                   m_duration;
	private float				    m_remaining_duration;
	private Portrait_Keyframe       m_initial_kf;
	private Portrait_Keyframe       m_target_kf;

	public Animated_Portrait (UI_Character_Portrait portrait) {
		m_portrait          = portrait;
		m_duration          = 1.0f;
		m_remaining_duration = 0.0f;
		m_is_exit_animation = false;
	}

	public void reset() {
		m_portrait.set_sprite(null);
		m_portrait_name     = null;
		m_is_exit_animation = false;
	}

	public void setup_animation(Portrait_Keyframe target) {
		m_target_kf = target;
		m_duration = C_ANIMATION_DURATION;
		m_remaining_duration = m_duration;
	}
	
	public void set_pos_and_scale(Portrait_Keyframe target) {
		m_initial_kf = target;
		m_target_kf = target;
		m_portrait.transform.localPosition = m_target_kf.position;
		m_portrait.transform.localScale    = m_target_kf.scale;
		m_remaining_duration = 0.0f;
	}

	public void force_finish_animation() {
		// Does nothing when no animation is running.
		if (m_remaining_duration > 0) {
			finish_animation();
		}
	}

	public void update() {
		bool was_animating = m_remaining_duration > 0.0f;
		m_remaining_duration -= Time.deltaTime;
		if (m_remaining_duration > 0.0f) {
			// t runs from 0 to 1; with 0.3 of 0.45 seconds left, t is about 0.33.
			float t = 1.0f - (m_remaining_duration / m_duration);
			// Vector3.Slerp treats the points as directions with magnitudes, so the path can curve
			// rather than follow a straight line.
			Vector3 new_position     = Vector3.Slerp(m_initial_kf.position, m_target_kf.position, t);
			Vector3 new_scale        = Vector3.Slerp(m_initial_kf.scale, m_target_kf.scale, t);
			m_portrait.gameObject.transform.localPosition = new_position;
			m_portrait.gameObject.transform.localScale    = new_scale;
		} else if (was_animating) {
			finish_animation();
		}
	}

	private void finish_animation() {
		m_portrait.transform.localPosition = m_target_kf.position;
		m_portrait.transform.localScale    = m_target_kf.scale;
		m_initial_kf = m_target_kf;
		m_anim = E_Portrait_Anim.EPA_APPEAR;
		if (m_is_exit_animation) {
			reset();
		}
	}
}
