/*
 * Runs the party customization screen as a state machine. toggle_visible counts the party and
 * slides the party panel out; Update then moves E_State forward as each slide finishes, revealing
 * member panels, selecting Diona and showing her skill slots. The selection methods and
 * select_slot only start hides and set the state, and Update starts the matching show once the
 * hide has settled. Two portrait panels alternate so one portrait slides away while the next
 * slides in. close_skill_menu leaves the screen by firing an event on the game state machine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using N_combat_path;

namespace N_game {

	//--------------------------------------------------------------------------------------
	public class UI_Skill_Menu : MonoBehaviour {
		/// <summary>
		/// Animator ids for the portrait panels, passed as in/out pairs in show_portrait.
		/// </summary>
		private const string C_DIONA_PORTRAIT_SLIDE_OUT_ID = "diona_portrait_slide_out";
		private const string C_DIONA_PORTRAIT_SLIDE_IN_ID = "diona_portrait_slide_in";

		private const string C_NEPHELE_PORTRAIT_SLIDE_OUT_ID = "nephele_portrait_slide_out";
		private const string C_NEPHELE_PORTRAIT_SLIDE_IN_ID = "nephele_portrait_slide_in";

		private const string C_BRASIDAS_PORTRAIT_SLIDE_OUT_ID = "brasidas_portrait_slide_out";
		private const string C_BRASIDAS_PORTRAIT_SLIDE_IN_ID = "brasidas_portrait_slide_in";

		private const string C_SCYLAX_PORTRAIT_SLIDE_OUT_ID = "scylax_portrait_slide_out";
		private const string C_SCYLAX_PORTRAIT_SLIDE_IN_ID = "scylax_portrait_slide_in";

		/// <summary>
		/// The numeric order matters: is_visible tests above ES_INVALID, and the selection guards
		/// test ES_Party_Member_Selected or later, which includes every state after it.
		/// </summary>
		private enum E_State {
			ES_INVALID = -1,
			ES_Party_Panel_Sliding_Out     = 0,
			ES_Party_Members_Sliding_Out   = 1,
			ES_Selecting_Party_Member      = 2,
			ES_Party_Member_Selected       = 3,
			ES_Selecting_Skill_Slot        = 4,
			ES_Skill_Slot_Selected         = 5,
			ES_Exiting_Coins_Menu          = 6,
			ES_COUNT                       = 7,
		}

		[SerializeField] private List<Character_Definition> m_customizable_characters;
		[SerializeField] private UI_Experience_Panel m_experience_panel;
		[SerializeField] private Text m_available_skill_points_label;

		[SerializeField] private UI_Slide_Panel m_party_slide_panel;

		/// <summary>
		/// Update slides out only the first m_party_count entries, so this array needs at least
		/// that many panels.
		/// </summary>
		[SerializeField] private UI_Slide_Panel[] m_party_member_slide_panels;
		[SerializeField] private UI_Slide_Panel m_diona_slide_panel;
		[SerializeField] private UI_Slide_Panel m_nephele_slide_panel;
		[SerializeField] private UI_Slide_Panel m_brasidas_slide_panel;
		[SerializeField] private UI_Slide_Panel m_scylax_slide_panel;

		[SerializeField] private UI_Skill_Slot_Menu m_slots_menu;
		[SerializeField] private UI_Slide_Panel m_slots_menu_slide_panel;

		[SerializeField] private UI_Skill_Coin_Menu m_coins_menu;
		[SerializeField] private UI_Slide_Panel m_coins_menu_slide_panel;

		[SerializeField] private Image[] m_portraits;
		[SerializeField] private UI_Slide_Panel[] m_portrait_slide_panels;
		[SerializeField] private Sprite[] m_character_sprites;

		/// <summary>
		/// Diona always counts as one, and toggle_visible adds up to three more, giving 1 to 4.
		/// </summary>
		private int m_party_count;
		private string[] m_character_names;
		private int m_selected_character_index;
		private E_State m_state;

		private delegate void on_event();
		/// <summary>
		/// Set by select_slot. Update runs it once, after the slot menu has hidden and the coin
		/// menu is settled and hidden, then clears it.
		/// </summary>
		private on_event on_slot_revealed;
		/// <summary>
		/// Tracks the requested visibility apart from m_state, so toggle_visible alternates between
		/// opening and closing whatever the animations are doing.
		/// </summary>
		private bool m_desired_visible;

		//----------------------------------------------------------------------------------
		public bool is_visible() {
			// True as soon as toggle_visible opens the menu, and false at once on close even while
			// the panels are still sliding in.
			return m_state > E_State.ES_INVALID;
		}

		//----------------------------------------------------------------------------------
		public bool is_animating() {
			// Checks only the party panel; member, slot and coin panels may still be moving when
			// this returns false.
			return !m_party_slide_panel.is_finished_sliding();
		}

		//----------------------------------------------------------------------------------
		public void toggle_visible() {
			m_desired_visible = !m_desired_visible;
			if (m_desired_visible) {
				// -1 marks that no character is chosen yet; Update selects Diona once member panel
				// 0 has finished sliding out.
				m_selected_character_index = -1;
				m_party_count = 1;
				// Example: with Nephele and Scylax in the party but not Brasidas, the count ends
				// at 3, so Update slides out member panels 0 to 2.
				N_detail_manager.detail_manager detail_man = N_dialogue_resolution.dialogue_resolution_system.GS().get_detail_manager();
				if (detail_man.is_Nephele_in_party()) {
					m_party_count++;
				}
				if (detail_man.is_Brasidas_in_party()) {
					m_party_count++;
				}
				if (detail_man.is_Scylax_in_party()) {
					m_party_count++;
				}
				
				m_experience_panel.initialize(N_combat_path.UI_Battle_Menu.E_Menu_Type.EMT_INVALID);

				update_unlock_count();
				m_party_slide_panel.slide_out();
				m_state = E_State.ES_Party_Panel_Sliding_Out;
			} else {
				// Closing slides the party, slot, coin and both portrait panels in together and
				// drops to ES_INVALID, where no Update branch applies.
				m_party_slide_panel.slide_in();
				m_slots_menu_slide_panel.slide_in();
				m_coins_menu_slide_panel.slide_in();

				m_portrait_slide_panels[0].slide_in();
				m_portrait_slide_panels[1].slide_in();

				m_state = E_State.ES_INVALID;
			}
		}

		//----------------------------------------------------------------------------------
		public void select_diona() {
			// Unlike the other selectors, Diona can also be chosen during
			// ES_Party_Members_Sliding_Out, which is how Update makes her the default.
			if (m_state == E_State.ES_Party_Members_Sliding_Out ||
				m_state >= E_State.ES_Party_Member_Selected) {
				// Choosing the character whose panel is already revealed does nothing.
				if (!m_diona_slide_panel.is_revealed()) {
					m_nephele_slide_panel.slide_in();
					m_brasidas_slide_panel.slide_in();
					m_scylax_slide_panel.slide_in();
					m_diona_slide_panel.slide_out();

					// hide skills / coins menus
					m_slots_menu.hide();
					m_coins_menu.hide();

					m_selected_character_index = 0;
					show_portrait(m_selected_character_index);

					// This state makes Update show the chosen character's slot menu once the slot
					// panel has finished hiding.
					m_state = E_State.ES_Selecting_Party_Member;
				}
			}
		}

		//----------------------------------------------------------------------------------
		public void select_nephele() {
			// Accepted only in ES_Party_Member_Selected or a later state, so clicks during the
			// opening animation are ignored.
			if (m_state >= E_State.ES_Party_Member_Selected) {
				if (!m_nephele_slide_panel.is_revealed()) {
					m_diona_slide_panel.slide_in();
					m_brasidas_slide_panel.slide_in();
					m_scylax_slide_panel.slide_in();
					m_nephele_slide_panel.slide_out();

					// hide skills / coins menus
					m_slots_menu.hide();
					m_coins_menu.hide();

					m_selected_character_index = 1;
					show_portrait(m_selected_character_index);

					m_state = E_State.ES_Selecting_Party_Member;
				}
			}
		}

		//----------------------------------------------------------------------------------
		public void select_brasidas() {
			if (m_state >= E_State.ES_Party_Member_Selected) {
				if (!m_brasidas_slide_panel.is_revealed()) {
					m_diona_slide_panel.slide_in();
					m_nephele_slide_panel.slide_in();
					m_scylax_slide_panel.slide_in();
					m_brasidas_slide_panel.slide_out();

					// hide skills / coins menus
					m_slots_menu.hide();
					m_coins_menu.hide();

					m_selected_character_index = 2;
					show_portrait(m_selected_character_index);

					m_state = E_State.ES_Selecting_Party_Member;
				}
			}
		}

		//----------------------------------------------------------------------------------
		public void select_scylax() {
			if (m_state >= E_State.ES_Party_Member_Selected) {
				if (!m_scylax_slide_panel.is_revealed()) {
					m_diona_slide_panel.slide_in();
					m_nephele_slide_panel.slide_in();
					m_brasidas_slide_panel.slide_in();
					m_scylax_slide_panel.slide_out();

					// hide skills / coins menus
					m_slots_menu.hide();
					m_coins_menu.hide();

					m_selected_character_index = 3;
					show_portrait(m_selected_character_index);

					m_state = E_State.ES_Selecting_Party_Member;
				}
			}
		}

		//----------------------------------------------------------------------------------
		public void select_slot(int slot_index) {
			// Accepted only while a character's slots are shown. The closure captures slot_index
			// now, but reads m_selected_character_index when Update runs it.
			if (m_state == E_State.ES_Party_Member_Selected) {
				m_slots_menu.hide();

				on_slot_revealed = () => {
					m_coins_menu.show(m_customizable_characters[m_selected_character_index], slot_index);
				};

				m_state = E_State.ES_Selecting_Skill_Slot;
			}
		}

		//----------------------------------------------------------------------------------
		public void exit_coin_menu() {
			// Has no state check. Update waits for the coin panel to hide, then returns to
			// ES_Selecting_Party_Member, which brings the slot menu back.
			m_coins_menu.hide();
			m_state = E_State.ES_Exiting_Coins_Menu;
		}

		//----------------------------------------------------------------------------------
		public void close_skill_menu() {
			// Fires only when neither the battle menu nor the party panel is mid-animation; a call
			// made otherwise is ignored, not queued.
			if (!Combat_Path_UI.GS().is_battle_menu_animating()) {
				if (m_party_slide_panel.is_finished_sliding()) {
					// Back to Social Hub
					Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.EXIT_CUSTOMIZATION_UI), null);
				}
			}
		}

		//----------------------------------------------------------------------------------
		public void update_unlock_count() {
			// Adding the number to string.Empty turns it into its decimal text.
			string unlock_string = string.Empty + N_player_progress_data.Player_Progress_Data.get_active().get_combat_ability_unlocks_available();
			m_available_skill_points_label.text = unlock_string;
		}

		//----------------------------------------------------------------------------------
		private void Awake() {
			m_state = E_State.ES_INVALID;

			// Names are cached in the order of m_customizable_characters, so index i means the
			// same character in both.
			m_character_names = new string[m_customizable_characters.Count];
			for (int i = 0; i < m_customizable_characters.Count; ++i) {
				m_character_names[i] = m_customizable_characters[i].get_name();
			}
		}

		//----------------------------------------------------------------------------------
		private void Update() {
			// Every transition waits until the party panel has finished sliding.
			if (m_party_slide_panel.is_finished_sliding()) {
				if (m_state == E_State.ES_Party_Panel_Sliding_Out) {
					for (int i = 0; i < m_party_count; ++i) {
						m_party_member_slide_panels[i].slide_out();
					}
					m_state = E_State.ES_Party_Members_Sliding_Out;
				} else if (m_state == E_State.ES_Party_Members_Sliding_Out) {
					// Only member panel 0 is checked before Diona is selected.
					if (m_party_member_slide_panels[0].is_finished_sliding()) {
						// select Diona
						select_diona();
					}
				} else if (m_state == E_State.ES_Selecting_Party_Member) {
					if (m_slots_menu_slide_panel.is_finished_sliding()) {
						// The slot menu is shown only after it has fully hidden. Once it is
						// settled and revealed, the character counts as selected.
						if (!m_slots_menu_slide_panel.is_revealed()) {
							m_slots_menu.show(m_customizable_characters[m_selected_character_index]);
						} else {
							// skill slots revealed
							m_state = E_State.ES_Party_Member_Selected;
						}
					}
				} else if (m_state == E_State.ES_Selecting_Skill_Slot) {
					// Both panels must be settled, so the coin menu opens only after the slot menu
					// has hidden.
					if (m_slots_menu_slide_panel.is_finished_sliding() && m_coins_menu_slide_panel.is_finished_sliding()) {
						if (!m_coins_menu_slide_panel.is_revealed()) {
							if (on_slot_revealed != null) {
								on_slot_revealed();
								// Cleared so the coin menu is shown once per slot selection rather
								// than every frame.
								on_slot_revealed = null;
							}
						} else {
							m_state = E_State.ES_Skill_Slot_Selected;
						}
					}
				} else if (m_state == E_State.ES_Exiting_Coins_Menu) {
					if (m_coins_menu_slide_panel.is_finished_sliding()) {
						if (!m_coins_menu_slide_panel.is_revealed()) {
							// Going back to member selection makes that branch show the slot menu
							// again for the same character.
							m_state = E_State.ES_Selecting_Party_Member;
						}
					}
				}
			}
		}
		
		//----------------------------------------------------------------------------------
		private void show_portrait(int character_index) {
			// If portrait panel 0 is settled and hidden, it gets the new sprite and slides out
			// while panel 1 slides in; otherwise the two swap roles. The animation ids are set
			// before slide_out so the reveal uses the chosen character's clips. An index outside 0
			// to 3 keeps the panel's previous ids.
			UI_Slide_Panel panel_to_slide_in = null;
			UI_Slide_Panel panel_to_slide_out = null;
			Image portrait_to_change = null;

			if (m_portrait_slide_panels[0].is_finished_sliding() && !m_portrait_slide_panels[0].is_revealed()) {
				panel_to_slide_in = m_portrait_slide_panels[1];
				panel_to_slide_out = m_portrait_slide_panels[0];
				portrait_to_change = m_portraits[0];
			} else {
				panel_to_slide_in = m_portrait_slide_panels[0];
				panel_to_slide_out = m_portrait_slide_panels[1];
				portrait_to_change = m_portraits[1];
			}

			panel_to_slide_in.slide_in();

			switch (character_index) {
			case 0:
				panel_to_slide_out.set_animation_ids(C_DIONA_PORTRAIT_SLIDE_IN_ID, C_DIONA_PORTRAIT_SLIDE_OUT_ID);
				break;
			case 1:
				panel_to_slide_out.set_animation_ids(C_NEPHELE_PORTRAIT_SLIDE_IN_ID, C_NEPHELE_PORTRAIT_SLIDE_OUT_ID);
				break;
			case 2:
				panel_to_slide_out.set_animation_ids(C_BRASIDAS_PORTRAIT_SLIDE_IN_ID, C_BRASIDAS_PORTRAIT_SLIDE_OUT_ID);
				break;
			case 3:
				panel_to_slide_out.set_animation_ids(C_SCYLAX_PORTRAIT_SLIDE_IN_ID, C_SCYLAX_PORTRAIT_SLIDE_OUT_ID);
				break;
			}

			// character_index also indexes m_character_sprites, so that array must be in the same
			// character order.
			portrait_to_change.sprite = m_character_sprites[character_index];
			panel_to_slide_out.slide_out();
		}
	}
}
