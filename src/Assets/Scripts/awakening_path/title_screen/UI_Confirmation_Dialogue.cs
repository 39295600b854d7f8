using UnityEngine;

namespace N_game
{
	// An "are you sure?" popup: its confirm button runs the action given last and closes it, its cancel button only closes it.
	public class UI_Confirmation_Dialogue : MonoBehaviour
	{
		public delegate void confirm_action();

		private confirm_action m_confirm_action;

		//--------------------------------------------------------------
		public void set_confirm_action(confirm_action action)
		{
			m_confirm_action = action;
		}

		public void toggle_visible()
		{
			gameObject.SetActive(!gameObject.activeSelf);
		}

		//--------------------------------------------------------------
		public void on_confirm_button_click()
		{
			toggle_visible();
			if (m_confirm_action != null)
			{
				m_confirm_action();
			}
		}

		public void on_cancel_button_click()
		{
			toggle_visible();
		}
	}//End of class UI_Confirmation_Dialogue
}//End of namespace N_game
