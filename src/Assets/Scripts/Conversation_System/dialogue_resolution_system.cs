/*
 * A singleton that holds dialogue chunks, scores each against the details in a shared detail
 * manager, and returns the best-scoring chunk, picking at random among ties. Playing a chosen
 * chunk applies its details, pushes its speaker and text to the GUI, and appends it to an
 * in-memory conversation log. The log can later be written to a file and copied to the clipboard.
 * Map descriptions live in two separate lists, which are swapped into the active list only for the
 * length of one lookup. Each lookup first saves the reply state and restores it afterwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using N_game;
using N_detail_manager;
using N_dialogue_loader;
using N_dialogue;
using N_dialogue_internal;
using N_criteria_shared;

namespace N_dialogue_resolution
{
	// Takes a list of available details
	// Cycles through the dialogue chunks and returns the one
	// with the highest matching criteria

	//----------------
	// Dialogue Resolution System
	//----------------
	public class dialogue_resolution_system
	{
		/// <summary>
		/// The active pool that resolve_dialogue searches and that
		/// load_dialogue_chunks_and_set_initial_details appends to. The two description lists below
		/// are assigned here only while a description is being resolved.
		/// </summary>
		private List< dialogue_chunk > m_dialogue_chunks;
        private List< dialogue_chunk > m_narrative_map_descriptions;
        private List< dialogue_chunk > m_geographic_map_destination_descriptions;


		/// <summary>
		/// Shared detail state that chunks are scored against. It is replaced by reset and
		/// set_detail_manager, and loading initial-details chunks writes into whichever instance is
		/// current.
		/// </summary>
		private detail_manager m_detail_manager;

		// For debugging, we want to add spoken checkpoints once they're played so we don't redo the same
		// checkpoint in consecutive dialogue lines
		private List< Int32 > m_debug_combat_checkpoints_played;

        /// <summary>
        /// Chunks in the order they were played, plus end-of-conversation markers. It is recreated
        /// by reset and clear_loaded_chunks.
        /// </summary>
        private List< dialogue_chunk > m_logged_conversation;

        /// <summary>
        /// Stays null until play_dialogue_line first runs.
        /// </summary>
        private dialogue_chunk m_last_line_played;

		//----------------
		// Constructor
		//
		private dialogue_resolution_system()
		{
			// reset fills m_dialogue_chunks with the auto_load chunks. That list is set aside so
			// the loader, which only appends to m_dialogue_chunks, can be pointed at fresh lists
			// to build the two description pools. Initial-details chunks in those files still
			// write to the shared detail manager.
			reset();
            List< dialogue_chunk > auto_load_chunks = m_dialogue_chunks;
            m_dialogue_chunks = new List< dialogue_chunk >();
            load_dialogue_chunks_and_set_initial_details( Directories.narrative_social_hub_descriptions + "base_descriptions" );
            load_dialogue_chunks_and_set_initial_details( Directories.narrative_social_hub_descriptions + "sh4_descriptions" );
            load_dialogue_chunks_and_set_initial_details( Directories.narrative_social_hub_descriptions + "sh5_descriptions" );
            load_dialogue_chunks_and_set_initial_details( Directories.narrative_social_hub_descriptions + "sh6_descriptions" );
            load_dialogue_chunks_and_set_initial_details( Directories.narrative_social_hub_descriptions + "endgame_descriptions" );

            // Everything loaded since the previous fresh list becomes the narrative description
            // pool.
            m_narrative_map_descriptions = m_dialogue_chunks;

            m_dialogue_chunks = new List< dialogue_chunk >();

            load_dialogue_chunks_and_set_initial_details( Directories.geographic_map_destination_descriptions + "sh1_descriptions" );
            load_dialogue_chunks_and_set_initial_details( Directories.geographic_map_destination_descriptions + "sh2_descriptions" );
            load_dialogue_chunks_and_set_initial_details( Directories.geographic_map_destination_descriptions + "sh3_descriptions" );
            load_dialogue_chunks_and_set_initial_details( Directories.geographic_map_destination_descriptions + "sh4_descriptions" );
            load_dialogue_chunks_and_set_initial_details( Directories.geographic_map_destination_descriptions + "sh5_descriptions" );
            load_dialogue_chunks_and_set_initial_details( Directories.geographic_map_destination_descriptions + "sh6_descriptions" );
            load_dialogue_chunks_and_set_initial_details( Directories.geographic_map_destination_descriptions + "sh7_descriptions" );
            load_dialogue_chunks_and_set_initial_details( Directories.geographic_map_destination_descriptions + "sh8_descriptions" );

            m_geographic_map_destination_descriptions = m_dialogue_chunks;

            // Put the auto_load chunks back as the active pool, so normal dialogue never sees the
            // description chunks.
            m_dialogue_chunks = auto_load_chunks;

            m_last_line_played = null;
		}

		//----------------
		// Singleton GetSet
		//----------------
		private static dialogue_resolution_system m_self_reference;

        private const string CONVERSATION_LOG_FILE_NAME = "conversation_log.txt";

		/// <summary>
		/// The instance is created lazily on the first call, and the constructor loads every
		/// description file at that point.
		/// </summary>
		public static dialogue_resolution_system GS()
		{
			if ( m_self_reference == null )
			{
				m_self_reference = new dialogue_resolution_system();
			}

			return m_self_reference;
		}

		//----------------
		// Reset chunks, details and logging, then load the auto-load dialogue.
		//----------------
		public void reset()
		{
			// The detail manager must be recreated before loading, because initial-details chunks
			// in auto_load are applied to it.
			m_dialogue_chunks = new List< dialogue_chunk >();
			m_detail_manager = new detail_manager();
			m_debug_combat_checkpoints_played = new List< Int32 >();
            load_dialogue_chunks_and_set_initial_details( Directories.dialogue_path + "auto_load" );

            reset_dialogue_logging();
		}

		//----------------
		//
		//----------------
		public void add_dialogue_chunk( dialogue_chunk d_chunk )
		{
			m_dialogue_chunks.Add( d_chunk );
		}

		//----------------
		//
		//----------------
		public detail_manager get_detail_manager()
		{
			return m_detail_manager;
		}

		//----------------
		//
		//----------------
		public void set_detail_manager( detail_manager manager )
		{
			m_detail_manager = manager;
		}

		//----------------
		// Identify the appropriate dialogue chunk.
		//----------------
		public dialogue_chunk resolve_dialogue()
		{
			List< dialogue_chunk > matched_dialogue_chunks = new List< dialogue_chunk >();
			Int32 match_point = 0;

            bool has_reply = m_detail_manager.has_reply();

			for ( uint i = 0; i < m_dialogue_chunks.Count; ++i )
			{
				// Chunks that match no details score 0 and are never chosen. If every chunk scores
				// 0, the method returns null.
				Int32 matched_details = 0;

				dialogue_chunk chunk = m_dialogue_chunks[ (Int32) i ];
                // While a reply is pending, only reply chunks are eligible.
                if ( has_reply && !chunk.is_reply() )
                {
                    continue;
                }

				//----------------
				// For each criterion in dialogue chunk, attempt to match from all
				// the details
				//
				matched_details = chunk.match_details( m_detail_manager.get_details() );

				//----------------
				// Keep track of the chunks that match with the most details
				// 'match_point' is basically the number of details that the
				// current chunk(s) share with the current detail set.
				//
				
				// This chunk matches more than any we've seen so far, so reset the list
				// of matched dialogue chunks, to contain only it
				if ( matched_details > 0 )
				{
					// Example with scores 2, 3, 3, 1 in that order. The 2 starts the list, the
					// first 3 clears it and raises match_point to 3, the second 3 is added, and
					// the 1 is ignored. The result is two tied chunks.
					if ( matched_details > match_point )
					{
						// make sure there is nothing in the list, before re-assigning match point
						matched_dialogue_chunks.Clear();

						match_point = matched_details;
					}
					
					// If it matches equally as well as the chunks in our list, we want to add
					// it to our list
					if ( matched_details == match_point )
					{
						matched_dialogue_chunks.Add( chunk );
					}
				}
			}

			//----------------
			// Resolve the dialogue chunks, randomly, if more than one have the same match
			// power.
			//
			if ( matched_dialogue_chunks.Count > 0 )
			{
				// The upper bound of the int overload is exclusive, so the index runs from 0 to
				// Count - 1.
				Int32 random_index = UnityEngine.Random.Range( 0, matched_dialogue_chunks.Count );
                // The reply is wiped on both paths, so a pending reply restricts only a single
                // resolution.
                m_detail_manager.wipe_reply();
                return matched_dialogue_chunks[ random_index ];
			}
			else
			{
                m_detail_manager.wipe_reply();
                return null;
			}
		}

		//----------------
		// Play a dialogue line.
		//----------------
		public void play_dialogue_line( dialogue_chunk chunk_to_play, bool DEBUG_skip_visualization = false )
		{
            // The last line and the state-machine event are updated before the chunk's details are
            // applied.
            m_last_line_played = chunk_to_play;
            Game_State_Machine.GS().fire_event( new game_state_machine_event( E_Game_State_Event_Type.DIALOGUE_LINE_PLAYING ), null );

			//----------------
			// Set details
			//
			if ( chunk_to_play.m_details_to_set != null )
			{
				// Details are applied before the GUI update and logging, so a later resolve sees
				// them. A reply set here is what makes continue_dialogue proceed.
				m_detail_manager.set_details_and_execute_detail_commands( chunk_to_play.m_details_to_set );
			}
			//----------------
			// Update lines
			//
			Prototype_GUI.GS().update_dialogue_line( chunk_to_play.m_speaker, chunk_to_play.m_dialogue );
			// The debug flag only skips the conversation UI. The prototype GUI and the log are
			// always updated.
			if ( !DEBUG_skip_visualization )
			{
				Conversation_UI_Controller.set_conversation_line( chunk_to_play.m_speaker, chunk_to_play.m_dialogue );
			}
            log_dialogue_line( chunk_to_play );

			debug_record_if_checkpoint_line_played( chunk_to_play );

            if ( m_detail_manager.has_reply() )
            {
            }
		}

		//----------------
        // Returns true if one was found
		//----------------
		public bool resolve_and_play_dialogue( bool DEBUG_skip_visualization = false )
		{
            bool found_dialogue = false;
			// Resolving wipes any pending reply before the chosen line is played.
			dialogue_chunk dc = resolve_dialogue();

			if ( dc != null )
			{
                found_dialogue = true;
				play_dialogue_line( dc, DEBUG_skip_visualization );
			}

            return found_dialogue;
		}

        //----------------
        //
        //----------------
        public void wipe_replies_and_resolve_and_play_dialogue()
        {
            // Wiping first means the reply-only filter in resolve_dialogue is off. The
            // found/not-found result is discarded.
            m_detail_manager.wipe_reply();

            resolve_and_play_dialogue();
        }

        //----------------
        //
        //----------------
        public dialogue_chunk wipe_replies_and_resolve_dialogue()
        {
            m_detail_manager.wipe_reply();

            return resolve_dialogue();
        }

        //----------------
        // Try to resolve and play dialogue, but only if the last chunk that was
        // played was a reply.
        //----------------
        public bool continue_dialogue( bool DEBUG_skip_visualization = false )
        {
            bool result = false;

            // Advances only when the last played chunk left a reply pending. Otherwise it returns
            // false without resolving.
            bool has_reply = m_detail_manager.has_reply();

            if ( has_reply )
            {
                result = resolve_and_play_dialogue( DEBUG_skip_visualization );
            }
            return result;
        }

		//----------------
		//
		//----------------
		public void clear_loaded_chunks()
		{
			// Unlike reset, this keeps the current detail manager and does not reload auto_load.
			// The active pool is simply left empty until chunks are loaded or added.
			m_dialogue_chunks = new List< dialogue_chunk >();
			m_debug_combat_checkpoints_played = new List< Int32 >();

            reset_dialogue_logging();
		}

		//----------------
		//
		//----------------
        public void load_dialogue_chunks_and_set_initial_details( string filename )
		{
			bool thoth_generated;
			List< String_Dialogue_Chunk > loaded_chunks = Dialogue_Loader.load_dialogue_chunks( out thoth_generated, filename  );

			foreach ( String_Dialogue_Chunk s_dialogue_chunk in loaded_chunks )
			{
				// Initial-details chunks are applied to the detail manager immediately and are not
				// added to the pool. All other chunks are appended.
				if ( is_initial_details_chunk( s_dialogue_chunk ) )
				{
					dialogue_chunk d_chunk = new dialogue_chunk( s_dialogue_chunk );
					m_detail_manager.set_details_and_execute_detail_commands( d_chunk.m_details_to_set );
				}
				else
				{
					add_dialogue_chunk( new dialogue_chunk( s_dialogue_chunk ) );
				}
			}
		}


        //----------------
        // 
        //----------------
        public dialogue_chunk get_narrative_map_description( string social_hub_id )
        {
            dialogue_chunk description = null;

            // Swap in the narrative descriptions. The swap changes this instance's field, while
            // resolution goes through GS(), so the two refer to the same list when this is called
            // on the singleton.
            List< dialogue_chunk > temp_chunk_list = m_dialogue_chunks;

            m_dialogue_chunks = m_narrative_map_descriptions;

            // Saved because resolve_dialogue wipes the reply, and the caller's pending reply is
            // put back afterwards through REPLY_ID.
            Int32 previous_reply_id = GS().get_detail_manager().get_reply_id();
            if ( GS().get_detail_manager().has_reply() )
            {
                GS().get_detail_manager().wipe_reply();
            }

            // These situation and hub details stay in the detail manager after the call. Only the
            // chunk list and the reply id are restored.
            GS().get_detail_manager().set_detail( C_Detail_Attribute.SITUATION, C_Detail_Value.NARRATIVE_MAP_LOCATION, "true" );
            GS().get_detail_manager().set_detail( C_Detail_Attribute.STORY_MAP_SOCIAL_HUB_ID, social_hub_id, "true" );
            description = GS().resolve_dialogue();

            // The original pool is restored before the reply id, so the description lookup never
            // affects normal dialogue selection.
            m_dialogue_chunks = temp_chunk_list;

            GS().get_detail_manager().set_detail( C_Detail_Attribute.REPLY_ID, previous_reply_id, true );

            return description;
        }

        //----------------
        // 
        //----------------
        public dialogue_chunk get_depart_description( string current_social_hub_id, string destination_social_hub_id, string combat_path_id )
        {
            detail_manager dm = GS().get_detail_manager();

            dialogue_chunk description = null;

            Int32 previous_reply_id = dm.get_reply_id();
            // Here the reply is wiped unconditionally. resolve_dialogue then runs with the reply
            // filter off, and the saved id is restored at the end.
            dm.wipe_reply();

            List< dialogue_chunk > temp_chunk_list = m_dialogue_chunks;
            m_dialogue_chunks = m_geographic_map_destination_descriptions;

            // The situation, source, destination and combat path details persist after this call,
            // in the same way as in get_narrative_map_description.
            dm.set_detail( C_Detail_Attribute.SITUATION, C_Detail_Value.GEOGRAPHIC_MAP_LOCATION, "true" );
            dm.set_detail( C_Detail_Attribute.STORY_MAP_SOURCE_SOCIAL_HUB_ID, current_social_hub_id, "true" );
            dm.set_detail( C_Detail_Attribute.STORY_MAP_DESTINATION_SOCIAL_HUB_ID, destination_social_hub_id, "true" );
            dm.set_detail( C_Detail_Attribute.STORY_MAP_DESTINATION_COMBAT_PATH_ID, combat_path_id, "true" );
            description = GS().resolve_dialogue();

            m_dialogue_chunks = temp_chunk_list;

            dm.set_detail( C_Detail_Attribute.REPLY_ID, previous_reply_id, true );

            return description;
        }

        public dialogue_chunk get_last_line_played()
        {
            return m_last_line_played;
        }

        //----------------
		// Check to see if we've loaded up a chunk containing "initial details" for the dialogue system.
		//----------------
		private bool is_initial_details_chunk( String_Dialogue_Chunk s_dialogue_chunk )
		{
			if ( s_dialogue_chunk.m_title.ToLower().CompareTo( "initial details" ) == 0 )
			{
				return true;
			}

			return false;
		}

		//----------------
		// Debug function for scripted combat.
		// Checks to see if there is combat dialogue, and renders it if it exists.
		//----------------
		public bool debug_render_next_combat_dialogue_chunk()
		{
            // The first chunk whose criteria accept a scripted-combat situation triggers a full
            // resolution. The loop stops as soon as a resolved chunk is played.
            foreach ( dialogue_chunk d_chunk in m_dialogue_chunks )
            {
                String_Detail situation = new String_Detail( C_Detail_Attribute.SITUATION, C_Detail_Value.COMBAT_SCRIPTED, "true" );
                detail d_situation = new detail( situation );
                bool matches_situation = d_chunk.match_detail( d_situation );

                if ( matches_situation )
                {
                    // The same value is used on every iteration. It is checked against the played
                    // list and then set as the CHECKPOINT detail.
                    Int32 next_chunk_number = -1;
                    if ( !m_debug_combat_checkpoints_played.Contains( next_chunk_number ) )
                    {

                        m_detail_manager.set_detail( C_Detail_Attribute.CHECKPOINT, next_chunk_number, true );
                        m_detail_manager.set_detail( C_Detail_Attribute.SITUATION, C_Detail_Value.COMBAT_SCRIPTED, "true" );
                        // Resolution scores the whole active pool against the full detail set, so
                        // the chunk played may differ from d_chunk. A null result lets the loop
                        // try the next matching chunk.
                        dialogue_chunk chunk_to_play = GS().wipe_replies_and_resolve_dialogue();

                        if ( chunk_to_play != null )
                        {
                            play_dialogue_line( chunk_to_play );
                            return true;
                        }
                    }
                }
            }

			return false;
		}

        //----------------
        //
        //----------------
        public void save_dialogue_log()
        {
            // FileMode.Create overwrites any existing file. The relative name resolves against the
            // process working directory.
            System.IO.Stream logFileStream = System.IO.File.Open( CONVERSATION_LOG_FILE_NAME, System.IO.FileMode.Create );
            System.IO.StreamWriter logFileWriter = new System.IO.StreamWriter( logFileStream );
            logFileWriter.AutoFlush = true;

            string buffer_output = string.Empty;

            foreach ( dialogue_chunk log_chunk in m_logged_conversation )
            {
                logFileWriter.WriteLine( log_chunk.m_speaker + ": " + log_chunk.m_dialogue );
                // The same lines are also collected for the clipboard. Each line is speaker, a
                // colon, then the text.
                buffer_output += log_chunk.m_speaker + ": " + log_chunk.m_dialogue + System.Environment.NewLine;
            }

            // Closing the writer also closes the underlying file stream.
            logFileWriter.Close();

            // Copy to clipboard.
            UnityEngine.GUIUtility.systemCopyBuffer = buffer_output;
        }

        //----------------
        //
        //----------------
        public void log_conversation_end()
        {
            // A marker entry that is added only to the log and never to the dialogue pool, so it
            // cannot be resolved or played.
            String_Dialogue_Chunk conversation_end = new String_Dialogue_Chunk();
            conversation_end.m_speaker = "   *** ";
            conversation_end.m_text = "***\n\n";

            dialogue_chunk end_chunk = new dialogue_chunk( conversation_end );
            m_logged_conversation.Add( end_chunk );
        }

		//----------------
		// DEBUGGING: Track script checkpoints
		//----------------
		private void debug_record_if_checkpoint_line_played( dialogue_chunk chunk )
		{
			Int32 this_chunks_checkpoint_id = -1;
			if ( this_chunks_checkpoint_id != -1 )
			{
				m_debug_combat_checkpoints_played.Add( this_chunks_checkpoint_id );
			}
		}

        //----------------
        //
        //----------------
        private void reset_dialogue_logging()
        {
            // Called from reset and clear_loaded_chunks, which start a new, empty log.
            m_logged_conversation = new List< dialogue_chunk >();
        }

        //----------------
        //
        //----------------
        private void log_dialogue_line( dialogue_chunk chunk )
        {
            // The log stores references to the chunks themselves, and save_dialogue_log reads
            // their speaker and dialogue at save time.
            m_logged_conversation.Add( chunk );
        }
	} // class
} // namespace
