/*
 * Removes, in a zero-length clip, every placed gadget created from one gadget info.
 */
using UnityEngine;

using N_application;

namespace N_combat_path {
	public class Remove_All_Gadgets_Clip : Timeline_Clip {
		Gadget_Info m_gadget_to_remove;

		public Remove_All_Gadgets_Clip( Gadget_Info gadget_to_remove ) {
			m_gadget_to_remove = gadget_to_remove;
		}
		
		public override Timeline_Clip.E_Type get_type() {
			return Timeline_Clip.E_Type.Instantaneous;
		}

		public override int get_duration() {
			return 0;
		}
		
		public override void process(float t_start, float t_end) {
			Gadget_Controller gc = Combat_Path.GS().get_gadget_controller();
			foreach( Gadget gadget in gc.get_gadgets_for_gadget_info( m_gadget_to_remove ) ) {
				// Each gadget is removed by its own position and owner, with the same final flag
				// the other removal clips pass.
				gc.remove_gadget( m_gadget_to_remove, gadget.get_position(), gadget.get_owner(), false );
			}
		}
	}
}
