/*
 * Reports one combat event to Game_Achievements when the clip plays; the clip takes no time.
 */
using UnityEngine;

using N_application;
using N_game;

namespace N_combat_path {
	public class Set_Achievement_Clip : Timeline_Clip {
		Game_Achievements.E_Combat_Event m_combat_event;

		public Set_Achievement_Clip(Game_Achievements.E_Combat_Event evt) {
			m_combat_event = evt;
		}
		
		public override Timeline_Clip.E_Type get_type() {
			return Timeline_Clip.E_Type.Instantaneous;
		}
		
		public override int get_duration() {
			return 0;
		}
		
		public override void process(float t_start, float t_end) {
			Game_Achievements.on_combat_event( m_combat_event );
		}
	}
}
