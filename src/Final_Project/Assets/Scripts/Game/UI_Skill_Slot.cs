/*
 * Shows one skill slot. With an ability it shows the ability's sprite and title in the default
 * colour. When empty it shows the empty coin sprite and colour, with a label from the UI string
 * table.
 */
using UnityEngine;
using UnityEngine.UI;
using N_combat_path;

namespace N_game {

	//--------------------------------------------------------------------------------------
	public class UI_Skill_Slot : MonoBehaviour {
		private const string C_EMPTY_SLOT_STRING_ID = "empty_slot";
		private const string C_EMPTY_SLOT_HUMAN_STRING_ID = "empty_slot_human";
		private const string C_EMPTY_SLOT_BEAR_STRING_ID = "empty_slot_bear";

		[SerializeField] private Image m_coin;
		[SerializeField] private Text m_label;
		[SerializeField] private Color m_default_color;
		[SerializeField] private Color m_empty_color;
		[SerializeField] private Sprite m_empty_coin_sprite;
		/// <summary>
		/// Set per slot in the inspector; used only to choose Diona's empty label.
		/// </summary>
		[SerializeField] private int m_slot_index;

		//----------------------------------------------------------------------------------
		public void set_ability(Ability_Info ability, bool is_diona) {
			// Example: for Diona, slot index 1 gets the human empty label and index 2 or above the
			// bear label; other characters get the generic empty label.
			string table_id = String_Table_Constants.get_table_id(E_String_Table.EST_UI);
			if (ability == null) {
				m_coin.sprite = m_empty_coin_sprite;
				m_label.color = m_empty_color;
				if (is_diona) {
					if (m_slot_index < 2) {
						m_label.text = N_application.String_Table.look_up(table_id, C_EMPTY_SLOT_HUMAN_STRING_ID);
					} else {
						m_label.text = N_application.String_Table.look_up(table_id, C_EMPTY_SLOT_BEAR_STRING_ID);
					}
				} else {
					m_label.text = N_application.String_Table.look_up(table_id, C_EMPTY_SLOT_STRING_ID);
				}
			} else {
				// When an ability is given, is_diona plays no part.
				m_coin.sprite = ability.get_sprite(null);
				m_label.color = m_default_color;
				m_label.text = ability.get_ability_title(null);
			} 
		}
	}
}
