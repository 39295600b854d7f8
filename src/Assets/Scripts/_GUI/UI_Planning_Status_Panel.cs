/*
 * Tracks how many actors still lack a plan and shows that count on a sliding confirm button, which
 * is revealed once the count reaches zero or the pointer hovers it. Changes only set a flag and
 * Update applies them, while on_confirm fires the whole-plan confirmation event and hides the
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using N_game;

public class UI_Planning_Status_Panel : MonoBehaviour {
	/////////////////////////////////////////
	// Inspector Visible
	[SerializeField]
	private UI_Slide_Panel	                  m_confirm_button;
	[SerializeField]
	private Text	                          m_countdown_count;
	[SerializeField]
	private Text	                          m_countdown_label;
	[SerializeField]
	private Text	                          m_confirm_label;
	
	/////////////////////////////////////////
	// Data-Members
	private int                               m_current_countdown;
	private bool                              m_is_hovered;
	
	private bool	                          m_dirty;
	
	public void set_unplanned_actor_count(int count)
	{
		if (m_current_countdown != count) {
			m_current_countdown = count;
			m_dirty = true;
		}
	}
	
	public void increase_unplanned_actor_count()
	{
		m_current_countdown ++;
		m_dirty = true;
	}
	
	/// <summary>
	/// There is no lower bound here; Update treats any count at or below zero like zero.
	/// </summary>
	public void reduce_unplanned_actor_count()
	{
		m_current_countdown --;
		m_dirty = true;
	}
	
	public void on_hover_enter()
	{
		m_is_hovered = true;
		m_dirty = true;
	}
	
	public void on_hover_exit()
	{
		m_is_hovered = false;
		m_dirty = true;
	}
	
	public void on_confirm()
	{
		Game_State_Machine.GS ().fire_event(new game_state_machine_event(E_Game_State_Event_Type.CONFIRM_ENTIRE_PLAN), null);
		m_confirm_button.slide_in ();
	}
	
	private void Update()
	{
		if (m_dirty) {
			if (m_current_countdown > 0 && !m_is_hovered) {
				// On UI_Slide_Panel, slide_in hides the panel and slide_out reveals it.
				m_confirm_button.slide_in ();
				// text
				m_countdown_count.enabled = true;
				m_countdown_label.enabled = true;
				m_countdown_count.text    = string.Empty + m_current_countdown;
				m_confirm_label.enabled   = false;
				m_dirty = false;
			} else if (m_confirm_button.is_finished_sliding()) {
				// Reached only once the button has finished any running slide; until then the flag
				// stays set and this branch is retried each frame.
				m_confirm_button.slide_out ();
				// text
				m_countdown_count.enabled = false;
				m_countdown_label.enabled = false;
				m_confirm_label.enabled   = true;
				m_dirty = false;
			}
		}
	}
}
