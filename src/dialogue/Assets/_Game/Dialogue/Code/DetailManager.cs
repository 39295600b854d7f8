/*
 * Holds a list of dialogue details, each pairing an attribute id with an int value and a temporary
 * flag, and applies the details a dialogue line carries. String-keyed setters resolve names
 * through the Criteria_System singleton and lead into a private upsert, while the copy paths
 * append without looking for an existing entry. set_details_and_execute_detail_commands walks
 * another manager's list in order. Details whose name checksum matches a command attribute trigger
 * calls into game singletons and are not stored, and every other detail is upserted here. Queries
 * scan linearly and take the first match, and remove_temporary_details drops flagged entries and
 * then fires a game-state event.
 */
using N_criteria_shared;
using N_criteria_system;
using N_dialogue;
using N_game;
using N_player_progress_data;
using N_social_hub;
using N_social_hub_ui;

using System.Collections.Generic;
using UnityEngine;

namespace N_detail_manager
{
	public class detail_manager
	{
		/// <summary>
		/// Not keyed by id: lookups scan from the front and return the first entry whose id
		/// matches, so an id appended twice through copy_detail hides its later copy.
		/// </summary>
		private List<detail> m_details;

		#region Constructors
		public detail_manager()
		{
			m_details = new List<detail>();
		}

		/// <summary>
		/// Builds a separate list holding a new detail constructed from each source detail, in the
		/// same order, so adding or removing entries in one manager does not change the other's
		/// list.
		/// </summary>
		public detail_manager( detail_manager other_detail_manager )
		{
			m_details = new List<detail>();

			foreach(detail d in other_detail_manager.m_details)
			{
				m_details.Add( new detail( d ) );
			}
		}
		#endregion

		#region Private functions
		/// <summary>
		/// Only constructs the detail; callers append it to m_details themselves.
		/// </summary>
		private detail add_detail( attribute_id id )
		{
			return new detail( id );
		}

		private bool detail_set( attribute_id id )
		{
			for( uint index = 0; index < m_details.Count; index++ )
			{
				if( m_details[ (int)index ].get_attribute_id() == id )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Linear scan returning the first detail whose id matches, or null when none does; callers
		/// treat null as not set.
		/// </summary>
		private detail find_detail( attribute_id id )
		{
			for( uint index = 0; index < m_details.Count; index++ )
			{
				if( m_details[ (int)index ].get_attribute_id() == id )
				{
					return m_details[ (int)index ];
				}
			}

			return null;
		}

		/// <summary>
		/// Upsert: an existing entry is updated in place, otherwise a new one is appended, so ids
		/// stay unique through this path. Value and temporary flag are both overwritten, so
		/// re-setting a temporary detail as permanent keeps it through remove_temporary_details.
		/// </summary>
		private void set_detail( attribute_id id, int attribute_value, bool temporary )
		{
			detail d = find_detail( id );

			if( d == null )
			{
				d = add_detail( id );
				m_details.Add( d );
			}

			d.set_value( attribute_value );
			d.set_temporary( temporary );
		}

		/// <summary>
		/// Appends unconditionally, unlike set_detail; two calls with the same id leave two
		/// entries, and find_detail sees only the first.
		/// </summary>
		private void copy_detail( attribute_id id, int attribute_value, bool temporary )
		{
			detail d = add_detail( id );
			d.set_value( attribute_value );
			d.set_temporary( temporary );

			m_details.Add( d );
		}
		#endregion Private functions
		
		#region party 
		
		/// <summary>
		/// Null means the party flag was never set, which counts as not in party; otherwise the
		/// stored value must equal the hash code of the string held in C_Detail_Value.TRUE.
		/// </summary>
		private bool is_in_party( detail party_member_detail )
		{
			if( party_member_detail == null )
				return false;
			
			if( party_member_detail.get_value() == C_Detail_Value.TRUE.GetHashCode() )
				return true;
			
			return false;
		}
		
		#endregion party
		
		#region public functions
		/// <summary>
		/// Returns the live internal list, not a copy, so callers that add or remove entries change
		/// this manager directly.
		/// </summary>
		public List<detail> get_details()
		{
			return m_details;
		}

		/// <summary>
		/// Resolves the name to an id through Criteria_System and upserts the raw int value.
		/// </summary>
		public void set_detail( string attribute_name, int int_value, bool temporary)
		{
			set_detail( Criteria_System.GS().get_attribute_id( attribute_name ), int_value, temporary );
		}

		/// <summary>
		/// Value and temporary flag both arrive as text; the value is turned into an int by
		/// Criteria_System.convert_attribute_string_to_data.
		/// </summary>
		public void set_detail( string attribute_name, string custom_value, string temporary )
		{
			attribute_id a_id = Criteria_System.GS().get_attribute_id( attribute_name );
			int attribute_value = Criteria_System.convert_attribute_string_to_data( custom_value );

			bool is_temp = false;
			// Matches "true" or "false" ignoring case; any other text, including null, which
			// string.Compare orders before any string rather than throwing, logs an error, and the
			// detail is still set with is_temp left false.
			if( string.Compare( temporary, "true", true ) == 0 )
			{
				is_temp = true;
			}
			else if( string.Compare( temporary, "false", true ) == 0 )
			{
				is_temp = false;
			}
			else
			{
				Debug.LogError( "Invalid value for \"temporary\" when setting a detail using strings" );
			}

			set_detail( a_id, attribute_value, is_temp );
		}
		
		/// <summary>
		/// Builds an id from the checksum alone, leaving every other attribute_id field at its
		/// default, for callers that already hold the hashed name.
		/// </summary>
		public void set_detail( int attribute_name_checksum, int value, bool temporary )
		{
			attribute_id id = new attribute_id();
			id.name_checksum = attribute_name_checksum;

			set_detail( id, value, temporary );
		}
		
		/// <summary>
		/// Only the three named companions are handled and any other name is ignored. The in-party
		/// check comes first, so the join tutorial plays only when the flag is not already true.
		/// </summary>
		public void add_to_party( string character_name )
		{
			if( character_name == C_Detail_Value.PARTY_MEMBER_NAME_NEPHELE )
			{
				if( is_Nephele_in_party() == false )
				{
					Tutorial_System.GS().play_tutorial( "Nephele joined party" );
					// Goes through the string overload: the value text "true" is converted by
					// Criteria_System, and the temporary text "false" makes the flag permanent, so
					// it survives remove_temporary_details.
					set_detail( C_Detail_Attribute.NEPHELE_IN_PARTY, C_Detail_Value.TRUE, C_Detail_Value.FALSE );
				}
			}
			else if( character_name == C_Detail_Value.PARTY_MEMBER_NAME_BRASIDAS )
			{
				if( is_Brasidas_in_party() == false )
				{
					Tutorial_System.GS().play_tutorial( "Brasidas joined party" );
					set_detail( C_Detail_Attribute.BRASIDAS_IN_PARTY, C_Detail_Value.TRUE, C_Detail_Value.FALSE );
				}
			}
			else if( character_name == C_Detail_Value.PARTY_MEMBER_NAME_SCYLAX )
			{
				if( is_Scylax_in_party() == false )
				{
					Tutorial_System.GS().play_tutorial( "Scylax joined party" );
					set_detail( C_Detail_Attribute.SCYLAX_IN_PARTY, C_Detail_Value.TRUE, C_Detail_Value.FALSE );
				}
			}
		}

		/// <summary>
		/// Processes the other manager's details in list order, so commands run in the order they
		/// are listed and a later plain detail with the same id overwrites an earlier one. Commands
		/// are recognised by comparing name_checksum with the GetHashCode of the attribute-name
		/// string; they only cause side effects and are never stored here.
		/// </summary>
		public void set_details_and_execute_detail_commands( detail_manager other_detail_manager )
		{
			List<detail> new_details = other_detail_manager.get_details();
			foreach( detail d in new_details )
			{
				if( d.get_attribute_id().name_checksum == C_Detail_Attribute.UNLOCK_LEVEL.GetHashCode() )
				{
					Social_Hub.GS().unlock_path( d.get_value() );
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.LOCK_LEVEL.GetHashCode() )
				{
					Social_Hub.GS().lock_path( d.get_value() );
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.ACTIVATE_OBJECT.GetHashCode() )
				{
					Debug.LogWarning( "TODO(alex): Activate SH object " + d.get_value() );
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.DEACTIVATE_OBJECT.GetHashCode() )
				{
					Debug.LogWarning( "TODO(alex): Deactivate SH object " + d.get_value() );
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.ACTIVATE_SPEAKER.GetHashCode() )
				{
					// Speaker and fade commands are skipped silently when the Social_Hub_UI
					// singleton is null; the other singletons in this method are called without a
					// null check.
					if( Social_Hub_UI.GS() != null )
					{
						Social_Hub_UI.GS().activate_speaker_button( d.get_value() );
					}
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.DEACTIVATE_SPEAKER.GetHashCode() )
				{
					if( Social_Hub_UI.GS() != null )
					{
						Social_Hub_UI.GS().deactivate_speaker_button( d.get_value() );
					}
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.FADE_TO_COLOR.GetHashCode() )
				{
					if( Social_Hub_UI.GS() != null )
					{
						Social_Hub_UI.GS().start_fade_to_black();
					}
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.FADE_FROM_COLOR.GetHashCode() )
				{
					if( Social_Hub_UI.GS() != null )
					{
						Social_Hub_UI.GS().start_fade_from_black();
					}
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.FIRE_EVENT.GetHashCode() )
				{
					// Fire off event
					Event_Listener.event_dialogue_played event_data = new Event_Listener.event_dialogue_played();
					// The event carries only the detail's int value to Event_System listeners.
					event_data.detail_value = d.get_value();
					
					Event_System.GS().notify_dialogue_played( ref event_data );
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.HIDE_PORTRAIT.GetHashCode() )
				{
					// The side is matched against the hash codes of the "left" and "right"
					// strings; any other value does nothing.
					if( d.get_value() == C_Detail_Value.LEFT.GetHashCode() )
					{
						Conversation_UI_Controller.hide_portrait( E_Conversation_Position.ECP_left );
					}
					else if( d.get_value() == C_Detail_Value.RIGHT.GetHashCode() )
					{
						Conversation_UI_Controller.hide_portrait( E_Conversation_Position.ECP_right );
					}
					else
					{

					}
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.SHOW_TUTORIAL.GetHashCode() )
				{
					if( d.get_value() == C_Detail_Value.TUTORIAL_SOCIAL_HUB_INTRO.GetHashCode() )
					{
						Tutorial_System.GS().play_tutorial( "social hub introduction" );
					}
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.FORCE_CHARACTER_ALIGNMENT.GetHashCode() )
				{
					if( d.get_value() == C_Detail_Value.RIGHT.GetHashCode() )
					{
						Conversation_UI_Controller.override_character_position_to_right();
					}
					else if( d.get_value() == C_Detail_Value.LEFT.GetHashCode() )
					{
						Conversation_UI_Controller.override_character_position_to_left();
					}
					else
					{

					}
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.ADD_PARTY_MEMBER.GetHashCode() )
				{
					// Maps the hashed value back to the constant name, because add_to_party
					// chooses its branch by the name text.
					if( d.get_value() == C_Detail_Value.PARTY_MEMBER_NAME_NEPHELE.GetHashCode() )
					{
						add_to_party( C_Detail_Value.PARTY_MEMBER_NAME_NEPHELE );
					}
					else if( d.get_value() == C_Detail_Value.PARTY_MEMBER_NAME_BRASIDAS.GetHashCode() )
					{
						add_to_party( C_Detail_Value.PARTY_MEMBER_NAME_BRASIDAS );
					}
					else if( d.get_value() == C_Detail_Value.PARTY_MEMBER_NAME_SCYLAX.GetHashCode() )
					{
						add_to_party( C_Detail_Value.PARTY_MEMBER_NAME_SCYLAX );
					}
					else
					{
						
					}
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.ADD_ALLY.GetHashCode() )
				{
					// A value matching none of the ally names falls through without effect.
					if( d.get_value() == C_Detail_Value.ALLY_NAME_AGESILAUS.GetHashCode() )
					{
						Player_Progress_Data.get_active().add_ally( Player_Progress_Data.E_Ally.EA_Agesilaus);
					}
					else if( d.get_value() == C_Detail_Value.ALLY_NAME_JACKAL.GetHashCode() )
					{
						Player_Progress_Data.get_active().add_ally( Player_Progress_Data.E_Ally.EA_Jackal);
					}
					else if( d.get_value() == C_Detail_Value.ALLY_NAME_MAKARIOS.GetHashCode() )
					{
						Player_Progress_Data.get_active().add_ally( Player_Progress_Data.E_Ally.EA_Makarios);
					}
					else if( d.get_value() == C_Detail_Value.ALLY_NAME_NYX.GetHashCode() )
					{
						Player_Progress_Data.get_active().add_ally( Player_Progress_Data.E_Ally.EA_Nyx);
					}
					else if( d.get_value() == C_Detail_Value.ALLY_NAME_POLLUX.GetHashCode() )
					{
						Player_Progress_Data.get_active().add_ally( Player_Progress_Data.E_Ally.EA_Pollux);
					}
					else if( d.get_value() == C_Detail_Value.ALLY_NAME_XENOPHON.GetHashCode() )
					{
						Player_Progress_Data.get_active().add_ally( Player_Progress_Data.E_Ally.EA_Xenophon);
					}
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.USED_TIME_TRAVEL.GetHashCode() )
				{
					Player_Progress_Data.get_active().set_has_used_narrative_map_time_travel();
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.PLAY_EPILOGUES.GetHashCode() )
				{
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.QUEUE_JUMP_TO_ATHENS_AGORA.GetHashCode() )
				{
					Game_State_Machine.GS().queue_jump_back_to_athens_agora();
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.QUEUE_JUMP_TO_TITLE_SCREEN.GetHashCode() )
				{
					Game_State_Machine.GS().quit_to_main_menu();
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.FORCE_SELECT_LABYRINTH_PATH_SH2.GetHashCode() )
				{
					Game_State_Machine.GS().queue_select_path_to_sh3_isle_of_circe();
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.FORCE_SELECT_LABYRINTH_PATH_SH5.GetHashCode() )
				{
					Game_State_Machine.GS().queue_select_path_to_sh5_thebes();
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.USE_EPILOGUE_TEXTBOXES.GetHashCode() )
				{
					Conversation_UI_Controller.use_epilogue_dialogue_textboxes();
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.USE_DEFAULT_TEXTBOXES.GetHashCode() )
				{
					Conversation_UI_Controller.use_default_dialogue_textboxes();
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.UNLOCK_ACHIEVEMENT.GetHashCode() )
				{
					// Each recognised value raises the matching Game_Achievements dialogue event;
					// unrecognised values are ignored.
					if( d.get_value() == C_Detail_Value.ACHIEVEMENT_LEARNED_ARTAXERXES_HISTORY.GetHashCode() )
					{
						Game_Achievements.on_dialogue_event( Game_Achievements.E_Dialogue_Event.EDE_Learned_Artaxerxes_History );
					}
					else if( d.get_value() == C_Detail_Value.ACHIEVEMENT_LEARNED_LYSITHEA_HISTORY.GetHashCode() )
					{
						Game_Achievements.on_dialogue_event( Game_Achievements.E_Dialogue_Event.EDE_Learned_Lysithea_History );
					}
					else if( d.get_value() == C_Detail_Value.ACHIEVEMENT_LEARNED_SCYLAX_AGESILAUS_HISTORY.GetHashCode() )
					{
						Game_Achievements.on_dialogue_event( Game_Achievements.E_Dialogue_Event.EDE_Learned_Scylax_Agesilaus_History );
					}
					else if( d.get_value() == C_Detail_Value.ACHIEVEMENT_LEARNED_SCYLAX_SWORD_NAME.GetHashCode() )
					{
						Game_Achievements.on_dialogue_event( Game_Achievements.E_Dialogue_Event.EDE_Learned_Scylax_Sword_Name );
					}
					else if( d.get_value() == C_Detail_Value.ACHIEVEMENT_RESCUED_TURTLE_BRASS.GetHashCode() )
					{
						Game_Achievements.on_dialogue_event( Game_Achievements.E_Dialogue_Event.EDE_Rescued_Turtle_Brass );
					}
					else if( d.get_value() == C_Detail_Value.ACHIEVEMENT_MAKARIOS_SHIP_NAME.GetHashCode() )
					{
						Game_Achievements.on_dialogue_event( Game_Achievements.E_Dialogue_Event.EDE_Makarios_Ship_Name );
					}
					else if( d.get_value() == C_Detail_Value.ACHIEVEMENT_THEBAN_RAILROAD.GetHashCode() )
					{
						Game_Achievements.on_dialogue_event( Game_Achievements.E_Dialogue_Event.EDE_Theban_Railroad );
					}
					else if( d.get_value() == C_Detail_Value.ACHIEVEMENT_LUDDITE_CONVERSION_DIALOGUE.GetHashCode() )
					{
						Game_Achievements.on_dialogue_event( Game_Achievements.E_Dialogue_Event.EDE_Luddite_Conversion_Dialogue );
					}
					else if( d.get_value() == C_Detail_Value.ACHIEVEMENT_SOCRATES_LETTERS.GetHashCode() )
					{
						Game_Achievements.on_dialogue_event( Game_Achievements.E_Dialogue_Event.EDE_Socrates_Letters );
					}
				}
				else if( d.get_attribute_id().name_checksum == C_Detail_Attribute.HIDE_SKIP_BUTTON.GetHashCode() )
				{
					Conversation_UI_Controller.hide_skip_button();
				}
				else
				{
					// Set as normal
					set_detail( d.get_attribute_id(), d.get_value(), d.get_temporary() );
				}
			}
		}

		/// <summary>
		/// Converts each String_Detail the same way as the string set_detail overload but appends
		/// through copy_detail, so an attribute repeated in the source list becomes duplicate
		/// entries. Inside this method m_details names the parameter, not the field; copy_detail
		/// still appends to the field.
		/// </summary>
		public void copy_string_details( List<String_Detail> m_details )
		{
			foreach( String_Detail sd in m_details )
			{
				attribute_id a_id = Criteria_System.GS().get_attribute_id( sd.m_attribute );
				int attribute_value = Criteria_System.convert_attribute_string_to_data( sd.m_value );

				bool is_temp = false;
				// Unrecognised temporary text logs an error, and the detail is still copied as
				// permanent.
				if( string.Compare( sd.m_temporary, "true", true ) == 0 )
				{
					is_temp = true;
				}
				else if( string.Compare( sd.m_temporary, "false", true ) == 0 )
				{
					is_temp = false;
				}
				else
				{
					Debug.LogError( "Invalid value for \"temporary\" when setting a detail using strings" );
				}

				copy_detail( a_id, attribute_value, is_temp );
			}
		}

		/// <summary>
		/// Checksum-only id as in the set_detail overload, but appended without looking for an
		/// existing entry.
		/// </summary>
		public void copy_detail( int attribute_name_checksum, int value, bool temporary )
		{
			attribute_id id = new attribute_id();
			id.name_checksum = attribute_name_checksum;

			copy_detail( id, value, temporary );
		}

		/// <summary>
		/// True only when a reply_id detail holds a non-zero value; wipe_reply sets the value to 0
		/// instead of removing the entry, and this check treats that as no reply.
		/// </summary>
		public bool has_reply()
		{
			foreach( detail d in m_details )
			{
				if( d.get_attribute_id() == Criteria_System.GS().get_attribute_id( C_Detail_Attribute.REPLY_ID ) && d.get_value() != 0  )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the first reply_id detail's value, or 0 when none exists, so 0 means both
		/// cleared and absent.
		/// </summary>
		public int get_reply_id()
		{
			foreach( detail d in m_details )
			{
				if( d.get_attribute_id() == Criteria_System.GS().get_attribute_id( C_Detail_Attribute.REPLY_ID ) )
				{
					return d.get_value();
				}
			}

			return 0;
		}

		public void wipe_reply()
		{
			// Upserts reply_id as 0 and marks it temporary, so the next remove_temporary_details
			// drops the entry.
			this.set_detail( C_Detail_Attribute.REPLY_ID, 0, true );
		}

		public void remove_temporary_details()
		{
			// Iterates over a snapshot because removing from a List<T> while a foreach enumerates
			// it throws InvalidOperationException.
			List<detail> temporary_details = new List<detail>( m_details );

			foreach( detail d in temporary_details )
			{
				if( d.get_temporary() == true )
				{
					m_details.Remove( d );
				}
			}
			
			// Fires on every call, even when nothing was removed.
			Game_State_Machine.GS().fire_event( new game_state_machine_event ( E_Game_State_Event_Type.TEMPORARY_DIALOGUE_DETAILS_WIPED ), null );
		}

		/// <summary>
		/// Null when no current combat path detail is set.
		/// </summary>
		public detail get_current_combat_path_detail()
		{
			return this.find_detail( Criteria_System.GS().get_attribute_id( C_Detail_Attribute.CURRENT_COMBAT_PATH ) );
		}
		
		/// <summary>
		/// Each of these three checks returns false when its flag was never set.
		/// </summary>
		public bool is_Nephele_in_party()
		{
			return is_in_party( find_detail( Criteria_System.GS ().get_attribute_id( C_Detail_Attribute.NEPHELE_IN_PARTY ) ) );
		}
		
		public bool is_Brasidas_in_party()
		{
			return is_in_party( find_detail( Criteria_System.GS ().get_attribute_id( C_Detail_Attribute.BRASIDAS_IN_PARTY ) ) );
		}
		
		public bool is_Scylax_in_party()
		{
			return is_in_party( find_detail( Criteria_System.GS ().get_attribute_id( C_Detail_Attribute.SCYLAX_IN_PARTY ) ) );
		}

		public void dump_details_to_log( string log_channel )
		{
			string dump_string = string.Empty;
			dump_string += m_details.Count + "\n";
			foreach( detail detail in m_details )
			{
				dump_string += detail + "\n";
			}
		}

		/// <summary>
		/// Compares the stored value with value.GetHashCode(), so value must not be null and the
		/// stored int must come from the same string hash.
		/// </summary>
		public bool is_detail_set( string attribute, string value )
		{
			detail d = find_detail( Criteria_System.GS().get_attribute_id( attribute ) );

			if( d != null && d.get_value() == value.GetHashCode() )
			{
				return true;
			}

			return false;
		}
		#endregion public functions
	}
}
