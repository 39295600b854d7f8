/*
 * Runs a social hub scene: it holds the hub's id and story paths, unlocks exits in the player's
 * progress data, and queues a combat path to load when one is selected. preload must store the
 * info before init, which sets up the UI, highlights the story map button if any exit is already
 * unlocked, refreshes clickable regions, fires the hub-started event and starts the audio. Update
 * performs the queued load only once no dialogue is active and no tutorials are pending. GS
 * returns the static reference that Awake sets and OnDestroy clears.
 */
using UnityEngine;
using System.Collections.Generic;
using N_social_hub_ui;
using N_player_progress_data;
using N_game;

namespace N_social_hub
{
    /// <summary>
    /// One exit from a hub: the combat path to play and the hub it leads to.
    /// </summary>
    public class Story_Path
    {
        public string destination_social_hub_id;
        public string combat_path_id;
    }

    public struct social_hub_info
    {
        public string id;
        public List<Story_Path> story_paths;

        /// <summary>
        /// False for a default struct, whose fields are both null.
        /// </summary>
        public bool is_initialized( )
        {
            return id != null && story_paths != null;
        }
    }
    
    public class Social_Hub : MonoBehaviour
    {
        const string C_ARTEMIS_DEPARTURE_DIALOGUE_FILE_NAME = "artemis_departure_lines";
        /// <summary>
        /// Points at the most recently awakened instance and is null once an instance is destroyed.
        /// </summary>
        private static Social_Hub     m_self_reference;
        private Social_Hub_UI         m_sh_ui;

        [SerializeField] private AudioClip               m_music_clip;
        [SerializeField] private AudioClip               m_ambient_clip;

        // current info
        private social_hub_info m_current_info;
        
        // path loading
        private string m_combat_path_to_load;
        
        /// <summary>
        /// Adds the hub-independent dialogue file name to the caller's list, which must be
        /// non-null.
        /// </summary>
        public static void append_universal_social_hub_dialogue_file_names( ref List<string> dialogue_file_names )
        {
            dialogue_file_names.Add( C_ARTEMIS_DEPARTURE_DIALOGUE_FILE_NAME );
        }

        private void Awake( )
        {
            m_self_reference = this;
            
            if( m_sh_ui == null )
            {
                m_sh_ui = GetComponent<Social_Hub_UI>( );
            }
        }

        /// <summary>
        /// Copies the info struct; init reads its story paths, so this call must come first.
        /// </summary>
        public void preload( social_hub_info sh_info )
        {
            m_current_info = sh_info;
        }
        
        public void init( )
        {
            m_sh_ui.init( );

            // check to see if we need to highlight the storymap button
            for (int i = 0; i < m_current_info.story_paths.Count; i++ )
            {
                Story_Path path = m_current_info.story_paths[i];
                
                // A single unlocked exit is enough to highlight the button, hence the break.
                if( Player_Progress_Data.get_active( ) != null
                    && Player_Progress_Data.get_active( ).is_social_hub_exit_unlocked( m_current_info.id, path.combat_path_id, path.destination_social_hub_id ) )
                {
                    m_sh_ui.highlight_story_map_button( );
                    break;
                }
            }
            
            GS( ).refresh_clickable_regions( );
			
            Game_State_Machine.GS( ).fire_event( new game_state_machine_event( N_game.E_Game_State_Event_Type.SOCIAL_HUB_STARTED ), null );

            if( m_music_clip != null )
            {
                Sound_Manager.GS( ).play_music_clip( m_music_clip );
            }

            if( m_ambient_clip != null )
            {
                Sound_Manager.GS( ).play_ambient_clip( m_ambient_clip );
            }
        }

        private void Update( )
        {
            // The load waits while dialogue or tutorials are pending; clearing the field
            // afterwards stops it from loading again next frame.
            if( m_combat_path_to_load != null && ( !Prototype_GUI.GS( ).is_dialogue_active( ) && !Tutorial_System.GS( ).has_tutorials_to_process( ) ) )
            {
                Game_State_Machine.GS( ).load_combat_path( m_combat_path_to_load, E_Load_Type.ELT_NORMAL_PROGRESS_LOAD );
                m_combat_path_to_load = null;
            }
        }

        private void OnDestroy( )
        {
            m_self_reference = null;
        }

        public static Social_Hub GS( )
        {
            return m_self_reference;
        }

        public string get_id( )
        {
            return m_current_info.id;
        }

        public void refresh_clickable_regions( )
        {
            // Finds every active region in the loaded scenes, not just those under this hub.
            Clickable_Region[] clickable_regions = FindObjectsOfType( typeof( Clickable_Region ) ) as Clickable_Region[];
			
            foreach( Clickable_Region cr in clickable_regions )
            {
                cr.force_recalculate_associate_line( );
            }
        }

        public void hide_buttons( bool is_hidden )
        {
            if( m_sh_ui != null )
            {
                m_sh_ui.hide_buttons( is_hidden );
            }
        }

        /// <summary>
        /// path_checksum is compared with the string hash of each destination id, so a caller
        /// passes destination_id.GetHashCode(). Each matching path that is still locked is
        /// unlocked, logged to analytics with its index and saved at once; the UI highlight and the
        /// two tutorials run only if at least one exit was unlocked by this call.
        /// </summary>
        public void unlock_path( int path_checksum )
        {
            bool saw_path = false;
            bool unlocked_previously = false;

            for( int i = 0; i < m_current_info.story_paths.Count; i++ )
            {
                Story_Path path = m_current_info.story_paths[i];

                if( path.destination_social_hub_id.GetHashCode() == path_checksum )
                {
                    saw_path = true;

                    if( !Player_Progress_Data.get_active( ).is_social_hub_exit_unlocked( m_current_info.id, path.combat_path_id, path.destination_social_hub_id ) )
                    {
                        unlocked_previously = true;
                        Game_Analytics.unlock_exit( m_current_info.id, i );

                        Player_Progress_Data.get_active( ).set_social_hub_exit_unlocked( m_current_info.id, path.combat_path_id, path.destination_social_hub_id );
                        Game_Storage.save_playthrough_details( Profile.GS( ).get_active_profile_name( ) );
                    }
                }
            }

            if( unlocked_previously )
            {
                if( m_sh_ui != null )
                {
                    m_sh_ui.highlight_story_map_button( );
                }

                Tutorial_System.GS( ).play_tutorial( "path unlocked" );
                Tutorial_System.GS( ).play_tutorial( "story_map_explanation" );
            }
        }

        public void lock_path( int path_checksum )
        {
            Debug.LogError( "TODO(robin): disabled this for now" );
        }


        /// <summary>
        /// Refreshes pre-departure details for each path whose exit to destination_id is unlocked
        /// and saves. It then queues the first path to that destination whose resolved combat path
        /// contains the filter's resolved id; an empty filter takes the first path to that
        /// destination.
        /// </summary>
        public void select_path( string destination_id, string cp_id_filter )
        {
            // refresh the details of interest for all combat paths that lead to this destination
            foreach( Story_Path path in m_current_info.story_paths )
            {
                // Each listed path is tested against the requested destination rather than its
                // own, so its combat path is refreshed whenever its exit to that destination is
                // unlocked.
                if( Player_Progress_Data.get_active( ).is_social_hub_exit_unlocked( m_current_info.id, path.combat_path_id, destination_id ) )
                {
                    Player_Progress_Data.get_active( ).refresh_pre_departure_details_for_combat_path( path.combat_path_id );
                }
            }
            
            Game_Storage.save_playthrough_details( Profile.GS( ).get_active_profile_name( ), true );

            string cp_id_filter_with_group_index = string.IsNullOrEmpty (cp_id_filter) ? string.Empty : Game_Map.GS( ).get_first_playable_combat_path_for_id( cp_id_filter );

            for (int i = 0; i < m_current_info.story_paths.Count; i++) {
                string test_cp_id_with_group_index = Game_Map.GS( ).get_first_playable_combat_path_for_id( m_current_info.story_paths[i].combat_path_id );
                
                if( m_current_info.story_paths[i].destination_social_hub_id == destination_id )
                {
                    // Both ids are first resolved through the game map to their first playable
                    // path, and the match is by substring, so any resolved id containing the
                    // filter's resolved id counts.
                    if (string.IsNullOrEmpty (cp_id_filter) || test_cp_id_with_group_index.Contains(cp_id_filter_with_group_index)) {
                        // finish dialogue
                        Dialogue_System.finish_social_hub_dialogue (m_current_info.story_paths [i].destination_social_hub_id);

                        // request the load
                        m_combat_path_to_load = m_current_info.story_paths [i].combat_path_id;
                        // Only the first match is queued; Update performs the load later.
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Conditional on DEBUG, so calls to this method are removed from builds without that
        /// symbol.
        /// </summary>
        [System.Diagnostics.Conditional( "DEBUG" )]
        public void debug_unlock_all_paths( )
        {
            for( int i = 0; i < m_current_info.story_paths.Count; i++ )
            {
                Story_Path path = m_current_info.story_paths[i];
                Player_Progress_Data.get_active( ).set_social_hub_exit_unlocked( m_current_info.id, path.combat_path_id, path.destination_social_hub_id );
            }
            
            Game_Storage.save_playthrough_details( Profile.GS( ).get_active_profile_name( ) );
        }
    }
}
