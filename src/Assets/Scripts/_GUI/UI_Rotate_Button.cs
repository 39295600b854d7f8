/*
 * Forwards a button press to the combat path control system as a left or right rotation, chosen by
 * the serialized direction; INVALID and COUNT do nothing.
 */
using UnityEngine;

public class UI_Rotate_Button : MonoBehaviour {
	/////////////////////////////
	// Inspector Visible
	[SerializeField]
	private E_Rotate_Direction		                m_rotate_direction;
	
	public void on_press()
	{
		if (m_rotate_direction == E_Rotate_Direction.ERD_Left) {
			N_combat_path.Combat_Path_Control_System.GS().rotate_left();
		} else if (m_rotate_direction == E_Rotate_Direction.ERD_Right) {
			N_combat_path.Combat_Path_Control_System.GS().rotate_right();
		}
	}
	private enum E_Rotate_Direction {
		ERD_INVALID = -1,
		ERD_Left   = 000,
		ERD_Right  = 001,
		ERD_COUNT  = 002,
	};
}
