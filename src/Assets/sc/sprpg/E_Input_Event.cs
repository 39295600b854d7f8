/*
 * Three input events: a click, a drag, and the end of a drag.
 */
namespace N_control
{
	public enum E_Input_Event
	{
		EIE_Click,
		EIE_Drag,
		EIE_DragEnd
	}
}
