/*
 * Places an actor on a tile at once and commits the change, in a zero-length clip.
 */
using UnityEngine;

using N_application;

namespace N_combat_path {
	public class Set_Position_Clip : Timeline_Clip {
		Actor m_actor;
		Game_Position m_position;
		bool m_is_final_position;

		public Set_Position_Clip(Actor actor, Game_Position position, bool is_final_position) {
			m_actor = actor;
			m_position = position;
			m_is_final_position = is_final_position;
		}
		
		public override Timeline_Clip.E_Type get_type() {
			return Timeline_Clip.E_Type.Instantaneous;
		}

		public override int get_duration() {
			return 0;
		}
		
		public override void process(float t_start, float t_end) {
			m_actor.set_position( m_position );
			// The flag tells the commit whether this is the actor's final position;
			// Move_Platform_Multi_Clip always passes true.
			m_actor.commit_position_change( m_is_final_position );
		}
		
		public override string ToString() {
			return "Set Position Clip for " + m_actor.get_name() + " to " + m_position;
		}
	}
}
