/*
 * Creates a pool of orbs under the owning Actor, one fewer than the maximum of its "intensity"
 * resource. Events then drive the pool: intensity updates bring orbs in or turn them blue, and
 * going over the orb count, the owner's death or its removal sends every orb out. Update spins the
 * active orbs at even spacing around one shared angle. Calling initialize lazily lets events that
 * arrive before Start still find the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using N_game;

namespace N_combat_path {
	public class Scylax_Orb_Controller : Event_Listener {
		[SerializeField]
		private GameObject m_orb_prefab;

		[SerializeField]
		private Vector3 m_center_position;

		[SerializeField]
		private float m_rotation_speed;

		private static readonly string C_INTENSITY_RESOURCE_NAME = "intensity";
		private const string SCYLAX_ORB_EVENT_LISTENER = "scylax_orb_controller";

		private Actor m_owner;
		private Combat_Resource m_controlling_resource;

		private List<Scylax_Orb> m_orbs;
		private List<float> m_orb_angles;

		void Start() {
			initialize();
		}

		/// <summary>
		/// The body runs once, guarded by m_owner. Each orb starts inactive at m_center_position
		/// with an angle of 0.
		/// </summary>
		void initialize() {
			if( m_owner == null ) {
				m_owner = gameObject.GetComponentInParent<Actor>();
				Combat_Resource_Package pkg = m_owner.get_combat_resource_package();
				m_controlling_resource = pkg.get_resource( C_INTENSITY_RESOURCE_NAME );

				m_orbs = new List<Scylax_Orb>();
				m_orb_angles = new List<float>( get_max_orb_count() );
				for( int i = 0; i < get_max_orb_count(); ++i ) {
					GameObject obj = Instantiate( m_orb_prefab ) as GameObject;
					obj.transform.parent = gameObject.transform;
					obj.transform.localPosition = m_center_position;
					obj.SetActive( false );

					Scylax_Orb scylax_orb = obj.GetComponent<Scylax_Orb>();
					m_orbs.Add( scylax_orb );
					m_orb_angles.Add( 0.0f );
				}
			}
		}

		void OnEnable() {
			Event_System.GS().register_listener( this, SCYLAX_ORB_EVENT_LISTENER );
		}

		void OnDisable() {
			Event_System.GS().unregister_listener( this, SCYLAX_ORB_EVENT_LISTENER );
		}

		void Update() {
			// Orb 0 advances by m_rotation_speed degrees per frame, not per second, and wraps at
			// 360. The others follow at equal steps: three active orbs with orb 0 at 30 sit at 30,
			// 150 and 270. Angles after the first are not wrapped.
			m_orb_angles[0] += m_rotation_speed;
			m_orb_angles[0] %= 360.0f;

			int active_count = get_active_orb_count();
			if( active_count > 1 ) {
				float delta = 360.0f / active_count;
				for( int i = 1; i < active_count; ++i ) {
					m_orb_angles[i] = m_orb_angles[i - 1] + delta;
				}
			}


			for( int i = 0; i < active_count; ++i ) {
				m_orbs[i].set_angle( m_orb_angles[i] );
			}
		}

		public override void notify_resource_updated( ref event_resource_updated e ) {
			initialize();

			if( e.owner == m_owner && e.resource_name == C_INTENSITY_RESOURCE_NAME ) {
				// With a resource max of 5 there are 4 orbs. An intensity of 5 sends them all out,
				// 4 turns them blue, and lower values only bring in more orbs.
				if( e.value > get_max_orb_count() ) {
					foreach( Scylax_Orb orb in m_orbs ) {
						orb.start_outro();
					}
				} else {
					bool should_go_blue = e.value == get_max_orb_count();
					for( int i = 0; i < m_orbs.Count; ++i ) {
						// The active count is recomputed on each pass, after earlier orbs in this
						// loop may have been started.
						if( e.value > get_active_orb_count() ) {
							if( !m_orbs[i].gameObject.activeSelf ) {
								if( should_go_blue ) {
									m_orbs[i].start_blue_intro();
								} else {
									m_orbs[i].start_intro();
								}
							} else {
								if( should_go_blue ) {
									m_orbs[i].go_blue();
								}
							}
						}
					}
				}
			}
		}

		public override void notify_actor_died( ref event_actor_died e ) {
			if( e.target == m_owner ) {
				cleanup();
			}
		}

		public override void notify_actor_removed( ref event_actor_removed e ) {
			if( e.actor == m_owner ) {
				cleanup();
			}
		}

		void cleanup() {
			foreach( Scylax_Orb orb in m_orbs ) {
				orb.start_outro();
			}
		}


		// density controls
		private int get_active_orb_count() {
			int result = 0;
			for( int i = 0; i < m_orbs.Count; ++i ) {
				if( m_orbs[i].gameObject.activeSelf ) {
					++result;
				}
			}
			return result;
		}

		private int get_max_orb_count() {
			// The cast truncates, so a max of 4.9 gives 3 orbs.
			return ( (int)m_controlling_resource.m_max - 1 );
		}
	}
}
