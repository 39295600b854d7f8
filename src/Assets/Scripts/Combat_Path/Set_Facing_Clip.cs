/*
 * Sets an actor's facing direction at once, in a zero-length clip.
 */
using UnityEngine;

using N_application;

namespace N_combat_path {
	public class Set_Facing_Clip : Timeline_Clip {
		Actor m_actor;
		E_Direction m_direction;

		public Set_Facing_Clip(Actor source_actor, E_Direction direction) {
			m_actor = source_actor;
			m_direction = direction;
		}
		
		public override Timeline_Clip.E_Type get_type() {
			return Timeline_Clip.E_Type.Instantaneous;
		}

		public override int get_duration() {
			return 0;
		}
		
		public override void process(float t_start, float t_end) {
			m_actor.set_facing( m_direction );
		}
		
		public override string ToString() {
			// Needs a non-null actor, because its name is read here.
			return "Set Facing Clip for " + m_actor.get_name() + " to " + m_direction;
		}
	}
}
