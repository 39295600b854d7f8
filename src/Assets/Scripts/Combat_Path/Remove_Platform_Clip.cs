/*
 * Removes the platform in a slot, found by slot id, in a zero-length clip.
 */
using UnityEngine;

using N_application;

namespace N_combat_path {
	public class Remove_Platform_Clip : Timeline_Clip {
		string m_slot_id;
		
		public Remove_Platform_Clip( string slot_id ) {
			m_slot_id = slot_id;
		}
		
		public override Timeline_Clip.E_Type get_type() {
			return Timeline_Clip.E_Type.Instantaneous;
		}
		
		public override int get_duration() {
			return 0;
		}
		
		public override void process(float t_start, float t_end) {
			Platform_Slot slot = Platform_Controller.GS().get_platform_slot( m_slot_id );
			Game_Position pp = slot.get_platform_position();
	    	// Platform-following gadgets are removed first, because they are found by the slot's
	    	// platform position while the platform is still there.
	    	foreach( Gadget gadget in Combat_Path.GS().get_gadget_controller().get_gadgets_for_position( pp ) ) {
				if( gadget.get_gadget_info().get_follows_platform() ) {
					Combat_Path.GS().get_gadget_controller().remove_gadget( gadget.get_gadget_info(), pp, null, false );
				}
			}
			
			Platform_Controller.GS().remove_platform_in_slot( m_slot_id );
		}
	}
}
