/*
 * Unregisters the local ability at one position from the level when the clip plays; the clip takes
 * no time.
 */
using UnityEngine;

using N_application;

namespace N_combat_path {
	public class Remove_Local_Ability_Clip : Timeline_Clip {
		Game_Position m_remove_position;

		public Remove_Local_Ability_Clip( Game_Position position ) {
			m_remove_position = position;
		}
		
		public override Timeline_Clip.E_Type get_type() {
			return Timeline_Clip.E_Type.Instantaneous;
		}

		public override int get_duration() {
			return 0;
		}
		
		public override void process(float t_start, float t_end) {
			Base_Level.GS().unregister_local_ability( m_remove_position );
		}
	}
}
