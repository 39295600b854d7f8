/*
 * Drives the pop-out menu for choosing the optional ability in one character slot. show() builds a
 * list of eligible optional abilities and fills coins in the same order, so a coin's index is also
 * its position in that list. select_coin() reads details for that position and swaps between the
 * unlock and equip panels, and unlock() or equip() then act on the selected coin. Each change goes
 * to the active progress data and is saved to the active profile at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using N_application;
using N_player_progress_data;
using N_combat_path;

namespace N_game
{
	public class UI_Skill_Coin_Menu : MonoBehaviour
	{
		//--------------------------------------------------------------
		[SerializeField] private UI_Skill_Menu m_skill_menu;
		
		/// <summary>
		/// Needs at least six entries, because show() fills or blanks coins up to index five.
		/// </summary>
		[SerializeField] private UI_Skill_Coin[] m_coins;
		[SerializeField] private UI_Slide_Panel	m_slide_panel;
		[SerializeField] private UI_Slide_Panel m_exit_slide_panel;
		[SerializeField] private UI_Slide_Panel	m_equip_slide_panel;
		[SerializeField] private UI_Slide_Panel	m_unlock_slide_panel;
		
		[SerializeField] private Text m_ability_name;
		[SerializeField] private Text m_ability_description;
		[SerializeField] private Text m_ability_damage_healing;
		[SerializeField] private Text m_ability_damage_healing_label;
		[SerializeField] private Image[] m_status_modifier_sprites;
		[SerializeField] private Text[] m_status_modifier_labels;
		
		[SerializeField] private Sprite[] m_status_sprites;
		
		[SerializeField] private AudioClip m_soundFX_unlock;
		[SerializeField] private AudioClip m_soundFX_locked;
		
		//--------------------------------------------------------------
		private Character_Definition m_current_definition;
		/// <summary>
		/// Position in the character's optional-ability list; equip() replaces the ability stored
		/// at this position.
		/// </summary>
		private int m_current_slot_index;
		/// <summary>
		/// Index of the selected coin, which is also the index into m_current_ability_options.
		/// </summary>
		private int m_current_coin_index;
		/// <summary>
		/// Abilities shown as coins, in coin order; cleared and rebuilt on each show().
		/// </summary>
		private List<Ability_Info> m_current_ability_options;
		
		//--------------------------------------------------------------
		public void show(Character_Definition definition, int slot_index)
		{
			if (m_current_ability_options == null)
			{
				m_current_ability_options = new List<Ability_Info>();
			}
			
			m_current_ability_options.Clear();
			m_current_definition = definition;
			m_current_slot_index = slot_index;
			m_current_coin_index = 0;
			
			// Currently selected ability id
			string target_id = string.Empty;
			// When the saved list has no entry for this slot, no saved id is available to match,
			// and coin 0 stays the default selection.
			string[] abilities = Player_Progress_Data.get_active().get_optional_abilities_for_character(definition.get_name());
			if (abilities.Length > slot_index)
			{
				target_id = abilities[slot_index];
			}
			
			
			// Special case for Diona, who has different rules for her primary/secondary abilities.
			bool is_diona = definition.get_name().Equals("Diona");
			// For the special-cased character, slots 0 and 1 list only primary abilities and slots
			// 2 and above only non-primary ones, so slot 3 is a secondary slot. For every other
			// character both flags stay false and the filter below lets all optional options
			// through.
			bool is_primary_slot = is_diona && slot_index < 2;
			bool is_secondary_slot = is_diona && slot_index >= 2;
			
			int coin_index = 0;
			foreach(Character_Definition.Custom_Ability_Option option in definition.get_custom_ability_options())
			{
				if (option.get_is_optional())
				{
					Ability_Info ability_info = option.get_ability_info();
					string ability_id = ability_info.get_id();
					
					bool is_unlocked = Player_Progress_Data.get_active().is_ability_unlocked(definition.get_name(), ability_id);
					
					// coin_index advances only for options that pass, which keeps coins and
					// m_current_ability_options aligned. Locked abilities get the lock overlay.
					if (!is_diona || (((is_primary_slot && option.get_is_primary_ability()) || (is_secondary_slot && !option.get_is_primary_ability()))))
					{
						m_current_ability_options.Add(ability_info);
						m_coins[coin_index].initialize(ability_info.get_sprite(null), false, !is_unlocked);
						
						if (ability_id.Equals(target_id))
						{
							m_current_coin_index = coin_index;
						}
						
						coin_index++;
					}
				}
			}
			
			// Remaining coins up to six are blanked with a null sprite, which hides coin,
			// highlight and lock.
			for (; coin_index < 6; coin_index++)
			{
				m_coins[coin_index].initialize(null, false, false);
			}
			
			m_slide_panel.slide_out();
		}
				
		public void hide()
		{
			m_slide_panel.slide_in();
		}
		
		//--------------------------------------------------------------
		public void select_coin_for_slot()
		{
			select_coin(m_current_coin_index);
		}
		
		/// <summary>
		/// Input is ignored while either action panel is still sliding. The highlight moves to the
		/// chosen coin, then the loop walks the options to the same position to fill in details. An
		/// index past the end of the list matches no entry, so the text and panels keep their
		/// previous content.
		/// </summary>
		public void select_coin(int coin_index)
		{
			if (m_unlock_slide_panel.is_finished_sliding() && m_equip_slide_panel.is_finished_sliding())
			{
				for (int i = 0; i < m_coins.Length; i++)
				{
					m_coins[i].set_is_highlighted(false);
				}
				
				m_coins[coin_index].set_is_highlighted(true);
				
				m_current_coin_index = coin_index;
				
				string table_id = String_Table_Constants.get_table_id(E_String_Table.EST_UI);
				
				int ability_index = 0;
				foreach (Ability_Info info in m_current_ability_options)
				{
					if (ability_index == coin_index)
					{
						bool is_unlocked = Player_Progress_Data.get_active().is_ability_unlocked(m_current_definition.get_name(), info.get_id());
						
						// Unlocked abilities hide the unlock panel and reveal the equip panel, and
						// locked ones do the reverse. unlock() and equip() each act only while
						// their own panel is revealed.
						if (is_unlocked)
						{
							m_unlock_slide_panel.slide_in();
							m_equip_slide_panel.slide_out();
						}
						else
						{
							m_unlock_slide_panel.slide_out();
							m_equip_slide_panel.slide_in();
						}
						
						// Ability name/description
						m_ability_name.text = info.get_ability_title(null);
						m_ability_description.text = info.get_ability_description(null);
						
						Effect_Control_Wrapper wrapper = info.get_ability(null);
						if (wrapper != null)
						{
							int healing = wrapper.get_ability_healing(null);
							int damage = wrapper.get_ability_damage(null);
							
							// Healing wins when both are positive: healing 5 and damage 10 shows 5
							// with the health label.
							if (healing > 0)
							{
								m_ability_damage_healing.text = "" + healing;
								m_ability_damage_healing_label.text = String_Table.look_up(table_id, UI_Action_Detail.C_HEALTH_LABEL_ID);
								m_ability_damage_healing_label.gameObject.SetActive(true);
							}
							else if (damage > 0)
							{
								m_ability_damage_healing.text = "" + damage;
								m_ability_damage_healing_label.text = String_Table.look_up(table_id, UI_Action_Detail.C_DAMAGE_LABEL_ID);
								m_ability_damage_healing_label.gameObject.SetActive(true);
							}
							else
							{
								m_ability_damage_healing.text = string.Empty;
								m_ability_damage_healing_label.gameObject.SetActive(false);
							}
							
							// Each category's enum value indexes both m_status_sprites and
							// UI_Action_Detail.C_STATUS_TYPES, so both arrays must follow that
							// enum's order.
							List<Buff.E_Buff_Category> buff_categories = wrapper.get_ability_buff_categories();
							
							// The loop runs over the labels array, so m_status_modifier_sprites
							// must be at least as long, and categories beyond the label count are
							// not shown. With three labels and one category, slot 0 is filled and
							// slots 1 and 2 are cleared.
							for (int i = 0; i < m_status_modifier_labels.Length; i++)
							{
								// Show modifiers if there are enough for this slot
								if (i < buff_categories.Count)
								{
									m_status_modifier_sprites[i].enabled = true;
									m_status_modifier_sprites[i].sprite = m_status_sprites[(int)buff_categories[i]];
									
									string modifier_label = UI_Action_Detail.C_STATUS_TYPES[(int)buff_categories[i]];
									m_status_modifier_labels[i].text = String_Table.look_up(table_id, modifier_label);
								}
								// Otherwise, hide it
								else
								{
									m_status_modifier_sprites[i].enabled = false;
									m_status_modifier_labels[i].text = string.Empty;
								}
							}
						}
						else
						{
							// Hide damage/healing readouts
							m_ability_damage_healing.text = string.Empty;
							m_ability_damage_healing_label.gameObject.SetActive(false);
							
							// Hide all modifiers
							for (int i = 0; i < m_status_modifier_labels.Length; i++)
							{
								m_status_modifier_sprites[i].enabled = false;
								m_status_modifier_labels[i].text = string.Empty;
							}
						}
						
						break;
					}
					
					ability_index++;
				}
			}
		}
		
		//--------------------------------------------------------------
		public void unlock()
		{
			// Acts only once the unlock panel has stopped sliding and is revealed, which
			// select_coin() arranges only for a locked ability.
			if (m_unlock_slide_panel.is_finished_sliding() && m_unlock_slide_panel.is_revealed())
			{
				
				// If there are enough points available to unlock this, do it
				if (Player_Progress_Data.get_active().get_combat_ability_unlocks_available() > 0)
				{
					// Records the unlock for the ability under the selected coin. It then removes
					// the coin's lock overlay, has the skill menu update its unlock count and
					// saves before switching panels.
					Player_Progress_Data.get_active().unlock_ability(m_current_definition.get_name(), get_ability_id_for_coin_index(m_current_coin_index));
													
					m_coins[m_current_coin_index].unlock();
					m_skill_menu.update_unlock_count();
					save_changes();
					
					// Now that the ability is unlocked, update the panels to reflect that.
					m_unlock_slide_panel.slide_in();
					m_equip_slide_panel.slide_out();
					Sound_Manager.GS().play_UI_SFX_clip(m_soundFX_unlock);
				}
				else
				{
					// With no unlock points available nothing changes; only the locked sound
					// plays.
					Sound_Manager.GS().play_UI_SFX_clip(m_soundFX_locked);
				}
			}
		}
		
		public void equip()
		{
			// Acts only once the equip panel has settled in its revealed state.
			if (m_equip_slide_panel.is_finished_sliding() && m_equip_slide_panel.is_revealed())
			{
				Player_Progress_Data data = Player_Progress_Data.get_active();
				string character = m_current_definition.get_name();
				string new_ability = get_ability_id_for_coin_index(m_current_coin_index);
				
				// Toggle off outgoing value, if there is one.
				string outgoing_value = data.get_optional_ability(character, m_current_slot_index);
				// The ability leaving the slot is marked inactive first, so only the new one is
				// active for this slot; an empty slot skips this step.
				if (!string.IsNullOrEmpty(outgoing_value))
				{
					data.set_ability_active_state(character, outgoing_value, false);
				}
				
				data.set_ability_active_state(character, new_ability, true);
				data.set_optional_ability(character, m_current_slot_index, new_ability);
				save_changes();
				// Saving happens before the skill menu closes this coin menu.
				m_skill_menu.exit_coin_menu();
			}
		}
		
		/// <summary>
		/// Walks the options to the given position. It returns null when the index is past the end,
		/// as it is for a blank coin.
		/// </summary>
		private string get_ability_id_for_coin_index(int coin_index)
		{
			int index = 0;
			foreach (Ability_Info info in m_current_ability_options)
			{
				if (index == coin_index)
				{
					return info.get_id();
				}
				
				index++;
			}
			
			return null;
		}
		
		private void save_changes()
		{
			// Writes playthrough details for the active profile; unlock() and equip() call it
			// right after each change, so there is no separate save step.
			Game_Storage.save_playthrough_details(Profile.GS().get_active_profile_name(), true);
		}
	}//End of class UI_Skill_Coin_Menu
}//End of namespace N_game
