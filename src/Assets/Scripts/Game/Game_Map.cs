/*
 * Loads a line-based text resource of social hubs and combat paths into two dictionaries keyed by
 * id, then answers lookups on them: names, asset paths, hub links and where a path leads. GS()
 * creates one shared instance lazily, and load() must run on it before any instance lookup.
 * is_loaded() reports whether that load finished without an exception. Static helpers read the
 * kind and number of a hub or path straight from its id text, and
 * get_first_playable_combat_path_for_id uses both to walk path chains. Looking up an unknown id
 * throws KeyNotFoundException from the dictionaries.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace N_game
{
	public class Game_Map
	{
		/// <summary>
		/// Compared both as a whole tag line in load() and as the first two characters of an id in
		/// is_social_hub.
		/// </summary>
		private const string social_hub_tag = "sh";
		private const string combat_path_tag = "cp";

		//******************************
		private struct social_hub_node
		{
			public string id;
			public string player_facing_name;
			public string asset_path;
			/// <summary>
			/// get_social_hub_combat_paths hands out this same List, so changes a caller makes are
			/// seen through the map.
			/// </summary>
			public List<string> combat_path_link_ids;
		}

		//******************************
		private struct combat_path_node
		{
			public string id;
			public string asset_path;
			public string destination_social_hub_id;
			/// <summary>
			/// Left null when the record's destination count is 0; get_combat_path_destination_id
			/// then returns destination_social_hub_id.
			/// </summary>
			public string destination_combat_path_id;
			public bool is_first_playable;
		}

		//******************************

		private static Game_Map m_self_reference;
		/// <summary>
		/// Set only after the whole file parses without an exception.
		/// </summary>
		private bool m_is_loaded;

		private Dictionary<string, social_hub_node> m_social_hub_map;
		private Dictionary<string, combat_path_node> m_combat_path_map;

		//******************************

		private Game_Map()
		{
			m_social_hub_map = new Dictionary<string, social_hub_node>( );
			m_combat_path_map = new Dictionary<string, combat_path_node>( );
		}

		//******************************

		public bool is_loaded()
		{
			return m_is_loaded;
		}

		//******************************

		public static Game_Map GS()
		{
			// Creates the instance on first call; it starts empty and unloaded.
			if( m_self_reference == null )
			{
				m_self_reference = new Game_Map( );
			}

			return m_self_reference;
		}

		//******************************

		public static bool is_social_hub( string scene_id )
		{
			// For example, "sh3_x" gives "sh" and returns true. An id shorter than two characters
			// makes Substring throw.
			return scene_id.Substring( 0, 2 ) == social_hub_tag;
		}

		//******************************

		public static bool is_combat_path( string scene_id )
		{
			return scene_id.Substring( 0, 2 ) == combat_path_tag;
		}

		//******************************

		public static int get_social_hub_number( string level_name )
		{
			// The digits run from index 2 to the first '_'. For "sh12_rhodes", '_' is at 4, so
			// Substring(2, 2) is "12" and the result is 12. With no '_', IndexOf is -1, the length
			// is negative and Substring throws.
			int tagCheckIndex = level_name.IndexOf( '_' );
			string substring = level_name.Substring( 2, tagCheckIndex - 2 );
			return Convert.ToInt32( substring );
		}

		//******************************

		public static int get_combat_path_number( string level_name )
		{
			// the level number starts after the second occurence of '_'
			int tag_last_occurence_index = level_name.IndexOf( '_', level_name.IndexOf( '_' ) + 1 );

			// The digits start after "cp_". For "cp_12_a", the second '_' is at 5, so the count is
			// 2 and the result is 12.
			int substring_start_index = 3;
			int substring_count = tag_last_occurence_index - substring_start_index;

			return Convert.ToInt32( level_name.Substring( substring_start_index, substring_count ) );
		}

		//******************************

		public string get_social_hub_name( string social_hub_id )
		{
			return m_social_hub_map[social_hub_id].player_facing_name;
		}

		//******************************

		public string get_social_hub_asset_name( string social_hub_id )
		{
			return m_social_hub_map[social_hub_id].asset_path;
		}

		public List<string> get_social_hub_combat_paths( string social_hub_id )
		{
			return m_social_hub_map[social_hub_id].combat_path_link_ids;
		}

		/// <summary>
		/// Returns the id itself if it is first-playable. Otherwise it searches the chains that
		/// start at the hub numbered one below this path's destination hub, then falls back to
		/// walking forward from the node. Example: hub sh1 links cp_1_a, which leads to
		/// first-playable cp_2_b and has destination hub sh2. Asking for cp_1_a gives hub 1, finds
		/// cp_1_a in that chain, and returns "cp_2_b".
		/// </summary>
		public string get_first_playable_combat_path_for_id( string combat_path_id )
		{
			// Until we get the direct path, use this logic to find the first playable path for the given id
			combat_path_node node = m_combat_path_map[combat_path_id];
			if( node.is_first_playable ) 
			{
				return combat_path_id;
			}

			// find the social hub that came before this combat path node
			int original_sh_number = Game_Map.get_social_hub_number( node.destination_social_hub_id ) - 1;
			foreach( var sh_pair in m_social_hub_map )
			{
				if( original_sh_number == Game_Map.get_social_hub_number( sh_pair.Value.id ) )
				{
					// We found the starting social hub for this combat path.
					// Now we need to find all path chains until we get to the one that has the origin social hub
					// as its destination

					foreach( string combat_path_id_link in sh_pair.Value.combat_path_link_ids )
					{
						combat_path_node chain_node = m_combat_path_map[combat_path_id_link];
						bool end_of_the_chain_has_the_id = false;
						string end_of_chain_id = null;

						// Follows destinations until a node has none. end_of_chain_id keeps the
						// last first-playable node seen and stays null if there is none.
						while( true )
						{
							if( chain_node.id.Equals( combat_path_id ) )
							{
								end_of_the_chain_has_the_id = true;
							}

							if( chain_node.is_first_playable )
							{
								end_of_chain_id = chain_node.id;
							}

							if( chain_node.destination_combat_path_id != null )
							{
								chain_node = m_combat_path_map[chain_node.destination_combat_path_id];
							}
							else
							{
								break;
							}
						}

						// Did we find the path? If so, we're done, return that path.
						if( end_of_the_chain_has_the_id ) 
						{
							// Can be null when the chain contains the id but no node in it is
							// first-playable.
							return end_of_chain_id;
						}
					}
				}
			}

			// It's not being sent by a social hub. There is a path chain somewhere. Convert this to it's first playable path
			while( !string.IsNullOrEmpty( node.destination_combat_path_id ) )
			{
				// Fallback: the first first-playable node reached by following destinations
				// forward from the requested node.
				node = m_combat_path_map[node.destination_combat_path_id];
				if(node.is_first_playable )
				{
					return node.id;
				}
			}

			// Waaaaaaaaait, didnt find it at all, dont know what you want. Invalid.
			return null;
		}

		//******************************

		public string get_combat_path_asset_name( string combat_path_id )
		{
			return m_combat_path_map[combat_path_id].asset_path;
		}

		public string get_combat_path_destination_social_hub_id( string combat_path_id )
		{
			return m_combat_path_map[combat_path_id].destination_social_hub_id;
		}

		public List<string> get_combat_path_ids()
		{
			List<string> id_list = new List<string>( );
			// A new list, so callers can change it without touching the map.
			id_list.AddRange( m_combat_path_map.Keys );
			return id_list;
		}

		public string get_combat_path_destination_id( string combat_path_id )
		{
			combat_path_node combat_path_info = m_combat_path_map[combat_path_id];
			// A path with a next path reports that path; otherwise it reports its hub.
			if( combat_path_info.destination_combat_path_id != null )
			{
				return combat_path_info.destination_combat_path_id;
			}

			return combat_path_info.destination_social_hub_id;
		}

		//******************************

		public void load()
		{
			TextAsset asset = null;
			System.IO.StringReader reader = null;

			try
			{
				// The resource path comes from Directories.game_map_path.
				asset = Resources.Load( Directories.game_map_path, typeof( TextAsset ) ) as TextAsset;
				reader = new System.IO.StringReader( asset.ToString( ) );

				// Each record starts with a tag line. Lines that are not exactly "sh" or "cp" at
				// that point are read and skipped.
				while( reader.Peek( ) != -1 )
				{
					string tag = reader.ReadLine( );
					if( tag == social_hub_tag )
					{
						social_hub_node node = new social_hub_node( );
						node.id = reader.ReadLine( );
						node.player_facing_name = reader.ReadLine( );
						node.asset_path = reader.ReadLine( );

						// int.Parse throws on a non-number, which ends the load through the catch
						// below.
						int combat_path_link_count = int.Parse( reader.ReadLine( ) );
						node.combat_path_link_ids = new List<string>( combat_path_link_count );
						for( int i = 0; i < combat_path_link_count; ++i )
						{
							node.combat_path_link_ids.Add( reader.ReadLine( ) );
						}

						m_social_hub_map.Add( node.id, node );
					}
					else if( tag == combat_path_tag )
					{
						combat_path_node node = new combat_path_node( );
						node.id = reader.ReadLine( );

						string first_playable = reader.ReadLine( );
						// Any other text, including an empty line, leaves is_first_playable false.
						if( first_playable.ToLower( ).Trim( ).Equals( "true" ) )
						{
							node.is_first_playable = true;
						}

						node.asset_path = reader.ReadLine( );
						node.destination_social_hub_id = reader.ReadLine( );
						int num_destination_combat_paths = int.Parse( reader.ReadLine( ).Trim( ) );

						if( num_destination_combat_paths > 0 )
						{
							// When the count is positive, only one destination line is read here.
							node.destination_combat_path_id = reader.ReadLine( ).Trim( );
						}

						// Dictionary.Add throws on a duplicate id, so a second load() on the same
						// instance fails at the first record and is logged.
						m_combat_path_map.Add( node.id, node );
					}
				}

				m_is_loaded = true;
			}
			catch( Exception ex )
			{
				// Entries added before the failure stay in the maps, while m_is_loaded remains
				// false.
				Debug.LogError( "Failed to load game map: " + ex.Message );
			}
			finally
			{
				reader = null;
				// Runs on both success and failure to release the text asset.
				Resources.UnloadAsset( asset );
				asset = null;
			}
		}
	}

}
