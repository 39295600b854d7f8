/*
 * Fills the skill slot panel for one character and slides it out or back in. show reads the
 * character's optional ability ids from the active player progress data and matches each against
 * the character's custom ability options. Each match fills the slot at the same position. When the
 * character is Diona, show uses Diona-specific animations.
 */
using UnityEngine;
using N_combat_path;

namespace N_game {

	//--------------------------------------------------------------------------------------
	public class UI_Skill_Slot_Menu : MonoBehaviour {
		private const string C_DEFAULT_SLIDE_OUT_ANIM_ID = "slots_menu_slide_out";
		private const string C_DEFAULT_SLIDE_IN_ANIM_ID = "slots_menu_slide_in";

		private const string C_DIONA_SLIDE_OUT_ANIM_ID = "slots_menu_diona_slide_out";
		private const string C_DIONA_SLIDE_IN_ANIM_ID = "slots_menu_diona_slide_in";

		[SerializeField] private UI_Slide_Panel m_slide_panel;
		[SerializeField] private UI_Skill_Slot[] m_skill_slots;

		//-----------------------------------------------------------
		public void show(Character_Definition definition) {
			// Ignored unless the panel is hidden and settled, so calls while it is sliding or
			// already shown do nothing.
			if (!m_slide_panel.is_revealed() &&
				m_slide_panel.is_finished_sliding()) {
				string character_name = definition.get_name();
				bool is_diona = false;
				// An exact, case-sensitive match on the definition's name.
				if (character_name.Equals("Diona")) {
					is_diona = true;
				}

				string[] optional_abilities = N_player_progress_data.Player_Progress_Data.get_active().get_optional_abilities_for_character(character_name);

				// Position i in the progress data drives slot i, so m_skill_slots needs at least
				// as many entries as there are optional ability ids.
				for (int i = 0; i < optional_abilities.Length; ++i) {
					if (!string.IsNullOrEmpty(optional_abilities[i])) {
						foreach (Character_Definition.Custom_Ability_Option custom_option in definition.get_custom_ability_options()) {
							// Every matching option is applied; if no option's id matches, the
							// slot keeps what it showed before.
							if (custom_option.get_ability_info().get_id().Equals(optional_abilities[i])) {
								m_skill_slots[i].set_ability(custom_option.get_ability_info(), false);
							}
						}
					} else {
						// Empty ids show an empty slot, with Diona's human or bear labels when the
						// character is Diona.
						m_skill_slots[i].set_ability(null, is_diona);
					}
				}

				if (is_diona) {
					// The animation ids are set before slide_out so the reveal uses the matching
					// clip.
					m_slide_panel.set_animation_ids(C_DIONA_SLIDE_IN_ANIM_ID, C_DIONA_SLIDE_OUT_ANIM_ID);
				} else {
					m_slide_panel.set_animation_ids(C_DEFAULT_SLIDE_IN_ANIM_ID, C_DEFAULT_SLIDE_OUT_ANIM_ID);
				}

				m_slide_panel.slide_out();
			}
		}

		//-----------------------------------------------------------
		public void hide() {
			// Only a fully revealed, settled panel slides in; calls made while it is sliding are
			// ignored.
			if (m_slide_panel.is_revealed() &&
				m_slide_panel.is_finished_sliding()) {
				m_slide_panel.slide_in();
			}
		}
	}
}
