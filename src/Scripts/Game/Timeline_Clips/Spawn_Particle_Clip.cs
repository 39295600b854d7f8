/*
 * Spawns a particle effect of the given type at a game position when the clip is entered. The clip
 * is a duration clip whose length is looked up from the particle controller for that type, and it
 * does nothing per frame.
 */
using UnityEngine;

using N_application;

namespace N_combat_path {
	public class Spawn_Particle_Clip : Timeline_Clip {
		E_Particle_Type m_particle_type;
		Game_Position m_target_position;

		public Spawn_Particle_Clip( E_Particle_Type particle_type, Game_Position target_position ) {
			m_particle_type = particle_type;
			m_target_position = target_position;
		}
		
		public override Timeline_Clip.E_Type get_type() {
			return Timeline_Clip.E_Type.Duration;
		}

		/// <summary>
		/// The duration is not stored; it is asked of the particle controller on each call.
		/// </summary>
		public override int get_duration() {
			return Particle_Controller.GS().get_duration_of_particle( m_particle_type );
		}

		public override void on_enter() {
			Particle_Controller.GS().spawn( m_particle_type, m_target_position );
		}
		
		/// <summary>
		/// Left empty because the spawned particle plays on its own once on_enter has run.
		/// </summary>
		public override void process(float t_start, float t_end) {
		}
		
		public override string ToString() {
			return "Spawn Particle Clip for " + m_particle_type + " at " + m_target_position;
		}
	}
}
