/*
 * Holds an objective message: set_message and reset only change the text, while set_is_locked
 * slides the panel in when true and out when false.
 */
using UnityEngine;
using UnityEngine.UI;
using N_game;

public class UI_Objective_Message_Panel : MonoBehaviour {
	/////////////////////////////////////////
	// Inspector Visible
	[SerializeField]
	private UI_Slide_Panel		            m_panel;
	[SerializeField]
	private Text	                        m_message_text;
	
	/////////////////////////////////////////
	// Data-Members
	
	private bool	                        m_dirty;
	
	public void reset()
	{
		m_message_text.text = string.Empty;
	}
	
	public void set_is_locked(bool value)
	{
		if (value) {
			m_panel.slide_in();
		} else {
			m_panel.slide_out();
		}
	}

	public void set_message(string msg)
	{
		m_message_text.text = msg;
	}
}
