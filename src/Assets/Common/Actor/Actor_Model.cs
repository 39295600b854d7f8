/*
 * Holds the visual side of a combat actor: sprite, shadow, animator, collider, outline and ambient
 * particles. initialize must run before the other calls. It caches the transform, adds
 * camera-facing, event-forwarding and hover helpers, builds the shared trigger hash table and
 * allocates the outline flags that later calls index. Animation requests map E_Animation_Type
 * values to Animator trigger hashes. get_animation_duration reports clip lengths or serialized
 * timing points, so callers can time gameplay against the animation. The tint and outline calls
 * recolour the renderers.
 */
using UnityEngine;
using N_game;

namespace N_combat_path {
	public class Actor_Model : MonoBehaviour {

		/// <summary>
		/// Picks the colour in set_tint: None restores the sprite colour captured in initialize,
		/// Dark_None halves it, and the Future variants use fixed colours.
		/// </summary>
		public enum E_Tint {
			None = 0,
			Future,
			Dark_None,
			Dark_Future
		};

		//dev vars
		static Color future_color = new Color(0.5882353f, 0.78431374f, 1f, 1f);
		static Color dark_future_color = new Color(0.29411766f, 0.39215687f, 0.5f, 1f);

		[SerializeField]
		private SpriteRenderer m_sprite_renderer;

		[SerializeField]
		private Animator m_animator;

		[SerializeField]
		SpriteRenderer m_shadow_renderer;

		[SerializeField]
		private Collider m_collider;

		[SerializeField]
		private SpriteRenderer m_outline_renderer;

		[SerializeField]
		private Particle[] m_ambient_particles;

		/// <summary>
		/// Selects the timing point get_animation_duration returns. Stall and release apply to
		/// ranged attacks, process to melee, and none gives the full clip length.
		/// </summary>
		public enum E_Animation_Event
		{
			EAE_none=0,
			EAE_stall,
			EAE_release,
			EAE_process
		};

		/// <summary>
		/// The order from EAT_idle to EAT_transform must match the table built in
		/// generate_trigger_hashes, which is read at the enum value minus one. EAT_count sizes that
		/// table.
		/// </summary>
		public enum E_Animation_Type
		{
			EAT_none = 0,
			EAT_idle,
			EAT_run,
			EAT_hop,
			EAT_melee_attack,
			EAT_range_attack,
			EAT_hit_reaction,
			EAT_push_reaction,
			EAT_cast0,
			EAT_cast1,
			EAT_cast2,
			EAT_cast3,
			EAT_cast4,
			EAT_death,
			EAT_transform,
			EAT_count
		};

		[SerializeField]
		private Animation_Rotation_Fixup_Helper m_animation_fixup_helper;

		//animation effect timing:
		[SerializeField]
		private AnimationClip m_run_clip;

		[SerializeField]
		private AnimationClip m_hop_clip;

		[SerializeField]
		private AnimationClip m_transform_clip;

		[SerializeField]
		private AnimationClip m_melee_attack_clip;

		/// <summary>
		/// Seconds returned for the EAE_process point of a melee attack.
		/// </summary>
		[SerializeField]
		float m_melee_process_time = 0.0f;

		[SerializeField]
		private AnimationClip m_range_attack_clip;

		/// <summary>
		/// Seconds returned for the EAE_stall point of a ranged attack; m_range_release_time serves
		/// EAE_release the same way.
		/// </summary>
		[SerializeField]
		float m_range_stall_time = 0.0f;

		[SerializeField]
		float m_range_release_time = 0.0f;

		[SerializeField]
		private AnimationClip m_cast0_clip;
		/// <summary>
		/// A value of -1 means the whole cast clip length is used instead. Casts 1 to 4 follow the
		/// same rule.
		/// </summary>
		[SerializeField]
		float m_cast0_process_time = -1.0f;

		[SerializeField]
		private AnimationClip m_cast1_clip;
		[SerializeField]
		float m_cast1_process_time = -1.0f;

		[SerializeField]
		private AnimationClip m_cast2_clip;
		[SerializeField]
		float m_cast2_process_time = -1.0f;

		[SerializeField]
		private AnimationClip m_cast3_clip;
		[SerializeField]
		float m_cast3_process_time = -1.0f;

		[SerializeField]
		private AnimationClip m_cast4_clip;
		[SerializeField]
		float m_cast4_process_time = -1.0f;

		[SerializeField]
		private Transform m_projectile_exit_bone;

		/// <summary>
		/// Also returned as the exit offset by get_projectile_exit_offset when no exit bone is set.
		/// </summary>
		[SerializeField]
		private Vector3 m_projectile_target_offset = 0.5f * Vector3.up;

		[SerializeField]
		private Transform m_damage_callout_anchor = null;

		[SerializeField]
		protected float m_run_speed = 2f;

		[SerializeField]
		protected float m_hop_speed = 1f;

		/// <summary>
		/// These names are the trigger names, the state tags checked by is_animation_active and,
		/// for PUSH_REACTION, the state played by queue_animation.
		/// </summary>
		private static string TRIG_IDLE = "IDLE";
		private static string TRIG_RUN = "RUN";
		private static string TRIG_HOP = "HOP";
		private static string TRIG_MELEE_ATTACK = "MELEE_ATTACK";
		private static string TRIG_RANGE_ATTACK = "RANGE_ATTACK";
		private static string TRIG_HIT_REACTION = "HIT_REACTION";
		private static string TRIG_PUSH_REACTION = "PUSH_REACTION";
		private static string TRIG_CAST0 = "CAST0";
		private static string TRIG_CAST1 = "CAST1";
		private static string TRIG_CAST2 = "CAST2";
		private static string TRIG_CAST3 = "CAST3";
		private static string TRIG_CAST4 = "CAST4";
		private static string TRIG_DEATH = "DEATH";
		private static string TRIG_TRANSFORM = "TRANSFORM";

		public static bool is_cast_animation_type( E_Animation_Type type ) {
			if ( type == E_Animation_Type.EAT_cast0 ||
				type == E_Animation_Type.EAT_cast1 ||
				type == E_Animation_Type.EAT_cast2 ||
				type == E_Animation_Type.EAT_cast3 ||
				type == E_Animation_Type.EAT_cast4 ) {
				return true;
			}

			return false;
		}

		Transform m_transform;
		/// <summary>
		/// Replaced by the sprite's own colour in initialize, so the None and Dark_None tints work
		/// from that colour.
		/// </summary>
		Color m_default_color = new Color(1f, 1f, 1f, 1f);
		bool m_is_initialized = false;

		public void initialize() {
			m_transform = transform;
			if( m_sprite_renderer != null ) {
				// This is added on every call, while the two helpers below are added only when
				// absent.
				Face_Camera_Component target_comp = m_sprite_renderer.gameObject.AddComponent<Face_Camera_Component>();
				target_comp.set_target(m_sprite_renderer.transform);

				// each model needs to forward animation events to its own particle controller
				if ( m_sprite_renderer.gameObject.GetComponent<Particle_Controller_Event_Forwarder>() == null ) {
					m_sprite_renderer.gameObject.AddComponent<Particle_Controller_Event_Forwarder>();
				}

				// each model needs to forward animation events to the audio system
				if ( m_sprite_renderer.gameObject.GetComponent<Sound_Manager_Anim_Event_Helper>() == null ) {
					m_sprite_renderer.gameObject.AddComponent<Sound_Manager_Anim_Event_Helper>();
				}

				m_default_color = m_sprite_renderer.color;
			}

			// Overwrites any serialized collider with the first one found on this object or its
			// children. One must exist, because the hover helper is added to it.
			m_collider = gameObject.GetComponentInChildren<Collider>();
			m_collider.gameObject.AddComponent<Actor_Hover_Helper>();

			generate_trigger_hashes();

			// Holds one flag per outline type, indexed by enum value; EOT_INVALID (-1) has no
			// slot.
			m_outline_states = new bool[(int)E_Outline_Type.EOT_COUNT];

			m_is_initialized = true;
		}

		void OnDestroy() {
			if( m_outline_renderer != null ) {
				// Reading Renderer.material, as refresh_outline does, gives this renderer its own
				// material instance, so that instance is destroyed together with the model.
				DestroyImmediate( m_outline_renderer.material );
			}
			m_is_initialized = false;
		}

		/// <summary>
		/// The table is static and shared by every model; the first initialize builds it.
		/// </summary>
		private static int[] m_trigger_hashes;
		private static bool m_trigger_hashes_initialized = false;
		private static void generate_trigger_hashes() {
			if( !m_trigger_hashes_initialized ) {
				// Slots 0 to 13 get the 14 hashes in enum order. For example, EAT_run (2) reads
				// slot 1, the hash of "RUN".
				m_trigger_hashes = new int[(int)E_Animation_Type.EAT_count];
				int i = 0;
				m_trigger_hashes[i++] = Animator.StringToHash( TRIG_IDLE );
				m_trigger_hashes[i++] = Animator.StringToHash( TRIG_RUN );
				m_trigger_hashes[i++] = Animator.StringToHash( TRIG_HOP );
				m_trigger_hashes[i++] = Animator.StringToHash( TRIG_MELEE_ATTACK );
				m_trigger_hashes[i++] = Animator.StringToHash( TRIG_RANGE_ATTACK );
				m_trigger_hashes[i++] = Animator.StringToHash( TRIG_HIT_REACTION );
				m_trigger_hashes[i++] = Animator.StringToHash( TRIG_PUSH_REACTION );
				m_trigger_hashes[i++] = Animator.StringToHash( TRIG_CAST0 );
				m_trigger_hashes[i++] = Animator.StringToHash( TRIG_CAST1 );
				m_trigger_hashes[i++] = Animator.StringToHash( TRIG_CAST2 );
				m_trigger_hashes[i++] = Animator.StringToHash( TRIG_CAST3 );
				m_trigger_hashes[i++] = Animator.StringToHash( TRIG_CAST4 );
				m_trigger_hashes[i++] = Animator.StringToHash( TRIG_DEATH );
				m_trigger_hashes[i++] = Animator.StringToHash( TRIG_TRANSFORM );
				m_trigger_hashes_initialized = true;
			}
		}

		public bool get_is_initialized() {
			return m_is_initialized;
		}

		public SpriteRenderer get_sprite_renderer() {
			return m_sprite_renderer;
		}

		public SpriteRenderer get_shadow_renderer() {
			return m_shadow_renderer;
		}

		public Transform get_damage_callout_anchor() {
			// Falls back to the model's own transform, which initialize caches.
			if( m_damage_callout_anchor != null ) return m_damage_callout_anchor;
			return m_transform;
		}

		public bool has_animations() {
			return ( m_animator != null );
		}

		public bool has_movement_animations() {
			return m_run_clip != null && m_hop_clip != null;
		}

		public float get_run_speed() {
			return m_run_speed;
		}

		public float get_hop_speed() {
			return m_hop_speed;
		}

		public bool is_animation_active( E_Animation_Type animation_type ) {
			int layer_index = 0;
			// Compares the tag of the current state on layer 0. A state counts as active only when
			// it is tagged with the trigger name, such as "HIT_REACTION".
			return m_animator.GetCurrentAnimatorStateInfo( layer_index ).tagHash == get_hash_for_type( animation_type );
		}

		private int get_hash_for_type( E_Animation_Type type ) {
			// EAT_none (0) would read index -1, so callers pass real animation types only.
			return m_trigger_hashes[(int)type-1];
		}

		public void queue_animation( E_Animation_Type animation_type ) {
			if( has_animations() ) {
				if( animation_type == E_Animation_Type.EAT_push_reaction ) {
					// The push reaction plays the state whose name hashes to "PUSH_REACTION"
					// directly, restarting from normalized time 0 on layer 0 even if it is already
					// playing. Every other type only sets a trigger and leaves the transition to
					// the Animator controller.
					m_animator.Play( get_hash_for_type(E_Animation_Type.EAT_push_reaction), 0, 0.0f );
				} else {
					m_animator.SetTrigger( get_hash_for_type( animation_type ) );
				}
			}
		}

		public void set_root_motion_enabled( bool value ) {
			if( m_animator != null ) {
				m_animator.applyRootMotion = value;
			}
		}

		public void set_animation_target( Game_Position source_position, Game_Position target_position ) {
			if (m_animation_fixup_helper != null ) {
				m_animation_fixup_helper.fixup_rotation( source_position, target_position );
			}
		}

		public void set_position( Vector3 position ) {
			m_transform.localPosition = position;
		}

		public Vector3 get_position() {
			return m_transform.localPosition;
		}

		public Vector3 get_projectile_exit_offset() {
			// Uses the exit bone's local position when a bone is set, otherwise the target offset,
			// which defaults to half a unit up.
			return ( m_projectile_exit_bone != null ) ? m_projectile_exit_bone.localPosition : m_projectile_target_offset;
		}

		public Vector3 get_projectile_target_offset() {
			return m_projectile_target_offset;
		}

		/// <summary>
		/// Returns seconds. It returns 0 when the matching clip is missing or the type has no
		/// timing here, such as idle, push reaction or death.
		/// </summary>
		public float get_animation_duration( E_Animation_Type animation_type, E_Animation_Event animation_event = E_Animation_Event.EAE_none ) {
			switch( animation_type ) {
			case E_Animation_Type.EAT_run: return ( m_run_clip != null ) ? m_run_clip.length : 0.0f;
			case E_Animation_Type.EAT_hop: return ( m_hop_clip != null ) ? m_hop_clip.length : 0.0f;
			case E_Animation_Type.EAT_melee_attack: {
					if( m_melee_attack_clip != null ) {
						if( animation_event == E_Animation_Event.EAE_process ) return m_melee_process_time;
						return m_melee_attack_clip.length;
					}
					return 0.0f;
				}
			case E_Animation_Type.EAT_range_attack: {
					if( m_range_attack_clip != null ) {
						if(animation_event == E_Animation_Event.EAE_stall ) return m_range_stall_time;
						if(animation_event == E_Animation_Event.EAE_release ) return m_range_release_time;
						return m_range_attack_clip.length;
					}
					return 0.0f;
				}
			// A hit reaction reports a fixed one second, whatever its clip.
			case E_Animation_Type.EAT_hit_reaction: return 1.0f;
			case E_Animation_Type.EAT_transform: return ( m_transform_clip != null ) ? m_transform_clip.length : 0.0f;
			case E_Animation_Type.EAT_cast0: {
					if( m_cast0_clip != null ) {
						// With a 1.2 second clip, a process time of -1 returns 1.2 and a process
						// time of 0.4 returns 0.4.
						return ( m_cast0_process_time == -1.0f ) ? m_cast0_clip.length : m_cast0_process_time;
					}
					return 0.0f;
				}
			case E_Animation_Type.EAT_cast1: {
					if( m_cast1_clip != null ) {
						return ( m_cast1_process_time == -1.0f ) ? m_cast1_clip.length : m_cast1_process_time;
					}
					return 0.0f;
				}
			case E_Animation_Type.EAT_cast2: {
					if( m_cast2_clip != null ) {
						return ( m_cast2_process_time == -1.0f ) ? m_cast2_clip.length : m_cast2_process_time;
					}
					return 0.0f;
				}
			case E_Animation_Type.EAT_cast3: {
					if( m_cast3_clip != null ) {
						return ( m_cast3_process_time == -1.0f ) ? m_cast3_clip.length : m_cast3_process_time;
					}
					return 0.0f;
				}
			case E_Animation_Type.EAT_cast4: {
					if( m_cast4_clip != null ) {
						return ( m_cast4_process_time == -1.0f ) ? m_cast4_clip.length : m_cast4_process_time;
					}
					return 0.0f;
				}
			default: return 0.0f;
			}
		}

		/// <summary>
		/// Switches every assigned part on or off. Hiding also disables the Animator and the
		/// collider, and it stops the ambient particles rather than hiding them.
		/// </summary>
		public void set_visible( bool value ) {
			if( m_animator != null ) {
				m_animator.enabled = value;
			}
			if( m_sprite_renderer != null ) {
				m_sprite_renderer.enabled = value;
			}
			if( m_shadow_renderer != null ) {
				m_shadow_renderer.gameObject.SetActive( value );
			}
			if( m_ambient_particles != null && m_ambient_particles.Length > 0 ) {
				foreach( Particle p in m_ambient_particles ) {
					if( value ) p.start();
					else p.stop();
				}
			}
			if( m_collider != null ) {
				m_collider.enabled = value;
			}
		}

		public void set_tint( E_Tint tint ) {
			Color new_color = m_default_color;
			switch( tint ) {
			case E_Tint.None: {
					new_color = m_default_color;
					break;
				}
			case E_Tint.Dark_None: {
					// From a white default this gives (0.5, 0.5, 0.5), and alpha is forced to 1.
					new_color = new Color( 0.5f * m_default_color.r, 0.5f * m_default_color.g, 0.5f * m_default_color.b, 1f );
					break;
				}
			case E_Tint.Future: {
					new_color = future_color;
					break;
				}
			case E_Tint.Dark_Future: {
					new_color = dark_future_color;
					break;
				}
			}

			if( m_sprite_renderer != null ) {
				m_sprite_renderer.color = new_color;
			}
			if( m_shadow_renderer != null ) {
				m_shadow_renderer.color = new_color;
			}
		}

		/// <summary>
		/// Applies a flat grey to sprite and shadow, ignoring the default colour: 0 is black and 1
		/// is white.
		/// </summary>
		public void set_tint( float tint ) {
			Color new_color = new Color( tint, tint, tint, 1f );
			if( m_sprite_renderer != null ) {
				m_sprite_renderer.color = new_color;
			}
			if( m_shadow_renderer != null ) {
				m_shadow_renderer.color = new_color;
			}
		}

		public enum E_Outline_Type {
			EOT_INVALID = -1,
			EOT_Selected = 0,
			EOT_Selected_Secondary,
			EOT_Hovered,
			EOT_Targeted,
			EOT_Default,
			EOT_COUNT
		};

		private bool[] m_outline_states;

		/// <summary>
		/// type must be one of EOT_Selected to EOT_Default. The outline is then recomputed from all
		/// flags together.
		/// </summary>
		public void set_outline( E_Outline_Type type, bool value ) {
			m_outline_states[(int)type] = value;
			refresh_outline();
		}

		public void reset_outline() {
			for( E_Outline_Type e = E_Outline_Type.EOT_Selected; e < E_Outline_Type.EOT_COUNT; ++e ) {
				m_outline_states[(int)e] = false;
			}
			refresh_outline();
		}

		private void refresh_outline() {
			bool show_outline = false;
			if( m_outline_renderer != null ) {
				// Priority runs Targeted, Hovered, Selected, Selected_Secondary, then Default.
				// With Hovered and Selected both set the outline is white, and with no flag set
				// the renderer is disabled.
				if( m_outline_states[(int)E_Outline_Type.EOT_Targeted] ) {
					m_outline_renderer.material.color = Colors.C_BRIGHT_RED;
					show_outline = true;
				} else if( m_outline_states[(int)E_Outline_Type.EOT_Hovered] ) {
					m_outline_renderer.material.color = Color.white;
					show_outline = true;
				} else if( m_outline_states[(int)E_Outline_Type.EOT_Selected] ) {
					m_outline_renderer.material.color = Colors.C_GOLD;
					show_outline = true;
				} else if( m_outline_states[(int)E_Outline_Type.EOT_Selected_Secondary] ) {
					m_outline_renderer.material.color = Colors.C_RED;
					show_outline = true;
				} else if( m_outline_states[(int)E_Outline_Type.EOT_Default] ) {
					m_outline_renderer.material.color = Colors.C_SILVER_ALPHA;
					show_outline = true;
				}

				m_outline_renderer.enabled = show_outline;
			}
		}
	}
}
