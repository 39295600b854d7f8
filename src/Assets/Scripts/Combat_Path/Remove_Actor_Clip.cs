/*
 * Removes one actor from the combat path when the clip plays; the clip takes no time.
 */
using UnityEngine;

using N_application;

namespace N_combat_path {
	public class Remove_Actor_Clip : Timeline_Clip {
		Actor m_actor_to_remove;

		public Remove_Actor_Clip(Actor actor) {
			m_actor_to_remove = actor;
		}
		
		public override Timeline_Clip.E_Type get_type() {
			return Timeline_Clip.E_Type.Instantaneous;
		}

		public override int get_duration() {
			return 0;
		}
		
		public override void process(float t_start, float t_end) {
			Combat_Path.GS().remove_actor( m_actor_to_remove );
		}
	}
}
