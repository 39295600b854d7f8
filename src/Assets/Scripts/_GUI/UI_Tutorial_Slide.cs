/*
 * Presents a tutorial slide: plays the slide's own clip or the default sound, fills the title and
 * body from the tutorial string table, enables the background collider and slides the panel out.
 * on_close slides the panel back, disables the collider and reports the closing to
 * Tutorial_System. on_finished_closing deactivates the panel object separately from on_close.
 */
using UnityEngine;
using UnityEngine.UI;
using N_game;

public class UI_Tutorial_Slide : MonoBehaviour {
	/////////////////////////////////////////
	// Inspector Visible
	[SerializeField]
	private UI_Slide_Panel		                m_slide_panel;
	[SerializeField]
	private Text	                            m_title;
	[SerializeField]
	private Text	                            m_label;
	[SerializeField]
	private GameObject		                    m_bg_collider;
	[SerializeField]
	private AudioClip		                    m_soundFX_panel_appear;
	
	public void set_slide(Tutorial_Slide slide, bool show_close_button)
	{
		// Set the sound
		if (slide.audio_clip != null) {
			Sound_Manager.GS ().play_UI_SFX_clip (slide.audio_clip);
		} else {
			Sound_Manager.GS ().play_UI_SFX_clip (m_soundFX_panel_appear);
		}
		
		// Set the text
		m_title.text = N_application.String_Table.look_up (String_Table_Constants.get_table_id (E_String_Table.EST_Tutorials), slide.title_id);
		m_label.text = N_application.String_Table.look_up (String_Table_Constants.get_table_id (E_String_Table.EST_Tutorials), slide.string_id);

		// Enable the bg collider and show the panel
		m_bg_collider.SetActive(true);
		// The panel object is activated before slide_out is called on it.
		m_slide_panel.gameObject.SetActive(true);
		
		// Slide out
		m_slide_panel.slide_out ();
	}
	
	public void on_close()
	{
		m_slide_panel.slide_in ();
		m_bg_collider.SetActive(false);
		
		// Passes false to the tutorial system's closed notification.
		Tutorial_System.GS ().on_tutorial_slide_closed(false);
	}
	public void on_finished_closing()
	{
		m_slide_panel.gameObject.SetActive(false);
	}
}
