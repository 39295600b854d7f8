/*
 * Forwards UI pointer drags to the combat path control system, passing the pointer's screen
 * position and movement delta tagged as a drag or drag end; the two handlers differ only in that
 * tag.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace N_combat_path {
//#//////////////////////////////////////////////////////////////////////////##//
//#//////////////////////////////////////////////////////////////////////////##//

public class Camera_Pan_Helper : MonoBehaviour {

///////////////////////////////////
	public void touch_drag(BaseEventData event_data)
	{
		// The cast throws InvalidCastException if the event data is not pointer data.
		PointerEventData pointer = (PointerEventData)event_data;

		N_combat_path.Combat_Path_Control_System.GS().process_input_event(
			pointer.position, pointer.delta, N_control.E_Input_Event.EIE_Drag);
	}

	public void touch_drag_end(BaseEventData event_data)
	{
		PointerEventData pointer = (PointerEventData)event_data;

		// The end event also carries the last position and delta.
		N_combat_path.Combat_Path_Control_System.GS().process_input_event(
			pointer.position, pointer.delta, N_control.E_Input_Event.EIE_DragEnd);
	}
}  // End of class Camera_Pan_Helper
}
