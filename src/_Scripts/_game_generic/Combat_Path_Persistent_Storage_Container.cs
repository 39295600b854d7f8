/*
 * Records the state of the current combat path, turns it into a flat data store, reads it back,
 * and applies it to the live game. The store_* methods fill the private m_data struct from the
 * live controllers. get_data_to_persist writes that struct section by section, each list preceded
 * by its count. load_from_data reads the values back by position only, so the two methods must
 * keep the same section order and the same value types. After loading, push_data applies the
 * values to the combat path and its controllers. push_resource_data_for_player_actors and
 * push_dialogue_detail_data apply smaller parts of the same data.
 */
using UnityEngine;
using System.Collections.Generic;
namespace N_game
{
    /// <summary>
    /// Extends N_application.Persistent_Storage_Container, overriding get_data_to_persist and
    /// load_from_data. It adds typed store_* methods that record state and push_* methods that
    /// apply it.
    /// </summary>
    public class Combat_Path_Persistent_Storage_Container : N_application.Persistent_Storage_Container
    {
        /// <summary>
        /// One named trigger set: its enabled flag, plus two parallel lists where index i of
        /// trigger_names and index i of trigger_triggered_states describe the same trigger.
        /// </summary>
        private struct Trigger_Set_Data
        {
            public string name;
            public bool is_enabled;
            public List<string> trigger_names;
            public List<bool> trigger_triggered_states;
            /// <summary>
            /// Walks the trigger list once, appending each trigger's name and m_triggered flag at
            /// the same index, so the two lists always end with equal length.
            /// </summary>
            public Trigger_Set_Data(string trigger_set_name, bool is_enabled, List<N_combat_path.Combat_Path_Trigger> trigger_list)
            {
                name = trigger_set_name;
                this.is_enabled = is_enabled;
                // Both lists are sized from trigger_list.Count up front; an empty trigger list
                // gives two empty lists rather than null.
                this.trigger_names = new List<string>(trigger_list.Count);
                this.trigger_triggered_states = new List<bool>(trigger_list.Count);
                foreach (N_combat_path.Combat_Path_Trigger trigger in trigger_list)
                {
                    this.trigger_names.Add(trigger.name);
                    this.trigger_triggered_states.Add(trigger.m_triggered);
                }
            }
        }
        /// <summary>
        /// The name and amount of one combat resource. push_resource_data_for_actor later matches
        /// the name against the actor's resource package.
        /// </summary>
        private struct Resource_Persistent_Data
        {
            public string name;
            public float amount;
            public Resource_Persistent_Data(N_combat_path.Combat_Resource resource)
            {
                this.name = resource.m_name;
                this.amount = resource.m_amount;
            }
        }
        /// <summary>
        /// A snapshot of one actor: identity, definition asset name, health, grid position, facing,
        /// AI state and the resources that cross a combat path boundary.
        /// </summary>
        private struct Actor_Persistent_Data
        {
            public string name;
            public string definition_asset_name;
            public int health;
            public N_combat_path.Game_Position position;
            public E_Direction facing;
            public bool is_ai_active;
            public List<Resource_Persistent_Data> resource_data_list;
            public Actor_Persistent_Data(Actor actor)
            {
                this.name = actor.get_name();
                this.health = actor.get_health();
                // Only the asset's name is kept. push_data uses it to rebuild the actor from a
                // Character_Definition when the actor cannot be found or spawned by name.
                this.definition_asset_name = actor.get_character_definition().name;
                this.position = actor.get_position();
                this.facing = actor.get_facing();
                // An actor without an AI records false, so on push it is not distinguishable from
                // an actor whose AI was inactive.
                this.is_ai_active = (actor.get_ai() != null) ? actor.get_ai().get_is_active() : false;
                this.resource_data_list = new List<Resource_Persistent_Data>();
                foreach (N_combat_path.Combat_Resource resource in actor.get_combat_resource_package().m_resources)
                {
                    // Only resources flagged m_persist_across_CP_boundary are saved. For example,
                    // if two of three resources carry the flag, resource_data_list ends with two
                    // entries.
                    if (resource.m_persist_across_CP_boundary)
                    {
                        Resource_Persistent_Data resource_data = new Resource_Persistent_Data(resource);
                        this.resource_data_list.Add(resource_data);
                    }
                }
            }
        }
        /// <summary>
        /// One active buff entry. It holds the prefab name used to reload it, its unique handle,
        /// the names of its source and target actors, the remaining duration and an optional nested
        /// store of buff-specific state.
        /// </summary>
        private struct Buff_Persistent_Data
        {
            public string name;
            public uint handle;
            public string source_actor_name;
            public string buff_actor_name;
            public int duration;
            public N_application.Persistent_Storage.Generic_Data_Store special_data;
            public Buff_Persistent_Data(N_combat_path.Buff_Controller.Buff_Entry buff_entry)
            {
                this.name = buff_entry.instance.get_buff_prefab().name;
                this.handle = buff_entry.instance.get_unique_handle();
                Actor source_actor = buff_entry.instance.get_source_actor();
                // A buff without a source actor stores null here. On push, this name is passed to
                // find_actor_by_name.
                this.source_actor_name = (source_actor != null) ? source_actor.get_name(): null;
                this.buff_actor_name = buff_entry.instance.get_buff_actor().get_name();
                this.duration = buff_entry.duration;
                // special_data is created even when unused, so get_data_to_persist can ask for its
                // entry count. It is filled only when the buff instance reports that it needs
                // special save data.
                this.special_data = new N_application.Persistent_Storage.Generic_Data_Store();
                if (buff_entry.instance.requires_special_save_data())
                {
                    buff_entry.instance.store_state_data(ref this.special_data);
                }
            }
        }
        /// <summary>
        /// One dynamic gadget: the name of its Gadget_Info asset, the owner's name, its grid
        /// position and its remaining delay in turns.
        /// </summary>
        private struct Gadget_Persistent_Data
        {
            public string gadget_info_name;
            public string owner_name;
            public N_combat_path.Game_Position position;
            public int turns_to_delay;
            public Gadget_Persistent_Data(string gadget_info_name, string owner_name, 
                N_combat_path.Game_Position position, int turns_to_delay)
            {
                this.gadget_info_name = gadget_info_name;
                this.owner_name = owner_name;
                this.position = position;
                this.turns_to_delay = turns_to_delay;
            }
        }
        /// <summary>
        /// One dynamic local ability: the name of its Local_Ability_Info asset and its grid
        /// position.
        /// </summary>
        private struct Local_Ability_Persistent_Data
        {
            public string local_ability_info_name;
            public N_combat_path.Game_Position position;
            public Local_Ability_Persistent_Data(string local_ability_info_name,
                N_combat_path.Game_Position position)
            {
                this.local_ability_info_name = local_ability_info_name;
                this.position = position;
            }
        }
        /// <summary>
        /// A platform placed in a slot, kept as the prefab name plus the slot id it was loaded
        /// into.
        /// </summary>
        private struct Platform_Persistent_Data
        {
            public string prefab_name;
            public string slot_id;
            public Platform_Persistent_Data(string prefab_name, string slot_id)
            {
                this.prefab_name = prefab_name;
                this.slot_id = slot_id;
            }
        }
        /// <summary>
        /// All state kept by this container. Because it is a struct held in m_data, every store_*
        /// method writes straight into the field, and load_from_data replaces it as a whole.
        /// </summary>
        private struct Combat_Path_Persistent_Data
        {
            public string id;
            public E_team active_team;
            public List<string> active_checkpoints;
            public List<Trigger_Set_Data> trigger_set_data_list;
            public List<string> active_volume_trigger_names;
            public UnityEngine.Vector3 active_waypoint_position;
            public int turn_count;
            public UnityEngine.Vector3 camera_focal_position;
            public E_Direction camera_facing;
            public List<Actor_Persistent_Data> actor_data_list;
            public List<N_combat_path.Objective_Instance_Buffer> objective_buffers;
            public List<Platform_Persistent_Data> platform_data_list;
            public List<Gadget_Persistent_Data> gadget_data_list;
            public List<Local_Ability_Persistent_Data> local_ability_data_list;
            public List<Buff_Persistent_Data> buff_data_list;
            public N_detail_manager.detail_manager details;
        }

        /// <summary>
        /// Keys written beside each value. load_from_data reads by position and never checks keys,
        /// so COUNT and NAME can safely appear many times.
        /// </summary>
        private static readonly string ATTRIBUTE = "attribute";
        private static readonly string VALUE = "value";
        private static readonly string TEMPORARY = "temp";

        private static readonly string NAME = "name";
        private static readonly string WAYPOINT_X = "waypointx";
        private static readonly string WAYPOINT_Y = "waypointy";
        private static readonly string WAYPOINT_Z = "waypointz";
        private static readonly string TURN_COUNT = "turncount";
        private static readonly string CAMERA_FOCUS_X = "camerax";
        private static readonly string CAMERA_FOCUS_Y = "cameray";
        private static readonly string CAMERA_FOCUS_Z = "cameraz";
        private static readonly string CAMERA_FACING = "camera_facing";
        private static readonly string CHECKPOINT = "checkpoint";
        private static readonly string TRIGGER_SET = "trigger_set";
        private static readonly string ENABLED = "enabled";
        private static readonly string TRIGGERED = "triggered";
        private static readonly string VOLUME_TRIGGER = "volume_trigger";
        private static readonly string ACTIVE_TEAM = "active";
        private static readonly string PROPERTY = "objective_property";
        private static readonly string SATISFIED = "satisfied";
        private static readonly string AMOUNT = "amount";
        private static readonly string DEFINITION = "definition";
        private static readonly string HEALTH = "health";
        private static readonly string POSITION_X = "posx";
        private static readonly string POSITION_Y = "posy";
        private static readonly string POSITION_Z = "posz";
        private static readonly string FACING = "facing";
        private static readonly string AI_ACTIVE = "ai_active";
        private static readonly string COUNT = "count";
        private static readonly string BUFF_HANDLE = "guid";
        private static readonly string SOURCE_ACTOR = "source_actor";
        private static readonly string BUFF_ACTOR = "buff_actor";
        private static readonly string DURATION = "duration";
        private static readonly string GADGET = "gadget";
        private static readonly string OWNER = "owner";
        private static readonly string TURNS_TO_DELAY = "delay";
        private static readonly string LOCAL_ABILITY = "localability";
        private static readonly string PLATFORM = "platform";
        private static readonly string SLOT = "slot";
        

        /// <summary>
        /// Starts with all lists null. get_data_to_persist reads .Count on every list except
        /// details, so each list must be stored or loaded before persisting.
        /// </summary>
        private Combat_Path_Persistent_Data m_data;




        /// <summary>
        /// Takes the id from Combat_Path.GS().get_id() at construction, so a combat path must
        /// already be available when the container is made.
        /// </summary>
        public Combat_Path_Persistent_Storage_Container()
        {
            this.m_data.id = Combat_Path.GS().get_id();
        }


        public string get_combat_path_id()
        {
            return m_data.id;
        }
        /// <summary>
        /// Writes m_data into a new store in this fixed section order: id, flow control, camera,
        /// checkpoints, trigger sets, volume triggers, objectives, actors, buffs, gadgets, local
        /// abilities, platforms, details. load_from_data must read the sections in exactly this
        /// order.
        /// </summary>
        public override N_application.Persistent_Storage.Generic_Data_Store get_data_to_persist()
        {
            N_application.Persistent_Storage.Generic_Data_Store data =
                new N_application.Persistent_Storage.Generic_Data_Store();

            //  --- Combat Path ---
            //  Identification.
            data.add_entry(NAME, this.m_data.id);
            
            //  Flow control.
            data.add_entry(ACTIVE_TEAM, (int)this.m_data.active_team);
            // The waypoint is cast to int, which truncates toward zero: 3.7 becomes 3. The unset
            // marker (-1,-1,-1) survives the trip as -1, so the check in push_data still matches
            // after reload.
            data.add_entry(WAYPOINT_X, (int)this.m_data.active_waypoint_position.x);
            data.add_entry(WAYPOINT_Y, (int)this.m_data.active_waypoint_position.y);
            data.add_entry(WAYPOINT_Z, (int)this.m_data.active_waypoint_position.z);
            data.add_entry(TURN_COUNT, this.m_data.turn_count);
            // Camera focus is scaled by 1000 before the int cast to keep three decimals. For
            // example, x = 2.5678 is stored as 2567, and load_from_data divides by 1000 to get
            // 2.567.
            data.add_entry(CAMERA_FOCUS_X, (int)(1000*this.m_data.camera_focal_position.x));
            data.add_entry(CAMERA_FOCUS_Y, (int)(1000*this.m_data.camera_focal_position.y));
            data.add_entry(CAMERA_FOCUS_Z, (int)(1000*this.m_data.camera_focal_position.z));
            data.add_entry(CAMERA_FACING, (int)this.m_data.camera_facing);

            //  Checkpoints.
            data.add_entry(COUNT, this.m_data.active_checkpoints.Count);
            // Each checkpoint follows the count just written. The reader uses that count to know
            // how many strings to take.
            foreach (string checkpoint in this.m_data.active_checkpoints)
            {
                data.add_entry(CHECKPOINT, checkpoint);
            }
            
            //  Trigger sets.
            data.add_entry(COUNT, this.m_data.trigger_set_data_list.Count);
            // Each trigger set is written as name, enabled flag (1 or 0), trigger count, then that
            // many name/triggered pairs. A set with 2 triggers therefore takes 3 + 4 entries.
            foreach (Trigger_Set_Data trigger_set_data in this.m_data.trigger_set_data_list)
            {
                data.add_entry(TRIGGER_SET, trigger_set_data.name);
                // The flag is written as 1 or 0, and the reader treats any value above 0 as true.
                data.add_entry(ENABLED, trigger_set_data.is_enabled ? 1 : 0);
                data.add_entry(COUNT, trigger_set_data.trigger_names.Count);
                for (int i = 0; i < trigger_set_data.trigger_names.Count; i++)
                {
                    data.add_entry(NAME, trigger_set_data.trigger_names[i]);
                    data.add_entry(TRIGGERED, trigger_set_data.trigger_triggered_states[i] ? 1 : 0);
                }
            }

            //  Volume triggers.
            data.add_entry(COUNT, this.m_data.active_volume_trigger_names.Count);
            foreach (string trigger_name in this.m_data.active_volume_trigger_names)
            {
                data.add_entry(VOLUME_TRIGGER, trigger_name);
            }

            //  Objectives.
            data.add_entry(COUNT, this.m_data.objective_buffers.Count);
            // Each objective buffer is written as its int count, the ints themselves, then its
            // satisfied flag.
            foreach (N_combat_path.Objective_Instance_Buffer buffer in this.m_data.objective_buffers)
            {
                // The length of buffer.ints is written first so the reader can size the array
                // before filling it.
                data.add_entry(COUNT, buffer.ints.Length);
                foreach (int i in buffer.ints)
                {
                    data.add_entry(PROPERTY, i);
                }
                data.add_entry(SATISFIED, buffer.is_satisfied);
            }

            //  Actors.
            data.add_entry(COUNT, this.m_data.actor_data_list.Count);
            // Each actor is written as 8 fixed values: name, definition, health, x, y, z, facing,
            // AI flag. These are followed by a resource count and name/amount pairs.
            foreach (Actor_Persistent_Data actor_data in this.m_data.actor_data_list)
            {
                data.add_entry(NAME, actor_data.name);
                data.add_entry(DEFINITION, actor_data.definition_asset_name);
                data.add_entry(HEALTH, actor_data.health);
                data.add_entry(POSITION_X, actor_data.position.x);
                data.add_entry(POSITION_Y, actor_data.position.y);
                data.add_entry(POSITION_Z, actor_data.position.z);
                data.add_entry(FACING, (int)actor_data.facing);
                data.add_entry(AI_ACTIVE, actor_data.is_ai_active ? 1 : 0);
                // Counts only the resources that passed the persist filter when the actor was
                // stored.
                data.add_entry(COUNT, actor_data.resource_data_list.Count);
                foreach (Resource_Persistent_Data resource_data in actor_data.resource_data_list)
                {
                    data.add_entry(NAME, resource_data.name);
                    data.add_entry(AMOUNT, resource_data.amount);
                }
            }

            //  Buffs.
            data.add_entry(COUNT, this.m_data.buff_data_list.Count);
            // Each buff is written as name, handle, source name, target name, duration, then the
            // entry count of its special data.
            foreach (Buff_Persistent_Data buff_data in this.m_data.buff_data_list)
            {
                data.add_entry(NAME, buff_data.name);
                data.add_entry(BUFF_HANDLE, buff_data.handle);
                data.add_entry(SOURCE_ACTOR, buff_data.source_actor_name);
                data.add_entry(BUFF_ACTOR, buff_data.buff_actor_name);
                data.add_entry(DURATION, buff_data.duration);
                // The special entry count is written even when it is 0, so the reader can tell
                // whether nested values follow.
                data.add_entry(COUNT, buff_data.special_data.get_entry_count());
                // The nested store is added only when it has entries. A buff without special data
                // therefore contributes no values after its count.
                if (buff_data.special_data.get_entry_count() > 0)
                {
                    data.add_data_store(buff_data.special_data);
                }
            }
            //  Gadgets.
            data.add_entry(COUNT, this.m_data.gadget_data_list.Count);
            foreach (Gadget_Persistent_Data gadget_data in this.m_data.gadget_data_list)
            {
                data.add_entry(GADGET, gadget_data.gadget_info_name);
                // The owner name is whatever store_dynamic_gadgets recorded, which includes the
                // literal "NONE" for gadgets without an owner.
                data.add_entry(OWNER, gadget_data.owner_name);
                data.add_entry(POSITION_X, gadget_data.position.x);
                data.add_entry(POSITION_Y, gadget_data.position.y);
                data.add_entry(POSITION_Z, gadget_data.position.z);
                data.add_entry(TURNS_TO_DELAY, gadget_data.turns_to_delay);
            }
            //  Local Abilities.
            data.add_entry(COUNT, this.m_data.local_ability_data_list.Count);
            foreach (Local_Ability_Persistent_Data local_ability_data in this.m_data.local_ability_data_list)
            {
                data.add_entry(LOCAL_ABILITY, local_ability_data.local_ability_info_name);
                data.add_entry(POSITION_X, local_ability_data.position.x);
                data.add_entry(POSITION_Y, local_ability_data.position.y);
                data.add_entry(POSITION_Z, local_ability_data.position.z);
            }
            //  Platforms.
            data.add_entry(COUNT, this.m_data.platform_data_list.Count);
            foreach (Platform_Persistent_Data platform_data in this.m_data.platform_data_list)
            {
                data.add_entry(PLATFORM, platform_data.prefab_name);
                data.add_entry(SLOT, platform_data.slot_id);
            }

            // With no stored details, a count of 0 keeps the layout intact, so the reader's detail
            // loop runs zero times.
            if (this.m_data.details == null)
            {
                data.add_entry(COUNT, 0);
            }
            else
            {
                //  Attributes.
                List<N_criteria_shared.detail> details_list = this.m_data.details.get_details();
                data.add_entry(COUNT, details_list.Count);
                foreach (N_criteria_shared.detail detail in details_list)
                {
                    // Each detail is written as three values: its attribute id's name_checksum,
                    // its value and its temporary flag.
                    data.add_entry(ATTRIBUTE, detail.get_attribute_id().name_checksum);
                    data.add_entry(VALUE, detail.get_value());
                    data.add_entry(TEMPORARY, detail.get_temporary());
                }
            }

            return data;
        }
        /// <summary>
        /// Rebuilds m_data by pulling values from the iterator in the order that
        /// get_data_to_persist wrote them. Keys are ignored, so a missing or extra value shifts
        /// every later field.
        /// </summary>
        public override bool load_from_data(N_application.Persistent_Storage.Generic_Data_Store data)
        {
            // This is the only way the method returns false. Once the store is initialized,
            // parsing proceeds and the method returns true.
            if (!data.is_initialized())
            {
                return false;
            }

            //  Read the data from the given data store.
            N_application.Persistent_Storage.Generic_Data_Store.Iterator iterator = data.get_iterator();

            // Replaces the whole struct, including the id set by the constructor. The id is then
            // taken from the data as the first value.
            this.m_data = new Combat_Path_Persistent_Data();

            //  Store the data in the container.

            //  --- Combat Path ---
            //  Identification.
            this.m_data.id = iterator.get_next_value_string();

            //  Flow control.
            this.m_data.active_team = (E_team)iterator.get_next_value_int();
            // Read as ints and widened to float, matching the truncated ints that were written.
            this.m_data.active_waypoint_position.x = iterator.get_next_value_int();
            this.m_data.active_waypoint_position.y = iterator.get_next_value_int();
            this.m_data.active_waypoint_position.z = iterator.get_next_value_int();
            this.m_data.turn_count = iterator.get_next_value_int();
            // Divides by 1000.0f to undo the ×1000 scaling applied on write.
            this.m_data.camera_focal_position.x = iterator.get_next_value_int() / 1000.0f;
            this.m_data.camera_focal_position.y = iterator.get_next_value_int() / 1000.0f;
            this.m_data.camera_focal_position.z = iterator.get_next_value_int() / 1000.0f;
            this.m_data.camera_facing =(E_Direction)iterator.get_next_value_int();

            //  Checkpoints.
            int checkpoint_count = iterator.get_next_value_int();
            // Each list is sized from the count just read, and a count of 0 yields an empty list,
            // never null.
            this.m_data.active_checkpoints = new List<string>(checkpoint_count);
            for (int i = 0; i < checkpoint_count; i++)
            {
                this.m_data.active_checkpoints.Add(iterator.get_next_value_string());
            }

            //  Trigger sets.
            int trigger_set_data_count = iterator.get_next_value_int();
            this.m_data.trigger_set_data_list = new List<Trigger_Set_Data>(trigger_set_data_count);
            for (int i = 0; i < trigger_set_data_count; i++)
            {
                // Built field by field rather than through the Trigger_Set_Data constructor,
                // because only names and flags are available here, not live triggers.
                Trigger_Set_Data trigger_set_data = new Trigger_Set_Data();
                trigger_set_data.name = iterator.get_next_value_string();
                // Any positive int reads as enabled, matching the 1/0 written by
                // get_data_to_persist.
                trigger_set_data.is_enabled = (iterator.get_next_value_int() > 0) ? true : false;
                int trigger_count = iterator.get_next_value_int();
                trigger_set_data.trigger_names = new List<string>(trigger_count);
                trigger_set_data.trigger_triggered_states = new List<bool>(trigger_count);
                for (int j = 0; j < trigger_count; j++)
                {
                    trigger_set_data.trigger_names.Add(iterator.get_next_value_string());
                    trigger_set_data.trigger_triggered_states.Add((iterator.get_next_value_int() > 0) ? true : false);
                }
                this.m_data.trigger_set_data_list.Add(trigger_set_data);
            }

            //  Volume triggers.
            int volume_trigger_count = iterator.get_next_value_int();
            this.m_data.active_volume_trigger_names = new List<string>(volume_trigger_count);
            for (int i = 0; i < volume_trigger_count; i++)
            {
                this.m_data.active_volume_trigger_names.Add(iterator.get_next_value_string());
            }

            //  Objectives.
            int objective_buffer_count = iterator.get_next_value_int();
            // Each buffer reads its own int count, then that many ints, then a bool for its
            // satisfied state.
            this.m_data.objective_buffers = new List<N_combat_path.Objective_Instance_Buffer>(objective_buffer_count);
            for (int i = 0; i < objective_buffer_count; i++)
            {
                N_combat_path.Objective_Instance_Buffer buffer = new N_combat_path.Objective_Instance_Buffer();
                int property_count = iterator.get_next_value_int();
                buffer.ints = new int[property_count];
                for (int j = 0; j < property_count; j++)
                {
                    buffer.ints[j] = iterator.get_next_value_int();
                }
                // Read as a bool because get_data_to_persist added is_satisfied as a bool value.
                buffer.is_satisfied = iterator.get_next_value_bool();
                this.m_data.objective_buffers.Add(buffer);
            }

            //  Actors.
            int actor_count = iterator.get_next_value_int();
            this.m_data.actor_data_list = new List<Actor_Persistent_Data>(actor_count); 
            for (int i = 0; i < actor_count; i++)
            {
                Actor_Persistent_Data actor_data = new Actor_Persistent_Data();
                actor_data.name = iterator.get_next_value_string();
                actor_data.definition_asset_name = iterator.get_next_value_string();
                actor_data.health = iterator.get_next_value_int();
                // Position components are read as ints and combined into a Game_Position.
                int posx = iterator.get_next_value_int();
                int posy = iterator.get_next_value_int();
                int posz = iterator.get_next_value_int();
                actor_data.position = new N_combat_path.Game_Position(posx, posy, posz);
                actor_data.facing = (E_Direction)iterator.get_next_value_int();
                actor_data.is_ai_active = iterator.get_next_value_int() > 0;
                int resource_count = iterator.get_next_value_int();
                actor_data.resource_data_list = new List<Resource_Persistent_Data>(resource_count);
                for (int j = 0; j < resource_count; j++)
                {
                    Resource_Persistent_Data resource_data = new Resource_Persistent_Data();
                    resource_data.name = iterator.get_next_value_string();
                    // The amount is read as a string and converted with float.Parse, which uses
                    // the current culture's number format.
                    resource_data.amount = float.Parse(iterator.get_next_value_string());
                    actor_data.resource_data_list.Add(resource_data);
                }
                this.m_data.actor_data_list.Add(actor_data);
            }

            //  Buffs.
            int buff_count = iterator.get_next_value_int();
            this.m_data.buff_data_list = new List<Buff_Persistent_Data>(buff_count);
            for (int i = 0; i < buff_count; i++)
            {
                Buff_Persistent_Data buff_data = new Buff_Persistent_Data();
                buff_data.name = iterator.get_next_value_string();
                buff_data.handle = iterator.get_next_value_uint();
                buff_data.source_actor_name = iterator.get_next_value_string();
                buff_data.buff_actor_name = iterator.get_next_value_string();
                buff_data.duration = iterator.get_next_value_int();
                // This uint is the special entry count written for the buff. When it is 0, no
                // values follow and the loop is skipped.
                uint attribute_count = iterator.get_next_value_uint();
                if (attribute_count > 0)
                {
                    for (ulong j = 0; j < attribute_count; j++)
                    {
                        // Each nested value is copied back with an empty key. Buff.load_state_data
                        // later reads the values by position through the store's iterator.
                        buff_data.special_data.add_entry(string.Empty, iterator.get_next_value());
                    }
                }
                this.m_data.buff_data_list.Add(buff_data);
            }

            //  Gadgets.
            int gadget_count = iterator.get_next_value_int();
            this.m_data.gadget_data_list = new List<Gadget_Persistent_Data>(gadget_count);
            for (int i = 0; i < gadget_count; i++)
            {
                Gadget_Persistent_Data gadget_data = new Gadget_Persistent_Data();
                gadget_data.gadget_info_name = iterator.get_next_value_string();
                gadget_data.owner_name = iterator.get_next_value_string();
                int posx = iterator.get_next_value_int();
                int posy = iterator.get_next_value_int();
                int posz = iterator.get_next_value_int();
                gadget_data.position = new N_combat_path.Game_Position(posx, posy, posz);
                gadget_data.turns_to_delay = iterator.get_next_value_int();
                this.m_data.gadget_data_list.Add(gadget_data);
            }
            //  Local Abilities.
            int local_ability_count = iterator.get_next_value_int();
            this.m_data.local_ability_data_list = new List<Local_Ability_Persistent_Data>(local_ability_count);
            for (int i = 0; i < local_ability_count; i++)
            {
                Local_Ability_Persistent_Data local_ability_data = new Local_Ability_Persistent_Data();
                local_ability_data.local_ability_info_name = iterator.get_next_value_string();
                int posx = iterator.get_next_value_int();
                int posy = iterator.get_next_value_int();
                int posz = iterator.get_next_value_int();
                local_ability_data.position = new N_combat_path.Game_Position(posx, posy, posz);
                this.m_data.local_ability_data_list.Add(local_ability_data);
            }

            //  Platforms.
            int platform_data_count = iterator.get_next_value_int();
            this.m_data.platform_data_list = new List<Platform_Persistent_Data>(platform_data_count);
            for (int i = 0; i < platform_data_count; i++)
            {
                Platform_Persistent_Data platform_data = new Platform_Persistent_Data();
                platform_data.prefab_name = iterator.get_next_value_string();
                platform_data.slot_id = iterator.get_next_value_string();
                this.m_data.platform_data_list.Add(platform_data);
            }
            
            //  Attributes.
            int detail_count = iterator.get_next_value_int();
            // A detail_manager is always created here, even when detail_count is 0. As a result,
            // m_data.details is never null after a load.
            this.m_data.details = new N_detail_manager.detail_manager();
            for (int i = 0; i < detail_count; ++i )
            {
                int attribute = iterator.get_next_value_int();
                int value = iterator.get_next_value_int();
                bool is_temporary = iterator.get_next_value_bool();

                // Each record is rebuilt from three values read in write order: attribute
                // checksum, value and temporary flag.
                this.m_data.details.copy_detail(attribute, value, is_temporary);
            }

            // Reaching this point means every section was read; the method does not check whether
            // values remain in the iterator.
            return true;
        }

        /// <summary>
        /// Records the team whose turn is active; push_data passes it to set_active_team.
        /// </summary>
        public void store_active_team(E_team team)
        {
            m_data.active_team = team;
        }
        /// <summary>
        /// Stores a new list built from the argument, so later changes to the caller's list do not
        /// change the saved checkpoints.
        /// </summary>
        public void store_active_combat_checkpoints(List<string> active_checkpoints)
        {
            m_data.active_checkpoints = new List<string>(active_checkpoints);
        }
        /// <summary>
        /// Replaces the trigger set list with one entry per set name reported by the listener,
        /// capturing each set's enabled state and the m_triggered flag of each trigger.
        /// </summary>
        public void store_active_combat_triggers()
        {
            N_combat_path.Combat_Path_Event_Listener trigger_listener = Combat_Path.GS().get_trigger_listener();
            List<string> trigger_set_names = trigger_listener.get_trigger_set_names();
            m_data.trigger_set_data_list = new List<Trigger_Set_Data>(trigger_set_names.Count);

            foreach (string set_name in trigger_set_names)
            {
                bool is_enabled = trigger_listener.is_trigger_set_enabled(set_name);
                List<N_combat_path.Combat_Path_Trigger> trigger_list = trigger_listener.get_triggers_in_set(set_name);
                Trigger_Set_Data data = new Trigger_Set_Data(set_name, is_enabled, trigger_list);
                m_data.trigger_set_data_list.Add(data);
            }
        }
        /// <summary>
        /// Keeps only the names of the active volume triggers. push_data uses them to remove volume
        /// triggers that are not in this list.
        /// </summary>
        public void store_active_volume_triggers(List<N_combat_path.Combat_Path_Data.Volume_Trigger_Data> active_volume_triggers)
        {
            List<string> volume_names = new List<string>(active_volume_triggers.Count);
            foreach (N_combat_path.Combat_Path_Data.Volume_Trigger_Data volume_trigger_data in active_volume_triggers)
            {
                volume_names.Add(volume_trigger_data.name);
            }
            m_data.active_volume_trigger_names = volume_names;
        }
        /// <summary>
        /// A position of (-1,-1,-1) acts as the no-waypoint marker that push_data skips.
        /// </summary>
        public void store_waypoint(UnityEngine.Vector3 position)
        {
            m_data.active_waypoint_position = position;
        }
        public void store_turn_count(int count)
        {
            m_data.turn_count = count;
        }
        /// <summary>
        /// Reads both focal position and facing from the combat camera at the time of the call.
        /// </summary>
        public void store_camera_info()
        {
            m_data.camera_focal_position = Combat_Path.GS().get_combat_camera().get_focal_position();
            m_data.camera_facing = Combat_Path.GS().get_combat_camera().get_facing();
        }
        /// <summary>
        /// Appends, creating the list on first use. Calling it twice for one actor stores two
        /// entries, and push_data then applies both, in order.
        /// </summary>
        public void store_actor(Actor actor)
        {
            if (this.m_data.actor_data_list == null)
            {
                this.m_data.actor_data_list = new List<Actor_Persistent_Data>();
            }

            Actor_Persistent_Data actor_data = new Actor_Persistent_Data(actor);
            this.m_data.actor_data_list.Add(actor_data);
        }
        /// <summary>
        /// Keeps the list returned by the objective controller as-is; the buffers are not rebuilt
        /// here.
        /// </summary>
        public void store_objectives()
        {
            m_data.objective_buffers = N_combat_path.Objective_Controller.GS().get_objective_instance_buffers();
        }
        /// <summary>
        /// Appends an entry for each slot that currently holds a platform. Empty slots are skipped,
        /// so slots are not listed with a null prefab.
        /// </summary>
        public void store_platforms()
        {
            if (this.m_data.platform_data_list == null)
            {
                this.m_data.platform_data_list = new List<Platform_Persistent_Data>();
            }

            List<N_combat_path.Platform_Slot> slot_list = N_combat_path.Platform_Controller.GS().get_platform_slots();
            foreach ( N_combat_path.Platform_Slot slot in slot_list)
            {
                // Checks the slot's platform with ==, which for Unity objects also treats
                // destroyed objects as null.
                if (!(null == slot.get_platform()))
                {
                    Platform_Persistent_Data platform_data = new Platform_Persistent_Data(slot.get_platform().get_prefab().name, slot.get_id());
                    this.m_data.platform_data_list.Add(platform_data);
                }
            }
        }
        /// <summary>
        /// Appends one entry per dynamic gadget from the gadget controller; the list is created on
        /// first use.
        /// </summary>
        public void store_dynamic_gadgets()
        {
            if (this.m_data.gadget_data_list == null)
            {
                this.m_data.gadget_data_list = new List<Gadget_Persistent_Data>();
            }

            List<N_combat_path.Gadget> dynamic_gadget_list = Combat_Path.GS().get_gadget_controller().get_dynamic_gadgets();
            foreach (N_combat_path.Gadget gadget in dynamic_gadget_list)
            {
                Actor owner_actor = gadget.get_owner();
                // A gadget with no owner gets the owner name "NONE", and push_data later passes
                // that name to find_actor_by_name.
                Gadget_Persistent_Data gadget_data = new Gadget_Persistent_Data(gadget.get_gadget_info().name,
                    (owner_actor != null) ? owner_actor.get_name() : "NONE",
                    gadget.get_position(), gadget.get_turns_to_delay());
                this.m_data.gadget_data_list.Add(gadget_data);
            }
        }

        /// <summary>
        /// Appends one entry per dynamic local ability, recording its info asset name and grid
        /// position.
        /// </summary>
        public void store_dynamic_local_abilities()
        {
            if (this.m_data.local_ability_data_list == null)
            {
                this.m_data.local_ability_data_list = new List<Local_Ability_Persistent_Data>();
            }

            List<N_combat_path.Local_Ability> dynamic_local_ability_list = N_combat_path.Base_Level.GS().get_dynamic_local_abilities();
            foreach (N_combat_path.Local_Ability local_ability in dynamic_local_ability_list)
            {
                Local_Ability_Persistent_Data local_ability_data = new Local_Ability_Persistent_Data(
                    local_ability.get_local_ability_info().name,
                    local_ability.get_position());
                this.m_data.local_ability_data_list.Add(local_ability_data);
            }
        }
        /// <summary>
        /// Replaces the buff list with one entry per active buff entry. Each entry's constructor
        /// may also capture special save data.
        /// </summary>
        public void store_active_buffs()
        {
            N_combat_path.Buff_Controller buff_controller = Combat_Path.GS().get_buff_controller();
            List<N_combat_path.Buff_Controller.Buff_Entry> buff_entry_list = buff_controller.get_active_buff_entries();
            this.m_data.buff_data_list = new List<Buff_Persistent_Data>(buff_entry_list.Count);
            foreach (N_combat_path.Buff_Controller.Buff_Entry buff_entry in buff_entry_list)
            {
                Buff_Persistent_Data buff_data = new Buff_Persistent_Data(buff_entry);
                this.m_data.buff_data_list.Add(buff_data);
            }
        }
        /// <summary>
        /// Wraps the dialogue system's current detail manager in a new detail_manager, which
        /// get_data_to_persist then writes as attribute records.
        /// </summary>
        public void store_turn_end_dialogue_details() 
        {
            m_data.details = new N_detail_manager.detail_manager(N_dialogue_resolution.dialogue_resolution_system.GS().get_detail_manager());
        }

        /// <summary>
        /// Push the stored data to their relevant controllers. Game must be in combat path mode.
        /// This is necessary only immediately after a combat path is loaded and before transfer
        /// data is pushed so that locally spawned gadgets correctly persist.
        /// </summary>
        public void push_data()
        {
            // Team and checkpoints are applied first; push_data only updates triggers that belong
            // to sets the listener already knows by name.
            Combat_Path.GS().set_active_team(this.m_data.active_team);
            Combat_Path.GS().set_active_checkpoints(this.m_data.active_checkpoints);
            //  Trigger sets.
            N_combat_path.Combat_Path_Event_Listener trigger_listener = Combat_Path.GS().get_trigger_listener();
            // For each saved set, the enabled state is applied and then the saved triggered flags
            // are matched to live triggers by name.
            foreach (Trigger_Set_Data trigger_set_data in this.m_data.trigger_set_data_list)
            {
                if (trigger_set_data.is_enabled)
                {
                    trigger_listener.enable_trigger_set(trigger_set_data.name);
                }
                else
                {
                    trigger_listener.disable_trigger_set(trigger_set_data.name);
                }
                // The live trigger list is fetched after enabling or disabling the set, and saved
                // flags are copied onto it.
                List<N_combat_path.Combat_Path_Trigger> trigger_list = trigger_listener.get_triggers_in_set(trigger_set_data.name);
                // Nested search by name: the first live trigger with a matching name takes the
                // flag and the search stops there. Saved names with no live match are ignored.
                for (int i = 0; i < trigger_set_data.trigger_names.Count; i++)
                {
                    for (int j = 0; j < trigger_list.Count; j++)
                    {
                        if (trigger_list[j].name == trigger_set_data.trigger_names[i])
                        {
                            trigger_list[j].m_triggered = trigger_set_data.trigger_triggered_states[i];
                            break;
                        }
                    }
                }
            }
            //  Volume triggers.
            Combat_Path.GS().remove_volume_triggers_not_in_list(this.m_data.active_volume_trigger_names);
            
            //  Waypoint.
            if (this.m_data.active_waypoint_position != new Vector3(-1.0f, -1.0f, -1.0f))
            {
                // Skipped when the stored waypoint equals the (-1,-1,-1) marker, so the level's
                // current waypoint stays unchanged.
                Combat_Path.GS().set_waypoint((this.m_data.active_waypoint_position));
            }
            // Turn count and camera follow; the camera snaps to the saved focus and facing.
            Combat_Path.GS().set_turn_count(this.m_data.turn_count);

            //  Camera.
            Combat_Path.GS().get_combat_camera().snap_focus_on_position(m_data.camera_focal_position,
                false, false);
            Combat_Path.GS().get_combat_camera().snap_facing(this.m_data.camera_facing);

            //  Remove platforms.
            N_combat_path.Platform_Controller.GS().remove_all_platforms();

            //  Add platforms.
            foreach (Platform_Persistent_Data platform_data in this.m_data.platform_data_list)
            {
                // Platforms are rebuilt from scratch after remove_all_platforms. Each prefab is
                // loaded from Resources under platforms_path and placed in its saved slot;
                // Resources.Load returns null when no asset exists at that path.
                N_combat_path.Platform platform = Resources.Load(Directories.platforms_path
                    + platform_data.prefab_name, typeof(N_combat_path.Platform)) as N_combat_path.Platform;
                N_combat_path.Platform_Controller.GS().load_platform_in_slot(platform, platform_data.slot_id);
            }

            //  Actors.            
            List<Actor> actor_list = Combat_Path.GS().get_actor_list();
            // Each saved actor is matched to a live actor by name, spawned if absent and still
            // alive, then given its saved position, facing, AI state, health and resources.
            foreach (Actor_Persistent_Data actor_data in this.m_data.actor_data_list)
            {
                // Actors saved with an INVALID position are skipped entirely. They stay in
                // actor_list and are therefore removed from the level further down.
                if (actor_data.position == N_combat_path.Game_Position.INVALID)
                {
                    continue;
                }
                // An actor that exists but is saved with health 0 or less is not respawned.
                // push_resource_data_for_actor removes it from the level instead.
                Actor actor = Combat_Path.GS().find_actor_by_name(actor_data.name);
                // Only a missing actor with positive health is spawned, so dead actors are not
                // recreated.
                if (actor == null && actor_data.health > 0)
                {
                    Combat_Path.GS().spawn_actor(actor_data.name, null);
                    actor = Combat_Path.GS().find_actor_by_name(actor_data.name);

                    // If spawning by name finds no actor, the character definition is searched by
                    // asset name in three folders: neutral first, then summons, then generic.
                    if (actor == null)
                    {
                        string def_path = null; 
                        N_combat_path.Character_Definition def;
                        // Try neutral characters path first
                        def_path = Directories.neutral_character_definition_path + actor_data.definition_asset_name;
                        def = Resources.Load (def_path, typeof(N_combat_path.Character_Definition)) as N_combat_path.Character_Definition;
                        // Each later path is tried only while def is still null, so the first
                        // folder that has the asset wins.
                        if (def == null) {
                            def_path = Directories.summons_character_definition_path + actor_data.definition_asset_name;
                            def = Resources.Load (def_path, typeof(N_combat_path.Character_Definition)) as N_combat_path.Character_Definition;
                        }
                        // Try general character path if not
                        if (def == null) {
                            def_path = Directories.generic_character_definition_path + actor_data.definition_asset_name;
                            def = Resources.Load (def_path, typeof(N_combat_path.Character_Definition)) as N_combat_path.Character_Definition;
                        }

                        // We found it. Spawn the individual. We'll set parameters a little later.
                        if (def != null)
                        {
                            // The actor is spawned from the found definition under the saved name
                            // and then looked up again by that name.
                            Combat_Path.GS().spawn_actor_from_definition(actor_data.name, def);
                            actor = Combat_Path.GS().find_actor_by_name(actor_data.name);
                        }
                    }
                }

                // Actors that could not be found or spawned are silently left out.
                if (actor != null)
                {
                    actor.set_position(actor_data.position);
                    actor.set_facing(actor_data.facing);
                    // The position and facing set just above take effect through
                    // commit_position_change(true).
                    actor.commit_position_change(true);
                    if (actor.get_ai() != null)
                    {
                        actor.get_ai().set_active(actor_data.is_ai_active);
                    }
                    // Health and resources are applied after placement, and an actor with health 0
                    // or less is removed from the level at this step.
                    push_resource_data_for_actor(actor, actor_data.health, actor_data.resource_data_list);
                    // Removing matched actors from actor_list leaves only the live actors that had
                    // no usable saved entry.
                    actor_list.Remove(actor);
                }
            }



            // All buffs are cleared and their handles reset before the saved buffs are reapplied
            // below.
            N_combat_path.Buff_Controller buff_controller = Combat_Path.GS().get_buff_controller();
            buff_controller.remove_all_buffs();
            buff_controller.reset_buff_handles();

            // The remaining actors in actor_list are taken out of the level, and each removal
            // raises an actor-died event.
            foreach (Actor actor in actor_list) {
                remove_actor_from_level(actor);
            }

            //  Gadgets put into the level via the editor mode, but NOT the actors
            //  that use them are persisted before shortcutting to encounter mode.
            foreach (Gadget_Persistent_Data gadget_data in this.m_data.gadget_data_list)
            {                
                // Each gadget's info asset is loaded by name from gadgets_path. The gadget is
                // spawned at the saved position with the owner looked up by name.
                N_combat_path.Gadget_Info gadget_info = Resources.Load(Directories.gadgets_path
                    + gadget_data.gadget_info_name, typeof(N_combat_path.Gadget_Info)) as N_combat_path.Gadget_Info;
                
                N_combat_path.Gadget gadget = Combat_Path.GS().get_gadget_controller().spawn_gadget(
                    gadget_info, gadget_data.position, Combat_Path.GS().find_actor_by_name(gadget_data.owner_name), true, false);

                // The saved turns_to_delay is applied after spawning through
                // override_parameters_on_load.
                gadget.override_parameters_on_load(gadget_data.turns_to_delay);
            }
            //  Local Abilities persisted on the combat paths.
            foreach (Local_Ability_Persistent_Data local_ability_data in this.m_data.local_ability_data_list)
            {
                N_combat_path.Local_Ability_Info local_ability_info = Resources.Load(Directories.local_abilities_path
                    + local_ability_data.local_ability_info_name, typeof(N_combat_path.Local_Ability_Info)) as
                            N_combat_path.Local_Ability_Info;
                N_combat_path.Base_Level.GS().register_local_ability(local_ability_data.position, local_ability_info, true);
            }

            //  Buffs applied under certain combat path data may persist onto the next combat path.
            foreach (Buff_Persistent_Data buff_data in this.m_data.buff_data_list)
            {
                // Both actor names are resolved after the actor pass, so the lookups see the
                // respawned actors. A source actor name may be null when the buff had no source.
                Actor source_actor = Combat_Path.GS().find_actor_by_name(buff_data.source_actor_name);
                Actor buff_actor = Combat_Path.GS().find_actor_by_name(buff_data.buff_actor_name);
                N_combat_path.Buff buff = Resources.Load(
                    Directories.buff_path + buff_data.name, typeof(N_combat_path.Buff)) as N_combat_path.Buff;
                N_combat_path.Buff new_buff = buff_controller.apply_buff(buff, source_actor, buff_actor, buff_data.duration);
                // The new buff takes the saved handle in place of the one apply_buff gave it.
                buff_controller.override_buff_handle(new_buff, buff_data.handle);

                // Hands the buff its nested special data to read back by position. The store has
                // no entries when the buff saved none.
                new_buff.load_state_data(buff_data.special_data.get_iterator());
            }
            // These calls run once, after every saved buff has been applied and given its saved
            // handle.
            buff_controller.fix_up_buff_references();
            buff_controller.resolve_buff_changes();            

            //  Objective data needs to be set up whenever the CP is loaded, instead of allowing
            //  land events to only fire on player transfer (objective data set at that time).
            N_combat_path.Objective_Controller.GS().set_objective_instance_buffers(this.m_data.objective_buffers);
        }

        /// <summary>
        /// Reapplies saved health and resources to live actors on the player team only; saved names
        /// with no live actor are skipped.
        /// </summary>
        public void push_resource_data_for_player_actors()
        {
            foreach (Actor_Persistent_Data actor_data in this.m_data.actor_data_list)
            {
                Actor actor = Combat_Path.GS().find_actor_by_name(actor_data.name);
                // The team is checked on the live actor, not on the saved data.
                if (actor != null && actor.get_team() == E_team.player)
                {
                    push_resource_data_for_actor(actor, actor_data.health, actor_data.resource_data_list);
                }
            }
        }
        /// <summary>
        /// Replaces the dialogue system's detail manager with a new detail_manager built from
        /// m_data.details.
        /// </summary>
        public void push_dialogue_detail_data()
        {
            N_dialogue_resolution.dialogue_resolution_system.GS().set_detail_manager(new N_detail_manager.detail_manager(this.m_data.details));
        }

        /// <summary>
        /// Sets health first, then copies each saved resource amount onto the resource with the
        /// same name. Names that the actor's package does not have are ignored.
        /// </summary>
        private void push_resource_data_for_actor(Actor actor, int health, List<Resource_Persistent_Data> resource_data_list)
        {
            actor.set_health(health);
            foreach (Resource_Persistent_Data resource_data in resource_data_list)
            {
                N_combat_path.Combat_Resource_Package package = actor.get_combat_resource_package();
                // get_resource is asked once per saved entry. If it returns null, that saved
                // amount is dropped.
                N_combat_path.Combat_Resource resource = package.get_resource(resource_data.name);
                if (resource != null)
                {
                    resource.m_amount = resource_data.amount;
                }
            }
            // Health of 0 or less removes the actor after its values are set. For example, a saved
            // health of 0 removes the actor from the level.
            if (health <= 0)
            {
                remove_actor_from_level(actor);
            }
        }
        /// <summary>
        /// Removes the actor from the game world, then raises an actor-died event for it through
        /// Event_System.
        /// </summary>
        private void remove_actor_from_level(Actor actor)
        {
            actor.remove_from_game_world();
            // The event names the actor as target and leaves source and kill_effect null.
            Event_Listener.event_actor_died event_data = new Event_Listener.event_actor_died();
            event_data.source = null;
            event_data.kill_effect = null;
            event_data.target = actor;
            Event_System.GS().notify_actor_died(ref event_data);
        }
    }
}
