/*
 * Spawns an actor from actor data when the clip plays.
 */
using UnityEngine;

using N_application;

namespace N_combat_path {
	public class Spawn_Actor_Clip : Timeline_Clip {
		Combat_Path_Data.Actor_Data m_actor_data;
		Actor m_actor_to_spawn;

		public Spawn_Actor_Clip(Combat_Path_Data.Actor_Data actor_data) {
			m_actor_data = actor_data;
			// The actor is reserved at construction, so get_actor can return it before the clip
			// plays.
			m_actor_to_spawn = Combat_Path.GS().reserve_new_actor( actor_data );
		}
		
		public override Timeline_Clip.E_Type get_type() {
			return Timeline_Clip.E_Type.Instantaneous;
		}

		public override int get_duration() {
			return 0;
		}
		
		public Actor get_actor() {
			return m_actor_to_spawn;
		}
		
		public override void process(float t_start, float t_end) {
			// The reserved actor is spawned by its data, not by the stored reference.
			Combat_Path.GS().spawn_reserve_actor( m_actor_data );
		}
	}
}
