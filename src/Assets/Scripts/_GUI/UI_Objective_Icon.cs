/*
 * Shows an objective's highlight and fill images, storing requested states and applying them to
 * the Image components in the next Update after a change.
 */
using UnityEngine;
using UnityEngine.UI;
using N_game;

public class UI_Objective_Icon : MonoBehaviour {
	/////////////////////////////////////////
	// Inspector Visible
	[SerializeField]
	private Image                       m_highlight;
	[SerializeField]
	private Image                       m_icon;
	[SerializeField]
	private AudioClip                   m_soundFX_objective_complete;
		
	/////////////////////////////////////////
	// Data-Members
	private bool                        m_desired_highlight;
	private bool                        m_desired_filled;
	
	private bool                        m_dirty;
	
	public void reset()
	{
		m_desired_highlight = false;
		m_desired_filled    = false;
		// Marks dirty even when both flags were already false, so the next Update forces both
		// images off.
		m_dirty             = true;
	}
	
	public void set_highlight(bool value)
	{
		// The sound plays on any change of highlight, turning it off as well as on.
		if (m_desired_highlight != value) {
			m_desired_highlight = value;
			Sound_Manager.GS ().play_UI_SFX_clip(m_soundFX_objective_complete);
			m_dirty = true;
		}
	}
	
	public void set_filled(bool value)
	{
		if (m_desired_filled != value) {
			m_desired_filled = value;
			m_dirty = true;
		}
	}
	
	private void Update()
	{
		if (m_dirty) {
			m_highlight.enabled = m_desired_highlight;
			m_icon.enabled = m_desired_filled;
			m_dirty = false;
		}
	}

}
