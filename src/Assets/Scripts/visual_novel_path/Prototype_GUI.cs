/*
 * Lazily created singleton, not attached to any scene object, that tracks the dialogue line
 * currently shown. A line is active from update_dialogue_line() until wipe_active_line() sets it
 * back to null. While a line is active the Social Hub's buttons are hidden, when a Social Hub
 * exists.
 */
using UnityEngine;
using N_social_hub;

public class Prototype_GUI
{
	//--------------------------------------------------------------
	private struct Glossary_Selection_Rectangle
	{
		public string word;
		public Rect rectangle;
	}
	
	//--------------------------------------------------------------
	private const int DIALOGUE_LINE_BOX_WIDTH = 720;
	
	//--------------------------------------------------------------
	private Prototype_GUI() {}
	
	//--------------------------------------------------------------
	private static Prototype_GUI m_self_reference = null;
	public static Prototype_GUI GS()
	{
		if (m_self_reference == null)
		{
			m_self_reference = new Prototype_GUI();
		}
		
		return m_self_reference;
	}
	
	//--------------------------------------------------------------
	public void update_dialogue_line(string speaker, string new_line)
	{
		m_current_dialogue_line = new_line;
		
		// No effect outside the Social Hub.
		if (Social_Hub.GS() != null)
		{
			Social_Hub.GS().hide_buttons(true);
		}
	}
	
	/// <summary>
	/// Depends only on whether a line is stored, not on its content.
	/// </summary>
	public bool is_dialogue_active() { return m_current_dialogue_line != null; }
	
	public void wipe_active_line()
	{
		m_current_dialogue_line = null;
		
		// No effect outside the Social Hub.
		if (Social_Hub.GS() != null)
		{
			Social_Hub.GS().hide_buttons(false);
		}
	}
	
	//--------------------------------------------------------------
	private string m_current_dialogue_line;
	
}//End of class Prototype_GUI
