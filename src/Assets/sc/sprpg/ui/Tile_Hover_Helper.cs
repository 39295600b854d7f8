/*
 * Forwards drag, drag-end and click events on a tile to Combat_Path_Control_System, passing the
 * parent Tile_Cap on click. Enter and exit do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace N_combat_path
{
using control = N_control;

public class Tile_Hover_Helper : MonoBehaviour
{
	private Tile_Cap m_tile_cap;

	private void Awake()
	{
		m_tile_cap = GetComponentInParent<Tile_Cap>();
	}

	public void mouse_enter(BaseEventData event_data)
	{
	}

	public void mouse_exit(BaseEventData event_data)
	{
	}

	public void touch_drag(BaseEventData event_data)
	{
		// The cast expects pointer events; any other BaseEventData throws InvalidCastException.
		PointerEventData pointer = (PointerEventData)event_data;
		Combat_Path_Control_System.GS().process_input_event(
			pointer.position, pointer.delta, control.E_Input_Event.EIE_Drag);
	}

	public void touch_drag_end(BaseEventData event_data)
	{
		PointerEventData pointer = (PointerEventData)event_data;
		Combat_Path_Control_System.GS().process_input_event(
			pointer.position, pointer.delta, control.E_Input_Event.EIE_DragEnd);
	}

	public void touch_click(BaseEventData event_data)
	{
		Combat_Path_Control_System.GS().process_input_event(
			control.E_Input_Event.EIE_Click, null, m_tile_cap);
	}
}
}
