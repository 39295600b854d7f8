/*
 * Runs one turn-based combat encounter in a Unity scene. It loads the encounter data, spawns and
 * tracks actors by team, drives each turn through planning, execution and resolution, and decides
 * when the fight is won or lost. The expected order is set_data, then initialize, then
 * initialize_combat_trigger_listener. After that, begin_turn gathers the active team's actors and
 * hands a turn-intro timeline to the director. initialize_planning then creates a Combat_Fate that
 * the UI or the AI coroutine fills with steps, and seal_fate turns those steps into one composed
 * timeline. Update plays each timeline back, removes killed actors and fires
 * DIRECTOR_PLAYBACK_COMPLETE. The buff controller is re-resolved after every spawn, removal or
 * playback step, because the actor list and the buffs depend on each other.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using WellFired;
using N_application;
using N_combat_path;
using N_game;
using N_extensions;

/// <summary>
/// The phase is tracked in m_state: initialize_planning sets Planning, execute_fate_steps sets
/// Execution and process_turn_end sets Resolution.
/// </summary>
public class Combat_Path : MonoBehaviour {
    /// <summary>
    /// spawn_actor parents each spawned actor under one of these root objects, chosen by the
    /// actor's team, so the scene hierarchy groups actors per side.
    /// </summary>
    public static readonly string   C_PLAYER_ACTOR_ROOT_NAME        = "team_player",
                            C_ENEMY_ACTOR_ROOT_NAME         = "team_enemy",
                            C_NEUTRAL_ACTOR_ROOT_NAME       = "team_neutral";
    /// <summary>
    /// This trigger set is enabled at the end of initialize, right after all trigger sets from the
    /// data are loaded.
    /// </summary>
    private const string            DEFAULT_TRIGGER_SET             = "default";
    /// <summary>
    /// Once track_checkpoint has recorded the defeat checkpoint, process_end_conditions reports a
    /// loss, unless a forced finish or a wiped player team has already decided the outcome.
    /// </summary>
    private const string            CHECKPOINT_END_CONDITION        = "end",
                                    CHECKPOINT_DEFEAT_CONDITION     = "defeat";
    /// <summary>
    /// These labels are passed to both register_listener and unregister_listener, so
    /// initialize_combat_trigger_listener and shut_down must use the same string for each listener.
    /// </summary>
    private const string            BUFF_CONTROLLER_EVENT_LISTENER_LABEL    = "buff_controller";
    private const string            COMBAT_TRIGGER_EVENT_LISTENER_LABEL     = "cp_trigger_listener";

    // CONSTANTS -----------------------------------------------------------------------------------
    #region constants
    public enum E_Combat_State {
        Planning, //Selection and locking of combat fate choices
        Execution, //Playback in combat director of all fate choices
        Resolution, //Final tasks before new turn e.g. placing new gadget's, buff expiration
    }
    #endregion

    // MEMBER VARIABLES ----------------------------------------------------------------------------
    #region member variables
    [SerializeField] private Combat_Fate m_combat_fate_prefab;
    /// <summary>
    /// set_waypoint instantiates the waypoint prefab lazily, keeping at most one instance.
    /// initialize places one exit marker for every position of every exit set.
    /// </summary>
    [SerializeField] private GameObject m_waypoint_prefab;
    [SerializeField] private GameObject m_exit_prefab;

    /// <summary>
    /// The buff controller is shared by every spawn, removal and turn step. Each of those calls
    /// resolve_buff_changes afterwards so that buff state matches the current actor list.
    /// </summary>
    [SerializeField] private Buff_Controller        m_buff_controller;
    [SerializeField] private Gadget_Controller      m_gadget_controller;
    [SerializeField] private Platform_Controller    m_platform_controller;
    [SerializeField] private Objective_Controller   m_objective_controller;

    /// <summary>
    /// get_intro_sequence returns this only when the data supplies neither a matching alternate
    /// intro nor its own intro_sequence.
    /// </summary>
    [SerializeField] private USSequencer            m_default_intro_sequence;
    /// <summary>
    /// debug_kill_all_enemies puts this ability into a synthetic fate step aimed at a player
    /// actor's own tile.
    /// </summary>
    [SerializeField] private Ability_Info           DEBUG_kill_all_enemies_ability;

    /// <summary>
    /// instantiate_actor parents every new instance under m_new_actor_root. spawn_actor moves an
    /// actor to the player, enemy or neutral root by team. Reserved and temporary fate actors that
    /// are never spawned stay under m_new_actor_root, as does an actor whose team is none of the
    /// three.
    /// </summary>
    private Transform               m_player_actor_root,
                                    m_enemy_actor_root,
                                    m_neutral_actor_root,
                                    m_new_actor_root; //used between messages from combat director playback of animations in order to prevent odd platform results

    /// <summary>
    /// Static instance returned by GS(). Awake sets it, OnDestroy clears it, and the debug method
    /// set_combat_path_instance can overwrite it.
    /// </summary>
    private static Combat_Path      m_self_reference;

    /// <summary>
    /// Assigned only by set_data. Most methods read it directly, so set_data must run before
    /// initialize or any spawn call.
    /// </summary>
    private Combat_Path_Data        m_data;
    /// <summary>
    /// Update does nothing until initialize sets this, and shut_down clears it again.
    /// </summary>
    private bool                    m_initialized;
    private string                  m_id;
    public float                    DEBUG_combat_playback_speed_modifier = 1.0f;
    [SerializeField] private AudioClip              m_soundFX_move;

    /// <summary>
    /// on_achievement_objective_satisfied indexes this array with the objective index it receives,
    /// so index i fires the event stored at position i. An index at or past the array's length
    /// throws IndexOutOfRangeException.
    /// </summary>
    [SerializeField] Game_Achievements.E_Combat_Event[] m_achievement_events;
    [SerializeField] Objective_Data[]                   m_achievement_objectives;

    /// <summary>
    /// Every spawned actor that has not yet been removed. Killed actors stay here until a director
    /// playback finishes, and then Update takes them out.
    /// </summary>
    private List<Actor>             m_actors;
    private Combat_Camera           m_camera;
    private Block_Mesh_Level        m_mesh;
    /// <summary>
    /// Found among this object's children in Awake. initialize loads trigger sets into it, and it
    /// is registered with Event_System under its own label.
    /// </summary>
    private Combat_Path_Event_Listener  m_trigger_listener;

    /// <summary>
    /// enqueue_action appends here, and process_turn_end plays the entries in order and then clears
    /// the list. The list is created in initialize, so enqueueing before that throws a
    /// NullReferenceException.
    /// </summary>
    private List<Enqueued_Action>   m_action_queue;
    /// <summary>
    /// When non-empty, this replaces the map's destination id passed to notify_combat_path_victory.
    /// </summary>
    private string                  m_pending_level_to_load_override;

    //STATE VARIABLES -------------------------------------------------------------------------------
    #region state variables
    private Actor m_selected_actor;
    #endregion

    /// <summary>
    /// The secondary selection gets its own outline type, EOT_Selected_Secondary, and is forwarded
    /// separately to the fate.
    /// </summary>
    private Actor                   m_selected_secondary_actor;

    /// <summary>
    /// begin_turn overwrites this. The enemy_npc value only matters if something reads it before
    /// the first turn.
    /// </summary>
    private E_team                  m_active_team = E_team.enemy_npc;
    /// <summary>
    /// begin_turn rebuilds this list with living actors of the active team that require a fate
    /// step. select_actor may reorder it, and remove_actor prunes it.
    /// </summary>
    private List<Actor>             m_active_actors;
    /// <summary>
    /// initialize_planning creates this fresh for each planning phase. Update destroys its
    /// GameObject once playback completes, after which Unity's null comparison treats the reference
    /// as null.
    /// </summary>
    private Combat_Fate             m_active_fate;
    /// <summary>
    /// Actors created by get_temporary_fate_actor for fate previews. They are not in m_actors, but
    /// get_actor_list appends them, so buff setup and unique naming see them.
    /// </summary>
    private List<Actor>             m_temp_actors;  
    /// <summary>
    /// Pairs a deferred action with its target so that process_turn_end can replay it on that
    /// actor.
    /// </summary>
    private struct Enqueued_Action {
        public Combat_Path_Action action;
        public Actor              target;
        public Enqueued_Action(Combat_Path_Action action, Actor target) {
            this.action = action;
            this.target = target;
        }
    }

    /* For reserve enemy spawning, since we can't destroy and re-instantiate during game
     * we reserve instances at initialize time with the appropriate name tag */
    private class Reserved_Actor_Slot {
        /// <summary>
        /// A slot is claimed by claim_reserve_actor and released by reset_reserve_actors. The actor
        /// instance itself persists across claims.
        /// </summary>
        public  Actor   actor;
        public  bool    is_claimed;
        public Reserved_Actor_Slot(Actor actor) {
            this.actor      = actor;
            this.is_claimed = false;
        }
    }
    /// <summary>
    /// Reserved instances keyed by their data entry, with key equality supplied by
    /// Actor_Data.Comparer. One key can hold several slots. begin_turn and the end of playback
    /// clear the map.
    /// </summary>
    private Dictionary<Combat_Path_Data.Actor_Data, List<Reserved_Actor_Slot>>   m_reserve_actor_map;
    /// <summary>
    /// Flat list of every reserved instance. clear_temporary_fate_actors checks it so it does not
    /// destroy an actor that is only borrowed from the reserve.
    /// </summary>
    private List<Actor>                                                         m_reserved_actors;

    private readonly char[]         UNDERSCORE = new char[] { '_' };

    /// <summary>
    /// Plays a Timeline over several frames. begin_turn and execute_fate_steps initialize it, and
    /// Update advances it.
    /// </summary>
    private Combat_Director         m_director;
    /// <summary>
    /// FIFO queue of interstitial sequences. It is created on first use, and pop_queued_sequence
    /// takes from the front.
    /// </summary>
    private List<USSequencer>       m_queued_sequences;
    /// <summary>
    /// Names of reached checkpoints. track_checkpoint appends without checking, so the same name
    /// can appear more than once.
    /// </summary>
    private List<string>            m_active_checkpoints;
    /// <summary>
    /// A copy of the data's trigger list, so that removing one-shot triggers or pruning by name
    /// never alters m_data.
    /// </summary>
    private List<Combat_Path_Data.Volume_Trigger_Data>    m_volume_triggers;

    /// <summary>
    /// Shares the same list object as m_data.exits, so changes through get_exits show up in the
    /// data as well.
    /// </summary>
    private List<Combat_Path_Data.Exit_Data>              m_exits;

    private bool                    m_should_persist_ally_resources;
    private E_Combat_State          m_state;
    /// <summary>
    /// Set only by force_finish_level. process_end_conditions checks it before any loss condition.
    /// </summary>
    private bool                    m_force_finish_level;
    private GameObject              m_current_waypoint;
    /// <summary>
    /// begin_turn increments this once per call, including calls that immediately pass the turn on
    /// because no actor is active.
    /// </summary>
    private int                     m_turn_count;
    /// <summary>
    /// Written by process_end_conditions when it decides a win or a loss. It keeps its default
    /// value until then.
    /// </summary>
    private E_team                  m_winning_team;

    #endregion

    /// <summary>
    /// The four team roots are created as top-level scene objects rather than children of this
    /// component. Only the triggers object is parented to this transform.
    /// </summary>
    void Awake() {
        m_self_reference = this;

        // FindObjectOfType returns null when no Combat_Camera exists, and initialize would then
        // fail at set_config.
        m_camera    = FindObjectOfType(typeof(Combat_Camera)) as Combat_Camera;
        m_trigger_listener = gameObject.GetComponentInChildren<Combat_Path_Event_Listener>();

        // The director exists from Awake on. Update still ignores it until initialize has run.
        m_director  = new Combat_Director();

        GameObject go           = new GameObject(C_PLAYER_ACTOR_ROOT_NAME);
        m_player_actor_root     = go.transform;

        go                      = new GameObject(C_ENEMY_ACTOR_ROOT_NAME);
        m_enemy_actor_root      = go.transform;

        go                      = new GameObject(C_NEUTRAL_ACTOR_ROOT_NAME);
        m_neutral_actor_root    = go.transform;

        go                      = new GameObject("team_unset");
        m_new_actor_root        = go.transform;

        go                      = new GameObject("triggers");
        go.transform.parent     = transform;
    }

    /// <summary>
    /// Clearing the static reference makes GS() return null after this component is destroyed.
    /// </summary>
    void OnDestroy() {
        m_self_reference = null;
    }

    // ACCESSORS / MUTATORS ------------------------------------------------------------------------
    #region ACCESSORS/MUTATORS

    public static Combat_Path GS() {
        return m_self_reference;
    }

    /// <summary>
    /// The mesh is pushed to Base_Level here, before initialize calls Base_Level.initialize. Each
    /// additive scene is loaded with the synchronous SceneManager.LoadScene, which Unity completes
    /// on the following frame. A null or empty list loads nothing.
    /// </summary>
    public void set_data(string combat_path_id, Combat_Path_Data data) {
        m_data                  = data;
        m_id                    = combat_path_id;

        m_should_persist_ally_resources = data.should_persist_ally_resources;

        m_mesh = data.block_mesh;
        Base_Level.GS().set_mesh(m_mesh);

        if (data.additive_scene_names != null && data.additive_scene_names.Length > 0) {
            foreach (string scene_name in data.additive_scene_names) {
                SceneManager.LoadScene(scene_name, LoadSceneMode.Additive);
            }
        }
    }

    #endregion

    // INITIALIZATION/SHUTDOWN ----------------------------------------------------------
    #region INITIALIZATION/SHUTDOWN
    public void initialize() {
        // Level, effects, platforms, tile caps and particles are set up before any actor spawns,
        // because spawn_actor asks Base_Level which positions are already occupied.
        Base_Level.GS().set_light_data(m_data.light_data);
        Effects_Controller.GS().initialize();
        Base_Level.GS().initialize(m_data);
        Platform_Controller.GS().initialize(m_data.platform_slots);
        Tile_Cap_Controller.GS().initialize();
        Particle_Controller.GS().initialize();

        m_camera.set_config(m_data.camera_config);

        Camera.main.backgroundColor = m_data.background_color;
        if (m_data.background_prefab != null) {
            Instantiate(m_data.background_prefab.gameObject);
        }

        if (m_data.music_clip != null) {
            Sound_Manager.GS().set_combat_music_clip(m_data.music_clip, m_data.music_outro_clip);
        }

        // Per-encounter lists are recreated here, which discards any actors or actions left from a
        // previous initialize.
        m_action_queue = new List<Enqueued_Action>();

        // Buff handles are reset before the immediate spawns below, which apply buffs through this
        // controller.
        m_buff_controller.reset_buff_handles();

        m_actors   = new List<Actor>();
        m_active_actors = new List<Actor>();

        m_selected_actor           = null;
        m_selected_secondary_actor = null;

        // Only groups flagged for immediate spawn appear now. Other groups wait for
        // spawn_actor_group(string). m_temp_actors is still null at this point, and
        // get_actor_list, called during buff setup, tolerates that.
        foreach (var actor_group in m_data.actor_groups) {
            if (actor_group.should_spawn_immediately) {
                spawn_actor_group(actor_group, null);
            }
        }

        // The reserve map and list are built after the immediate spawns, so reserve_new_actor and
        // claim_reserve_actor must not be called before initialize.
        m_temp_actors = new List<Actor>();
        Combat_Path_Data.Actor_Data.Comparer comparer = new Combat_Path_Data.Actor_Data.Comparer();
        m_reserve_actor_map  = new Dictionary<Combat_Path_Data.Actor_Data, List<Reserved_Actor_Slot>>(comparer);
        m_reserved_actors    = new List<Actor>();

        // Note: This will probably not be necessary here when we get rid of use_initial_buffs_override
        m_buff_controller.resolve_buff_changes();

        m_volume_triggers = new List<Combat_Path_Data.Volume_Trigger_Data>(m_data.volume_triggers);

        // Every local ability from the data is registered at its position, with false passed as
        // the third argument.
        foreach (var local_ability_data in m_data.local_abilities) {
            Base_Level.GS().register_local_ability(local_ability_data.position, local_ability_data.local_ability_info, false);
        }

        m_gadget_controller.initialize(m_data.gadgets);

        // Every position of every exit set gets its own marker, placed 0.001 units above that
        // tile's world position.
        m_exits = m_data.exits;
        foreach(var exit_set in m_data.exits){
            foreach(var pos in exit_set.positions){
                GameObject exit_inst = (GameObject)Instantiate(m_exit_prefab, Vector3.zero, Quaternion.identity);
                exit_inst.transform.localPosition = Base_Level.GS().get_world_position(pos) + new Vector3(0f,0.001f,0f);
            }
        }
        foreach (Tutorial_Info tut in m_data.tutorials) {
            Tutorial_System.GS().load_tutorial_info(tut);
        }

        // The dialogue system receives each file name with its extension removed, joined to
        // Directories.dialogue_path.
        if (m_data.dialogue_files != null) {
            foreach (string filename in m_data.dialogue_files) {
                N_dialogue_resolution.dialogue_resolution_system.GS().load_dialogue_chunks_and_set_initial_details(Directories.dialogue_path + filename.WithoutExtension());
            }
        }

        m_active_checkpoints = new List<string>();


        // Objectives are initialized before the trigger sets are loaded and the default set is
        // enabled.
        Objective_Controller.GS().initialize(m_data);
        Objective_Controller.GS().initialize_achievement_objectives(m_achievement_objectives);
        m_trigger_listener.load_trigger_sets(m_data.trigger_sets);
        m_trigger_listener.enable_trigger_set(DEFAULT_TRIGGER_SET);

        m_initialized = true;
    }

    /// <summary>
    /// Kept separate from initialize so the caller decides when event delivery starts. shut_down
    /// unregisters both listeners under the same labels.
    /// </summary>
    public void initialize_combat_trigger_listener() {
        Event_System.GS().register_listener(m_trigger_listener, COMBAT_TRIGGER_EVENT_LISTENER_LABEL);
        Event_System.GS().register_listener(m_buff_controller, BUFF_CONTROLLER_EVENT_LISTENER_LABEL);
    }

    /// <summary>
    /// Rebuilds every actor's buffs from scratch. It removes all buffs, resets handles, refreshes
    /// each actor's abilities and re-applies definition, data and ability buffs, then resolves once
    /// at the end. The data's initial buffs are copied into a new list. When the name lookup gives
    /// no data or no initial buffs, the actor gets only definition and ability buffs.
    /// </summary>
    public void recompute_abilities_and_buffs() {
        m_buff_controller.remove_all_buffs();
        m_buff_controller.reset_buff_handles();
        foreach (var actor in m_actors) {
            actor.refresh_abilities_from_definition();
            List<Buff> initial_buffs = null;
            var data = m_data.get_actor_data_for_name(actor.get_name());
            if (data != null && data.initial_buffs != null) {
                initial_buffs = new List<Buff>(data.initial_buffs);
            }
            initialize_actor_buffs(actor, actor.get_character_definition(), initial_buffs);
        }
        m_buff_controller.resolve_buff_changes();
    }

    /// <summary>
    /// Tears down objectives and buff state and unregisters both listeners. Clearing m_initialized
    /// stops Update. Actors and other scene objects are left in place.
    /// </summary>
    public void shut_down() {
        Objective_Controller.GS().shut_down();
        m_buff_controller.reset();

        Event_System.GS().unregister_listener(m_buff_controller,        BUFF_CONTROLLER_EVENT_LISTENER_LABEL);
        Event_System.GS().unregister_listener(m_trigger_listener,   COMBAT_TRIGGER_EVENT_LISTENER_LABEL);
        

        m_initialized = false;
    }

    // Exposed as a method here for easier unit testing
    public void set_active_ability_set(Actor actor, int ability_set_index) {
        // Index 1 selects the secondary set. Any other value, including 0 or a negative number,
        // selects the primary set.
        Character_Definition definition = actor.get_character_definition();
        Ability_Info[] abilities = null;
        if (ability_set_index == 1) {
            abilities = definition.get_secondary_ability_set(false);
        } else {
            abilities = definition.get_primary_ability_set(false);
        }
        actor.set_ability_set(abilities);
    }

    /// <summary>
    /// Returns the first data entry whose name matches, searching groups in data order, spawned as
    /// a fresh instance. Returns null when no name matches. The name is used as-is, so spawning the
    /// same name twice gives two actors with one name, and find_actor_by_name returns the earlier
    /// one.
    /// </summary>
    public Actor spawn_actor(string actor_name, Game_Position[] alternate_spawn_positions = null) {
        foreach (Combat_Path_Data.Actor_Group actor_group in m_data.actor_groups) {
            foreach (Combat_Path_Data.Actor_Data actor_data in actor_group.actors) {
                if (actor_name == actor_data.get_actor_name()) {
                    Character_Definition definition  = actor_data.character_definition;
                    Actor actor_instance        = instantiate_actor(definition.get_actor_prefab());
                    return spawn_actor(actor_instance, definition, actor_name, actor_data.position, actor_data.facing, actor_data.initial_buffs, alternate_spawn_positions);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Only the first group with a matching id is spawned. An unknown id does nothing.
    /// </summary>
    public void spawn_actor_group(string group_id, Game_Position[] alternate_spawn_positions = null) {
        foreach (Combat_Path_Data.Actor_Group actor_group in m_data.actor_groups) {
            if (actor_group.id == group_id) {
                spawn_actor_group(actor_group, alternate_spawn_positions);
                break;
            }
        }
    }

    //For fate camera board set up & fetching data from the combat path data
    public Actor spawn_actor_from_definition(string actor_name, Character_Definition definition) {
        // The actor is placed at (0,0,0) facing Up with no data buffs. If that tile is occupied,
        // spawn_actor moves it to the closest empty position.
        return spawn_actor(instantiate_actor(definition.get_actor_prefab()),
            definition,
            actor_name,
            new Game_Position(0, 0, 0),
            E_Direction.Up,
            null,
            null);
    }

    /// <summary>
    /// Does nothing when every reserved slot for this data is claimed or none exists. The reserved
    /// instance gets a numbered name from get_unique_actor_name, for example "grunt_2" when
    /// "grunt_1" is the highest one present.
    /// </summary>
    public void spawn_reserve_actor(Combat_Path_Data.Actor_Data actor_data) {
        Actor   actor         = claim_reserve_actor(actor_data);
        if (actor != null) {
            Character_Definition definition  = actor_data.character_definition;
            string                 name        = get_unique_actor_name(actor_data.get_actor_name());
            spawn_actor(actor, definition, name, actor_data.position, actor_data.facing, actor_data.initial_buffs, null);

        }
    }

    /// <summary>
    /// A name with no living match in m_actors is ignored.
    /// </summary>
    public void remove_actor(string name) {
        Actor         actor         = find_actor_by_name(name);
        if (actor != null) {
            remove_actor(actor);
        }
    }

    /// <summary>
    /// Only living actors are removed here. A killed actor is left for Update to remove after
    /// playback. Buffs are resolved afterwards so that buffs sourced from or aimed at the removed
    /// actor are updated.
    /// </summary>
    public void remove_actor(Actor actor) {
        if (actor.is_alive()) {
            actor.remove_from_game_world();
            m_actors.Remove(actor);
            if (m_active_actors != null) {
                m_active_actors.Remove(actor);
            }
            m_buff_controller.resolve_buff_changes();
        }
    }

    /// <summary>
    /// The instance is parked under the team_unset root and is not added to m_actors. Calling this
    /// repeatedly for equal data adds further slots under the same key.
    /// </summary>
    public Actor reserve_new_actor(Combat_Path_Data.Actor_Data actor_data) {
        Actor   actor           = instantiate_actor(actor_data.character_definition.get_actor_prefab());
        if (!m_reserve_actor_map.ContainsKey(actor_data)) {
            m_reserve_actor_map[actor_data] = new List<Reserved_Actor_Slot>();
        }
        m_reserve_actor_map[actor_data].Add(new Reserved_Actor_Slot(actor));
        m_reserved_actors.Add(actor);
        return actor;
    }

    /// <summary>
    /// Reuses an unclaimed reserved instance when one exists, and otherwise instantiates a new
    /// actor. In both cases it builds a new model, initializes with true and records the actor in
    /// m_temp_actors rather than m_actors.
    /// </summary>
    public Actor get_temporary_fate_actor(Combat_Path_Data.Actor_Data actor_data) {
        Actor   actor = claim_reserve_actor(actor_data);
        if (actor == null) {
            actor   = instantiate_actor(actor_data.character_definition.get_actor_prefab());
        }
        actor.set_position(actor_data.position);
        actor.set_facing(actor_data.facing);
        actor.set_name(actor_data.get_actor_name());

        Actor_Model model   = (Actor_Model)Instantiate(actor_data.character_definition.get_model_prefab());
        model.initialize();
        actor.set_model(model);

        actor.initialize(actor_data.character_definition, true);
        
        m_temp_actors.Add(actor);
        return actor;
    }

    /// <summary>
    /// Returns a copy, so callers can iterate it while clear_temporary_fate_actors empties the
    /// original.
    /// </summary>
    public List<Actor> get_temporary_fate_actors() {
        return new List<Actor>(m_temp_actors);
    }

    /// <summary>
    /// Destroys each temporary actor and its model unless it came from the reserve. Reserved ones
    /// are then hidden, moved to Game_Position.INVALID and unclaimed by reset_reserve_actors for
    /// later reuse.
    /// </summary>
    public void clear_temporary_fate_actors() {
        foreach (Actor actor in m_temp_actors) {
            if (!m_reserved_actors.Contains(actor)) {
                Destroy(actor.get_model().gameObject);
                Destroy(actor.gameObject);
            }
        }
        m_temp_actors.Clear();
        reset_reserve_actors();
    }

    /// <summary>
    /// Linear search over m_actors only, so temporary fate actors are never found. When names
    /// repeat, the first match is returned.
    /// </summary>
    public Actor find_actor_by_name(string name) {
        for (int actor_index=0;actor_index<m_actors.Count; ++actor_index) {
            if (m_actors[actor_index].get_name() == name) {
                return m_actors[actor_index];
            }
        }
        return null;
    }

    /// <summary>
    /// Matches living actors by their data names. Reserve actors spawned under numbered names such
    /// as "grunt_1" do not match the data name and are left out.
    /// </summary>
    public List<Actor> find_actors_by_group(string group_name) {
        var found_actors = new List<Actor>();
        foreach(var actor_group in m_data.actor_groups) {
            if (actor_group.id == group_name) {
                foreach(var actor_data in actor_group.actors) {
                    var actor = find_actor_by_name(actor_data.get_actor_name());
                    if (actor != null) {
                        found_actors.Add(actor);
                    }
                }
            }
        }
        return found_actors;
    }

    public bool        is_current_path_implemented() {
        return m_data != null && m_data.is_implemented;
    }

    /// <summary>
    /// Compares this path's id with the first playable path the map reports for that id. This
    /// throws when set_data has not set m_id.
    /// </summary>
    public bool        is_first_playable_combat_path() {
        return m_id.Equals(Game_Map.GS().get_first_playable_combat_path_for_id(m_id));
    }

    public bool        should_show_customization_at_start() {
        return m_data != null && m_data.show_customization_at_start;
    }

    public bool        should_carry_over_bonus_hard_objective_data() {
        return m_data != null && m_data.should_carry_over_bonus_hard_objective_data;
    }

    public string       get_id() {
        return m_id;
    }

    public E_team     get_starting_team() {
        return m_data.starting_team;
    }

    public USSequencer get_default_intro_sequence() {
        return m_default_intro_sequence;
    }

    /// <summary>
    /// The first alternate whose dialogue detail is set wins, in list order. The data's own
    /// intro_sequence comes next, and the serialized default is the fallback.
    /// </summary>
    public USSequencer get_intro_sequence() {
        if (m_data.alternate_intro_sequences != null && m_data.alternate_intro_sequences.Count > 0) {
            foreach (var seq_override in m_data.alternate_intro_sequences) {
                if (N_dialogue_resolution.dialogue_resolution_system.GS().get_detail_manager().is_detail_set(seq_override.attribute, seq_override.value)) {
                    return seq_override.sequence;
                }
            }
        }

        if (m_data.intro_sequence != null) {
            return m_data.intro_sequence;
        }

        return get_default_intro_sequence();
    }

    /// <summary>
    /// The queue is created on first use, so has_queued_sequences reports false until something is
    /// queued.
    /// </summary>
    public void queue_interstitial_sequence(USSequencer sequence) {
        if (m_queued_sequences == null) {
            m_queued_sequences = new List<USSequencer>();
        }
        m_queued_sequences.Add(sequence);
    }

    public bool has_queued_sequences() {
        return m_queued_sequences != null && m_queued_sequences.Count > 0;
    }

    /// <summary>
    /// Removes from the front, giving FIFO order. This throws if nothing was ever queued or the
    /// queue is empty, so check has_queued_sequences first.
    /// </summary>
    public USSequencer pop_queued_sequence() {
        USSequencer seq        = m_queued_sequences[0];
        m_queued_sequences.RemoveAt(0);
        return seq;
    }

    public USSequencer get_outro_sequence() {
        return m_data.outro_sequence;
    }

    /// <summary>
    /// Adds the reward of each objective that became satisfied. For example, with base 3, bonus 2
    /// and hard 5, and only the main and hard objectives newly satisfied, the result is 3 + 5 = 8.
    /// </summary>
    public uint get_ability_points_for_victory() {
        uint    ability_points  = 0;
        if (Objective_Controller.GS().is_main_objective_newly_satisfied()) {
            ability_points += get_ability_points_for_base_objective();
        }
        if (Objective_Controller.GS().is_bonus_objective_newly_satisfied()) {
            ability_points += get_ability_points_for_bonus_objective();
        }
        if (Objective_Controller.GS().is_hard_objective_newly_satisfied()) {
            ability_points += get_ability_points_for_hard_objective();
        }
        return ability_points;
    }

    public uint get_ability_points_for_base_objective() {
        return (uint)m_data.base_ability_point_reward;
    }

    public uint get_ability_points_for_bonus_objective() {
        return (uint)m_data.bonus_ability_point_reward;
    }

    public uint get_ability_points_for_hard_objective() {
        return (uint)m_data.hard_ability_point_reward;
    }

    public void on_achievement_objective_satisfied(int objective_index) {
        Game_Achievements.on_combat_event(m_achievement_events[objective_index]);
    }

    public void set_active_team(E_team team) {
        m_active_team = team;
    }

    public E_team get_active_team() {
        return m_active_team;
    }

    /// <summary>
    /// Checks m_actors only, so temporary fate actors never count towards a team being alive.
    /// </summary>
    public bool     team_has_living_actors(E_team team) {
        for (int actor_index=0;actor_index<m_actors.Count; ++actor_index) {
            if (m_actors[actor_index].is_alive() && m_actors[actor_index].get_team() == team) {
                return true;
            }
        }
        return false;
    }

    public bool     get_should_persist_ally_resources() {
        return m_should_persist_ally_resources;
    }

    /// <summary>
    /// Always returns a new list: a copy of m_actors, or an empty list when m_actors is null, with
    /// temporary fate actors appended after it.
    /// </summary>
    public List<Actor> get_actor_list() {
        List<Actor>     actors = null;
        if (m_actors != null) {
            actors          = new List<Actor>(m_actors);
        } else {
            actors          = new List<Actor>();
        }

        if (m_temp_actors != null && m_temp_actors.Count > 0) {
            actors.AddRange(m_temp_actors);
        }

        return actors;
    }

    /// <summary>
    /// Returns the live list, so a caller that changes it changes the turn's active actors.
    /// </summary>
    public List<Actor> get_active_actor_list() {
        return m_active_actors;
    }

    /// <summary>
    /// Returns the live list. set_active_checkpoints, by contrast, stores a copy of its argument.
    /// </summary>
    public List<string> get_active_checkpoints() {
        return m_active_checkpoints;
    }

    public void set_active_checkpoints(List<string> checkpoints) {
        m_active_checkpoints = new List<string>(checkpoints);
    }

    public Combat_Path_Event_Listener get_trigger_listener() {
        return m_trigger_listener;
    }

    public List<Combat_Path_Data.Volume_Trigger_Data> get_active_volume_triggers() {
        return m_volume_triggers;
    }

    /// <summary>
    /// Collects matches first and removes them in a second pass, because removing from
    /// m_volume_triggers while enumerating it would throw. Names must match exactly.
    /// </summary>
    public void remove_volume_triggers_not_in_list(List<string> volume_trigger_names) {
        List<Combat_Path_Data.Volume_Trigger_Data> to_remove = new List<Combat_Path_Data.Volume_Trigger_Data>();
        foreach (var vol_trig_data in m_volume_triggers) {
            if (!volume_trigger_names.Contains(vol_trig_data.name)) {
                to_remove.Add(vol_trig_data);
            }
        }
        foreach(var vol_trig_data in to_remove) {
            m_volume_triggers.Remove(vol_trig_data);
        }
    }

    /// <summary>
    /// Returns (-1,-1,-1) when no waypoint exists. The waypoint is instantiated without a parent,
    /// so its localPosition equals its world position.
    /// </summary>
    public Vector3 get_active_waypoint_position() {
        if (m_current_waypoint != null) {
            return m_current_waypoint.transform.localPosition;
        }
        return new Vector3(-1f, -1f, -1f);
    }

    public Actor get_selected_actor() {
        return m_selected_actor;
    }

    public Actor get_selected_secondary_actor() {
        return m_selected_secondary_actor;
    }

    public Combat_Fate get_fate() {
        return m_active_fate;
    }

    public Combat_Camera get_combat_camera() {
        return m_camera;
    }

    public E_Combat_State get_combat_state() {
        return m_state;
    }

    public int get_tier() {
        return m_data.tier;
    }

    public int get_turn_count() {
        return m_turn_count;
    }
    public void set_turn_count(int count)
    {
        m_turn_count = count;
    }
    public Buff_Controller get_buff_controller() {
        return m_buff_controller;
    }

    public Gadget_Controller get_gadget_controller() {
        return m_gadget_controller;
    }

    public List<Combat_Path_Data.Exit_Data> get_exits(){
        return m_exits;
    }

    public E_team get_winning_team() {
        return m_winning_team;
    }
    #endregion

    // GAME MECHANIC FUNCTIONS ---------------------------------------------------------------------
    #region game mechanic functions

    public void track_checkpoint(string checkpoint) {
        // Records the checkpoint before notifying, so listeners that call
        // has_checkpoint_been_reached already see it.
        m_active_checkpoints.Add(checkpoint);
        Event_Listener.event_checkpoint_reached e_c_r = new Event_Listener.event_checkpoint_reached();
        e_c_r.checkpoint = checkpoint;
        Event_System.GS().notify_checkpoint_reached(ref e_c_r);
    }

    public bool has_checkpoint_been_reached(string checkpoint) {
        return m_active_checkpoints.Contains(checkpoint);
    }

    /// <summary>
    /// The waypoint is lifted 0.001 units above the tile's world position, the same offset
    /// initialize uses for exit markers.
    /// </summary>
    public void set_waypoint(Game_Position position) {
        set_waypoint(Base_Level.GS().get_world_position(position) + new Vector3(0f, 0.001f, 0f));
    }

    /// <summary>
    /// A single waypoint instance is created once and then only moved. clear_waypoint destroys it,
    /// and the next call creates a new one.
    /// </summary>
    public void set_waypoint(Vector3 world_position) {
        if (m_current_waypoint == null) {
            m_current_waypoint = (GameObject)Instantiate(m_waypoint_prefab, Vector3.zero, Quaternion.identity);
        }
        m_current_waypoint.transform.position = world_position;
    }

    public void clear_waypoint() {
        if (m_current_waypoint != null) {
            Destroy(m_current_waypoint);
            m_current_waypoint = null;
        }
    }

    public void set_trigger_set_enabled(string trigger_set_name, bool value) {
        if (value) {
            m_trigger_listener.enable_trigger_set(trigger_set_name);
        }
        else {
            m_trigger_listener.disable_trigger_set(trigger_set_name);
        }
    }

    /// <summary>
    /// Runs only in play mode and only while no sequence is active. Each trigger's min and max form
    /// a Bounds that is tested against the actor's position. An empty or null accept list lets any
    /// actor fire it. One-shot indices are gathered during the loop and removed afterwards in
    /// reverse, so indices [1, 3] remove 3 first and index 1 stays valid.
    /// </summary>
    public void test_volume_triggers(Actor actor) {
        Game_Position pos = actor.get_position();
        List<int> volume_triggers_to_remove = null;
        if (Application.isPlaying) {
            if (Sequence_Controller.GS() == null || !Sequence_Controller.GS().has_active_sequence()) {
                int index = 0;
                foreach (Combat_Path_Data.Volume_Trigger_Data trig in m_volume_triggers) {
                    Bounds bound;
                    bound = new Bounds();
                    bound.SetMinMax(trig.min, trig.max);
                    if (bound.Contains((Vector3)pos)) {
                        //Test if relevant actors
                        if (trig.actor_names_to_accept == null || trig.actor_names_to_accept.Count == 0 || trig.actor_names_to_accept.Contains(actor.get_name())) {
                            foreach (Combat_Path_Action action in trig.actions) {
                                action.play_on_target(actor);
                            }
                            if (trig.is_one_shot) {
                                if (volume_triggers_to_remove == null) {
                                    volume_triggers_to_remove = new List<int>();
                                }
                                volume_triggers_to_remove.Add(index);
                            }
                        }
                    }
                    ++index;
                }
                if (volume_triggers_to_remove != null) {
                    for (int t = volume_triggers_to_remove.Count - 1; t >= 0; --t) {
                        m_volume_triggers.RemoveAt(volume_triggers_to_remove[t]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The action is not played now. process_turn_end plays it on its target.
    /// </summary>
    public void enqueue_action(Combat_Path_Action action, Actor target) {
        Enqueued_Action enqueued_action = new Enqueued_Action(action, target);   
        m_action_queue.Add(enqueued_action);
    }

    public void set_pending_level_to_load_override(string level_override) {
        m_pending_level_to_load_override = level_override;
    }

    //State methods ----------------------------------------------------------------------------------
    #region state methods
    public void select_actor(Actor selected_actor) {
        // Selecting the already selected actor does nothing. Selecting null clears the outline and
        // the stored selection without contacting the fate. A non-null selection requires
        // m_active_fate from initialize_planning.
        if (m_selected_actor != selected_actor) {
            if (m_selected_actor != null) {
                m_selected_actor.get_model().set_outline(Actor_Model.E_Outline_Type.EOT_Selected, false);
            }

            if (selected_actor != null) {
                selected_actor.get_model().set_outline(Actor_Model.E_Outline_Type.EOT_Selected, true);
            }

            m_selected_actor            = selected_actor;
            int  newly_selected_index   = -1;

            for (int actor_index=0; actor_index<m_active_actors.Count; ++actor_index) {
                Actor actor         = m_active_actors[actor_index];
                bool  is_selected   = actor == selected_actor;
                if (is_selected) {
                    newly_selected_index = actor_index;
                }
            }

            // If the newly selected actor has no modified step, it swaps places with the first
            // earlier active actor whose step is also unmodified. For example, with [A, B, C]
            // where A is modified and C is selected, C swaps with B, giving [A, C, B].
            if (selected_actor != null) {
                var step = m_active_fate.get_step_for_actor(selected_actor);
                if (newly_selected_index != -1 && !step.is_modified()) {
                    for (int actor_index=0; actor_index<newly_selected_index && actor_index < m_active_actors.Count; ++actor_index) {
                        var temp_step = m_active_fate.get_step_for_actor(m_active_actors[actor_index]);
                        if (actor_index != newly_selected_index && !temp_step.is_modified()) {
                            m_active_actors.Swap(actor_index, newly_selected_index);
                            break;
                        }
                    }
                }

                m_active_fate.submit_actor_selected(selected_actor);
            }
        }
    }

    public void select_secondary_actor(Actor secondary_actor) {
        // Unlike select_actor, this forwards the change to the fate even when the new secondary
        // selection is null.
        if (m_selected_secondary_actor != secondary_actor) {
            if (m_selected_secondary_actor != null) {
                m_selected_secondary_actor.get_model().set_outline(Actor_Model.E_Outline_Type.EOT_Selected_Secondary, false);
            }

            if (secondary_actor != null) {
                secondary_actor.get_model().set_outline(Actor_Model.E_Outline_Type.EOT_Selected_Secondary, true);
            }

            m_selected_secondary_actor = secondary_actor;
            m_active_fate.submit_secondary_actor_selected(m_selected_secondary_actor);
        }
    }

    /// <summary>
    /// This and the other fate-forwarding methods below require m_active_fate, which
    /// initialize_planning creates.
    /// </summary>
    public void select_ability(Ability_Info ability) {
        m_active_fate.submit_ability_selected(ability);
    }

    public void cancel_fate_for_selected_actor() {
        m_active_fate.submit_selected_step_reset();
    }

    public void cancel_fate_for_specific_actor(Actor actor) {
        m_active_fate.submit_specific_step_reset(actor);
    }

    public bool select_move_target(Game_Position move_target) {
        // The move sound plays before the fate decides whether to accept the target, so it plays
        // even when this returns false.
        Sound_Manager.GS().play_UI_SFX_clip(m_soundFX_move);
        return m_active_fate.submit_move_target(move_target);
    }

    public bool select_ability_target(Game_Position ability_target) {
        return m_active_fate.submit_ability_target(ability_target);
    }

    public void finalize_selected_actor() {
        m_active_fate.finalize_current_fate_step();
    }

    public void reset_fate() {
        m_active_fate.submit_complete_reset();
    }

    public bool is_fate_finalized() {
        return m_active_fate.is_finalized();
    }
    #endregion

    /// <summary>
    /// Public entry to begin_turn, which may skip straight on to the next team when the requested
    /// team has no active actors.
    /// </summary>
    public void begin_next_turn(E_team team) {
        begin_turn(team);
    }

    /// <summary>
    /// Player alternates with enemy_npc, and any team other than player maps to player, so neutral
    /// never receives a turn through this method.
    /// </summary>
    private E_team get_next_team_turn(E_team team) {
        E_team next_team = E_team.player;
        if (team == E_team.player) {
            next_team = E_team.enemy_npc;
        }
        return next_team;
    }

    /// <summary>
    /// Returns the first unclaimed slot in insertion order and marks it claimed. Returns null when
    /// the key is absent or every slot is taken.
    /// </summary>
    private Actor claim_reserve_actor(Combat_Path_Data.Actor_Data actor_data) {
        if (m_reserve_actor_map.ContainsKey(actor_data)) {
            int     reserves_count  = m_reserve_actor_map[actor_data].Count;
            if (reserves_count > 0) {
                foreach (Reserved_Actor_Slot actor_slot in m_reserve_actor_map[actor_data]) {
                    if (!actor_slot.is_claimed) {
                        actor_slot.is_claimed = true;
                        return actor_slot.actor;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Every reserved instance is moved to Game_Position.INVALID, has its model hidden if it has
    /// one, and is marked unclaimed again.
    /// </summary>
    private void reset_reserve_actors() {
        foreach (List<Reserved_Actor_Slot> reserved_actor_list in m_reserve_actor_map.Values) {
            foreach (Reserved_Actor_Slot actor_slot in reserved_actor_list) {
                actor_slot.actor.set_position(Game_Position.INVALID);
                Actor_Model    actor_model = actor_slot.actor.get_model();
                if (actor_model != null) {
                    actor_model.set_visible(false);
                }
                actor_slot.is_claimed   = false;
            }
        }
    }

    /// <summary>
    /// Only drops references. The reserved instances themselves are not destroyed here.
    /// </summary>
    private void clear_reserved_actor_references() {
        m_reserve_actor_map.Clear();
        m_reserved_actors.Clear();
    }

    /// <summary>
    /// Instances are created at the world origin under the team_unset root until spawn_actor
    /// re-parents them.
    /// </summary>
    private Actor instantiate_actor(Actor actor_prefab) {
        Actor actor_instance                = (Actor)Instantiate(actor_prefab, Vector3.zero, Quaternion.identity);
        actor_instance.transform.parent     = m_new_actor_root;
        return actor_instance;
    }

    /// <summary>
    /// Completes a spawn. It names the actor, parents it by the prefab's team and picks a free
    /// tile, then shows or builds the model and initializes with false. It then registers the
    /// actor, notifies listeners, applies buffs and resolves them. The spawned event fires before
    /// any buffs are applied.
    /// </summary>
    private Actor spawn_actor(Actor actor_instance, Character_Definition definition, string name, Game_Position position, E_Direction facing, List<Buff> initial_buffs, Game_Position[] alternate_spawn_positions) {
        actor_instance.set_name(name);

        if (actor_instance.get_team() == E_team.player) {
            actor_instance.transform.parent = m_player_actor_root;
        }
        else if (actor_instance.get_team() == E_team.enemy_npc) {
            actor_instance.transform.parent  = m_enemy_actor_root;
        }
        else if (actor_instance.get_team() == E_team.neutral) {
            actor_instance.transform.parent = m_neutral_actor_root;
        }

        Game_Position spawn_position  = position;
        // Attempt to find alternate open spot
        if (Base_Level.GS().get_has_inhabitant(spawn_position)) {
            if (alternate_spawn_positions != null && alternate_spawn_positions.Length > 0) {
                for (int i=0;i<alternate_spawn_positions.Length;++i) {
                    if (!Base_Level.GS().get_has_inhabitant(alternate_spawn_positions[i])) {
                        spawn_position = alternate_spawn_positions[i];
                        break;
                    }
                }
            }
            if (Base_Level.GS().get_has_inhabitant(spawn_position)) {
                spawn_position = Base_Level.GS().get_closest_empty_position(position);
            }
        }
        actor_instance.set_position(spawn_position);
        actor_instance.set_facing(facing);

        // A reserved instance that already has a model is reused and made visible. Otherwise a new
        // model is instantiated from the definition.
        if (actor_instance.get_model() != null) {
            actor_instance.get_model().set_visible(true);
        }
        else {
            Actor_Model model  = (Actor_Model)Instantiate(definition.get_model_prefab());
            model.initialize();
            actor_instance.set_model(model);
        }

        actor_instance.initialize(definition, false);
        
        m_actors.Add(actor_instance);
        // During planning, a newly spawned actor is also added to the active fate. Once Update
        // destroys the fate, this check fails and nothing is added.
        if (m_active_fate != null) {
            m_active_fate.add_new_actor(actor_instance);    
        }

        // Notify this actor was spawned
        Event_Listener.event_actor_spawned e_a_s;
        e_a_s.actor = actor_instance;
        Event_System.GS().notify_actor_spawned(ref e_a_s);

        initialize_actor_buffs(actor_instance, definition, initial_buffs);

        // Resolve buffs now that the actor has been spawned
        m_buff_controller.resolve_buff_changes();

        return actor_instance;
    }

    /// <summary>
    /// Applies buffs in a fixed order, each with -1 as the last argument. First come the
    /// definition's initial buffs and the extra buffs. Then come the ally, self and enemy buffs
    /// from the primary abilities of this actor and of every other actor. Only primary ability sets
    /// are consulted. get_actor_list includes temporary fate actors, so they can give or receive
    /// these buffs.
    /// </summary>
    private void initialize_actor_buffs(Actor actor_instance, Character_Definition definition, List<Buff> additional_buffs) {
        // Attach any initial buffs to this actor
        if (definition.get_initial_buffs() != null) {
            foreach (Buff buff in definition.get_initial_buffs()) {
                m_buff_controller.apply_buff(buff, actor_instance, actor_instance, -1);
            }
        }

        // Add additional buffs if there are any
        if (additional_buffs != null) {
            foreach (Buff buff in additional_buffs) {
                m_buff_controller.apply_buff(buff, actor_instance, actor_instance, -1);
            }
        }

        // Handle ability initial buffs
        // On self
        Ability_Info[]  ability_set = definition.get_primary_ability_set(false);
        if (ability_set != null) {
            foreach (var ability in ability_set) {
                if (ability != null) {
                    // Self
                    Buff[] ability_buffs    = ability.get_initial_buffs_on_self(actor_instance);
                    if (ability_buffs != null) {
                        foreach (var buff in ability_buffs) {
                            m_buff_controller.apply_buff(buff, actor_instance, actor_instance, -1);
                        }
                    }
                    // Allies
                    ability_buffs           = ability.get_initial_buffs_on_allies(actor_instance);
                    if (ability_buffs != null) {
                        // The ally loop skips the actor itself, so its self buffs are applied only
                        // once, by the block above.
                        foreach (var ally in get_actor_list()) {
                            if (actor_instance != ally && actor_instance.is_ally(ally)) {
                                foreach (var buff in ability_buffs) {
                                    m_buff_controller.apply_buff(buff, actor_instance, ally, -1);
                                }
                            }
                        }
                    }
                    // Enemies
                    ability_buffs           = ability.get_initial_buffs_on_enemies(actor_instance);
                    if (ability_buffs != null) {
                        foreach (var enemy in get_actor_list()) {
                            if (actor_instance.is_enemy(enemy)) {
                                foreach (var buff in ability_buffs) {
                                    m_buff_controller.apply_buff(buff, actor_instance, enemy, -1);
                                }
                            }
                        }
                    }
                }
            }
        }

        // On others
        foreach (var other in get_actor_list()) {
            // Here other actors' primary abilities grant their ally or enemy initial buffs to the
            // newcomer, with the other actor recorded as the source.
            if (other == actor_instance) {
                continue;
            }

            Character_Definition other_definition = other.get_character_definition();
            Ability_Info[]  other_ability_set = other_definition.get_primary_ability_set(false);
            foreach (var ability  in other_ability_set) {
                if (ability != null) {
                    if (other.is_ally(actor_instance)) {
                        var ability_buffs    = ability.get_initial_buffs_on_allies(other);
                        foreach (var buff in ability_buffs) {
                            m_buff_controller.apply_buff(buff, other, actor_instance, -1);
                        }
                    }
                    else if (other.is_enemy(actor_instance)) {
                        var ability_buffs    = ability.get_initial_buffs_on_enemies(other);
                        foreach (var buff in ability_buffs) {
                            m_buff_controller.apply_buff(buff, other, actor_instance, -1);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the data names unchanged, so spawning the same group twice duplicates names.
    /// </summary>
    private void spawn_actor_group(Combat_Path_Data.Actor_Group actor_group, Game_Position[] alternate_spawn_positions) {
        foreach (Combat_Path_Data.Actor_Data actor_data in actor_group.actors) {
            Character_Definition definition  = actor_data.character_definition;
            Actor                 actor_instance        = instantiate_actor(definition.get_actor_prefab());
            spawn_actor(actor_instance, 
                        definition,
                        actor_data.get_actor_name(),
                        actor_data.position,
                        actor_data.facing,
                        actor_data.initial_buffs,
                        alternate_spawn_positions);
        }
    }

    /// <summary>
    /// Finds the highest trailing number among existing names that start with the base name and
    /// adds one. For base "grunt" with "grunt", "grunt_2" and "grunt_elite_5" present, "grunt" has
    /// no underscore piece, and the others give 2 and 5, so the result is "grunt_6". With no
    /// numbered match the result is "grunt_1".
    /// </summary>
    private string get_unique_actor_name(string name) {
        List<Actor>     actors  = get_actor_list();

        uint            number  = 0;
        foreach (Actor actor in actors) {
            string      actor_name      = actor.get_name();

            if (actor_name.StartsWith(name)) {
                string[] name_pieces    = actor_name.Split(UNDERSCORE);
                if (name_pieces.Length > 1) {
                    uint    actor_number    = 0;
                    string  actor_number_str = name_pieces[name_pieces.Length - 1];
                    if (uint.TryParse(actor_number_str, out actor_number)) {
                        number = actor_number > number ? actor_number : number;
                    }
                }
            }
        }

        ++number;
        return name + "_" + number;
    }

    /// <summary>
    /// The selection fields are cleared without removing the outlines that select_actor set.
    /// Reserve references from the previous turn are dropped. Buffs resolve before the active list
    /// is rebuilt, so only living actors of this team that require a fate step take part.
    /// </summary>
    private void begin_turn(E_team team) {
        m_active_team   = team;

        // Deselect any selected actors
        m_selected_actor            = null;
        m_selected_secondary_actor  = null;

        clear_reserved_actor_references();

        // Resolve any buffs that need to be applied/removed
        m_buff_controller.resolve_buff_changes();

        // Notify gadget controller
        m_gadget_controller.on_begin_turn();

        m_active_actors.Clear();
        foreach(var actor in m_actors){
            if(actor.is_alive() && actor.get_team() == team && actor.get_requires_fate_step()){
                m_active_actors.Add(actor);
            }
        }

        // The count rises before the empty check. When the team has no active actors, the turn
        // passes to the next team and this call returns without starting the director.
        m_turn_count++;
        if (m_active_actors.Count == 0) {
            begin_turn(get_next_team_turn(m_active_team));
            return;
        }

        // Makes sure level navigator updates now that buffs have resolved
        Pathfind.GS().invalidate_pathfinding_data();

        // Pick intro animations for relevant actors
        Timeline timeline = new Timeline();

        Actor_Position_Sequence actor_sequence      = new Actor_Position_Sequence();
        Timeline_Dependency_List dependency_list    = new Timeline_Dependency_List();

        // Every active actor gets a resource refresh clip at time 0. The buff controller's
        // begin-turn timeline is appended after those clips, and triggered gadget timelines, all
        // starting together at 0, are appended after that.
        foreach (Actor actor in m_active_actors) {
            timeline.add_clip(0, new Refresh_Resources_Clip(actor));
        }

        Timeline actor_refresh_timeline = m_buff_controller.get_begin_turn_effect_timeline(ref actor_sequence, ref dependency_list);
        if (!actor_refresh_timeline.is_empty()) {
            timeline.append_timeline(actor_refresh_timeline);
        }

        List<Gadget> triggered_gadgets     = m_gadget_controller.get_triggered_on_turn_begin_gadgets();
        if (triggered_gadgets.Count > 0) {
            Timeline triggered_timeline        = new Timeline();
            foreach (Gadget gadget in triggered_gadgets) {
                triggered_timeline.add_timeline(0, gadget.get_effect_timeline());
            }
            if (!triggered_timeline.is_empty()) {
                timeline.append_timeline(triggered_timeline);
            }
        }

        // Let's add direction hints for turn intro
        List<Direction_Hint>    hints = new List<Direction_Hint>();
        // A single turn-intro hint spans the whole composed timeline, from 0 to its duration.
        hints.Add(new Direction_Hint(Direction_Hint.E_Type.ET_Turn_Intro, null, 0, timeline.get_duration()));

        m_director.initialize(timeline, hints);
    }

    // Fate Planning ----------------------------------------------------------------------------------
    #region fate planning
    public void initialize_planning() {
        // Each planning phase gets a fresh fate from the prefab. Update destroys it when the
        // following playback ends.
        m_state         = E_Combat_State.Planning;

        m_active_fate   = Instantiate(m_combat_fate_prefab);
        m_active_fate.initialize();
    }

    public void begin_ai_planning() {
        StartCoroutine(process_ai_planning());
    }

    /// <summary>
    /// AI actors plan one at a time. Each finished step is applied to the fate so that later AIs
    /// plan against it. Afterwards all applied changes are undone and the collected list is loaded
    /// as the fate's steps. Actors without AI are skipped, and AI_PLANNING_COMPLETE fires once
    /// every AI has planned.
    /// </summary>
    private System.Collections.IEnumerator process_ai_planning() {
        //Loop through all active ai units and have them create fate steps
        List<Combat_Fate.fate_step> fate_steps = new List<Combat_Fate.fate_step>();
        foreach (Actor ai_actor in m_active_actors) {
            if (ai_actor.get_ai() != null) {
                yield return StartCoroutine(ai_actor.get_ai().generate_fate_step(m_active_fate.get_step_for_actor(ai_actor)));
                Combat_Fate.fate_step step = ai_actor.get_ai().get_fate_step();
                fate_steps.Add(step);
                m_active_fate.apply_fate_step(step);
            }
        }

        m_active_fate.undo_fate_changes();
        m_active_fate.load_step_list(fate_steps);

        Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.AI_PLANNING_COMPLETE), null);
    }
    #endregion

    // Combat Execution and Playback -------------------------------------------------------------------
    #region combat execution/playback
    public void seal_fate() {
        // The steps are read before the preview changes are undone, so execution starts from the
        // real board state and not from the planning preview.
        List<Combat_Fate.fate_step> step_list = m_active_fate.get_step_list();
        m_active_fate.undo_fate_changes();
        execute_fate_steps(step_list);
    }

    /// <summary>
    /// Builds, for each step, a movement timeline and an action timeline, and submits both to the
    /// composer. A move is included only when its target is valid and differs from the source. An
    /// action is included only when it has an ability and a valid target. Costs are paid at
    /// composition time, not during playback.
    /// </summary>
    private void execute_fate_steps(List<Combat_Fate.fate_step> fate_steps) {
        m_state = E_Combat_State.Execution;

        Timeline_Composer composer  = new Timeline_Composer();

        foreach (Combat_Fate.fate_step step in fate_steps) {
            //setup movement timeline for composition
            Timeline                movement_timeline   = null;
            Actor_Position_Sequence movement_sequence   = new Actor_Position_Sequence();
            Timeline_Dependency_List movement_dependency = new Timeline_Dependency_List();
            if (step.get_move_target_position() != Game_Position.INVALID && step.get_move_target_position() != step.get_move_source_position()) {
                Effect_Control_Wrapper move_ability = step.move_ability_info.get_ability(step.actor);

                movement_timeline   = move_ability.get_effect_timeline(step.actor, step.get_move_target_position(), ref movement_sequence, ref movement_dependency);

                // apply fate step (needed to support the supposition of the move ability)
                m_active_fate.apply_fate_step_movement(step);
                move_ability.pay_costs(step.actor);
            }

            //setup action timeline for composition
            Timeline                action_timeline     = null;
            Actor_Position_Sequence action_sequence     = new Actor_Position_Sequence();
            Timeline_Dependency_List action_dependency   = new Timeline_Dependency_List();
            if (step.ability_info != null && step.get_ability_target_position() != Game_Position.INVALID) {
                Effect_Control_Wrapper action_ability   = step.ability_info.get_ability(step.actor);

                action_timeline     = action_ability.get_effect_timeline(step.actor, step.get_ability_target_position(), ref action_sequence, ref action_dependency);

                // apply fate step (needed to support the supposition of the action ability)
                m_active_fate.apply_fate_step_action(step);
                action_ability.pay_costs(step.actor);
            }

            //submit composition of these timelines to the timeline_composer
            composer.submit_timelines_for_actor(step.actor, movement_timeline, movement_sequence, movement_dependency, action_timeline, action_sequence, action_dependency);
        }

        // Apply end of turn effects
            // Buffs
        Actor_Position_Sequence buff_actor_sequence      = new Actor_Position_Sequence();
        Timeline_Dependency_List buff_dependency_list    = new Timeline_Dependency_List();
        Timeline buff_timeline = m_buff_controller.get_end_of_turn_effect_timeline(ref buff_actor_sequence, ref buff_dependency_list);
        if (!buff_timeline.is_empty()) {
            composer.submit_end_of_turn_buffs_timeline(buff_timeline);
        }
            // Gadgets
        List<Gadget> triggered_gadgets     = m_gadget_controller.get_triggered_on_turn_end_gadgets();
        if (triggered_gadgets.Count > 0) {
            Timeline environment_timeline       = new Timeline();
            Dictionary<Gadget_Info, int>    gadget_indices   = new Dictionary<Gadget_Info, int>();
            int                             next_index       = 0;
            foreach (Gadget gadget in triggered_gadgets) {
                Gadget_Info info        = gadget.get_gadget_info();
                if (!gadget_indices.ContainsKey(info)) {
                    gadget_indices[info]    = next_index;
                    ++next_index;
                }
            }

            foreach (Gadget gadget in triggered_gadgets) {
                Timeline                 gadget_timeline = gadget.get_effect_timeline();

                Gadget_Info     info         = gadget.get_gadget_info();
                int             time         = gadget_indices[info] * 2000;
                environment_timeline.add_timeline(time, gadget_timeline);
                environment_timeline.add_clip(time, new Camera_Tracking_Clip(gadget.get_position(), 2000));
            }
            if (!environment_timeline.is_empty()) {
                composer.submit_end_of_turn_environment_timeline(environment_timeline);    
            }
        }

            // Platforms
        if (m_active_team == E_team.player) { //Only player team triggers platforms
            Timeline platforms_timeline        = new Timeline();
            Timeline platform_timeline         = m_platform_controller.get_effect_timeline(ref buff_actor_sequence, ref buff_dependency_list);
            if (!platform_timeline.is_empty()) {
                platforms_timeline.add_timeline(0, platform_timeline);
            }
            if (!platforms_timeline.is_empty()) {
                composer.submit_end_of_turn_platforms_timeline(platforms_timeline);    
            }
        }

        // Undo all fate changes (Fate directly impacts Level which is quite an ugly design)
        m_active_fate.undo_fate_changes();

        List<Direction_Hint> hints;

        // The composer merges everything in simultaneous-move, sequential-action mode and returns
        // the direction hints that the director uses together with the timeline.
        Timeline final_timeline = composer.finalize_timeline(out hints, Timeline_Composer.E_Playback_Mode.EPM_Simultaneous_Move_Sequential_Action);

        m_director.initialize(final_timeline, hints);



    }

    /// <summary>
    /// Runs the resolution phase. Active actors end their turn, queued actions play on their
    /// targets in the order they were enqueued, the queue empties, and buffs and gadgets run their
    /// end-of-turn logic. Pathfinding data is invalidated last.
    /// </summary>
    public void process_turn_end() {
        m_state = E_Combat_State.Resolution;

        foreach (Actor actor in m_active_actors) {
            actor.end_turn();
        }

        foreach (Enqueued_Action enqueued_action in m_action_queue) {
            enqueued_action.action.play_on_target(enqueued_action.target);
        }
        m_action_queue.Clear();
        m_buff_controller.on_end_turn();
        m_gadget_controller.on_end_turn();

        //Makes sure level navigator updates now that buffs have resolved
        Pathfind.GS().invalidate_pathfinding_data();
    }
    #endregion

    // UPDATE --------------------------------------------------------------------------------------
    void Update() {
        // The control system updates every frame once initialized. The director advances only
        // while no dialogue or sequence is active, and buffs are resolved after each processing
        // step.
        if (!m_initialized) {
            return;
        }

        Combat_Path_Control_System.GS().update();

        if (m_director.is_playback_in_progress() && !Prototype_GUI.GS().is_dialogue_active() && !Sequence_Controller.GS().has_active_sequence()) {
            m_director.process();
            m_buff_controller.resolve_buff_changes();
            // When playback ends, killed actors are collected first and removed in a second pass,
            // because removing from m_actors while enumerating it would throw. Buffs are then
            // resolved again, reserve references are dropped and the fate is destroyed before
            // DIRECTOR_PLAYBACK_COMPLETE fires.
            if (!m_director.is_playback_in_progress()) {
                List<Actor>     delete_list = new List<Actor>();
                foreach (Actor actor in m_actors) {
                    if (actor.is_killed()) {
                        actor.remove_from_game_world();
                        delete_list.Add(actor);
                    }
                }
                foreach (Actor actor in delete_list) {
                    m_actors.Remove(actor);
                }
                m_buff_controller.resolve_buff_changes();
                clear_reserved_actor_references();

                if (m_active_fate != null) {
                    DestroyImmediate(m_active_fate.gameObject);
                }

                Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.DIRECTOR_PLAYBACK_COMPLETE), null);
            }
        }
    }

    /// <summary>
    /// Checks in priority order: a forced finish wins, then no living player actor loses, then the
    /// defeat checkpoint loses, then a satisfied main objective wins. Because the loss checks come
    /// first, a wiped player team loses even in a turn where the main objective is satisfied.
    /// Returns false when no outcome was reached.
    /// </summary>
    public bool process_end_conditions() {
        bool    player_has_living_actors   = team_has_living_actors(E_team.player);
        bool    player_has_lost         = false;
        bool    player_has_won          = false;

        if (m_force_finish_level) {
            player_has_won = true;
        }
        else if (!player_has_living_actors) {
            player_has_lost = true;
        }
        else if (has_checkpoint_been_reached(CHECKPOINT_DEFEAT_CONDITION)) {
            player_has_lost = true;
        }
        else if (Objective_Controller.GS().is_main_objective_satisfied()){
            player_has_won      = true;
        }

        bool    changed_game_state = false;
        if (player_has_lost) {
            m_winning_team = E_team.enemy_npc;
            Game_State_Machine.GS().notify_combat_path_defeat(m_id);
            changed_game_state = true;
        }
        else if(player_has_won) {
            m_winning_team = E_team.player;
            Event_Listener.event_combat_won e_c_w = new Event_Listener.event_combat_won();
            // The won event marks this as the final path whenever the base objective reward is
            // above zero.
            e_c_w.is_final_cp = get_ability_points_for_base_objective() > 0;
            Event_System.GS().notify_combat_won(ref e_c_w);
            string next_level   = Game_Map.GS().get_combat_path_destination_id(m_id);
            if (!string.IsNullOrEmpty(m_pending_level_to_load_override)) {
                next_level      = m_pending_level_to_load_override;
            }
            Game_State_Machine.GS().notify_combat_path_victory(m_id, next_level);
            changed_game_state = true;
        }

        return changed_game_state;
    }

    #endregion

    // DEBUG ---------------------------------------------------------------------------------------
    #region Debug
    [System.Diagnostics.Conditional("DEBUG")]
    public void debug_kill_all_enemies() {
        // Conditional("DEBUG") removes calls to this method unless DEBUG is defined at the call
        // site. The first living player in the active list gets a single synthetic step that
        // replaces the fate's steps and targets its own tile, and then DEBUG_SKIP_TURN fires.
        Actor player_actor = null;
        foreach (Actor actor in get_active_actor_list()) {
            if (actor.get_team() == E_team.player && actor.is_alive()) {
                
                player_actor = actor;
                break;
            }
        }

        if (player_actor != null) {
            //Skip over this actor
            var step            = new Combat_Fate.fate_step(player_actor, gameObject.transform);
            step.set_ability(DEBUG_kill_all_enemies_ability);
            step.set_target_ability_position(player_actor.get_position());
            List<Combat_Fate.fate_step> seal = new List<Combat_Fate.fate_step>();
            seal.Add(step);

            m_active_fate.load_step_list(seal);
            
            Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.DEBUG_SKIP_TURN), null);
        }
        else {
            Debug.LogError("Can't kill all enemies, no player actors remain!", this);
        }
    }

    [System.Diagnostics.Conditional("DEBUG")]
    public void force_finish_level() {
        // Setting the flag makes process_end_conditions report a win at once.
        m_force_finish_level = true;
        process_end_conditions();
    }

    [System.Diagnostics.Conditional("DEBUG")]
    public void skip_turn() {
        // Each unmodified step gets its own current position as its move target.
        // execute_fate_steps skips movement when target and source match, so these actors do not
        // move. Each step is written back into the list before the list is reloaded.
        List<Combat_Fate.fate_step> seal = m_active_fate.get_step_list(); 
        for (int actor_index=0;actor_index<seal.Count;++actor_index) {
            Combat_Fate.fate_step step          = seal[actor_index];
            if (!step.is_modified()) {
                step.target_move_position = step.actor.get_position();
            }
            seal[actor_index] = step;
        }

        m_active_fate.load_step_list(seal);
        Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.DEBUG_SKIP_TURN), null);
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public void                     get_combat_path_data(ref Combat_Path_Data data) {
        data                    = m_data;
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public void                     set_combat_path_instance(Combat_Path combat_path) {
        m_self_reference        = combat_path;
    }

    //HACK: This is really goofy, but get_actor_list() uses unity ScriptableObject serialization, and thus cannot
    // be called outside of the context of the Unity Editor. This is only meant to be used in the Custom Editor stuff.
    [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void                     EDITOR_add_actor(Actor actor) {
        // The list is created if it is missing, so this works before initialize. A later
        // initialize replaces the list and discards actors added here.
        if (m_actors == null) {
            m_actors    = new List<Actor>();
        }
        m_actors.Add(actor);
    }

    [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void                     EDITOR_remove_actor(Actor actor) {
        if (m_actors != null) {
            m_actors.Remove(actor);
        }
    }

    #endregion

    #region Obsolete
    /// <summary>
    /// These int overloads have empty bodies, so calling them has no effect. Calls compile with an
    /// obsolete warning.
    /// </summary>
    [System.Obsolete("Only used by old UI code, will remove after refactor")]
    public void     select_actor(int index) {

    }

    [System.Obsolete("Only used by old UI code, will remove after refactor")]
    public void     select_ability(int index) {

    }

    [System.Obsolete("Only used by old UI code, will remove after refactor")]
    public void     cancel_fate_for_actor_index(int index) {

    }
    #endregion
}
