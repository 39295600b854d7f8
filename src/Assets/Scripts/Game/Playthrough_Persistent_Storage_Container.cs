/*
 * Snapshots a playthrough's progress, achievement counters and ignored tutorial triggers into a
 * Generic_Data_Store and rebuilds them from one. To save, store_current_level_name,
 * store_achievements and store_progress_data copy live state from Player_Progress_Data and
 * Achievement_Tracker into m_data. Then get_data_to_persist flattens m_data into a flat sequence
 * of keyed entries, with most lists preceded by a COUNT entry. To load, load_from_data walks that
 * sequence with an iterator strictly by position, and push_data hands the rebuilt state back to
 * the game systems. Keys are never checked on load, so the write order and the read order must
 * match entry for entry.
 */
using N_player_progress_data;
using N_application;
using N_combat_path;
using static N_application.Persistent_Storage;
using System.Collections.Generic;
using System;

namespace N_game
{
    public class Playthrough_Persistent_Storage_Container : Persistent_Storage_Container
    {
        // Private Nodes.
        
        private struct Achievement_Tracking_Data
        {
            /// <summary>
            /// Key under which Achievement_Tracker exports this counter; push_data turns each pair
            /// back into one dictionary entry keyed by this id.
            /// </summary>
            public string tracking_id;
            public int value;

            public Achievement_Tracking_Data(string tracking_id,
                                             int value)
            {
                this.tracking_id = tracking_id;
                this.value       = value;
            }
        }

        /// <summary>
        /// Holds everything a playthrough save contains. Fields are filled either from live game
        /// state by the store_ methods or from a saved store by load_from_data, and they are read
        /// by get_data_to_persist and push_data.
        /// </summary>
        private struct Playthrough_Persistent_Data
        {
            public string                                           current_level_name;
            public List<Achievement_Tracking_Data>                  achievement_tracking_data;
            public List<string>                                     current_path;
            public List<Objective_Instance_Buffer>                  last_victory_objective_buffers;
            /// <summary>
            /// These are jagged arrays. The save writes the outer length and then each row's own
            /// length, so rows of different sizes keep their sizes on reload, and unused slots are
            /// written as a single EMPTY_ENTRY.
            /// </summary>
            public Player_Progress_Data.social_hub_unlock_data[][]  unlocked_social_hubs;
            public Player_Progress_Data.combat_path_unlock_data[][] unlocked_combat_paths;
            public uint                                             ability_points;
            public uint                                             ability_unlocks;
            public Dictionary<string, List<string>>                 unlocked_abilities;
            public Dictionary<string, List<string>>                 active_abilities;
            public Dictionary<string, string[]>                     optional_abilities;
            /// <summary>
            /// Maps each combat path id to its objective flags; load_from_data reads back exactly
            /// three flags per id.
            /// </summary>
            public Dictionary<string, bool[]>                       objective_data;
            public Player_Progress_Data.E_Ally                      acquired_allies;
            public bool                                             has_used_narrative_map_time_travel;
            public bool                                             has_seen_epilogues;
            /// <summary>
            /// Only load_from_data fills this list. On save, the ignored triggers are read straight
            /// from Tutorial_System instead of from here.
            /// </summary>
            public List<string>                                     m_tutorial_triggers_to_ignore;
            /// <summary>
            /// Not written as an entry; load_from_data takes it from the store's own persisted
            /// time, and nothing else sets it.
            /// </summary>
            public DateTime                                         last_save_time;
        }


        // Private Data.
        
        private static readonly string LEVEL_NAME       = "level";
        /// <summary>
        /// These strings, together with LEVEL_NAME above, only label the entries passed to
        /// add_entry. Loading ignores them and reads by position, so the order of writes matters,
        /// not these names.
        /// </summary>
        private static readonly string EXIT             = "exit";
        private static readonly string CHARACTER_NAME   = "character";
        private static readonly string ABILITY_ID       = "ability";
        private static readonly string ABILITY_POINTS   = "ability_points";
        private static readonly string ABILITY_UNLOCKS  = "ability_unlocks";
        private static readonly string COUNT            = "count";
        private static readonly string TUTORIAL_TRIGGER = "trigger";
        private static readonly string ATTRIBUTE        = "attribute";
        private static readonly string VALUE            = "value";
        private static readonly string TEMPORARY        = "temp";
        private static readonly string DESCRIPTION      = "desc";
        private static readonly string FIRST_PLAYABLE_CP_ID
                                                        = "first_playable";
        private static readonly string SPEAKER          = "speaker";
        private static readonly string CP_ID            = "CP";
        private static readonly string OBJ              = "obj";
        private static readonly string PROPERTY         = "property";
        private static readonly string SATISFIED        = "satisfied";
        private static readonly string ALLIES           = "allies";
        private static readonly string TIME_TRAVEL      = "time_traveled";
        private static readonly string EPILOGUES        = "epilogues";
        /// <summary>
        /// Used in two ways: as the key of a null-valued entry standing for an empty social hub or
        /// combat path slot, and as the stored text for an empty optional ability slot.
        /// </summary>
        private static readonly string EMPTY_ENTRY      = "empty";
        private static readonly string TRACKING_ID      = "tracking_id";

        /// <summary>
        /// Starts with default fields (null lists and dictionaries) until a store_ method or
        /// load_from_data fills it.
        /// </summary>
        private Playthrough_Persistent_Data m_data;


        // Public Methods:
        
        public override Generic_Data_Store get_data_to_persist()
        {
            //
            // Get the data for what we're supposed to store.
            //

            Generic_Data_Store data = new Generic_Data_Store();
            // The entry order below is the save format: load_from_data reads this same sequence by
            // position, so any entry added, removed or moved here needs the matching change there.
            data.add_entry(LEVEL_NAME, m_data.current_level_name);
            // The count comes first, then one id/value pair per tracker. For example, two trackers
            // write COUNT 2, TRACKING_ID a, VALUE 3, TRACKING_ID b, VALUE 0.
            data.add_entry(COUNT, m_data.achievement_tracking_data.Count);
            foreach (var tracking_data in m_data.achievement_tracking_data)
            {
                data.add_entry(TRACKING_ID, tracking_data.tracking_id);
                data.add_entry(VALUE, tracking_data.value);
            }
            
            // Store current path buffer.
            data.add_entry(COUNT, m_data.current_path.Count);
            foreach (var level_name in m_data.current_path)
            {
                data.add_entry(LEVEL_NAME, level_name);
            }
            
            // Store victory condition buffer.
            if (m_data.last_victory_objective_buffers == null)
            {
                // A null buffer list is saved as zero entries, so it loads back as an empty list
                // rather than as null.
                data.add_entry(COUNT, 0);
            }
            else
            {
                data.add_entry(COUNT, m_data.last_victory_objective_buffers.Count);
                foreach(var objective_instance_buffer in m_data.last_victory_objective_buffers)
                {
                    // Each buffer writes its own int count, then the ints, then its satisfied
                    // flag. For example, ints {4, 1} write COUNT 2, PROPERTY 4, PROPERTY 1,
                    // SATISFIED.
                    data.add_entry(COUNT, objective_instance_buffer.ints.Length);
                    foreach (var value in objective_instance_buffer.ints)
                    {
                        data.add_entry(PROPERTY, value);
                    }
                    
                    data.add_entry(SATISFIED, objective_instance_buffer.is_satisfied);
                }
            }
            
            // Store unlocked social hub paths.
            data.add_entry(COUNT, m_data.unlocked_social_hubs.Length);
            for (int i = 0; i < m_data.unlocked_social_hubs.Length; i++)
            {
                // Each row's length is written before its slots so the loader can size that row.
                // For example, rows of 2 and 0 slots write COUNT 2, then COUNT 2 and two slots,
                // then COUNT 0.
                data.add_entry(COUNT, m_data.unlocked_social_hubs[i].Length);
                for (int j = 0; j < m_data.unlocked_social_hubs[i].Length; j++)
                {
                    Player_Progress_Data.social_hub_unlock_data current_data = m_data.unlocked_social_hubs[i][j];
                    // A slot with no hub name becomes one null-valued EMPTY_ENTRY. The loader
                    // reads that null as the slot's name and reads no further fields for it.
                    if (current_data.m_social_hub_name == null)
                    {
                        data.add_entry(EMPTY_ENTRY, null);
                        continue;
                    }

                    // Set up social hub data entry.
                    data.add_entry(LEVEL_NAME, current_data.m_social_hub_name);
                    
                    // Null details are saved as a zero count; on load every named hub gets a new
                    // detail_manager, so they come back as an empty manager.
                    if (current_data.m_details == null)
                    {
                        data.add_entry(COUNT, 0);
                    }
                    else
                    {
                        List<N_criteria_shared.detail> details = current_data.m_details.get_details();
                        data.add_entry(COUNT, details.Count);
                        foreach (var detail in details) 
                        {
                            // Each detail takes three entries: the attribute's name checksum, its
                            // value and its temporary flag. The loader reads them back as int,
                            // int, bool and passes them to copy_detail.
                            data.add_entry(ATTRIBUTE, detail.get_attribute_id().name_checksum);
                            data.add_entry(VALUE, detail.get_value());
                            data.add_entry(TEMPORARY, detail.get_temporary());
                        }
                    }
                    
                    data.add_entry(DESCRIPTION, current_data.m_narrative_map_description);
                
                    // A null path, like null unlocked exits below, is saved as a zero count and
                    // loads back as an empty list.
                    if (current_data.m_path == null)
                    {
                        data.add_entry(COUNT, 0);
                    }
                    else
                    {
                        data.add_entry(COUNT, current_data.m_path.Count);
                        foreach (var level_name in current_data.m_path)
                        {
                            data.add_entry(LEVEL_NAME, level_name);
                        }
                    }

                    if (current_data.m_unlocked_exits == null)
                    {
                        data.add_entry(COUNT, 0);
                    }
                    else
                    {
                        data.add_entry(COUNT, current_data.m_unlocked_exits.Count);
                        foreach (var unlocked_exit in current_data.m_unlocked_exits)
                        {
                            data.add_entry(EXIT, unlocked_exit);
                        }
                    }
                }
            }

            // Store unlocked combat paths.
            data.add_entry(COUNT, m_data.unlocked_combat_paths.Length);
            for (int i = 0; i < m_data.unlocked_combat_paths.Length; i++)
            {
                data.add_entry(COUNT, m_data.unlocked_combat_paths[i].Length);
                for (int j = 0; j < m_data.unlocked_combat_paths[i].Length; j++)
                {
                    Player_Progress_Data.combat_path_unlock_data current_data = m_data.unlocked_combat_paths[i][j];
                    // An empty combat path slot writes one null-valued EMPTY_ENTRY. The loader
                    // reads it with the untyped get_next_value and leaves that slot null.
                    if (current_data == null)
                    {
                        data.add_entry(EMPTY_ENTRY, null);
                        continue;
                    }

                    // Set up combat path data entry.
                    data.add_entry(FIRST_PLAYABLE_CP_ID, current_data.m_first_playable_combat_path_id);
                    data.add_entry(SPEAKER, current_data.m_depart_dialogue_speaker);
                    data.add_entry(DESCRIPTION, current_data.m_depart_dialogue_text);
                    {
                        // Uses the same three-entry layout per detail as the social hub details,
                        // after a count of the details.
                        List<N_criteria_shared.detail> details = current_data.m_pre_departure_details.get_details();
                        data.add_entry(COUNT, details.Count);
                        foreach (var detail in details)
                        {
                            data.add_entry(ATTRIBUTE, detail.get_attribute_id().name_checksum);
                            data.add_entry(VALUE, detail.get_value());
                            data.add_entry(TEMPORARY, detail.get_temporary());
                        }
                    }

                    // A null pre-departure path is saved as a zero count and loads back as an
                    // empty list.
                    if (current_data.m_pre_departure_path == null)
                    {
                        data.add_entry(COUNT, 0);
                    }
                    else
                    {
                        data.add_entry(COUNT, current_data.m_pre_departure_path.Count);
                        foreach (var level_name in current_data.m_pre_departure_path)
                        {
                            data.add_entry(LEVEL_NAME, level_name);
                        }
                    }
                }
            }

            // Store combat ability states.
            data.add_entry(ABILITY_POINTS, m_data.ability_points);
            data.add_entry(ABILITY_UNLOCKS, m_data.ability_unlocks);
            
            // Each dictionary is written as its key count, then for each character the name, the
            // list length and the ability ids. The loader rebuilds entries by key, so the
            // dictionary's enumeration order does not matter.
            data.add_entry(COUNT, m_data.unlocked_abilities.Keys.Count);
            foreach (var character_name in m_data.unlocked_abilities.Keys)
            {
                data.add_entry(CHARACTER_NAME, character_name);

                var unlocked_abilities = m_data.unlocked_abilities[character_name];
                data.add_entry(COUNT, unlocked_abilities.Count);
                foreach (var ability in unlocked_abilities)
                {
                    data.add_entry(ABILITY_ID, ability);
                }
            }

            data.add_entry(COUNT, m_data.active_abilities.Keys.Count);
            foreach (var character_name in m_data.active_abilities.Keys)
            {
                data.add_entry(CHARACTER_NAME, character_name);

                var active_abilities = m_data.active_abilities[character_name];
                data.add_entry(COUNT, active_abilities.Count);
                foreach (var ability in active_abilities)
                {
                    data.add_entry(ABILITY_ID, ability);
                }
            }

            data.add_entry(COUNT, m_data.optional_abilities.Keys.Count);
            foreach (var character_name in m_data.optional_abilities.Keys)
            {
                data.add_entry(CHARACTER_NAME, character_name);

                var optional_abilities = m_data.optional_abilities[character_name];
                data.add_entry(COUNT, optional_abilities.Length);
                foreach (var optional_ability in optional_abilities)
                {
                    // The slot count and positions are kept. A null or empty slot is written as
                    // EMPTY_ENTRY, and load_from_data turns that marker back into String.Empty, so
                    // a null slot comes back as an empty string.
                    var value_to_add = optional_ability;
                    
                    // Don't write an empty string, write a non-empty string representing emptiness.
                    if (String.IsNullOrEmpty(value_to_add))
                    {
                        value_to_add = EMPTY_ENTRY;
                    }
                    
                    data.add_entry(ABILITY_ID, value_to_add);
                }
            }

            // Store combat path objective data.
            data.add_entry(COUNT, m_data.objective_data.Keys.Count);
            // No count is written for the flags. The loader reads exactly three bools after each
            // id, so each array here must hold three flags for the rest of the sequence to line
            // up.
            foreach (var combat_path_id in m_data.objective_data.Keys)
            {
                data.add_entry(CP_ID, combat_path_id);
                var objective_flags = m_data.objective_data[combat_path_id];

                foreach (var flag in objective_flags)
                {
                    data.add_entry(OBJ, flag);
                }
            }

            // Store which allies have been acquired.
            data.add_entry(ALLIES, (int)m_data.acquired_allies);

            // Store time travel data.
            data.add_entry(TIME_TRAVEL, m_data.has_used_narrative_map_time_travel);

            // Store epilogue flags.
            data.add_entry(EPILOGUES, m_data.has_seen_epilogues);

            // Store deactivated tutorials.
            List<string> tutorial_trigger_ids = Tutorial_System.GS().get_ignored_tutorial_trigger_ids();
            // Taken from Tutorial_System at save time, not from m_data, so the saved list is
            // whatever is ignored at that moment.
            data.add_entry(COUNT, tutorial_trigger_ids.Count);
            foreach (var trigger_id in tutorial_trigger_ids)
            {
                data.add_entry(TUTORIAL_TRIGGER, trigger_id);
            }

            return data;
        }
        
        
        /// <summary>
        /// Returns false without touching m_data when the store was never initialized. Otherwise it
        /// replaces m_data wholesale, reads every entry in the order get_data_to_persist wrote it,
        /// and returns true. Each typed getter must match the type that was written at that
        /// position.
        /// </summary>
        public override bool load_from_data(Generic_Data_Store data)
        {
            if (!data.is_initialized())
            {
                return false;
            }

            Generic_Data_Store.Iterator data_iterator = data.get_iterator();
            m_data = new Playthrough_Persistent_Data();
            
            // Not part of the entry sequence; the store reports the time it was last persisted.
            m_data.last_save_time = data.get_time_last_persisted();
            // The level name is the first entry, matching the first add_entry on save.
            m_data.current_level_name = data_iterator.get_next_value_string();
            
            // Load achievement tracking data.
            int achievement_count = data_iterator.get_next_value_int();
            m_data.achievement_tracking_data = new List<Achievement_Tracking_Data>(achievement_count);
            for (int i = 0; i < achievement_count; i++)
            {
                string tracker = data_iterator.get_next_value_string();
                int value      = data_iterator.get_next_value_int();

                Achievement_Tracking_Data tracking_data = new Achievement_Tracking_Data(tracker, value);
                m_data.achievement_tracking_data.Add(tracking_data);
            }
            
            // Load current path buffer.
            int path_buffer_count = data_iterator.get_next_value_int();
            m_data.current_path = new List<string>();
            for (int i = 0; i < path_buffer_count; i++)
            {
                string level_name = data_iterator.get_next_value_string();
                m_data.current_path.Add(level_name);
            }
            
            // Load victory condition buffer.
            int victory_condition_buffer_count = data_iterator.get_next_value_int();
            m_data.last_victory_objective_buffers = new List<Objective_Instance_Buffer>(victory_condition_buffer_count);
            for (int i = 0; i < victory_condition_buffer_count; i++)
            {
                Objective_Instance_Buffer objective_instance_buffer = new Objective_Instance_Buffer();

                // Load ints for objective instance properties.
                int int_count                  = data_iterator.get_next_value_int();
                objective_instance_buffer.ints = new int[int_count];
                for (int j = 0; j < int_count; j++)
                {
                    objective_instance_buffer.ints[j] = data_iterator.get_next_value_int();
                }
                
                // Load whether the current one is satisfied or not.
                objective_instance_buffer.is_satisfied = data_iterator.get_next_value_bool();
                
                m_data.last_victory_objective_buffers.Add(objective_instance_buffer);
            }
            
            // Load unlocked social hub paths.
            int unlocked_social_hub_count = data_iterator.get_next_value_int();
            // Rebuilds the jagged array from the outer count and the per-row counts written on
            // save.
            m_data.unlocked_social_hubs = new Player_Progress_Data.social_hub_unlock_data[unlocked_social_hub_count][];
            for (int i = 0; i < unlocked_social_hub_count; i++)
            {
                int social_hub_count    = data_iterator.get_next_value_int();
                m_data.unlocked_social_hubs[i] = new Player_Progress_Data.social_hub_unlock_data[social_hub_count];
                for (int j = 0; j < social_hub_count; j++)
                {
                    // Every slot gets a fresh object even when it is empty, so an EMPTY_ENTRY slot
                    // loads as an entry with a null name and no other fields set.
                    m_data.unlocked_social_hubs[i][j] = new Player_Progress_Data.social_hub_unlock_data();
                    
                    // The null value of an EMPTY_ENTRY comes back here as null and marks the slot
                    // empty. A named hub is followed by its details, description, path and exits,
                    // in that order.
                    string level_name   = data_iterator.get_next_value_string();
                    if (level_name != null)
                    {
                        // Load social hub data entry.
                        m_data.unlocked_social_hubs[i][j].m_social_hub_name = level_name;

                        int detail_count = data_iterator.get_next_value_int();
                        // Created for every named hub, so a hub saved with null details comes back
                        // with an empty manager.
                        m_data.unlocked_social_hubs[i][j].m_details = new N_detail_manager.detail_manager();
                        for (int k = 0; k < detail_count; k++)
                        {
                            int attribute = data_iterator.get_next_value_int();
                            int val = data_iterator.get_next_value_int();
                            bool temporary = data_iterator.get_next_value_bool();
                            
                            m_data.unlocked_social_hubs[i][j].m_details.copy_detail(attribute, val, temporary);
                        }

                        m_data.unlocked_social_hubs[i][j].m_narrative_map_description = data_iterator.get_next_value_string();

                        int path_count      = data_iterator.get_next_value_int();
                        m_data.unlocked_social_hubs[i][j].m_path = new List<string>();
                        for (int k = 0; k < path_count; k++)
                        {
                            string path_level_name = data_iterator.get_next_value_string();
                            m_data.unlocked_social_hubs[i][j].m_path.Add(path_level_name);
                        }

                        int unlocked_exit_count = data_iterator.get_next_value_int();
                        m_data.unlocked_social_hubs[i][j].m_unlocked_exits = new List<string>();
                        for (int k = 0; k < unlocked_exit_count; k++)
                        {
                            string unlocked_exit = data_iterator.get_next_value_string();
                            m_data.unlocked_social_hubs[i][j].m_unlocked_exits.Add(unlocked_exit);
                        }
                    }
                }
            }
            
            // Load unlocked combat paths.
            unlocked_social_hub_count = data_iterator.get_next_value_int();
            // The reused variable unlocked_social_hub_count now holds the outer length of the
            // combat path array.
            m_data.unlocked_combat_paths = new Player_Progress_Data.combat_path_unlock_data[unlocked_social_hub_count][];
            for (int i = 0; i < unlocked_social_hub_count; i++)
            {
                int combat_path_count = data_iterator.get_next_value_int();
                m_data.unlocked_combat_paths[i] = new Player_Progress_Data.combat_path_unlock_data[combat_path_count];
                for (int j = 0; j < combat_path_count; j++)
                {
                    // Read untyped because an empty slot's value is null rather than a string. A
                    // slot object is created only for a non-null value, so empty slots stay null,
                    // just as they were when saved.
                    object first_playable_combat_path_id = data_iterator.get_next_value();
                    if (first_playable_combat_path_id != null)
                    {
                        // Load combat path data entry.
                        m_data.unlocked_combat_paths[i][j] = new Player_Progress_Data.combat_path_unlock_data();
                        m_data.unlocked_combat_paths[i][j].m_first_playable_combat_path_id = (string)first_playable_combat_path_id;

                        m_data.unlocked_combat_paths[i][j].m_depart_dialogue_speaker = data_iterator.get_next_value_string();
                        m_data.unlocked_combat_paths[i][j].m_depart_dialogue_text = data_iterator.get_next_value_string();

                        N_detail_manager.detail_manager detail_manager = new N_detail_manager.detail_manager();
                        int detail_count = data_iterator.get_next_value_int();
                        for (int k = 0; k < detail_count; k++)
                        {
                            int attribute = data_iterator.get_next_value_int();
                            int val = data_iterator.get_next_value_int();
                            bool temporary = data_iterator.get_next_value_bool();

                            detail_manager.copy_detail(attribute, val, temporary);
                        }

                        m_data.unlocked_combat_paths[i][j].m_pre_departure_details = detail_manager;

                        int pre_path_count = data_iterator.get_next_value_int();
                        List<string> path = new List<string>();
                        for (int k = 0; k < pre_path_count; k++)
                        {
                            string path_level_name = data_iterator.get_next_value_string();
                            path.Add(path_level_name);
                        }
                        
                        m_data.unlocked_combat_paths[i][j].m_pre_departure_path = path;
                    }
                }
            }

            // Load combat ability state.
            m_data.ability_points = data_iterator.get_next_value_uint();
            m_data.ability_unlocks = data_iterator.get_next_value_uint();

            int character_unlock_count = data_iterator.get_next_value_int();
            m_data.unlocked_abilities = new Dictionary<string, List<string>>(character_unlock_count);
            for (int i = 0; i < character_unlock_count; i++)
            {
                string character_name = data_iterator.get_next_value_string();
                int ability_count = data_iterator.get_next_value_int();
                List<string> values = new List<string>(ability_count);

                for (int j = 0; j < ability_count; j++)
                {
                    values.Add(data_iterator.get_next_value_string());
                }

                // Indexer assignment, so a character name that appears twice keeps the last list
                // read.
                m_data.unlocked_abilities[character_name] = values;
            }

            int character_active_count = data_iterator.get_next_value_int();
            m_data.active_abilities = new Dictionary<string, List<string>>(character_active_count);
            for (int i = 0; i < character_active_count; i++)
            {
                string character_name = data_iterator.get_next_value_string();
                int ability_count = data_iterator.get_next_value_int();
                List<string> values = new List<string>(ability_count);

                for (int j = 0; j < ability_count; j++)
                {
                    values.Add(data_iterator.get_next_value_string());
                }

                m_data.active_abilities[character_name] = values;
            }

            int character_optional_count = data_iterator.get_next_value_int();
            m_data.optional_abilities = new Dictionary<string, string[]>(character_optional_count);
            for (int i = 0; i < character_optional_count; i++)
            {
                string character_name = data_iterator.get_next_value_string();
                int optional_ability_count = data_iterator.get_next_value_int();
                string[] values = new string[optional_ability_count];

                for (int j = 0; j < optional_ability_count; j++)
                {
                    values[j] = data_iterator.get_next_value_string();
                    // Turns the EMPTY_ENTRY marker back into String.Empty, undoing the
                    // substitution made on save.
                    if (values[j].Equals(EMPTY_ENTRY))
                    {
                        values[j] = String.Empty;
                    }
                }

                m_data.optional_abilities[character_name] = values;
            }

            // Load combat path objective states.
            int cp_count = data_iterator.get_next_value_int();
            m_data.objective_data = new Dictionary<string, bool[]>(cp_count);
            for (int i = 0; i < cp_count; i++)
            {
                string combat_path_id = data_iterator.get_next_value_string();
                // Fixed at three flags, matching the flags written on save without a count.
                bool[] values = new bool[3];

                for (int j = 0; j < values.Length; j++)
                {
                    values[j] = data_iterator.get_next_value_bool();
                }

                m_data.objective_data[combat_path_id] = values;
            }

            // Load which allies have been acquired.
            m_data.acquired_allies = (Player_Progress_Data.E_Ally)data_iterator.get_next_value_int();

            // Load time travel data.
            m_data.has_used_narrative_map_time_travel = data_iterator.get_next_value_bool();

            // Load epilogue flags.
            m_data.has_seen_epilogues = data_iterator.get_next_value_bool();

            // Load deactivated tutorials.
            int tutorial_trigger_count = data_iterator.get_next_value_int();
            // Filled here but not applied until push_data passes each trigger to Tutorial_System.
            m_data.m_tutorial_triggers_to_ignore = new List<string>();
            for (int i = 0; i < tutorial_trigger_count; i++)
            {
                m_data.m_tutorial_triggers_to_ignore.Add(data_iterator.get_next_value_string());
            }
            
            return true;
        }


        /// <summary>
        /// Kept apart from store_progress_data, so get_data_to_persist saves whatever level name
        /// was last stored by this call or by load_from_data.
        /// </summary>
        public void store_current_level_name()
        {
            m_data.current_level_name = Player_Progress_Data.get_active().get_current_level_name();
        }
        
        
        /// <summary>
        /// Appends every exported counter to the existing list and creates the list only when it is
        /// null. Calling this twice leaves duplicate ids, and push_data's dictionary rebuild then
        /// keeps the later value for each id. A null export changes nothing.
        /// </summary>
        public void store_achievements()
        {
            Dictionary<string, int> tracking_data = Achievement_Tracker.GS().export_tracking_data();
            if (tracking_data != null)
            {
                if (m_data.achievement_tracking_data == null)
                {
                    m_data.achievement_tracking_data = new List<Achievement_Tracking_Data>();
                }
                foreach (KeyValuePair<string, int> pair in tracking_data)
                {
                    m_data.achievement_tracking_data.Add(new Achievement_Tracking_Data(pair.Key, pair.Value));
                }
            }
        }
        
        /// <summary>
        /// Assigns what each Player_Progress_Data getter returns straight into m_data. It does not
        /// touch the level name, the achievements or the tutorial triggers, which have their own
        /// paths.
        /// </summary>
        public void store_progress_data()
        {
            // Get the current path buffer.
            m_data.current_path = Player_Progress_Data.get_active().get_current_path();

            // Get the victory condition buffer.
            m_data.last_victory_objective_buffers = Player_Progress_Data.get_active().get_last_victory_objective_buffers();
            
            // Get the unlocked social hub paths.
            m_data.unlocked_social_hubs = Player_Progress_Data.get_active().get_unlocked_social_hubs();
            
            // Get the unlocked combat paths.
            m_data.unlocked_combat_paths = Player_Progress_Data.get_active().get_unlocked_combat_paths();

            // Get the combat ability state.
            m_data.ability_points = Player_Progress_Data.get_active().get_combat_ability_points();
            m_data.ability_unlocks = Player_Progress_Data.get_active().get_combat_ability_unlocks_available();
            m_data.unlocked_abilities = Player_Progress_Data.get_active().get_unlocked_abilities();
            m_data.active_abilities = Player_Progress_Data.get_active().get_active_abilities();
            m_data.optional_abilities = Player_Progress_Data.get_active().get_optional_abilities();

            // Get the combat path objective state.
            m_data.objective_data = Player_Progress_Data.get_active().get_objective_data();

            // Get which allies have been acquired.
            m_data.acquired_allies = Player_Progress_Data.get_active().get_acquired_allies();

            // Get whether or not the time travel ability was used.
            m_data.has_used_narrative_map_time_travel = Player_Progress_Data.get_active().get_has_used_narrative_map_time_travel();

            // Get whether or not we've seen any endgame epilogues.
            m_data.has_seen_epilogues = Player_Progress_Data.get_active().get_has_seen_epilogues();
        }


        /// <summary>
        /// These are valid after load_from_data or the matching store_ call. The save time is set
        /// only by load_from_data.
        /// </summary>
        public string  get_current_level_name() { return m_data.current_level_name; }
        public uint    get_ability_points()      { return m_data.ability_points;    }
        public DateTime get_time_of_last_save()   { return m_data.last_save_time;    }

        
        /// <summary>
        /// Writes m_data back into Achievement_Tracker, Player_Progress_Data and Tutorial_System.
        /// It iterates the achievement and tutorial lists directly, so those must be filled, as
        /// load_from_data does, before it runs.
        /// </summary>
        public void push_data()
        {
            // Restore the achievement data.
            Dictionary<string, int> tracking_data = new Dictionary<string, int>();
            foreach (Achievement_Tracking_Data stored_data in m_data.achievement_tracking_data )
            {
                // Indexer assignment, so duplicate tracking ids collapse to the last stored value.
                // For example, (kills, 3) followed by (kills, 5) imports kills = 5.
                tracking_data[ stored_data.tracking_id ] = stored_data.value;
            }
            Achievement_Tracker.GS().import_tracking_data(tracking_data);
            
            // Restore the current path buffer.
            Player_Progress_Data.get_active().set_current_path(m_data.current_path);
            Player_Progress_Data.get_active().set_last_victory_objective_buffers(m_data.last_victory_objective_buffers);
            
            // Restore the unlocked social hub paths.
            Player_Progress_Data.get_active().set_unlocked_social_hubs(m_data.unlocked_social_hubs);

            // Restore the unlocked combat paths.
            Player_Progress_Data.get_active().set_unlocked_combat_paths(m_data.unlocked_combat_paths);
            
            // Restore the combat ability state.
            Player_Progress_Data.get_active().set_combat_ability_points(m_data.ability_points);
            Player_Progress_Data.get_active().set_combat_ability_unlocks(m_data.ability_unlocks);
            Player_Progress_Data.get_active().set_unlocked_abilities(m_data.unlocked_abilities);
            Player_Progress_Data.get_active().set_active_abilities(m_data.active_abilities);
            Player_Progress_Data.get_active().set_optional_abilities(m_data.optional_abilities);

            // Restore the combat path objective state.
            Player_Progress_Data.get_active().set_objective_data(m_data.objective_data);
            
            // Restore which allies have been acquired.
            Player_Progress_Data.get_active().set_acquired_allies(m_data.acquired_allies);

            // Restore time travel data.
            if (m_data.has_used_narrative_map_time_travel)
            {
                // The setter takes no argument, so only a true flag is pushed; a false one leaves
                // the active progress as it is.
                Player_Progress_Data.get_active().set_has_used_narrative_map_time_travel();
            }

            // Restore epilogue flags.
            if (m_data.has_seen_epilogues)
            {
                // As with time travel, the epilogue flag is only set here and never cleared.
                Player_Progress_Data.get_active().set_has_seen_epilogues();
            }

            // Restore deactivated tutorials.
            for (int i = 0; i < m_data.m_tutorial_triggers_to_ignore.Count; i++)
            {
                // Each loaded trigger is added one at a time; the ignored set already in
                // Tutorial_System is not cleared first.
                Tutorial_System.GS().ignore_tutorial(m_data.m_tutorial_triggers_to_ignore[i]);
            }
        }
    }
}
