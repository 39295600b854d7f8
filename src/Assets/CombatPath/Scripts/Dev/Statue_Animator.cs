/*
 * Plays the "statue_activate" and "statue_deactivate" states on this object's Animator in turn.
 * Between switches it waits a random time drawn from m_time_between_animations, with x as the
 * minimum and y as the maximum, in seconds. OnEnable resets to the deactivated side, so the first
 * switch activates.
 */
using UnityEngine;

namespace N_combat_path {
	public class Statue_Animator : MonoBehaviour {

		[SerializeField]
		private Vector2 m_time_between_animations;

		[SerializeField]
		private AnimationClip[] m_hit_reaction_clips;

		private Animator m_animator;
		private float m_timer;
		private bool m_is_activated;

		private void OnEnable() {
			m_animator = gameObject.GetComponent<Animator>();

			if( m_animator == null ) {
				Debug.LogWarning( "No animator found!" );
			}

			m_is_activated = false;
			m_timer = Random.Range( m_time_between_animations.x, m_time_between_animations.y );
		}

		private void Update() {
			m_timer -= Time.deltaTime;

			if( m_timer <= 0.0f ) {
				// check to see if the animator is already playing
				AnimatorClipInfo[] clip_info = m_animator.GetCurrentAnimatorClipInfo( 0 );
				if( clip_info != null ) {
					if ( clip_info.Length > 0 ) {
						// While a hit reaction clip plays, the timer is not reset, so this check
						// repeats every frame until the clip ends. This needs at least two entries
						// in m_hit_reaction_clips.
						if ( ( clip_info[0].clip == m_hit_reaction_clips[0] ) ||
							 ( clip_info[0].clip == m_hit_reaction_clips[1] ) ) {
							 return;
						}
					}
				}

				// do the animation
				if(m_is_activated)
					m_animator.Play("statue_deactivate");
				else
					m_animator.Play("statue_activate");
				
				m_timer = Random.Range( m_time_between_animations.x, m_time_between_animations.y );
				m_is_activated = !m_is_activated;
			}
		}
	}
}
