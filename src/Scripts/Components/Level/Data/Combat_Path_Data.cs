using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using WellFired;

namespace N_combat_path
{
    public class Combat_Path_Data : ScriptableObject, ISerializationCallbackReceiver
    {
        // for local combat
        public string id;

        // whether we should count the objective toward completion percent/affect reward points
        public bool is_implemented;

        public int tier;

        public bool show_customization_at_start = true;


        // team which is controlled by the player at the start of the level
        public E_team starting_team;

        // intended to hold star categories
        // the main objective is for quests which need a unique objective, or to share an objective type between two quests
        public Objective_Data main_objective;

        // which stars need additional requirements
        // bonus and hard objectives must also have main
        public Objective_Data bonus_objective;
        public Objective_Data hard_objective;

        // energy currency units earned for winning this level
        public int base_ability_point_reward = 500;
        public int bonus_ability_point_reward = 150;
        public int hard_ability_point_reward = 250;

        // carries over data when non-looping
        public bool should_carry_over_bonus_hard_objective_data;
        public bool should_persist_ally_resources;

        // intro sequence which is always played
        public USSequencer intro_sequence;

        /// <summary>
        /// These intros replace the main sequence with a different one based on a specific detail
        /// e.g., a quest from the Blightland might have a different intro than the generic one in this combat
        /// alt_def is defined as the defacto alternate definition as we often setup combat/quests from Story_Magazine, the Quest_Groups
        /// organize by environment. 
        /// </summary>
        [Serializable]
        public class Detail_Specific_Intro
        {
            public string attribute; // alt_def
            public string value; // useast-blightpunks
            public USSequencer sequence;
        }

        public List<Detail_Specific_Intro> alternate_intro_sequences;

        // outro sequence which is always played
        public USSequencer outro_sequence;

        // dialogue files to load into the dialogue manager (intros/outros)
        public List<string> dialogue_files;

        //combat data for terrain
        public Block_Mesh_Level block_mesh;

        // camera config settings for this specific combat level
        public Combat_Camera.Config camera_config;

        // light source settings for this specific combat level
        public Base_Level.Light_Data light_data;

        // context area scene name
        public string[] additive_scene_names;

        // background prefab holding the render controller and other objects
        public Background_Controller background_prefab;

        // music for this combat
        public AudioClip music_clip;

        // outro music for this combat
        public AudioClip music_outro_clip;

        // defines conditional logic around how the level will play and what will spawn under which circumstances
        public List<Combat_Path_Trigger_Set> trigger_sets;

        // list of actors grouped by the activation elements
        public List<Actor_Group> actor_groups;

        // list of regions which automatically fire actions when units enter them
        public List<Volume_Trigger_Data> volume_triggers;

        // Local Abilities which can be picked up during combat
        public List<Local_Ability_Data> local_abilities;

        // Gadgets in this combat
        public List<Gadget_Data> gadgets;

        // Platforms in this combat
        public List<Platform_Slot_Data> platform_slots;

        // Exit locations for this combat
        public List<Exit_Data> exits;

        // Tutorial information for this combat
        public List<Tutorial_Info> tutorials;

        // background color to render for non targetable spaces
        public Color background_color = new Color(172.0f / 255.0f, 235.0f / 255.0f, 1.0f, 1.0f);

        // data for empty tiles, since we want empty by default we call them block, for "block" "inhabit"
        [FormerlySerializedAs("uninhabitable_positions")]
        public List<Game_Position> block_inhabit_positions;
        public List<Game_Position> block_target_positions;
        public List<Game_Position> block_projectile_positions;
        public List<Game_Position> block_push_up_positions;
        public List<Game_Position> block_push_right_positions;
        public List<Game_Position> block_push_down_positions;
        public List<Game_Position> block_push_left_positions;

        [Serializable]
        public class Actor_Data
        {
            [SerializeField]
            string name;
            public string get_actor_name()
            {
                if (!string.IsNullOrEmpty(name))
                    return name;
                if (character_definition != null && !string.IsNullOrEmpty(character_definition.get_name()))
                    return character_definition.get_name();
                return string.Empty;
            }
            public Character_Definition character_definition;
            public Game_Position position;
            public E_Direction facing;
            public List<Buff> initial_buffs;

            public Actor_Data(string name, Character_Definition definition, Game_Position position, E_Direction facing, List<Buff> initial_buffs)
            {
                this.name = name;
                character_definition = definition;
                this.position = position;
                this.facing = facing;
                this.initial_buffs = initial_buffs;
            }
            public static Actor_Data INVALID { get { return new Actor_Data(null, null, Game_Position.INVALID, E_Direction.INVALID, null); } }
            public class Comparer : EqualityComparer<Actor_Data>
            {
                public static bool IsEqual(Actor_Data left, Actor_Data right)
                {
                    if (left.character_definition != right.character_definition) return false;
                    if (left.position != right.position) return false;
                    if (left.facing != right.facing) return false;
                    if (left.get_actor_name() != right.get_actor_name()) return false;
                    if (left.initial_buffs == null && right.initial_buffs != null || left.initial_buffs != null && right.initial_buffs == null) return false;
					if (left.initial_buffs != null && right.initial_buffs != null)
					{
						if (left.initial_buffs.Count != right.initial_buffs.Count) return false;
						for (int i = 0; i < left.initial_buffs.Count; i++) if (left.initial_buffs[i] != right.initial_buffs[i]) return false;
					}
                    return true;
                }

                public override bool Equals(Actor_Data left, Actor_Data right)
                {
                    return IsEqual(left, right);
                }

                public override int GetHashCode(Actor_Data actor_data)
                {
                    return (actor_data.get_actor_name().GetHashCode() ^ actor_data.position.GetHashCode() ^ actor_data.facing.GetHashCode()).GetHashCode();
                }
            }
        }

        [Serializable]
        public class Actor_Group
        {
            public string id;
            public bool should_spawn_immediately;
            public List<Actor_Data> actors;
        }

        [Serializable]
        public class Volume_Trigger_Data
        {
            public string name; // for debuging to display in game
            public bool is_one_shot; // one_shot volumes will fire its actions once per combat
            public Combat_Path_Action[] actions;
            public Vector3 min;
            public Vector3 max;
            public List<string> actor_names_to_accept;
        }

        [Serializable]
        public class Local_Ability_Data
        {
            public Local_Ability_Info local_ability_info;
            public Game_Position position;
        }

        [Serializable]
        public class Gadget_Data
        {
            public Gadget_Info info;
            public Game_Position position;
            public Gadget_Data(Gadget_Info info, Game_Position position)
            {
                this.info = info;
                this.position = position;
            }
            public static Gadget_Data INVALID { get { return new Gadget_Data(null, Game_Position.INVALID); } }
            public class Comparer : EqualityComparer<Gadget_Data>
            {
                public static bool IsEqual(Gadget_Data left, Gadget_Data right)
                {
                    if (left.info != right.info) return false;
                    if (left.position != right.position) return false;
                    return true;
                }
                public override bool Equals(Gadget_Data left, Gadget_Data right)
                {
                    return IsEqual(left, right);
                }

                public override int GetHashCode(Gadget_Data gadget_data)
                {
                    return (gadget_data.info.GetHashCode() ^ gadget_data.position.GetHashCode()).GetHashCode();
                }
            }
        }

        [Serializable]
        public class Platform_Slot_Data
        {
            public string id;
            public Game_Position position;
            public E_Direction direction;
			public List<Platform_Slot_Effect> effects;
            public Platform platform_to_spawn;
        }

        [Serializable]
        public class Exit_Data
        {
            public string id;
            public Game_Position[] positions;
            public Color color = Color.white;
        }

        public void OnBeforeSerialize()
        {
            // Duplicate actor name check to help out when our save/load system is dependent on them being unique (see Level_Save_State)
            if (actor_groups != null)
            {
                DEBUG_SPAM_COOLDOWN -= 1;
                if (DEBUG_SPAM_COOLDOWN < 0)
                {
                    HashSet<string>      encountered_names = new HashSet<string>();
                    foreach (Actor_Group group in actor_groups)
                    {
                        foreach (Actor_Data actor_data in group.actors)
                        {
                            if (!encountered_names.Add(actor_data.get_actor_name()))
                            {
                                Debug.LogWarning("Actor " + actor_data.get_actor_name() + " in group " + group.id
                                    + " shares a name with another actor. This will cause save/load issues! Please ensure actors have unique names.");
                            }
                        }
                    }
                    DEBUG_SPAM_COOLDOWN = 100*5;
                }
            }
        }

        public void OnAfterDeserialize() { }

        public static int DEBUG_SPAM_COOLDOWN = -1;
        
        // expensive queries, fairly simple right?
        public Actor_Data get_actor_data_for_name(string name)
        {
            if (actor_groups != null)
            {
                foreach (Actor_Group group in actor_groups)
                {
                    if (group.actors != null)
                    {
                        foreach (Actor_Data actor_data in group.actors)
                        {
                            if (actor_data.get_actor_name() == name)
                            {
                                return actor_data;
                            }
                        }
                    }
                }
            }
            return null;
        }

        public Actor_Data get_actor_data_at(Game_Position test_position)
        {
            if (actor_groups != null)
            {
                foreach (Actor_Group group in actor_groups)
                {
                    if (group.actors != null)
                    {
                        foreach (Actor_Data actor_data in group.actors)
                        {
                            if (actor_data != null && actor_data.position == test_position)
                            {
                                return actor_data;
                            }
                        }
                    }
                }
            }

            return null;
        }

        public Gadget_Data get_gadget_data_at(Game_Position test_position)
        {
            if (gadgets != null)
            {
                foreach (Gadget_Data gadget_data in gadgets)
                {
                    if (gadget_data != null && gadget_data.position == test_position)
                    {
                        return gadget_data;
                    }
                }
            }
            return null;
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void set_inhabitable(Game_Position position, bool value)
        {
            if (!value)
            {
                if (!block_inhabit_positions.Contains(position))
                {
                    block_inhabit_positions.Add(position);
                }
            }
            else
            {
                block_inhabit_positions.Remove(position);
            }
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void set_targetable(Game_Position position, bool value)
        {
            if (!value)
            {
                if (!block_target_positions.Contains(position))
                {
                    block_target_positions.Add(position);
                }
            }
            else
            {
                block_target_positions.Remove(position);
            }
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void set_projectile_passable(Game_Position position, bool value)
        {
            if (!value)
            {
                if (!block_projectile_positions.Contains(position))
                {
                    block_projectile_positions.Add(position);
                }
            }
            else
            {
                block_projectile_positions.Remove(position);
            }
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void set_allow_push_up(Game_Position position, bool value)
        {
            if (!value)
            {
                if (!block_push_up_positions.Contains(position))
                {
                    block_push_up_positions.Add(position);
                }
            }
            else
            {
                block_push_up_positions.Remove(position);
            }
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void set_allow_push_right(Game_Position position, bool value)
        {
            if (!value)
            {
                if (!block_push_right_positions.Contains(position))
                {
                    block_push_right_positions.Add(position);
                }
            }
            else
            {
                block_push_right_positions.Remove(position);
            }
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void set_allow_push_down(Game_Position position, bool value)
        {
            if (!value)
            {
                if (!block_push_down_positions.Contains(position))
                {
                    block_push_down_positions.Add(position);
                }
            }
            else
            {
                block_push_down_positions.Remove(position);
            }
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void set_allow_push_left(Game_Position position, bool value)
        {
            if (!value)
            {
                if (!block_push_left_positions.Contains(position))
                {
                    block_push_left_positions.Add(position);
                }
            }
            else
            {
                block_push_left_positions.Remove(position);
            }
        }
    }
}
