/*
 * One save-slot entry on the title screen, showing either an empty new-game look or the saved
 * party level and last save time for its fixed m_profile_index. initialize() switches between the
 * two looks and records whether the slot has data, which on_delete() checks before asking the
 * confirmation dialogue to erase it. Selecting the slot sends a profile-selected event carrying
 * the slot index to the game state machine, whether or not data exists.
 */
using N_application;
using N_player_progress_data;
using UnityEngine;
using UnityEngine.UI;

namespace N_game
{
	public class UI_Profile_Slot : MonoBehaviour
	{
		//--------------------------------------------------------------
		private const string C_EMPTY_SLOT_LABEL_ID = "new_game";
		private const string C_LOAD_BUTTON_ID = "load";
		private const string C_START_BUTTON_ID = "start";
		private const string C_BACKUP_SAVE_LABEL_ID = "backup_save_label";
		
		//--------------------------------------------------------------
		[SerializeField] private int m_profile_index;
		[SerializeField] private GameObject m_wreath_labels;
		[SerializeField] private Text m_party_label;
		[SerializeField] private Text m_label;
		[SerializeField] private Text m_select_button_label;
		[SerializeField] private UI_Confirmation_Dialogue m_confirmation_dialogue;

		private bool m_has_data;
		
		//--------------------------------------------------------------
		public void on_select()
		{
			Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.PROFILE_SELECTED),
											 m_profile_index);
		}
		
		public void on_delete()
		{
			if (m_has_data)
			{
				// The delete runs only if the dialogue invokes the confirm action. After erasing,
				// the slot redraws itself as empty.
				m_confirmation_dialogue.set_confirm_action(new UI_Confirmation_Dialogue.confirm_action(delete_profile_data));
				m_confirmation_dialogue.toggle_visible();
			}
		}
		
		private void delete_profile_data()
		{
			Game_Storage.erase_profile_data("" + m_profile_index);
			initialize(null);
		}
		
		//--------------------------------------------------------------
		public void initialize(Playthrough_Persistent_Storage_Container container)
		{
			string data_table = String_Table_Constants.get_table_id(E_String_Table.EST_UI);
			
			if (container == null)
			{
				m_wreath_labels.SetActive(false);
				m_label.text = String_Table.look_up(data_table, C_EMPTY_SLOT_LABEL_ID);
				Color c = m_label.color;
				// Empty slots show their label at half opacity; the data branch restores full
				// opacity because the same slot can switch between states.
				c.a = 0.5f;
				m_label.color = c;
				m_select_button_label.text = String_Table.look_up(data_table, C_START_BUTTON_ID);
				m_has_data = false;
			}
			else
			{
				m_party_label.text = "" + Player_Progress_Data.get_party_level(container.get_ability_points());
				m_wreath_labels.SetActive(true);
				
				System.DateTime raw_time_of_last_save = container.get_time_of_last_save();
				
				// A save time equal to DateTime.MinValue means no time was recorded, so the backup
				// label followed by the slot index is shown instead; index 2 gives the label
				// followed by "2". Recorded times are converted to local time before formatting.
				if (raw_time_of_last_save != System.DateTime.MinValue)
				{
					System.DateTime time_of_last_save = raw_time_of_last_save.ToLocalTime();
					m_label.text = time_of_last_save.ToShortDateString() + "  " + time_of_last_save.ToShortTimeString();
				}
				else
				{
					m_label.text = String_Table.look_up(data_table, C_BACKUP_SAVE_LABEL_ID) + m_profile_index;
				}
				
				Color c = m_label.color;
				c.a = 1.0f;
				m_label.color = c;
				m_select_button_label.text = String_Table.look_up(data_table, C_LOAD_BUTTON_ID);
				m_has_data = true;
			}
		}
	}//End of class UI_Profile_Slot
}//End of namespace N_game
