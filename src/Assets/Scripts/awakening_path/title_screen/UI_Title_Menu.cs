using UnityEngine;

namespace N_game
{
	public class UI_Title_Menu : MonoBehaviour
	{
		// Reference
		[SerializeField] private UI_Slide_Panel m_slide_panel;
		[SerializeField] private UI_Slide_Panel m_profile_slide_panel;
		[SerializeField] private GameObject m_collider;
		
		//--------------------------------------------------------------
		public void on_animation_out_complete()
		{
			m_collider.gameObject.SetActive(true);
		}
		
		/**Whether or not this is visible at a given frame.
		 * Will return true if the panel is revealed, or if it is currently sliding.
		 * This is so that for the frame the panel gets toggled off, it doesn't treat
		 * this as no longer visible and trigger some behaviors prematurely.
		 */
		public bool is_visible() { return m_slide_panel.is_revealed() || !m_slide_panel.is_finished_sliding(); }
		
		public void toggle_visible()
		{
			if (m_slide_panel.is_revealed())
			{
				m_collider.SetActive(false);
				m_slide_panel.slide_in();
			}
			else
			{
				m_slide_panel.slide_out();
			}
		}
		
		public void on_begin()
		{
			m_slide_panel.slide_in();
			m_profile_slide_panel.slide_out();
		}
		
		public void on_quit()
		{
			Application.Quit();
		}
	}//End of class UI_Title_Menu
}//End of namespace N_game
