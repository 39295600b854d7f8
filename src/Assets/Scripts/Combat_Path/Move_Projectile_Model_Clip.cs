/*
 * Flies a spawned particle from a start tile to a target tile in an arc over a timed clip. The
 * constructor works out world positions, aiming at the target actor's projectile offset when the
 * tile has an actor. Travel time comes from distance and speed, and the arc parameters come from
 * MathEx. process spawns the particle on its first call, places it each step, and steers camera
 * focus and zoom until the end, when it stops the particle.
 */
using UnityEngine;

using N_application;
using N_extensions;

namespace N_combat_path {
	public class Move_Projectile_Model_Clip : Timeline_Clip {
		/// <summary>
		/// Shots shorter than this travel at half speed, so they still last long enough to be seen.
		/// </summary>
		const float C_MIN_TRAVEL_DISTANCE = 2.5f;
		
		E_Particle_Type m_projectile_type;
		
		Vector3 m_start_position;
		Vector3 m_target_position;
		float m_projectile_speed;

		GameObject m_projectile_instance;
		Transform  m_cached_projectile_transform;
		
		float m_travel_distance;
		
		int m_travel_time;
		float m_travel_time_seconds;

		float m_initial_vertical_speed;
		float m_vertical_acceleration;
				
		public Move_Projectile_Model_Clip( E_Particle_Type projectile_type, Game_Position start_position, Game_Position target_tile, float projectile_speed, float height_ratio ) {
			m_projectile_type = projectile_type;
			
			m_start_position = Base_Level.GS().get_world_position( start_position );
			m_target_position = Base_Level.GS().get_world_position( target_tile );
			Actor actor_on_target = Base_Level.GS().get_inhabitant( target_tile );
			if( actor_on_target != null ) {
				m_target_position += actor_on_target.get_model().get_projectile_target_offset();
			}
			m_travel_distance = Vector3.Distance( m_start_position, m_target_position );
			
			m_projectile_speed = projectile_speed;
			if( m_travel_distance < C_MIN_TRAVEL_DISTANCE ) {
				m_projectile_speed /= 2.0f;
			}
			// For example, a distance of 2 at speed 4 becomes speed 2 and 1000 ms, while a
			// distance of 10 at speed 5 takes 2000 ms.
			m_travel_time = compute_travel_time( m_projectile_speed );
			m_travel_time_seconds = (float)m_travel_time / 1000.0f;
			
			// The arc is fitted to the unshifted distance; set_source_offset later changes only
			// the start point.
			m_initial_vertical_speed = MathEx.get_projectile_initial_vertical_speed( height_ratio, m_travel_distance, m_travel_time_seconds );
			m_vertical_acceleration = MathEx.get_projectile_vertical_acceleration( height_ratio, m_travel_distance, m_travel_time_seconds );
		}
		
		static float C_NEAR_ZOOM = 4.5f;
		static float C_FAR_ZOOM = 6.0f;
		
		/// <summary>
		/// Must be called before the first process call to affect the spawn point.
		/// </summary>
		public void set_source_offset( Vector3 offset ) {
			m_start_position += offset;
		}
				
		public override Timeline_Clip.E_Type get_type() {
			return Timeline_Clip.E_Type.Duration;
		}
		
		public override int get_duration() {
			return m_travel_time;
		}
		
		public override void process(float t_start, float t_end) {
			if( m_projectile_instance == null ) {
				// The particle is spawned lazily on the first process call, with no parent.
				m_projectile_instance = Particle_Controller.GS().spawn( m_projectile_type, null, m_start_position ).gameObject;
				m_cached_projectile_transform = m_projectile_instance.transform;
				
				Projectile projectile = m_projectile_instance.GetComponent<Projectile>();
				if( projectile != null ) {
					projectile.initialize( m_start_position, m_target_position );
				}
			}
			
			// The horizontal path is linear, and the arc height is added from elapsed seconds.
			Vector3 pos = Vector3.Lerp( m_start_position, m_target_position, t_end );
			float t_in_seconds = (t_end * m_travel_time_seconds);
			float vertical_offset = MathEx.get_projectile_vertical_offset( t_in_seconds, m_initial_vertical_speed, m_vertical_acceleration );
			pos.y += vertical_offset;
			
			
			m_cached_projectile_transform.localPosition = pos;
			
			// At the end the particle is stopped and the reference cleared, so a later call would
			// spawn a new one.
			if( Mathf.Abs( 1.0f - t_end ) < 0.001f ) {
				Combat_Path.GS().get_combat_camera().remove_dynamic_focus_object( m_projectile_instance );
				Particle particle_script = m_projectile_instance.GetComponent<Particle>();
				particle_script.stop();
				m_projectile_instance = null;
			}
			else {
				// 2 * |t_end - 0.5| is 0 at mid-flight and 1 at both ends, so the zoom is far
				// (6.0) at the apex and near (4.5) at launch and landing.
				float zoom_val = Mathf.Lerp( C_FAR_ZOOM, C_NEAR_ZOOM, (2.0f * Mathf.Abs( t_end - 0.5f )) );
				Combat_Path.GS().get_combat_camera().set_dynamic_focus_object( m_projectile_instance, zoom_val, Combat_Camera.E_Camera_Priority.ECP_Projectile_Movement );
			}
		}
	
		int compute_travel_time( float speed ) {
			return (int)( 1000.0f * m_travel_distance / speed );
		}
		
		public override string ToString() {
			return "Move Projectile Model Clip for ";
		}
	}
}
