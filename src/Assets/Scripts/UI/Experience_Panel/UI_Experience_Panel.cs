/*
 * Shows party ability-point progress toward the next unlock as a fill bar with an "x / y" label
 * and the level. After a victory, initialize rewinds the display to the points held before the
 * battle. start_animation then runs a coroutine that fills the bar up to the final total, pausing
 * at each unlock threshold crossed to show an unlock message and play a sound. The level
 * thresholds come from Player_Progress_Data for whatever point total is on display. fake_init does
 * the same setup from the public TEST_ fields so it can be previewed from the inspector context
 * menu.
 */
using System.Collections;
using System.Collections.Generic;
using N_game;
using N_player_progress_data;
using N_application;
using UnityEngine;
using UnityEngine.UI;

namespace N_combat_path {

public class UI_Experience_Panel : MonoBehaviour {

	[SerializeField] private Image	m_fill_image		= null;
	[SerializeField] private Image	m_highlight_image	= null;
	[SerializeField] private Text m_xp_progress_label	= null;
	[SerializeField] private Text	m_xp_label			= null;
	[SerializeField] private Text	m_unlock_label		= null;
	[SerializeField] private Text m_current_level_label	= null;
	
	[SerializeField] private EaseType m_anim_easing;
	[SerializeField] private float	m_points_per_second	= 350f;
	[SerializeField] private float  m_unlock_anim_time	= 1f;
	
	[SerializeField] private AudioClip	m_soundFX_XP_filling	= null;
	[SerializeField] private AudioClip	m_soundFX_level_up		= null;

	private static readonly string C_NEW_UNLOCK_ID		= "new_unlock";

	/// <summary>
	/// Holds the data that initialize or fake_init hands to victory_animation. final_points minus
	/// prev_points equals points_for_victory.
	/// </summary>
	private struct Victory_Animation_Details{
		public uint points_for_victory;
		public uint prev_points;
		public uint final_points;
	}

	private Victory_Animation_Details m_victory_anim_details = default(Victory_Animation_Details);

	private bool m_needs_animating = false;

	public void initialize(UI_Battle_Menu.E_Menu_Type menu_type) {
		m_needs_animating = false;
		Player_Progress_Data curr_data = Player_Progress_Data.get_active();
		uint current_xp = curr_data.get_combat_ability_points();
		uint prev_level_xp = Player_Progress_Data.get_previous_ability_unlock_ability_points(current_xp);
		uint next_level_xp = Player_Progress_Data.get_next_ability_unlock_ability_points(current_xp);
		if(menu_type == UI_Battle_Menu.E_Menu_Type.EMT_Victory) {
			m_needs_animating = true;
			m_victory_anim_details = new Victory_Animation_Details();
			m_victory_anim_details.points_for_victory = Combat_Path.GS().get_ability_points_for_victory();
			m_victory_anim_details.final_points = curr_data.get_combat_ability_points();
			// The saved total already includes the victory reward, so subtracting it gives the
			// starting point for the animation.
			m_victory_anim_details.prev_points = m_victory_anim_details.final_points - m_victory_anim_details.points_for_victory;
			current_xp = m_victory_anim_details.prev_points;
			prev_level_xp = Player_Progress_Data.get_previous_ability_unlock_ability_points(current_xp);
			next_level_xp = Player_Progress_Data.get_next_ability_unlock_ability_points(current_xp);
		}

		// Fill is the fraction of the current level's span. With thresholds 100 and 300 and 150
		// points, it is 50/200 = 0.25.
		m_fill_image.fillAmount = (current_xp - prev_level_xp) / (1.0f * (next_level_xp - prev_level_xp));
		m_xp_progress_label.text = string.Empty + (current_xp - prev_level_xp) + " / " + (next_level_xp - prev_level_xp);
		m_highlight_image.enabled = false;
		m_unlock_label.text = string.Empty;
		m_current_level_label.text = string.Empty + Player_Progress_Data.get_party_level(current_xp);
	}
	[ContextMenu("FakeInit")]
	public void fake_init() {
		m_needs_animating = true;
		m_victory_anim_details = new Victory_Animation_Details();
		m_victory_anim_details.points_for_victory = TEST_victory_points;
		m_victory_anim_details.final_points = TEST_final_points;
		m_victory_anim_details.prev_points = m_victory_anim_details.final_points - m_victory_anim_details.points_for_victory;
		uint current_xp = m_victory_anim_details.prev_points;
		uint prev_level_xp = Player_Progress_Data.get_previous_ability_unlock_ability_points(current_xp);
		uint next_level_xp = Player_Progress_Data.get_next_ability_unlock_ability_points(current_xp);

		m_fill_image.fillAmount = (current_xp - prev_level_xp) / (1.0f * (next_level_xp - prev_level_xp));
		m_xp_progress_label.text = string.Empty + (current_xp - prev_level_xp) + " / " + (next_level_xp - prev_level_xp);
		m_highlight_image.enabled = false;
		m_unlock_label.text = string.Empty;
		m_current_level_label.text = string.Empty + Player_Progress_Data.get_party_level(current_xp);
	}
	
	[ContextMenu("StartAnim")]
	public void start_animation() {
		// Non-victory menus leave m_needs_animating false, so the bar stays as initialize set it.
		if(m_needs_animating) {
			StartCoroutine(victory_animation());
		}
	}

	private IEnumerator victory_animation() {
		var point_increase = m_victory_anim_details.final_points - m_victory_anim_details.prev_points;
		// With no points gained, the bar is set once and the coroutine ends without playing the
		// fill sound.
		if(point_increase == 0) {
			var start_points = m_victory_anim_details.prev_points;
			var prev_level_points = Player_Progress_Data.get_previous_ability_unlock_ability_points(start_points);
			var next_level_points = Player_Progress_Data.get_next_ability_unlock_ability_points(start_points);
			m_fill_image.fillAmount = (start_points - prev_level_points) / (1.0f * (next_level_points - prev_level_points));
			m_xp_progress_label.text = string.Empty + (start_points - prev_level_points) + " / " + (next_level_points - prev_level_points);
			yield break;
		}

		var audio_source = Sound_Manager.GS().play_UI_SFX_clip(m_soundFX_XP_filling);
		
		// Duration in milliseconds. 700 points at 350 points per second gives 2000 ms.
		int duration = (int)((1000 * point_increase) / m_points_per_second);
		EasedValue point_value = new EasedValue(Ease.FromType(m_anim_easing), duration, 0.0f, 1.0f);
		uint unlocks_gained = 0;
		uint prev_points = m_victory_anim_details.prev_points;
		while(!point_value.is_finished()) {
			point_value.update_time_with_delta((int)(1000 * Time.deltaTime));
			// Thresholds are looked up from the points shown last frame, so each frame compares
			// against the level that held prev_points.
			var prev_level_points = Player_Progress_Data.get_previous_ability_unlock_ability_points(prev_points);
			var next_level_points = Player_Progress_Data.get_next_ability_unlock_ability_points(prev_points);
			// The eased value runs from 0 to 1 and is scaled by the gain, then added to the
			// starting points.
			var current_points = (uint)(point_value.evaluate() * point_increase) + m_victory_anim_details.prev_points;
			update_xp_visuals(current_points, prev_level_points, next_level_points);
			// An unlock is counted when this frame moves the shown total from below the next
			// threshold to at or above it.
			if(prev_points < next_level_points && current_points >= next_level_points) {
				//level_up receieved
				unlocks_gained++;
				m_highlight_image.enabled = true;
				Sound_Manager.GS().play_UI_SFX_clip(m_soundFX_level_up);
				var UI_TABLE = String_Table_Constants.get_table_id(E_String_Table.EST_UI);
				var text = N_application.String_Table.look_up(UI_TABLE, C_NEW_UNLOCK_ID);
				m_unlock_label.text = text.Replace("{0}", string.Empty + unlocks_gained);
				m_xp_progress_label.enabled = false;
				m_xp_label.enabled = false;
				audio_source.Pause();
				var time_to_wait = (int)(1000 * m_unlock_anim_time);
				// point_value is not advanced during this wait, so the fill resumes where it
				// stopped after the pause.
				while(time_to_wait > 0) {
					time_to_wait -= (int)(1000 * Time.deltaTime);
					yield return null;
				}
				audio_source.UnPause();
				m_highlight_image.enabled = false;
				m_unlock_label.text = string.Empty;
				m_xp_progress_label.enabled = true;
				m_xp_label.enabled = true;
				
				m_current_level_label.text = string.Empty + Player_Progress_Data.get_party_level(current_points);
				// The thresholds are read again from the new total so the bar restarts inside the
				// new level.
				prev_level_points = Player_Progress_Data.get_previous_ability_unlock_ability_points(current_points);
				next_level_points = Player_Progress_Data.get_next_ability_unlock_ability_points(current_points);
				update_xp_visuals(current_points, prev_level_points, next_level_points);
			}
			prev_points = current_points;
			yield return null;
		}
		
		audio_source.Stop();
	}

	private void update_xp_visuals(uint current_points, uint prev_level_points, uint next_level_points) {
		uint total_level_points = (next_level_points - prev_level_points);
		uint actual_level_points = current_points - prev_level_points;
		if(actual_level_points < 0) {
			actual_level_points = 0;
		}
		// Clamped so the bar and label never exceed a full level. With thresholds 100 and 300 and
		// 350 points, it shows 200 / 200 with fill 1.
		if(actual_level_points > total_level_points) {
			actual_level_points = total_level_points;
		}
		m_fill_image.fillAmount = actual_level_points / (1.0f * total_level_points);
		m_xp_progress_label.text = string.Empty + actual_level_points + " / " + total_level_points;
	}

	/// <summary>
	/// These are read only by fake_init.
	/// </summary>
	public uint TEST_victory_points = 0;
	public uint TEST_final_points = 0;
}

}
