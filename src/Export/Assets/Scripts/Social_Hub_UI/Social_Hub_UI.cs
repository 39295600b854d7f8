/*
 * Runs the social hub screen through one registered instance, which callers fetch with GS. init
 * creates the conversation and tutorial overlays, collects the scene's Clickable_Regions, reloads
 * the tutorial system with general and then specific tutorials, and initializes the story map. The
 * settings, story and party buttons all go through request_menu_state. That method keeps at most
 * one of those menus open and sets a shared blocker to match the visibility of the menu it toggled
 * last, so pressing the blocker closes the open menu. Other public methods show or hide the hub
 * buttons and regions, activate speaker regions, show tutorial slides and set the two fade
 * triggers.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using N_application;
using N_detail_manager;

namespace N_social_hub_ui {
	using N_game;

	//-----------------------------------------------------
	public class Social_Hub_UI : MonoBehaviour {
		/// <summary>
		/// Trigger names for m_fade_animator; they must match the trigger parameters in its
		/// controller or the fade will not play.
		/// </summary>
		private const string C_FADE_TO_BLACK = "FADE_TO_BLACK";
		private const string C_FADE_FROM_BLACK = "FADE_FROM_BLACK";

		/// <summary>
		/// Records which hub menu is open; EMS_None means none is. request_menu_state closes the
		/// current menu before it opens another, so at most one is open.
		/// </summary>
		private enum E_Menu_State {
			EMS_None,
			EMS_Settings,
			EMS_Story,
			EMS_Party,
		}

		/// <summary>
		/// Set by the first Awake to run and returned by GS, so it is null until then.
		/// </summary>
		private static Social_Hub_UI m_self_reference;

		[SerializeField] private GameObject m_conversation_ui_prefab;
		[SerializeField] private Transform m_conversation_ui_anchor;
		[SerializeField] private UI_Tutorial_Slide m_tutorial_slide_prefab;
		[SerializeField] private Transform m_tutorial_slide_anchor;
		private UI_Tutorial_Slide m_tutorial_ui_instance;
		private GameObject m_party_ui_instance;
		[SerializeField] private List<Tutorial_Info> m_general_tutorials;
		[SerializeField] private List<Tutorial_Info> m_specific_tutorials;
		[SerializeField] private List<Button_State_Machine> m_buttons;
		/// <summary>
		/// Filled once in init, so regions created later are not in the list. It is null before
		/// init runs, so the speaker and hide methods need init to have run first.
		/// </summary>
		private List<Clickable_Region> m_clickable_regions;
		[SerializeField] private UI_Story_Map m_story_map;
		[SerializeField] private GameObject m_story_map_button_highlight;
		[SerializeField] private UI_Skill_Menu m_customization_ui;
		[SerializeField] private UI_Settings_Menu m_settings_menu;

		/// <summary>
		/// After each menu toggle it is active exactly when the menu just toggled is visible; its
		/// press handler closes the open menu.
		/// </summary>
		[SerializeField] private GameObject m_blocker;
		
		private E_Menu_State m_menu_state;
		[SerializeField] private Animator m_fade_animator;

		//-----------------------------------------------------
		public static Social_Hub_UI GS() {
			return m_self_reference;
		}

		//-----------------------------------------------------
		public void Awake() {
			// A later instance destroys only this component, not its GameObject, so GS keeps
			// returning the first instance.
			if (m_self_reference != null) {
				DestroyImmediate(this);
				return;
			}
			m_self_reference = this;
		}

		//-----------------------------------------------------
		public void init() {
			// Passing false to SetParent makes the overlay take the anchor's local layout instead
			// of keeping its world position.
			GameObject conversation_ui_go = Instantiate(m_conversation_ui_prefab, Vector3.zero, Quaternion.identity) as GameObject;
			conversation_ui_go.transform.SetParent(m_conversation_ui_anchor, false);

			m_tutorial_ui_instance = Instantiate(m_tutorial_slide_prefab, Vector3.zero, Quaternion.identity) as UI_Tutorial_Slide;
			m_tutorial_ui_instance.transform.SetParent(m_tutorial_slide_anchor, false);

			// FindObjectsOfType finds only the active, loaded regions at this moment.
			Clickable_Region[] clickable_regions = FindObjectsOfType(typeof(Clickable_Region)) as Clickable_Region[];
			m_clickable_regions = new List<Clickable_Region>(clickable_regions);
			
			// The reset comes first so tutorials loaded earlier do not add to these; general
			// tutorials are loaded before specific ones.
			Tutorial_System.GS().reset();
			foreach (Tutorial_Info tutorial_info in m_general_tutorials) {
				Tutorial_System.GS().load_tutorial_info(tutorial_info);
			}
			foreach (Tutorial_Info tutorial_info in m_specific_tutorials) {
				Tutorial_System.GS().load_tutorial_info(tutorial_info);
			}

			m_story_map.initialize();
		}

		//-----------------------------------------------------
		public void show_tutorial_slide(Tutorial_Slide next_slide, bool is_final_slide = false) {
			m_tutorial_ui_instance.set_slide(next_slide, is_final_slide);
		}

		//------------------------------------------------------
		public void activate_speaker_button(int speaker_name_hash) {
			set_speaker_button_active(speaker_name_hash, true);
		}

		//-----------------------------------------------------
		public void deactivate_speaker_button(int speaker_name_hash) {
			set_speaker_button_active(speaker_name_hash, false);
		}

		//-----------------------------------------------------
		private void set_speaker_button_active(int speaker_name_hash, bool value) {
			// A region matches when the hash of its name equals the argument, so callers must hash
			// the same name with string.GetHashCode in the same run. Only the first match is
			// changed.
			foreach (Clickable_Region clickable_region in m_clickable_regions) {
				if (clickable_region.get_name().GetHashCode() == speaker_name_hash) {
					if (value) {
						clickable_region.activate();
					} else {
						clickable_region.deactivate();
					}
					break;
				}
			}
		}

		//-----------------------------------------------------
		public void start_fade_to_black() {
			m_fade_animator.SetTrigger(C_FADE_TO_BLACK);
		}

		//-----------------------------------------------------
		public void start_fade_from_black() {
			m_fade_animator.SetTrigger(C_FADE_FROM_BLACK);
		}

		//-----------------------------------------------------
		public void hide_buttons(bool is_hidden) {
			// Hiding always proceeds, but unhiding is skipped while the tutorial system still has
			// tutorials to process, so hide_buttons(false) with a tutorial pending leaves
			// everything hidden.
			if (is_hidden || !Tutorial_System.GS().has_tutorials_to_process()) {
				
				foreach (Button_State_Machine bsm in m_buttons) {
					// Null entries in the serialized button list are skipped.
					if (bsm != null) {
						if (is_hidden) {
							bsm.hide_button();
						} else {
							// The button's GameObject is reactivated before unhiding, so a button
							// that was deactivated is shown again as well.
							bsm.gameObject.SetActive(true);
							bsm.unhide_button();
						}
					}
				}
				
				foreach (Clickable_Region region in m_clickable_regions) {
					if (is_hidden) {
						region.hide();
					} else {
						region.unhide();
					}
				}
			}
		}

		//-----------------------------------------------------
		public void highlight_story_map_button() {
			m_story_map_button_highlight.SetActive(true);
		}

		//-----------------------------------------------------
		// UI BUTTONS
		//-----------------------------------------------------
		private void toggle_settings_ui() {
			// Each toggle flips its menu and then sets the blocker from that menu's new
			// visibility, so when menus are switched the blocker ends up matching the one that was
			// opened.
			m_settings_menu.toggle_visible();
			m_blocker.SetActive(m_settings_menu.is_visible());
		}

		//-----------------------------------------------------
		private void toggle_story_ui() {
			m_story_map.toggle_visible();
			m_blocker.SetActive(m_story_map.is_visible());
		}

		//-----------------------------------------------------
		private void toggle_party_ui() {
			m_customization_ui.toggle_visible();
			m_blocker.SetActive(m_customization_ui.is_visible());
		}

		//-------------------------------------------------------------------------------------------
		private void request_menu_state(E_Menu_State new_state) {
			// The whole request is ignored while the party customization panel is sliding. Trace:
			// with Story open, requesting Party toggles Story shut, toggles Party open and records
			// Party. Requesting Party again skips the first switch, toggles Party shut and records
			// None.
			if (!m_customization_ui.is_animating()) {
				if (m_menu_state != E_Menu_State.EMS_None) {
					if (new_state != m_menu_state) {
						switch (m_menu_state) {
						case E_Menu_State.EMS_Settings: toggle_settings_ui(); break;
						case E_Menu_State.EMS_Story:    toggle_story_ui();    break;
						case E_Menu_State.EMS_Party:    toggle_party_ui();    break;
						}
					}
				}

				switch (new_state) {
				case E_Menu_State.EMS_Settings: toggle_settings_ui(); break;
				case E_Menu_State.EMS_Story:    toggle_story_ui();    break;
				case E_Menu_State.EMS_Party:    toggle_party_ui();    break;
				}

				// When the request equals the current state, the second switch has just closed
				// that menu, so nothing is left open.
				if (new_state == m_menu_state) {
					m_menu_state = E_Menu_State.EMS_None;
				} else {
					m_menu_state = new_state;
				}
			}
		}

		//-------------------------------------------------------------------------------------------
		public void on_settings_button_pressed() {
			request_menu_state(E_Menu_State.EMS_Settings);
		}

		//-------------------------------------------------------------------------------------------
		public void on_story_button_pressed() {
			request_menu_state(E_Menu_State.EMS_Story);
		}
		
		//-------------------------------------------------------------------------------------------
		public void on_party_button_pressed() {
			request_menu_state(E_Menu_State.EMS_Party);
		}

		//-------------------------------------------------------------------------------------------
		public void on_blocker_pressed() {
			// Passing the current state closes the open menu through the same-state rule; with
			// nothing open this changes nothing.
			request_menu_state(m_menu_state);
		}
	}
}
