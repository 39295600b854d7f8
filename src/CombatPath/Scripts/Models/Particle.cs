/*
 * Drives one visual effect built from any mix of a particle system, a legacy Animation, an
 * Animator, a sprite renderer and extra renderers, each used only when assigned. start turns each
 * present part on and restarts it, reset or stop turns them off and clears the follow target, and
 * is_active reports whether any part is still playing or visible. get_duration gives the longest
 * part's length in milliseconds. While a follow target is set, Update moves the object to it each
 * frame. Texture swappers are handed the follow target in start, so it must be set before start.
 */
using UnityEngine;
using System.Collections.Generic;

namespace N_combat_path
{
	public class Particle : MonoBehaviour
	{
		#region Constants_and_Static_Data

		private const string C_DEFAULT_ANIMATOR_STATE = "PLAY";
		private const string C_DISABLED_ANIMATOR_STATE = "STOP";

		#endregion // Constants_and_Static_Data
		
		#region Member_Fields

		[SerializeField]
		private ParticleSystem m_particle_system;
		[SerializeField]
		private Animation m_animation;
		[SerializeField]
		private Animator m_animator;
		[SerializeField]
		private AnimationClip m_animator_default_clip;
		[SerializeField]
		private SpriteRenderer m_sprite_renderer;
		[SerializeField]
		private List<Renderer> m_renderers;
		[SerializeField]
		private List<Particle_Facing_Texture_Swapper> m_texture_swappers;
		[SerializeField]
		private bool m_should_follow_target;
		[SerializeField]
		private bool m_allow_sorting_order_override;

		private Transform m_cached_transform;
		private Transform m_follow_target;

		/// <summary>
		/// Static, so every Particle shares these hashes; each Awake writes the same values, and
		/// they stay zero until the first Awake runs.
		/// </summary>
		private static int m_default_animator_state_name_hash;
		private static int m_disabled_animator_state_name_hash;

		#endregion // Member_Fields

		#region Public_Methods

		/// <summary>
		/// Checks parts in order and returns true at the first one still running; an Animator
		/// counts as active only while its current layer-0 state is the play state.
		/// </summary>
		public bool is_active()
		{
			if (m_particle_system != null && m_particle_system.IsAlive())
			{
				return true;
			}
			if (m_animation != null && m_animation.isPlaying)
			{
				return true;
			}
			if (m_animator != null)
			{
				AnimatorStateInfo state_info = m_animator.GetCurrentAnimatorStateInfo(0);
				if (state_info.shortNameHash == m_default_animator_state_name_hash)
				{
					return true;
				}
			}
			if (m_sprite_renderer != null && m_sprite_renderer.enabled)
			{
				return true;
			}
			if (m_renderers != null && m_renderers.Count > 0)
			{
				foreach (Renderer renderer in m_renderers)
				{
					if (renderer.enabled)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Takes the maximum over the parts, in whole milliseconds truncated from seconds: a 1.5 s
		/// particle system and a 2.0 s clip give max(1500, 2000) = 2000; with no parts it is 0.
		/// </summary>
		public int get_duration()
		{
			int duration = 0;

			if (m_particle_system != null)
			{
				duration = Mathf.Max(duration, (int)(1000.0f * m_particle_system.duration));
			}
			if (m_animation != null)
			{
				duration = Mathf.Max(duration, (int)(1000.0f * m_animation.clip.length));
			}
			if (m_animator != null)
			{
				// Uses the serialized default clip, not the Animator's state, as the Animator's
				// length.
				duration = Mathf.Max(duration, (int)(1000.0f * m_animator_default_clip.length));
			}

			return duration;
		}

		public bool get_should_follow_target()
		{
			return m_should_follow_target;
		}

		public void set_follow_target(Transform t)
		{
			m_follow_target = t;
		}

		public Transform get_follow_target()
		{
			return m_follow_target;
		}

		public void reset()
		{
			if (m_particle_system != null)
			{
				m_particle_system.Stop();
				ParticleSystem.EmissionModule emission_module = m_particle_system.emission;
				// Emission is switched off as well as stopping, so start must turn it back on
				// before playing.
				emission_module.enabled = false;
			}
			if (m_animation != null)
			{
				m_animation.Stop();
			}
			if (m_animator != null)
			{
				// Jumps the Animator to the stop state at time 0, which makes is_active see it as
				// inactive.
				m_animator.Play(m_disabled_animator_state_name_hash, 0, 0.0f);
			}
			if (m_sprite_renderer != null)
			{
				m_sprite_renderer.enabled = false;
			}
			if (m_renderers != null)
			{
				foreach(Renderer renderer in m_renderers)
				{
					renderer.enabled = false;
				}
			}

			m_follow_target = null;
		}

		public void start()
		{
			if (m_particle_system != null)
			{
				ParticleSystem.EmissionModule emission_module = m_particle_system.emission;
				emission_module.enabled = true;
				// Restarts the simulation at time zero, including child systems, so a reused
				// effect plays from its beginning.
				m_particle_system.Simulate(0.0f, true);
				m_particle_system.Play();
			}
			if (m_animation != null)
			{
				m_animation.Play();
			}
			if (m_animator != null)
			{
				m_animator.Play(C_DEFAULT_ANIMATOR_STATE, 0, 0.0f);
			}
			if (m_sprite_renderer != null)
			{
				m_sprite_renderer.enabled = true;
			}
			if (m_renderers != null)
			{
				foreach(Renderer renderer in m_renderers)
				{
					renderer.enabled = true;
				}
			}
			if (m_texture_swappers.Count > 0)
			{
				foreach (Particle_Facing_Texture_Swapper swapper in m_texture_swappers)
				{
					// Each swapper gets the current follow target, which is null if
					// set_follow_target was not called after the last reset.
					swapper.initialize(m_follow_target);
				}
			}
		}

		public void stop()
		{
			reset();
		}

		#endregion // Public_Methods

		#region Unity_Methods

		private void Awake()
		{
			m_cached_transform = transform;

			// Forces the particle renderer's sorting order to 1 unless the override flag allows
			// the scene value to stand.
			if (m_particle_system != null && !m_allow_sorting_order_override)
			{
				(m_particle_system.GetComponent<Renderer>() as ParticleSystemRenderer).sortingOrder = 1;
			}

			m_default_animator_state_name_hash = Animator.StringToHash(C_DEFAULT_ANIMATOR_STATE);
			m_disabled_animator_state_name_hash = Animator.StringToHash(C_DISABLED_ANIMATOR_STATE);
		}

		private void Update()
		{
			if (m_follow_target != null)
			{
				// Writes the target's world position into this object's local position every
				// frame.
				m_cached_transform.localPosition = m_follow_target.position;
			}
		}
		
		#endregion // Unity_Methods
	}
}
