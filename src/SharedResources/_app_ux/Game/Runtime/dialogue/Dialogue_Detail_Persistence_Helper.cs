using UnityEngine;
using N_dialogue;
using N_dialogue_resolution;
using N_game;
using N_social_hub;
using N_player_progress_data;
using N_dialogue_internal;
using N_application;

//this class doesn't need to talk with anything in the State machine, nor does it need to know about any app events
//events are simply given to it, it's up to it to act on them as it pleases.
public class Dialogue_Detail_Persistence_Helper
{
	private bool m_is_departing_scene = false;

	public Dialogue_Detail_Persistence_Helper()
	{
		
	}
	
	public void set_is_departing_scene()
	{
		m_is_departing_scene = true;
	}
	
	public bool on_event( State_Machine_Event sm_event, object args = null )
	{
		dialogue_chunk line_played = null;
		bool return_back_to_game = false;
		bool should_save_detail_info = false;
		switch( (E_Game_State_Event_Type)sm_event.type() )
		{
			case E_Game_State_Event_Type.DIALOGUE_LINE_CLOSED:
			{
				should_save_detail_info = true;
				return_back_to_game = true;
				break;
			}
			case E_Game_State_Event_Type.TEMPORARY_DIALOGUE_DETAILS_WIPED:
			{
				should_save_detail_info = true;
				return_back_to_game = true;
				break;
			}
			case E_Game_State_Event_Type.DIALOGUE_LINE_PLAYING:
			{
				should_save_detail_info = true;
				line_played = dialogue_resolution_system.GS().get_last_line_played();
				return_back_to_game = true;
				break;
			}
		}
		
		if( should_save_detail_info )
		{
			//the dialogue line stuff needs to always be saved, we can remove stuff later that we don't want to save based on certain conditions,
			//but that needs to be done on the fly.
			//in other words if this part is nested inside the "is village" it won't be hit at all if the player has selected to time travel, since the details have been reset.
			Game_Storage.save_dialogue_details( Profile.GS().get_active_profile_name(), line_played );

			if( Social_Hub.GS() != null && m_is_departing_scene == false ) 
			{
				Player_Progress_Data.get_active().refresh_social_hub_dialogue_details( Social_Hub.GS().get_id() );
				Game_Storage.save_playthrough_details( Profile.GS().get_active_profile_name(), false );
			}
			
		}
		
		return return_back_to_game;
	}
}
