/*
 * Removes one gadget, chosen by info, position and owner, through the gadget controller when the
 * clip plays; the clip takes no time.
 */
using UnityEngine;

using N_application;

namespace N_combat_path {
	public class Remove_Gadget_Clip : Timeline_Clip {
		Gadget_Info m_gadget_to_remove;
		Game_Position m_remove_position;
		Actor m_owner;

		public Remove_Gadget_Clip( Gadget_Info gadget_to_remove, Game_Position position, Actor gadget_owner ) {
			m_gadget_to_remove = gadget_to_remove;
			m_remove_position = position;
			m_owner = gadget_owner;
		}
		
		public override Timeline_Clip.E_Type get_type() {
			return Timeline_Clip.E_Type.Instantaneous;
		}

		public override int get_duration() {
			return 0;
		}
		
		public override void process(float t_start, float t_end) {
			Combat_Path.GS().get_gadget_controller().remove_gadget( m_gadget_to_remove, m_remove_position, m_owner, false );
		}
	}
}
