using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Analytics;

using N_application;
using N_combat_path;
using N_detail_manager;
using N_dialogue_internal;
using N_dialogue_resolution;
using N_game;

namespace N_player_progress_data
{
	public class Player_Progress_Data
	{

		#region Public Constants

		public static readonly string C_DUMMY_INTRO_SOCIAL_HUB = "INTRO";
		public const	  int	  NUMBER_OF_LEVELS = 9;

		public static readonly string C_STONE_OF_LETHE_LEVEL_ID = "cp_6_7_artemis_dialogue";
		public static readonly string C_FIRST_FIGHT_LEVEL_ID = "cp_0_start_1_athens_agora";

		#endregion

		#region Private Constants

		private static readonly string C_ONE_ALLY_DESCRIPTION = "stone_map_descriptions_1_ally";
		private static readonly string C_SUFFICIENT_ALLIES_DESCRIPTION = "stone_map_descriptions_2_plus_allies";
		private static readonly string C_ALL_ALLIES_DESCRIPTION = "stone_map_descriptions_all_allies";

		private const int MAX_SOCIAL_HUBS_PER_LAYER = 6;
		private const int MAX_COMBAT_PATHS_PER_LAYER = 15;

		#endregion

		#region Private Static Members


		private static Player_Progress_Data m_active_ppd = null;

		/// <summary>
		/// Must stay ascending with distinct values. The level, previous and next lookups stop at
		/// the first larger entry, and add_combat_ability_points matches entries by exact value.
		/// </summary>
		private static readonly uint[] C_ABILITY_UNLOCK_POINTS = new uint[] { 1000, 2000, 3000, 4250, 5500, 6750, 8000, 9250, 10500, 11750, 13000, 15000, 17000, 19000, 21000, 23000, 25000, 27000, 29000 };
		#endregion

		#region Private Members

		private	social_hub_unlock_data[][] unlocked_social_hubs = new social_hub_unlock_data[NUMBER_OF_LEVELS][];
		private	combat_path_unlock_data[][]	unlocked_combat_paths = new combat_path_unlock_data[NUMBER_OF_LEVELS][];
		private	List<string> m_current_path; // this is not per level
		private List<N_combat_path.Objective_Instance_Buffer> m_last_victory_objective_buffers;

		// for each combat path that has ever been cleared, store whether or not each objective has EVER been completed
		Dictionary<string, bool[]> m_cp_objective_map;
		
		// Abilities and ability points
		private uint m_combat_ability_points;
		private uint m_combat_ability_unlocks_available;
		
		// data pertaining to ability-unlocking
		private Dictionary<string, List<string>> m_unlocked_ability_ids;
		private Dictionary<string, List<string>>	m_active_ability_ids;
		private Dictionary<string, string[]>	m_optional_abilities;

		// inter-leg progress
		private E_Ally	m_acquired_allies;
		private bool	m_has_used_narrative_map_time_travel;
		private bool	m_has_seen_epilogues;

		// For setting up custom loadout
		private List<Character_Definition> m_party_definitions;
		#endregion

		#region SGF Serialization Members

		public class social_hub_unlock_data
		{
			public string m_social_hub_name;

			// details
			public detail_manager m_details;

			// narrative dialogue
			public string m_narrative_map_description;

			// path
			public List<string> m_path;

			// exits
			public List<string> m_unlocked_exits;

		}

		public class combat_path_unlock_data
		{
			// combat path
			public string m_first_playable_combat_path_id;

			// dialogue
			public string		m_depart_dialogue_speaker;
			public string		m_depart_dialogue_text;

			// in this case, the detail manager contains state representing narrative map dialogue
			//   and the text to be displayed when departing a social hub
			public detail_manager		m_pre_departure_details;
			
			// path
			public List<string>	m_pre_departure_path;
		}

		
		// allies
		[Flags]
		public enum	E_Ally
		{
			EA_INVALID		= -1,

			EA_Agesilaus	= (1 << 0),
			EA_Jackal		= (1 << 1),
			EA_Makarios		= (1 << 2),
			EA_Nyx			= (1 << 3),
			EA_Pollux 		= (1 << 4),
			EA_Xenophon 	= (1 << 5),
			
			EA_COUNT		= 33
		}
		
		// Consumable character objectives
		public enum E_Objective_Type
		{
			EOT_INVALID = -1,
			
			EOT_Main    = 0,
			EOT_Bonus   = 1,
			EOT_Hard    = 2,

			EOT_COUNT   = 3
		}
		
		#endregion
		
		#region Interface

		public Player_Progress_Data()
		{
			// initialize the social hub and combat path unlock data
			for (int i = 0; i < NUMBER_OF_LEVELS; i++)
			{
				// one array for the social hubs on this level
				this.unlocked_social_hubs[i] = new social_hub_unlock_data[MAX_SOCIAL_HUBS_PER_LAYER];
				for (int j = 0; j < MAX_SOCIAL_HUBS_PER_LAYER; j++)
				{
					this.unlocked_social_hubs[i][j] = new social_hub_unlock_data();
				}
				
				// one array for the combat paths on this level
				this.unlocked_combat_paths[i] = new combat_path_unlock_data[MAX_COMBAT_PATHS_PER_LAYER];
			}


			// sets the current path to be an empty list and then unlocks the first combat path
			this.m_current_path = new List<string>();
			// Building this object requires the Game_Map and dialogue_resolution_system
			// singletons, because unlocking the first fight calls both.
			this.unlock_combat_path( C_FIRST_FIGHT_LEVEL_ID );

			// Setup ability unlocks
			this.m_unlocked_ability_ids = new Dictionary<string, List<string>>();
			this.m_active_ability_ids = new Dictionary<string, List<string>>();
			this.m_optional_abilities = new Dictionary<string, string[]>();
			// Slot counts per character: Diona has four optional slots and the others two. Keys
			// must match Character_Definition.get_name().
			this.m_optional_abilities[ "Diona" ] = new string[]{ "", "", "", "" };
			this.m_optional_abilities[ "Nephele" ] = new string[]{ "", "" };
			this.m_optional_abilities[ "Brasidas" ] = new string[]{ "", "" };
			this.m_optional_abilities[ "Scylax" ] = new string[]{ "", ""  };

			this.m_party_definitions = new List<Character_Definition>();
			// `as` yields null if an asset is missing, and the loop below would then throw. These
			// four assets must exist under Resources/Party.
			this.m_party_definitions.Add( UnityEngine.Resources.Load( "Party/Diona", typeof( Character_Definition ) ) as Character_Definition );
			this.m_party_definitions.Add( UnityEngine.Resources.Load( "Party/Nephele", typeof( Character_Definition ) ) as Character_Definition );
			this.m_party_definitions.Add( UnityEngine.Resources.Load( "Party/Brasidas", typeof( Character_Definition ) ) as Character_Definition );
			this.m_party_definitions.Add( UnityEngine.Resources.Load( "Party/Scylax", typeof( Character_Definition ) ) as Character_Definition );
			foreach ( Character_Definition character in this.m_party_definitions )
			{
				List<Character_Definition.Custom_Ability_Option> options = character.get_custom_ability_options();
				List<string> unlocked_abilities = new List<string>();
				List<string> active_abilities = new List<string>();
				foreach ( Character_Definition.Custom_Ability_Option option in options )
				{
					// Default-unlocked abilities are unlocked. Of those, only the non-optional
					// ones also start active.
					if ( option.get_is_unlocked_by_default() )
					{
						unlocked_abilities.Add( option.get_ability_info().get_id() );
						if ( !option.get_is_optional() )
						{
							active_abilities.Add( option.get_ability_info().get_id() );
						}
					}
				}
				// Dictionary.Add throws if two definitions share a name.
				this.m_unlocked_ability_ids.Add( character.get_name(), unlocked_abilities );
				this.m_active_ability_ids.Add( character.get_name(), active_abilities );
			}

			// Setup objective setter
			this.m_cp_objective_map = new Dictionary<string, bool[]>();
		}

		#region Static Interface
		
		/// <summary>
		/// Replaces any existing instance. get_active returns null before init and after reset.
		/// </summary>
		public static void init()
		{
		m_active_ppd = new Player_Progress_Data();
		}

		public static void reset()
		{
			m_active_ppd = null;
		}

		public static Player_Progress_Data get_active()
		{
			return m_active_ppd;
		}

		#endregion



		#region Get/Is Methods

		// get_current_level_name()

		//	checks the last element of the given path in this SGF object, returning the level name
		//	as a string

		public string get_current_level_name()
		{
			// Returns the last path entry whatever its kind. An empty path throws.
			string result = this.m_current_path[this.m_current_path.Count - 1];

			return result;
		}

		// get_current_social_hub()

		//	returns the name of the most recently arrived-at social hub	(for determining which level	is currently being played)

		public string get_current_social_hub()
		{
			// Same as get_current_level_name. The caller must know the last entry is a hub.
			string result = this.m_current_path[this.m_current_path.Count - 1];

			return result;
		}
		
		// get_current_combat_path()

		//	returns the name of the most recently arrived-at combat path	(for determining which level	is currently being played)
		public string get_current_combat_path()
		{
			if (this.m_current_path.Count == 0)
			{
				return null;
			}

			string result = this.m_current_path[this.m_current_path.Count - 1];

			return result;
		}
		
		public List<string> get_current_path()
		{
			// Returns a copy. set_current_path, by contrast, stores the caller's list itself.
			return new List<string>( this.m_current_path);
		}

		public string get_most_recent_social_hub
			(	List<string>	path,
				bool			ignore_current_social_hub = false
			)
		{
			if ( path.Count > 0 )
			{
				int last_index = path.Count - 1;
				// Example: for [hubA, cp1, hubB], ignoring the current hub gives hubA, and not
				// ignoring it gives hubB. If no hub is found, the result is the INTRO placeholder.
				if ( ignore_current_social_hub && Game_Map.is_social_hub( path[ last_index ] ) )
				{
					--last_index;
				}

				for ( int i = last_index; i >= 0; --i )
				{
					if ( Game_Map.is_social_hub( path[i] ) )
					{
						return path[ i ];
					}
				}
			}

			return C_DUMMY_INTRO_SOCIAL_HUB;
		}

		// only exists to create a new social_hub_unlock_data object for the given social hub id

		public void unlock_social_hub( string social_hub_id )
		{
			int level = this.get_social_hub_level( social_hub_id );
			if ( level < 0 )
			{
				return;
			}

			int index = 0;
			// Stops at the first empty slot (null name) or at the slot already holding this id.
			// Unlocking a hub again therefore reuses its slot.
			for (;index < MAX_SOCIAL_HUBS_PER_LAYER; ++index)
			{
				if (   this.unlocked_social_hubs[ level ][index].m_social_hub_name == null )
				{
					break;
				}
				
				// break out if we already have a unlocked_social_hubs[...] element with the given name
				if ( this.unlocked_social_hubs[ level ][index].m_social_hub_name == social_hub_id )
				{
					break;
				}
			}
			if ( index >= MAX_SOCIAL_HUBS_PER_LAYER )
			{
				// The log shows the 1-based layer number.
				Debug.LogError( "Trying to unlock more than the allowed number of social hubs on layer " + (level+1) );
				return;
			}
			
			// Re-unlocking an existing hub overwrites its details and path snapshot and starts it
			// with an empty exit list.
			this.unlocked_social_hubs[ level ][index].m_social_hub_name = social_hub_id;
			this.unlocked_social_hubs[ level ][index].m_details	   = new detail_manager( dialogue_resolution_system.GS().get_detail_manager() );
			this.unlocked_social_hubs[ level ][index].m_path		   = new List<string>( this.m_current_path );
			this.unlocked_social_hubs[ level ][index].m_unlocked_exits = new List<string>();
		}
		
		public void setup_narrative_map_description()
		{
			if (this.m_current_path.Count == 0)
			{
				return;
			}

			// The last path entry must be an unlocked hub, because its data is dereferenced below.
			string most_recent_social_hub_id = this.get_current_social_hub();
			
			social_hub_unlock_data	most_recent_social_hub_data = this.find_social_hub_unlock_data( most_recent_social_hub_id );
			
			dialogue_chunk descr = dialogue_resolution_system.GS().get_narrative_map_description( most_recent_social_hub_id );
			if (descr == null)
			{
				// for now this fails silently.
				// we can make this fail noisily if this should have no description and it did or
				// we can consistently use dummy string to signify to use the current description
				return;
			}
			most_recent_social_hub_data.m_narrative_map_description = descr.m_dialogue;
		}

		// this method is called in the gameplay state - it will take the first
		// playable combat path if this node has more than one child and set it
		// as the unlocked_combat_path
		public void unlock_combat_path( string combat_path_id )
		{
			// this check is necessary because the state can only hold one unlocked path
			string first_playable_combat_path_id = Game_Map.GS().get_first_playable_combat_path_for_id( combat_path_id );
			combat_path_unlock_data	cp_data = this.find_combat_path_unlock_data( first_playable_combat_path_id );
			if ( cp_data == null )
			{
				cp_data = new combat_path_unlock_data();
				
				// The level is taken from the given id, while the slot is keyed by its first
				// playable id.
				int	level = this.get_combat_path_level( combat_path_id );
				
				int index = 0;
				for (;index < MAX_COMBAT_PATHS_PER_LAYER; ++index)
				{
					if ( this.unlocked_combat_paths[level][index] == null )
					{
						break;
					}
				}

				cp_data.m_first_playable_combat_path_id = first_playable_combat_path_id;

				this.unlocked_combat_paths[ level ][ index ] = cp_data;
			}
			// Runs even when the path was already unlocked, so unlocking again refreshes the
			// depart text and the snapshot.
			this.refresh_pre_departure_details_for_combat_path( first_playable_combat_path_id );
		}

		//	is_social_hub_unlocked()

		//	returns true if an	social_hub_unlock_data instance exists for the specified social_hub_id

		public bool is_social_hub_unlocked( string social_hub_id )
		{
			if ( this.find_social_hub_unlock_data( social_hub_id ) != null )
			{
				return true;
			}

			return false;
		}
		
		//	is_combat_path_unlocked()

		//	returns true if an	combat_path_unlock_data instance exists for the specified combat_path_id

		public bool is_combat_path_unlocked( string combat_path_id )
		{
			if ( this.find_combat_path_unlock_data( combat_path_id ) != null )
			{
				return true;
			}

			return false;
		}

		public bool is_social_hub_exit_unlocked
		(	string	social_hub_id,
			string	combat_path_id,
			string	destination_social_hub_id
		)
		{
			social_hub_unlock_data	sh_data = this.find_social_hub_unlock_data( social_hub_id );
			if ( sh_data != null )
			{
				// we use a single string to represent an exit without having to create a whole new class for it
				string	exit_cp_sh_id_pair = destination_social_hub_id + combat_path_id;
				
				return sh_data.m_unlocked_exits.Contains( exit_cp_sh_id_pair );
			}
			
			return false;
		}


		#endregion


		#region Mutator Methods

		public void set_social_hub_exit_unlocked
		(	string	social_hub_id,
			string	combat_path_id,
			string	destination_social_hub_id
		)
		{
			social_hub_unlock_data	sh_data = this.find_social_hub_unlock_data( social_hub_id );
			
			// we use a single string to represent an exit without having to create a whole new class for it
			string	exit_cp_sh_id_pair = destination_social_hub_id + combat_path_id;

			if ( !sh_data.m_unlocked_exits.Contains( exit_cp_sh_id_pair ) )
			{
				sh_data.m_unlocked_exits.Add( exit_cp_sh_id_pair );
				this.unlock_combat_path( combat_path_id );
			}
		}

		public void refresh_pre_departure_details_for_combat_path( string combat_path_id )
		{
			string	first_playable_combat_path_id = Game_Map.GS().get_first_playable_combat_path_for_id( combat_path_id );
			combat_path_unlock_data	cp_data = this.find_combat_path_unlock_data( combat_path_id );

			if ( cp_data != null )
			{
				// NOTE: this function will be called every time a social hub is loaded

				// here is just a bit of extra work needed to set the depart_dialogue_text
				string	most_recent_social_hub_id = this.get_most_recent_social_hub( this.m_current_path, false );
				
				string _destination_social_hub_unlocked = Game_Map.GS().get_combat_path_destination_social_hub_id( first_playable_combat_path_id );
				
				// The result is dereferenced without a check, so a description must exist for this
				// hub, destination and path.
				dialogue_chunk descr = dialogue_resolution_system.GS().get_depart_description( most_recent_social_hub_id, _destination_social_hub_unlocked, first_playable_combat_path_id );
				
				// set the state of depart dialogue
				cp_data.m_depart_dialogue_speaker = descr.m_speaker;
				cp_data.m_depart_dialogue_text    = descr.m_dialogue;
				cp_data.m_pre_departure_details	  = new detail_manager( dialogue_resolution_system.GS().get_detail_manager() );
				// A copy, so later changes to the current path don't alter this pre-departure
				// snapshot.
				cp_data.m_pre_departure_path	  = new List<string>( this.m_current_path );
			}
		}
		
		// DIALOGUE:

		//	refresh_social_hub_dialogue_details()

		//	sets the social_hub_unlock_data instance detail	state to the dialog_system	state

		public void refresh_social_hub_dialogue_details( string social_hub_id )
		{
			// update only the desired social hub
			social_hub_unlock_data	sh_data = this.find_social_hub_unlock_data( social_hub_id );

			if (sh_data != null)
			{
				sh_data.m_details = new detail_manager( dialogue_resolution_system.GS().get_detail_manager() );
			}
		}
		
		//	restore_social_hub_and_path_data_to_most_recent_state()
		
		//	sets the dialog_system	details		state to	the social_hub_unlock_data instance detail state

		public void restore_social_hub_and_path_data_to_most_recent_state( string social_hub_id )
		{
			// find the social hub
			social_hub_unlock_data	sh_data = this.find_social_hub_unlock_data( social_hub_id );
			if (sh_data == null)
			{
				return;
			}

			// restore dialogue and xml state
			dialogue_resolution_system.GS().set_detail_manager( new detail_manager( sh_data.m_details ) );

			// restore path state
			this.m_current_path = new List<string>( sh_data.m_path );
		}
		
		public string get_most_recent_previous_social_hub_for_combat_path_id( string combat_path_id )
		{
			combat_path_unlock_data	cp_data = this.find_combat_path_unlock_data( combat_path_id );
			if (cp_data != null)
			{
				// Null if the path is not unlocked, and INTRO if its departure path holds no hub.
				return this.get_most_recent_social_hub( cp_data.m_pre_departure_path );
			}
			
			return null;
		}

		// this function is used to get the details state of a combat path (ID and pre-departure details)
		public detail_manager get_pre_departure_details_for_cp_id( string combat_path_id )
		{
			combat_path_unlock_data	cp_data = this.find_combat_path_unlock_data( combat_path_id );
			if (cp_data != null)
			{
				return cp_data.m_pre_departure_details;
			}

			return null;
		}

		public void prepare_for_jump_to_stone_level()
		{
		
			// Index 6 is the seventh layer.
			int	level = 6; // only stone layer has combat paths to be setup
				
			combat_path_unlock_data	cp_to_setup_from = null;
			
			combat_path_unlock_data[] last_level_paths = this.unlocked_combat_paths[level];
			
			// iterate the last level and get the last acquired objective - use that to set up the state for preparing the stone
			
			for ( int j = last_level_paths.Length - 1; j >= 0 ; --j )
			{
				combat_path_unlock_data	cp = last_level_paths[j];
				
				if ( cp == null )
				{
					continue;
				}

				if ( m_cp_objective_map.ContainsKey( cp.m_first_playable_combat_path_id ) &&
					 m_cp_objective_map[ cp.m_first_playable_combat_path_id ][ (int)E_Objective_Type.EOT_Main ] ) // Only include ones where the main objective has been completed
				{
					cp_to_setup_from = cp;
					break;
				}
			}

			// now we use this combat path to set the dialog details and path to be set when going to the next social hub
			// the combat path chosen

			detail_manager	drs_details_to_set_state	= this.get_pre_departure_details_for_cp_id( cp_to_setup_from.m_first_playable_combat_path_id );
			
			// set detail manager
			dialogue_resolution_system.GS().set_detail_manager( new detail_manager( drs_details_to_set_state ) );
			// save detail manager
			Game_Storage.save_dialogue_details( Profile.GS().get_active_profile_name(), null );
			
			// set path to after directing-the-shade social hub - set path, and skip
			// setting location since there is no combat path or social hub to get ID for
			
			List<string>	new_cur_path = new List<string>( cp_to_setup_from.m_pre_departure_path );
			// The new path is the path at departure followed by the combat path itself.
			new_cur_path.Add( cp_to_setup_from.m_first_playable_combat_path_id );
			this.set_current_path( new_cur_path );
		}

		public string get_narrative_map_description( string social_hub_id )
		{
			if ( social_hub_id.Equals( C_STONE_OF_LETHE_LEVEL_ID ) ) // Need a special case to handle the stone of lethe space
			{
				// Stone of lethe on the Narrative Map needs to display a description per ally, so we query and return a new generic string here
				string table_id = String_Table_Constants.get_table_id( E_String_Table.EST_UI );
				string value = string.Empty;
				// Only counts 1 to 6 pick a description. With no allies, value stays string.Empty.
				switch ( this.get_acquired_ally_count() )
				{
					case 1:
						value = String_Table.look_up( table_id, C_ONE_ALLY_DESCRIPTION );
						break;
					case 2: case 3: case 4: case 5:
						value = String_Table.look_up( table_id, C_SUFFICIENT_ALLIES_DESCRIPTION );
						break;
					case 6:
						value = String_Table.look_up( table_id, C_ALL_ALLIES_DESCRIPTION ); // All ally description
						break;
				}
				return value;
			}

			// Outside the stone case, the hub must be unlocked, because sh_data is dereferenced.
			social_hub_unlock_data	sh_data = find_social_hub_unlock_data( social_hub_id );
			
			return sh_data.m_narrative_map_description;
		}
		
		// DEPARTURE DESCRIPTIONS:
		
		public void get_depart_description_details
		(	string	combat_path_id,			out string	speaker_name,		out string	description	)
		{
			combat_path_unlock_data	cp_data = this.find_combat_path_unlock_data( combat_path_id );

			// The combat path must be unlocked, because cp_data is dereferenced.
			speaker_name = cp_data.m_depart_dialogue_speaker;
			description = cp_data.m_depart_dialogue_text;
		}

		#endregion


		#region Path Methods

		public void add_to_current_path( string current_sh_or_cp )
		{
			// only add the combat paths that do not already exist in the path - this is
			// necessary if the next combat path requires/opens a previous path
			if ( Game_Map.is_social_hub( current_sh_or_cp ) )
			{
				this.m_current_path.Add( current_sh_or_cp );
			}
			else if ( Game_Map.is_combat_path( current_sh_or_cp ) && !this.m_current_path.Contains( current_sh_or_cp ) )
			{
				this.m_current_path.Add( current_sh_or_cp );
			}
		}

		public void revert_path_back_to_previous_level( string level_id )
		{
			// Drops every entry after the last occurrence of level_id. Example: [A, cp1, B, cp2]
			// reverted to B gives [A, cp1, B]. If level_id is absent, LastIndexOf returns -1 and
			// the whole path is cleared.
			int index = this.m_current_path.LastIndexOf( level_id );
			for ( int i = this.m_current_path.Count - 1; i > index; --i )
			{
				this.m_current_path.RemoveAt( i );
			}
		}

		#endregion


		#region Serialization Methods

		public social_hub_unlock_data[][] get_unlocked_social_hubs()
		{
			// Returns the live arrays, not copies.
			return this.unlocked_social_hubs;
		}

		public combat_path_unlock_data[][] get_unlocked_combat_paths()
		{
			return this.unlocked_combat_paths;
		}

		public void set_unlocked_social_hubs( social_hub_unlock_data[][] new_data )
		{
			this.unlocked_social_hubs = new_data;
		}

		public void set_unlocked_combat_paths( combat_path_unlock_data[][] new_data )
		{
			this.unlocked_combat_paths = new_data;
		}

		public void set_current_path( List<string> new_current_path )
		{
			this.m_current_path = new_current_path;
		}

		#endregion

		
		#region Combat Ability Methods
		
		/// <summary>
		/// Counts every threshold crossed in one call. Example: 900 points plus 1200 gives 2100.
		/// The next unlock moves from 1000 to 3000, so the loop adds one unlock for 1000 and one
		/// for 2000, then stops at 3000. Past the last threshold the next unlock is uint.MaxValue.
		/// That value never matches, so the loop adds one unlock for each remaining threshold from
		/// the old next one on.
		/// </summary>
		public void add_combat_ability_points( uint new_points )
		{
			uint currentUnlockAbilityPoints = get_next_ability_unlock_ability_points( m_combat_ability_points );
			
			// uint addition is unchecked by default in C#, so a total above uint.MaxValue wraps
			// around instead of throwing.
			m_combat_ability_points += new_points;

			uint updatedNextUnlock = get_next_ability_unlock_ability_points( m_combat_ability_points );
			if ( currentUnlockAbilityPoints != updatedNextUnlock )
			{
				// When adding points, we may have multiple unlocks, so we need to account for that here
				bool changeHasBeenFound = false;
				for ( int i = 0; i < C_ABILITY_UNLOCK_POINTS.Length; ++i )
				{
					if ( C_ABILITY_UNLOCK_POINTS[ i ] == updatedNextUnlock )
					{
						break;
					}

					if ( C_ABILITY_UNLOCK_POINTS[ i ] == currentUnlockAbilityPoints )
					{
						changeHasBeenFound = true;
					}

					if ( changeHasBeenFound )
					{
						add_combat_ability_unlock( 1 );
					}
				}
			}
		}

		public void set_combat_ability_points( uint points )
		{
			this.m_combat_ability_points = points;
		}
		
		
		public uint get_combat_ability_points()
		{
			return m_combat_ability_points;
		}
		
		public void add_combat_ability_unlock( uint count )
		{
			m_combat_ability_unlocks_available += count;
		}

		public void set_combat_ability_unlocks( uint count )
		{
			m_combat_ability_unlocks_available = count;
		}
		
		public uint get_combat_ability_unlocks_available()
		{
			return m_combat_ability_unlocks_available;
		}

		public uint  get_current_party_level()
		{
			return get_party_level( this.m_combat_ability_points );
		}

		// Passing through the current points lets us set up BM points to determine levels
		public static uint get_party_level( uint current_points )
		{
			// Example: below 1000 gives level 1, 1000 to 1999 gives level 2, and 29000 or more
			// gives level 20.
			for ( uint i = 0; i < C_ABILITY_UNLOCK_POINTS.Length; ++i )
			{
				if ( current_points < C_ABILITY_UNLOCK_POINTS[ i ] )
				{
					return i + 1;
				}
			}
			return (uint) C_ABILITY_UNLOCK_POINTS.Length + 1;
		}

		public static uint get_previous_ability_unlock_ability_points( uint current_points )
		{
			int index = -1;
			for ( int i = 0; i < C_ABILITY_UNLOCK_POINTS.Length; ++i )
			{
				if ( current_points < C_ABILITY_UNLOCK_POINTS[ i ] )
				{
					break;
				}
				index = i;
			}

			// Example: 4300 gives 4250. Anything below 1000 gives 0.
			return ( index == -1 ) ? 0 : C_ABILITY_UNLOCK_POINTS[ index ];
		}

		public static uint get_next_ability_unlock_ability_points( uint current_points )
		{
			for ( int i = 0; i < C_ABILITY_UNLOCK_POINTS.Length; ++i )
			{
				if ( current_points < C_ABILITY_UNLOCK_POINTS[ i ] )
				{
					return C_ABILITY_UNLOCK_POINTS[ i ];
				}
			}
			return uint.MaxValue;
		}

		public uint get_ability_points_needed_for_next_unlock()
		{
			// Past the last threshold this is uint.MaxValue minus the current points.
			return get_next_ability_unlock_ability_points( m_combat_ability_points ) - m_combat_ability_points;
		}
		
		// Abilities

		// Returns the entire dictionary of characters and their abilities - needed for save file writing/reading
		public Dictionary< string, List< string > > get_unlocked_abilities()
		{
			return m_unlocked_ability_ids;
		}

		public void set_unlocked_abilities( Dictionary< string, List< string > > unlocked_abilities )
		{
			m_unlocked_ability_ids = unlocked_abilities;
		}
		
		public void unlock_ability( string character_name, string ability_id )
		{
			// We have to do a bit of sanity checking here since it's possible to unlock abilties from menus which we want to phase out
			if ( m_combat_ability_unlocks_available > 0 && m_unlocked_ability_ids.ContainsKey( character_name ) && !m_unlocked_ability_ids[ character_name ].Contains( ability_id ) )
			{
				bool validate = false;
				foreach ( Character_Definition character in this.m_party_definitions )
				{
					if ( character.get_name() == character_name )
					{
						foreach ( Character_Definition.Custom_Ability_Option option in character.get_custom_ability_options() )
						{
							if ( option.get_ability_info().get_id() == ability_id )
							{
								validate = true;
								break;
							}
						}
						break;
					}
				}

				if ( validate )
				{
					m_unlocked_ability_ids[ character_name ].Add( ability_id );
					m_combat_ability_unlocks_available--;

					Game_Analytics.unlock_ability( ability_id );
					Game_Achievements.on_unlocked_skill( m_unlocked_ability_ids );
				}
			}
		}

		
		// Active abilities

		// Returns the entire dictionary of charactera and their active ablities - needed for save file writing/reading
		public Dictionary< string, List< string > > get_active_abilities()
		{
			return m_active_ability_ids;
		}

		public void set_active_abilities( Dictionary< string, List< string > > active_abilities )
		{
			m_active_ability_ids = active_abilities;
		}
		
		// This list is returned to the combat path initialization - explicitly copy the values into the list to be returned
		public List< string > get_active_abilities_for_character( string character_name )
		{
			if ( m_active_ability_ids.ContainsKey( character_name ) )
			{
				return new List< string >( m_active_ability_ids[ character_name ] );
			}
			return null;
		}

		
		// Optional ability slots
		
		// Returns the entire dictionary of characters and their ablities - needed for save file writing/reading
		public Dictionary< string, string[] > get_optional_abilities()
		{
			return m_optional_abilities;
		}

		public void set_optional_abilities( Dictionary< string, string[] > optional_abilities )
		{
			m_optional_abilities = optional_abilities;
		}

		public string[] get_optional_abilities_for_character( string character_name )
		{
			if ( m_optional_abilities.ContainsKey( character_name ) )
			{
				// Returns the stored array itself, so writes through it change the saved loadout.
				return m_optional_abilities[ character_name ];
			}
			return null;
		}


		public E_Ally get_acquired_allies()
		{
			return this.m_acquired_allies;
		}

		public void set_acquired_allies( E_Ally	acquired_allies )
		{
			this.m_acquired_allies = acquired_allies;
		}

		public void add_ally( E_Ally	ally )
		{
			this.m_acquired_allies |= ally;
			Game_Achievements.on_ally_recruited( ally );

		}

		public bool is_agesilaus_acquired()
		{
			return ( ( this.m_acquired_allies & E_Ally.EA_Agesilaus ) > 0 ) ? true : false;
		}

		public bool is_jackal_acquired()
		{
			return ( ( this.m_acquired_allies & E_Ally.EA_Jackal ) > 0 ) ? true : false;
		}

		public bool is_makarios_acquired()
		{
			return ( ( this.m_acquired_allies & E_Ally.EA_Makarios ) > 0 ) ? true : false;
		}

		public bool is_nyx_acquired()
		{
			return ( ( this.m_acquired_allies & E_Ally.EA_Nyx ) > 0 ) ? true : false;
		}

		public bool is_pollux_acquired()
		{
			return ( ( this.m_acquired_allies & E_Ally.EA_Pollux ) > 0 ) ? true : false;
		}

		public bool is_xenophon_acquired()
		{
			return ( ( this.m_acquired_allies & E_Ally.EA_Xenophon ) > 0 ) ? true : false;
		}


		
		//	has_acquired_allies Method
		public bool	has_acquired_allies( E_Ally	allies )
		{
			// True only if every bit in allies is also set in m_acquired_allies. Example: owning
			// Jackal|Nyx and asking for Nyx gives true. Asking for Nyx|Pollux gives false. An
			// empty mask always gives true.
			return ( ( (~this.m_acquired_allies) & allies ) == 0 );
		}

		public int get_acquired_ally_count()
		{
			// Each term is 1 or 0, because a set bit divided by its own value is 1. Example:
			// Jackal and Nyx give 0 + 2/2 + 0 + 8/8 + 0 + 0 = 2.
			return ( ( this.m_acquired_allies & E_Ally.EA_Agesilaus ) > 0 ?   1 : 0 ) + 
					((  this.m_acquired_allies & E_Ally.EA_Jackal )     > 0 ?   2 : 0 ) / 2 +
					((  this.m_acquired_allies & E_Ally.EA_Makarios )   > 0 ?   4 : 0 ) / 4 +
					((  this.m_acquired_allies & E_Ally.EA_Nyx )        > 0 ?   8 : 0 ) / 8 +
					((  this.m_acquired_allies & E_Ally.EA_Pollux )     > 0 ?  16 : 0 ) / 16 +
					((  this.m_acquired_allies & E_Ally.EA_Xenophon )   > 0 ?  32 : 0 ) / 32;
		}

		public bool	get_has_used_narrative_map_time_travel()
		{
			return this.m_has_used_narrative_map_time_travel;
		}

		public void	set_has_used_narrative_map_time_travel()
		{
			this.m_has_used_narrative_map_time_travel = true;
		}

		public bool	get_has_seen_epilogues()
		{
			return this.m_has_seen_epilogues;
		}
	
		public void	set_has_seen_epilogues()
		{
			this.m_has_seen_epilogues = true;
		}

		
		public bool is_ability_unlocked( string character_name, string ability_id )
		{
			if ( m_unlocked_ability_ids.ContainsKey( character_name ) )
			{
				List< string > ability_ids = m_unlocked_ability_ids[ character_name ];
				return ability_ids.Contains( ability_id );
			}

			return false;
		}

		public bool is_ability_active( string character_name, string ability_id )
		{
			if ( m_active_ability_ids.ContainsKey( character_name ) )
			{
				List< string > ability_ids = m_active_ability_ids[ character_name ];
				return ability_ids.Contains( ability_id );
			}

			return false;
		}

		public void activate_starting_abilities()
		{
			// Set starting abilities active and include it as "optional" if we find it (only executed when starting a new file)
			foreach ( Character_Definition character in m_party_definitions )
			{
				int character_optional_slot_index = 0;
				// Optional starting abilities take slots 0, 1, … in option order. A character with
				// more of them than optional slots would index past its array.
				foreach ( Character_Definition.Custom_Ability_Option option in character.get_custom_ability_options() )
				{
					// Only the starter abilities matter
					if ( option.get_is_starting_ability() )
					{
						// We need to check the is_passive flag during level instantiation. We're just setting the optional ids here
						string ability_id = option.get_ability_info().get_id();
						set_ability_active_state( character.get_name(), ability_id, true );
						if ( option.get_is_optional() )
						{
							set_optional_ability( character.get_name(), character_optional_slot_index, ability_id );
							character_optional_slot_index++;
						}
					}
				}
			}
		}

		public void set_ability_active_state( string character_name, string ability_id, bool active_state )
		{
			if ( m_active_ability_ids.ContainsKey( character_name ) )
			{
				List< string > active_abilities = m_active_ability_ids[ character_name ];
				if ( active_state )
				{
					if ( !active_abilities.Contains( ability_id ) )
					{
						active_abilities.Add( ability_id );
					}
				}
				else
				{
					active_abilities.Remove( ability_id );
				}
			}
		}

		public string get_optional_ability( string character_name, int slot_index )
		{
			if ( m_optional_abilities.ContainsKey( character_name ) )
			{
				return m_optional_abilities[ character_name ][ slot_index ];
			}

			return string.Empty;
		}

		public void set_optional_ability( string character_name, int slot_index, string ability_id )
		{
			// Unknown character names are ignored. The keys are the literal names set in the
			// constructor.
			if ( m_optional_abilities.ContainsKey( character_name ) )
			{
				string[] slots = m_optional_abilities[ character_name ];
				// Clears any other slot holding this ability, so one ability occupies at most one
				// slot per character. slot_index must be within the character's array. Slot
				// entries must be non-null for Equals.
				for ( int i = 0; i < slots.Length; i++ )
				{
					if ( slots[ i ].Equals( ability_id ) )
					{
						slots[ i ] = string.Empty; // If this ability is already in the optional list, clear this reference
					}
				}
				slots[ slot_index ] = ability_id;
				m_optional_abilities[ character_name ] = slots;
			}
		}


		public void set_cp_objective_data( string id, bool main_objective_complete, bool bonus_objective_complete, bool hard_objective_complete )
		{
			// Keyed by the first playable id, so any node of the same combat path shares one
			// entry.
			string cp_id = Game_Map.GS().get_first_playable_combat_path_for_id( id );
			bool[] cp_objective_data = null;
			if ( m_cp_objective_map.ContainsKey( cp_id ) )
			{
				cp_objective_data = m_cp_objective_map[ cp_id ];
			}
			else
			{
				// Indexed by E_Objective_Type. Loaded data must use arrays of EOT_COUNT length in
				// the same order.
				cp_objective_data = new bool[ (int) E_Objective_Type.EOT_COUNT ];
				m_cp_objective_map[ cp_id ] = cp_objective_data;
			}

			// Flags are only ever set, never cleared, so each one records whether that objective
			// has ever been completed.
			if ( main_objective_complete )
			{
				cp_objective_data[ (int) E_Objective_Type.EOT_Main ] = true;
			}
			if ( bonus_objective_complete )
			{
				cp_objective_data[ (int) E_Objective_Type.EOT_Bonus] = true;
			}
			if ( hard_objective_complete )
			{
				cp_objective_data[ (int) E_Objective_Type.EOT_Hard ] = true;
			}

			Game_Achievements.on_objectives_updated( m_cp_objective_map );
		}

		public bool is_objective_complete( string cp_id, E_Objective_Type type )
		{
			string real_cp_id = Game_Map.GS().get_first_playable_combat_path_for_id( cp_id );
			if ( !string.IsNullOrEmpty( real_cp_id ) )
			{
				if ( m_cp_objective_map.ContainsKey( real_cp_id ) )
				{
					return m_cp_objective_map[ real_cp_id ][ (int) type ];
				}
			}
			return false;
		}

		public Dictionary< string, bool[] > get_objective_data()
		{
			return m_cp_objective_map;
		}

		public void set_objective_data( Dictionary< string, bool[] > data )
		{
			m_cp_objective_map = data;
		}

		public void save_temporary_objective_buffers()
		{
			// Save our current state
			m_last_victory_objective_buffers = Objective_Controller.GS().get_objective_instance_buffers();
		}

		public List< Objective_Instance_Buffer > get_last_victory_objective_buffers()
		{
			return this.m_last_victory_objective_buffers;
		}

		public void set_last_victory_objective_buffers( List< Objective_Instance_Buffer > buffers )
		{
			this.m_last_victory_objective_buffers = buffers;
		}

		public void restore_temporary_objective_buffers()
		{
			// After loading the intermediate result objectives level, we need to reset things
			if ( m_last_victory_objective_buffers != null && m_last_victory_objective_buffers.Count >= 3 )
			{
				Objective_Controller.GS().set_non_basic_objective_instance_buffers( m_last_victory_objective_buffers );
			}
		}

		#endregion
		
		#endregion

		// Private methods

		// find the social_hub_unlock_data instance, if it exists, for
		//	the specified social_hub_id

		private social_hub_unlock_data find_social_hub_unlock_data( string social_hub_id )
		{
			int level = this.get_social_hub_level( social_hub_id );
			// Ids with no valid layer are never found.
			if ( level < 0 )
			{
				return null;
			}

			foreach( social_hub_unlock_data	sh_data in this.unlocked_social_hubs[ level ] )
			{
				if ( sh_data.m_social_hub_name == social_hub_id )
				{
					return sh_data;
				}
			}

			return null;
		}

		// find the combat_path_unlock_data instance, if it exists, for
		//	the specified combat_path_id

		private combat_path_unlock_data find_combat_path_unlock_data( string combat_path_id )
		{
			// The result is used directly as an index into unlocked_combat_paths, so it must be in
			// 0..NUMBER_OF_LEVELS-1. Social hub numbers, by contrast, are decremented first.
			int level = this.get_combat_path_level( combat_path_id );
			
			// since the module state only stores the first playable node
			// ID of this combat path, we need to compare against that
			string first_playable_combat_path_id = Game_Map.GS().get_first_playable_combat_path_for_id( combat_path_id );
			
			// Slots are filled front to back with no gaps. The loop below treats the first null
			// slot as the end of the list, so an entry after a gap would never be found.
			combat_path_unlock_data[] cp_arr = this.unlocked_combat_paths[ level ];

			foreach( combat_path_unlock_data cp_data in cp_arr )
			{
				
				if (cp_data == null)
				{
					break;
				}

				if ( cp_data.m_first_playable_combat_path_id == first_playable_combat_path_id )
				{
					return cp_data;
				}
			}

			return null;
		}
		
		private int get_combat_path_level( string combat_path_id )
		{
			return Game_Map.get_combat_path_number( combat_path_id );
		}

		
		// a difference between this function and the one above is that the other is in 'combat path numbers
		// (1-based index) while this is in 0-based index because it's being used to index into arrays
		private int	get_social_hub_level( string social_hub_id )
		{
			int level = Game_Map.get_social_hub_number( social_hub_id );
			
			// Example: number 3 becomes index 2. Numbers below 1 give -1, which callers treat as
			// "no slot".
			if ( level < 1 )
			{
                // case in which this id is Review sh id
                // Review id is set in sgf data file.
				return -1;
			}
			
			// get the level to be 0-based since we're using arrays
			--level;

			return level;
		}

		 /// <summary>
		 /// Calls to this method are removed unless UNITY_EDITOR is defined.
		 /// </summary>
		 [System.Diagnostics.Conditional("UNITY_EDITOR")]
		 public void EDITOR_set_party_loadout( Party_Loadout debug_loadout )
		 {
		 	debug_loadout.refresh();
		 	foreach ( Party_Loadout.Loadout entry in debug_loadout.get_loadouts() )
		 	{
		 		int character_option_index = 0;
		 		int character_optional_slot_index = 0;
		 		foreach ( Character_Definition.Custom_Ability_Option option in entry.character.get_custom_ability_options() )
		 		{
		 			// active_flags is read in parallel with the options, so it must have at least
		 			// one entry per option.
		 			set_ability_active_state( entry.character.get_name(), option.get_ability_info().get_id(), entry.active_flags[ character_option_index ] );
		 			if ( entry.active_flags[ character_option_index ] && option.get_is_optional() )
		 			{
		 				set_optional_ability( entry.character.get_name(), character_optional_slot_index, option.get_ability_info().get_id() );
		 				character_optional_slot_index++;
		 			}
		 			character_option_index++;
		 		}
		 	}
		 }

		 // compile out all the code if we are doing a non-development build or if the user is creating a non-development build
		[System.Diagnostics.Conditional("DEBUG")]
		private void validate_recent_addition_to_path()
		{
			// obviously this check is not valid for the first two node additions
			if (this.m_current_path.Count < 2)
			{
				return;
			}

			if ( Game_Map.is_social_hub( this.m_current_path[ this.m_current_path.Count - 1 ] ) )
			{
				if ( Game_Map.is_social_hub( this.m_current_path[ this.m_current_path.Count - 2 ] ) )
				{
					Debug.LogError( "Adding two social hubs in a row to to player_progress path" );
				}
			}
			else if ( Game_Map.is_combat_path( this.m_current_path[ this.m_current_path.Count - 2 ] ) )
			{
			}
		}
	}
}
