/*
 * Holds a character's configured data as a ScriptableObject: name, prefabs, death particle, flags,
 * initial buffs and ability sets. Non-customizable characters return their serialized primary and
 * secondary ability arrays directly. Customizable characters build these arrays from required
 * abilities plus the custom ability options. That choice depends either on every option or on the
 * abilities recorded as active for this character's name in the player progress data. An
 * editor-only helper resizes the active-flag lists in party loadouts to match the number of custom
 * options.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine.Assertions;
using N_player_progress_data;

/// <summary>
/// Description of a character.
/// </summary>
namespace N_combat_path
{
    public class Character_Definition : ScriptableObject, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Custom ability option from player loadout screen.<br/>
        /// </summary>
        [System.Serializable]
        public class Custom_Ability_Option
        {
            /// <summary>
            /// A custom ability option counts as optional and as primary unless the serialized data
            /// says otherwise. Both defaults are true.
            /// </summary>
            public bool get_is_optional()
            {
                return m_is_optional;
            }

            public bool get_is_unlocked_by_default()
            {
                return m_is_unlocked_by_default;
            }

            public bool get_is_starting_ability()
            {
                return m_is_starting_ability;
            }

            public bool get_is_primary_ability()
            {
                return m_is_primary_ability;
            }

            public string get_path_name()
            {
                return m_path_name;
            }

            public Ability_Info get_ability_info()
            {
                return m_custom_ability;
            }

            [SerializeField]
            private bool m_is_optional = true;

            [SerializeField]
            private bool m_is_unlocked_by_default;

            [SerializeField]
            private bool m_is_starting_ability;

            /// <summary>
            /// Options are matched to saved progress by their ability's id, not by this path name.
            /// </summary>
            [SerializeField]
            private string m_path_name;

            [SerializeField]
            private Ability_Info m_custom_ability;

            [SerializeField]
            private bool m_is_primary_ability = true;
        }

        [SerializeField]
        private string m_name;

        [SerializeField]
        private string m_UI_display_name;

        [SerializeField]
        private Actor m_prefab;

        [SerializeField]
        private Actor_Model m_model_prefab;

        [SerializeField]
        private E_Particle_Type m_death_effect_particle = E_Particle_Type.EPT_Death_Skull;

        [SerializeField]
        private bool m_is_threatening = true;

        [SerializeField]
        private bool m_ignore_facing_modifiers = false;

        [SerializeField]
        private bool m_is_summoned = false;

        [SerializeField]
        private List<Buff> m_initial_buffs;

        [SerializeField]
        private Ability_Info[] m_primary_ability_set;

        [SerializeField]
        private Ability_Info[] m_secondary_ability_set;

        [SerializeField]
        private bool m_is_customizable_character = false;

        [SerializeField]
        private List<Ability_Info> m_required_abilities;

        [SerializeField]
        private List<Ability_Info> m_secondary_required_abilities;

        /// <summary>
        /// The number of extra slots reserved after the required abilities in a customizable
        /// character's ability array.
        /// </summary>
        [SerializeField]
        private int m_custom_ability_count = 4;

        [SerializeField]
        private List<Custom_Ability_Option> m_custom_ability_options;

        public string get_name()
        {
            return m_name;
        }

        public string get_UI_display_name()
        {
            return m_UI_display_name;
        }

        public Actor get_actor_prefab()
        {
            return m_prefab;
        }

        public Actor_Model get_model_prefab()
        {
            return m_model_prefab;
        }

        public E_Particle_Type get_death_effect_particle()
        {
            return m_death_effect_particle;
        }

        public bool get_is_threatening()
        {
            return m_is_threatening;
        }

        public bool get_ignore_facing_modifiers()
        {
            return m_ignore_facing_modifiers;
        }

        public bool get_is_summoned()
        {
            return m_is_summoned;
        }

        /// <summary>
        /// Returns a new list each time, so callers can change it without touching the serialized
        /// one.
        /// </summary>
        public List<Buff> get_initial_buffs()
        {
            return new List<Buff>(m_initial_buffs);
        }

        public List<Ability_Info> get_required_abilities()
        {
            return new List<Ability_Info>(m_required_abilities);
        }

        /// <summary>
        /// For a non-customizable character, the serialized array itself is returned, not a copy.
        /// </summary>
        public Ability_Info[] get_primary_ability_set(bool assume_all_abilities_active = false)
        {
            if (m_is_customizable_character)
            {
                const bool request_primary_abilities = true;
                return get_active_custom_abilities(request_primary_abilities, assume_all_abilities_active);
            }
            else
            {
                return m_primary_ability_set;
            }
        }

        public Ability_Info[] get_secondary_ability_set(bool assume_all_abilities_active = false)
        {
            if (m_is_customizable_character)
            {
                const bool request_primary_abilities = false;
                return get_active_custom_abilities(request_primary_abilities, assume_all_abilities_active);
            }
            else
            {
                return m_secondary_ability_set;
            }
        }

        public int get_custom_ability_count()
        {
            return m_custom_ability_count;
        }

        public List<Custom_Ability_Option> get_custom_ability_options()
        {
            return new List<Custom_Ability_Option>(m_custom_ability_options);
        }

        /// <summary>
        /// Example: 2 required abilities and a custom count of 4 give an array of 6 with the
        /// required ones at indices 0–1. With assume_all_abilities_active set, every option of the
        /// requested kind is appended, and the array grows one slot at a time once it is full.
        /// Otherwise only options whose ability id appears in the saved active paths are added, and
        /// unfilled slots stay null.
        /// </summary>
        private Ability_Info[] get_active_custom_abilities(bool request_primary_abilities, bool assume_all_abilities_active = false)
        {
            int num_required_abilities = 0;
            if (request_primary_abilities)
                num_required_abilities += m_required_abilities.Count;
            else
                num_required_abilities += m_secondary_required_abilities.Count;
            int total_num_elements = num_required_abilities + m_custom_ability_count;
            Ability_Info[] result = new Ability_Info[total_num_elements];
            int index = 0;
            for (; index < num_required_abilities; ++index)
            {
                if (request_primary_abilities)
                    result[index] = m_required_abilities[index];
                else
                    result[index] = m_secondary_required_abilities[index];
            }
            if (assume_all_abilities_active)
            {
                foreach (var custom_ability_option in m_custom_ability_options)
                {
                    // Options whose primary flag does not match the requested set are skipped.
                    if (request_primary_abilities != custom_ability_option.get_is_primary_ability()) continue;
                    if (index == result.Length) System.Array.Resize(ref result, index + 1);
                    result[index] = custom_ability_option.get_ability_info();
                    ++index;
                }
            }
            else
            {
                // Progress is keyed by get_name(), not by the UI display name. If no list is
                // found, only the required abilities are filled in.
                List<string> progress_ability_paths = Player_Progress_Data.get_active().get_active_abilities_for_character(get_name());
                if (progress_ability_paths != null)
                {
                    foreach (string active_path_name in progress_ability_paths)
                    {
                        foreach (var custom_ability_option in m_custom_ability_options)
                        {
                            if (active_path_name != custom_ability_option.get_ability_info().get_id()) continue;
                            if (request_primary_abilities != custom_ability_option.get_is_primary_ability()) continue;
                            // This branch never resizes the array, so matching options must not
                            // exceed m_custom_ability_count. A path that appears twice adds its
                            // option twice.
                            result[index] = custom_ability_option.get_ability_info();
                            ++index;
                        }
                    }
                }
            }
            return result;
        }

        #region ISerializationCallbackReceiver

        /// <summary>
        /// Both serialization callbacks are empty. The interface is implemented, but no work
        /// happens before serialization or after deserialization.
        /// </summary>
        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
        }

        /// <summary>
        /// Development helper function: updates party loadout instances with custom ability counts.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        void fixup_party_loadouts()
        {
            // The lookup runs only when the current managed thread id is 1, so the object search
            // is never attempted from any other thread.
            var current_thread = Thread.CurrentThread;
            bool is_main_thread = 1 == current_thread.ManagedThreadId;
            if (is_main_thread)
            {
                var party_loadouts = Resources.FindObjectsOfTypeAll<Party_Loadout>();
                foreach (var party_loadout in party_loadouts)
                {
                    var all_loadouts = party_loadout.get_loadouts();
                    if (all_loadouts != null)
                    {
                        foreach (var character_loadout in all_loadouts)
                        {
                            // Only loadouts that reference this definition are resized. Their
                            // flags are kept index-aligned with the list of custom ability
                            // options.
                            if (character_loadout.character == this)
                            {
                                var custom_abilities = get_custom_ability_options();
                                var loadout_flags = character_loadout.active_flags;
                                // Example: with 5 options and 3 flags, two false flags are
                                // appended. With 2 options and 4 flags, the last two flags are
                                // removed. Flags already present keep their values.
                                if (custom_abilities.Count > loadout_flags.Count)
                                {
                                    int missing_flags = custom_abilities.Count - loadout_flags.Count;
                                    for (int i = 0; i < missing_flags; ++i)
                                    {
                                        loadout_flags.Add(false);
                                    }
                                }
                                else if (custom_abilities.Count < loadout_flags.Count)
                                {
                                    int extra_flags = loadout_flags.Count - custom_abilities.Count;
                                    for (int i = 0; i < extra_flags; ++i)
                                    {
                                        loadout_flags.RemoveAt(loadout_flags.Count - 1);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
