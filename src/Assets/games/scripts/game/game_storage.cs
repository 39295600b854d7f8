/*
 * Provides static entry points that save, load and erase each kind of persisted game state. Combat
 * state has three slots (main, retry and retry-current), and dialogue details and playthrough
 * progress are also kept per profile, while settings are global. Each save builds a fresh storage
 * container, fills it from live singletons and passes it to Persistent_Storage.save under a file
 * name derived from the profile. Each load fills a fresh container and returns it, or returns null
 * when Persistent_Storage.load reports failure. On success the save popup, if present, is shown
 * for combat and settings saves, for playthrough saves only on request, and never for dialogue
 * saves.
 */
using UnityEngine;
using N_application;
using N_criteria_shared;
using N_dialogue_internal;
using N_detail_manager;
using N_dialogue_resolution;

namespace N_game
{
	public static class Game_Storage
	{
		private const string C_COMBAT_RETRY_STATE_FILE = "retry_combat_state.txt";

		private const string C_COMBAT_RETRY_CURRENT_STATE_FILE = "retry_current_combat_state.txt";

		private const string C_SETTINGS_FILE = "settings.txt";

		/// <summary>
		/// The '#' is replaced by the profile name in create_profile_file_name.
		/// </summary>
		private static string PROFILE_PREFIX = "profile#_";

		private static string COMBAT_STATE_FILE = "combat_state.txt";

		private static string DIALOGUE_DETAIL_FILE = "details.txt";
		
		private static string PLAYTHROUGH_FILE = "playthrough.txt";
		
		/// <summary>
		/// Removes all five per-profile files. The settings file is not tied to a profile and is
		/// left in place.
		/// </summary>
		public static void erase_profile_data( string profile_name )
		{
			clear_combat_state( profile_name );
			clear_dialogue_details( profile_name );
			clear_playthrough_details( profile_name );
			clear_retry_combat_state( profile_name );
			clear_retry_current_combat_state( profile_name );
		}
		
		#region Combat persistence
		/// <summary>
		/// The three combat saves differ only in the target file name, and each one shows the popup
		/// only when the save succeeded and a popup instance exists.
		/// </summary>
		public static bool save_combat_state( string profile_name )
		{
			bool success = save_combat_state_impl( create_profile_file_name( profile_name, COMBAT_STATE_FILE ) );
			
			if( success && UI_Save_Popup.GS() != null )
			{
				UI_Save_Popup.GS().on_save();
			}
			
			return success;
		}
		
		public static bool save_retry_current_combat_state( string profile_name )
		{
			bool success = save_combat_state_impl( create_profile_file_name( profile_name, C_COMBAT_RETRY_CURRENT_STATE_FILE ) );
			
			if( success && UI_Save_Popup.GS() != null )
			{
				UI_Save_Popup.GS().on_save();
			}
			
			return success;
		}
		
		public static bool save_retry_combat_state( string profile_name )
		{
			bool success = save_combat_state_impl( create_profile_file_name( profile_name, C_COMBAT_RETRY_STATE_FILE ) );
			
			if( success && UI_Save_Popup.GS() != null )
			{
				UI_Save_Popup.GS().on_save();
			}
			
			return success;
		}
		
		/// <summary>
		/// Each store_ call captures one part of the live combat state, mostly read from the
		/// Combat_Path singleton, into the container. Nothing reaches storage until the final
		/// Persistent_Storage.save call, whose result is returned.
		/// </summary>
		static bool save_combat_state_impl( string file_name )
		{
			bool success = false;
			
			Combat_Path_Persistent_Storage_Container storage_container = new Combat_Path_Persistent_Storage_Container();
			
			storage_container.store_active_team( Combat_Path.GS().get_active_team() );
			
			storage_container.store_active_combat_checkpoints( Combat_Path.GS().get_active_checkpoints() );
			
			storage_container.store_active_combat_triggers();
			
			storage_container.store_active_volume_triggers( Combat_Path.GS().get_active_volume_triggers() );
			
			storage_container.store_waypoint( Combat_Path.GS().get_active_waypoint_position() );
			
			storage_container.store_turn_count( Combat_Path.GS().get_turn_count() );
			
			storage_container.store_camera_info();
			
			// Stores one entry per actor, in the order of the actor list.
			foreach( Actor temp_actor in Combat_Path.GS().get_actor_list() )
			{
				storage_container.store_actor( temp_actor );
			}
			
			storage_container.store_objectives();
			
			storage_container.store_platforms();
			
			storage_container.store_dynamic_gadgets();
			
			storage_container.store_dynamic_local_abilities();
			
			storage_container.store_active_buffs();
			
			storage_container.store_turn_end_dialogue_details();
			
			success = Persistent_Storage.save( file_name, storage_container );
			
			return success;
		}
		
		public static void clear_combat_state( string profile_name )
		{
			Persistent_Storage.erase( create_profile_file_name( profile_name, COMBAT_STATE_FILE ) );
		}
		
		public static void clear_retry_current_combat_state( string profile_name )
		{
			Persistent_Storage.erase( create_profile_file_name( profile_name, C_COMBAT_RETRY_CURRENT_STATE_FILE ) );
		}
		
		public static void clear_retry_combat_state( string profile_name )
		{
			Persistent_Storage.erase( create_profile_file_name( profile_name, C_COMBAT_RETRY_STATE_FILE ) );
		}
		
		/// <summary>
		/// Returns null rather than a partly filled container when the load fails, so callers must
		/// check for null.
		/// </summary>
		public static Combat_Path_Persistent_Storage_Container load_combat_state( string profile_name )
		{
			Combat_Path_Persistent_Storage_Container load_container = new Combat_Path_Persistent_Storage_Container();
			bool success = Persistent_Storage.load( create_profile_file_name( profile_name, COMBAT_STATE_FILE ), load_container );
			return success ? load_container : null;
		}
		
		public static Combat_Path_Persistent_Storage_Container load_retry_current_combat_state( string profile_name )
		{
			Combat_Path_Persistent_Storage_Container load_container = new Combat_Path_Persistent_Storage_Container();
			bool success = Persistent_Storage.load( create_profile_file_name( profile_name, C_COMBAT_RETRY_CURRENT_STATE_FILE ), load_container );
			return success ? load_container : null;
		}
		
		public static Combat_Path_Persistent_Storage_Container load_retry_combat_state( string profile_name )
		{
			Combat_Path_Persistent_Storage_Container load_container = new Combat_Path_Persistent_Storage_Container();
			bool success = Persistent_Storage.load( create_profile_file_name( profile_name, C_COMBAT_RETRY_STATE_FILE ), load_container );
			return success ? load_container : null;
		}
		#endregion
		
		#region Dialogue persistence
		/// <summary>
		/// When active_chunk is null, the container writes only a false flag for the chunk block
		/// and then the details.
		/// </summary>
		public static bool save_dialogue_details( string profile_name, dialogue_chunk active_chunk = null )
		{
			bool success = false;
			
			Dialogue_Details_Persistent_Storage_Container storage_container = new Dialogue_Details_Persistent_Storage_Container();
			
			storage_container.store_detail_manager( dialogue_resolution_system.GS().get_detail_manager() );
			
			storage_container.m_active_chunk = active_chunk;
			
			success = Persistent_Storage.save( create_profile_file_name( profile_name, DIALOGUE_DETAIL_FILE ), storage_container );
			
			// Logs the current details after every save attempt, whether or not it succeeded.
			dialogue_resolution_system.GS().get_detail_manager().dump_details_to_log( "GAME_STORAGE" );
			
			return success;
		}
		
		public static void clear_dialogue_details( string profile_name )
		{
			Persistent_Storage.erase( create_profile_file_name( profile_name, DIALOGUE_DETAIL_FILE ) );
		}
		
		public static Dialogue_Details_Persistent_Storage_Container load_dialogue_details( string profile_name )
		{
			Dialogue_Details_Persistent_Storage_Container load_container = new Dialogue_Details_Persistent_Storage_Container();
			
			bool success = Persistent_Storage.load( create_profile_file_name( profile_name, DIALOGUE_DETAIL_FILE ), load_container );
			
			return success ? load_container : null;
		}
		
		#endregion
		
		#region Playthrough persistence
		/// <summary>
		/// The notification is off by default, so a caller must pass true for the popup to appear.
		/// </summary>
		public static bool save_playthrough_details( string profile_name, bool show_save_notification = false )
		{
			bool success = false;
			
			Playthrough_Persistent_Storage_Container storage_container = new Playthrough_Persistent_Storage_Container();
			
			storage_container.store_current_level_name();
			
			storage_container.store_achievements();
			
			storage_container.store_progress_data();
			
			success = Persistent_Storage.save( create_profile_file_name( profile_name, PLAYTHROUGH_FILE ), storage_container );
			
			if( success && show_save_notification && UI_Save_Popup.GS() != null )
			{
				UI_Save_Popup.GS().on_save();
			}
			
			return success;
		}
		
		public static void clear_playthrough_details( string profile_name )
		{
			Persistent_Storage.erase( create_profile_file_name( profile_name, PLAYTHROUGH_FILE ) );
		}
		
		public static Playthrough_Persistent_Storage_Container load_playthrough_details( string profile_name )
		{
			Playthrough_Persistent_Storage_Container load_container = new Playthrough_Persistent_Storage_Container();
			
			bool success = Persistent_Storage.load( create_profile_file_name( profile_name, PLAYTHROUGH_FILE ), load_container );
			
			return success ? load_container : null;
		}
		
		#endregion
		
		#region Settings persistence
		/// <summary>
		/// Uses a fixed file name with no profile prefix, so one settings file is shared by all
		/// profiles.
		/// </summary>
		public static bool save_settings()
		{
			bool success = false;
			
			Settings_Persistent_Storage_Container storage_container = new Settings_Persistent_Storage_Container();
			
			storage_container.store_settings_state();
			
			success = Persistent_Storage.save( C_SETTINGS_FILE, storage_container );
			
			if( success && UI_Save_Popup.GS() != null )
			{
				UI_Save_Popup.GS().on_save();
			}
			
			return success;
		}
		
		public static Settings_Persistent_Storage_Container load_settings()
		{
			Settings_Persistent_Storage_Container load_container = new Settings_Persistent_Storage_Container();
			
			bool success = Persistent_Storage.load( C_SETTINGS_FILE, load_container );
			
			return success ? load_container : null;
		}
		#endregion

		#region helper methods
		/// <summary>
		/// Example: profile "alpha" with "details.txt" gives "profile" + "alpha" + "_" +
		/// "details.txt" = "profilealpha_details.txt".
		/// </summary>
		static string create_profile_file_name( string profile_name, string file_name )
		{
			return PROFILE_PREFIX.Replace( "#", profile_name ) + file_name;
		}
		
		#endregion
	}
}
