/*
 * Drives the game's top-level flow: a single Game_State_Machine wraps an
 * N_application.State_Machine, builds a fixed tree of State objects once, and turns game requests
 * (profile pick, travel, restart, quit) into go_to_state or fire_event calls. Each level load goes
 * through a Loading state that waits for Level_Load_Complete and then hands the level id and
 * E_Load_Type to the matching Active state. The Active state's on_enter starts fresh progress or
 * restores saved progress depending on that load type. Game_Storage saves carry data across these
 * steps: for example, load_combat_path_from_narrative_map saves dialogue details that
 * State_Social_Hub_Active loads back.
 */
using N_application;
using N_control;
using N_detail_manager;
using N_dialogue;
using N_dialogue_internal;
using N_dialogue_resolution;
using N_player_progress_data;
using N_social_hub;
using System.Collections.Generic;
using UnityEngine;

namespace N_game
{
  public class Game_State_Machine
  {
    /// <summary>
    /// The underlying machine that owns the state tree; every public method here forwards to it.
    /// </summary>
    private N_application.State_Machine m_state_machine;
    /// <summary>
    /// Lazily created single instance returned by GS(); it stays null until the first GS() call.
    /// </summary>
    private static Game_State_Machine m_self_reference;

    /// <summary>
    /// Private so that GS() is the only way to build the tree. Each State is constructed exactly
    /// once here, so state objects and their fields are reused on every later visit. The resulting
    /// tree is: root over title screen and in-game; in-game over social hub (loading, active),
    /// combat path (loading, active and its many phase children) and return-to-title.
    /// </summary>
    private Game_State_Machine()
    {
      m_state_machine = new N_application.State_Machine();

      State app_root = new State_Application_Root(m_state_machine);

      State title_screen = new State_Title_Screen(m_state_machine);
      app_root.add_child(title_screen);

      State in_game = new State_In_Game(m_state_machine);
      app_root.add_child(in_game);

      State social_hub = new State_Social_Hub(m_state_machine);
      in_game.add_child(social_hub);

      State social_hub_load = new State_Social_Hub_Loading(m_state_machine);
      social_hub.add_child(social_hub_load);

      State social_hub_active = new State_Social_Hub_Active(m_state_machine);
      social_hub.add_child(social_hub_active);

      State combat_path = new State_Combat_Path(m_state_machine);
      in_game.add_child(combat_path);

      State combat_path_load = new State_Combat_Path_Loading(m_state_machine);
      combat_path.add_child(combat_path_load);

      State combat_path_active = new State_Combat_Path_Active(m_state_machine);
      combat_path.add_child(combat_path_active);

      State combat_path_skip = new State_Combat_Path_Skip_Content(m_state_machine);
      combat_path_active.add_child(combat_path_skip);

      State combat_path_intro = new State_Combat_Path_Cinematic_Intro(m_state_machine);
      combat_path_active.add_child(combat_path_intro);

      State combat_path_load_cinematic = new State_Combat_Path_Cinematic_Load(m_state_machine);
      combat_path_active.add_child(combat_path_load_cinematic);

      State combat_path_battle_intro = new State_Combat_Path_Battle_Intro(m_state_machine);
      combat_path_active.add_child(combat_path_battle_intro);

      State combat_path_narrative_objectives = new State_Combat_Path_Display_Objectives(m_state_machine);
      combat_path_battle_intro.add_child(combat_path_narrative_objectives);

      State combat_path_customize = new State_Combat_Path_Customization(m_state_machine);
      combat_path_battle_intro.add_child(combat_path_customize);

      State combat_path_view_map = new State_Combat_Path_View_Map(m_state_machine);
      combat_path_battle_intro.add_child(combat_path_view_map);

      State combat_path_cinematic = new State_Combat_Path_Cinematic_Interstitial(m_state_machine);
      combat_path_active.add_child(combat_path_cinematic);

      State combat_path_pre_planning = new State_Combat_Path_Pre_Planning(m_state_machine);
      combat_path_active.add_child(combat_path_pre_planning);

      State combat_path_pre_enemy_turn = new State_Combat_Path_Pre_Enemy_Turn(m_state_machine);
      combat_path_active.add_child(combat_path_pre_enemy_turn);

      State combat_path_player_turn = new State_Combat_Path_Turn_Intro(m_state_machine);
      combat_path_active.add_child(combat_path_player_turn);

      State combat_path_planning = new State_Combat_Path_Planning(m_state_machine);
      combat_path_active.add_child(combat_path_planning);

      State combat_path_planning_incomplete = new State_Combat_Path_Planning_Incomplete(m_state_machine);
      combat_path_planning.add_child(combat_path_planning_incomplete);

      State combat_path_planning_details = new State_Combat_Path_Planning_Describe_Action(m_state_machine);
      combat_path_planning.add_child(combat_path_planning_details);

      State combat_path_planning_confirmed = new State_Combat_Path_Planning_Action_Confirmed(m_state_machine);
      combat_path_planning.add_child(combat_path_planning_confirmed);

      State combat_path_ai_planning = new State_Combat_Path_Planning_Ai(m_state_machine);
      combat_path_active.add_child(combat_path_ai_planning);

      State combat_path_pre_player_execution = new State_Combat_Path_Pre_Player_Execution(m_state_machine);
      combat_path_active.add_child(combat_path_pre_player_execution);

      State combat_path_execution = new State_Combat_Path_Execution(m_state_machine);
      combat_path_active.add_child(combat_path_execution);

      State combat_path_resolution = new State_Combat_Path_Resolution(m_state_machine);
      combat_path_active.add_child(combat_path_resolution);

      State combat_path_defeat = new State_Combat_Path_Defeat(m_state_machine);
      combat_path_active.add_child(combat_path_defeat);

      State combat_path_victory = new State_Combat_Path_Victory(m_state_machine);
      combat_path_active.add_child(combat_path_victory);

      State combat_path_victory_menu = new State_Combat_Path_Victory_Menu(m_state_machine);
      combat_path_victory.add_child(combat_path_victory_menu);

      State combat_path_outro = new State_Combat_Path_Cinematic_Outro(m_state_machine);
      combat_path_victory.add_child(combat_path_outro);

      State return_to_title = new State_Return_To_Title_Screen(m_state_machine);
      in_game.add_child(return_to_title);

      // The root must be set before the first go_to_state, because that call looks up
      // State_Application_Root by type within this tree.
      m_state_machine.set_root(app_root);
      m_state_machine.go_to_state(typeof(State_Application_Root));
    }

    /// <summary>
    /// Returns the single instance and builds it, including the whole state tree and entry into the
    /// root state, on the first call.
    /// </summary>
    public static Game_State_Machine GS()
    {
      if (m_self_reference == null)
      {
        m_self_reference = new Game_State_Machine();
      }

      return m_self_reference;
    }

    /// <summary>
    /// Passes a game event and its optional payload to the underlying machine; which state reacts
    /// depends on the machine's active states.
    /// </summary>
    public void fire_event(game_state_machine_event gsm_event, object args = null)
    {
      m_state_machine.fire_event(gsm_event, args);
    }

    public void update()
    {
      m_state_machine.update();
    }

    /// <summary>
    /// True while the map-viewing phase of battle intro is active, checked by state type rather
    /// than by instance.
    /// </summary>
    public bool is_in_view_map()
    {
      return m_state_machine.is_state_type_active(typeof(State_Combat_Path_View_Map));
    }

    public bool is_in_combat_planning()
    {
      return m_state_machine.is_state_type_active(typeof(State_Combat_Path_Planning));
    }

    public void start_game()
    {
      // Splitting this here to avoid intro silliness until the player presses start on the pre-title.
      m_state_machine.go_to_state(typeof(State_Title_Screen));
    }

    /// <summary>
    /// The combat path id becomes the args object for State_Combat_Path_Defeat.
    /// </summary>
    public void notify_combat_path_defeat(string combat_path_id)
    {
      m_state_machine.go_to_state(typeof(State_Combat_Path_Defeat), combat_path_id);
    }

    /// <summary>
    /// Packs both ids into a two-element array, current path first and next level second, as the
    /// args for State_Combat_Path_Victory.
    /// </summary>
    public void notify_combat_path_victory(string current_combat_path_id, string next_level_id)
    {
      m_state_machine.go_to_state(typeof(State_Combat_Path_Victory), new string[] { current_combat_path_id, next_level_id } );
    }

    /// <summary>
    /// Drops saved dialogue details and reloads the hub as a narrative-map load, which restores hub
    /// and path data in State_Social_Hub_Active. Unlike load_social_hub_from_narrative_map, it does
    /// not save playthrough details first.
    /// </summary>
    public void travel_back_to_social_hub(string social_hub_id)
    {
      Game_Storage.clear_dialogue_details(Profile.GS().get_active_profile_name());
      GS().load_level(social_hub_id, E_Load_Type.ELT_LOAD_FROM_NARRATIVE_MAP, null);
    }

    /// <summary>
    /// Saves playthrough details before clearing dialogue details, then loads the hub as a
    /// narrative-map load.
    /// </summary>
    public void load_social_hub_from_narrative_map(string social_hub_id)
    {
      Game_Storage.save_playthrough_details(Profile.GS().get_active_profile_name(), false);
      Game_Storage.clear_dialogue_details(Profile.GS().get_active_profile_name());
      GS().load_level(social_hub_id, E_Load_Type.ELT_LOAD_FROM_NARRATIVE_MAP, null);
    }

    /// <summary>
    /// Fires LOAD_NEW_TIMELINE_SH with the hub id as a string payload. The social hub and combat
    /// path Active states record it and do the actual load in update(), once dialogue and tutorials
    /// have finished.
    /// </summary>
    public void queue_jump_back_to_athens_agora()
    {
      fire_event(new game_state_machine_event(E_Game_State_Event_Type.LOAD_NEW_TIMELINE_SH), "sh1_athens_agora");
    }

    /// <summary>
    /// The event is queued first, then the situation detail is set and dialogue is asked to
    /// continue, so the ongoing dialogue can see the detail before the queued load runs.
    /// </summary>
    public void queue_jump_back_to_athens_agora_and_continue_dialogue()
    {
      queue_jump_back_to_athens_agora();
      dialogue_resolution_system.GS().get_detail_manager().set_detail(C_Detail_Attribute.SITUATION, C_Detail_Value.LEAVING_STONE_TIME_TRAVEL, "true");
      Control_System.GS().request_continue_dialogue();
    }

    /// <summary>
    /// SELECT_PATH expects a List&lt;string&gt; of exactly two entries: destination hub id, then a
    /// combat path filter. Here the filter is empty.
    /// </summary>
    public void queue_select_path_to_sh3_isle_of_circe()
    {
      List<string> event_args = new List<string>(2);
      event_args.Add("sh3_isle_of_circe");
      event_args.Add(string.Empty);
      GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.SELECT_PATH), event_args);
    }

    public void queue_select_path_to_sh5_thebes()
    {
      List<string> event_args = new List<string>(2);
      event_args.Add("sh6_thebes");
      event_args.Add(string.Empty);
      GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.SELECT_PATH), event_args);
    }

    /// <summary>
    /// Wipes dialogue, combat and both retry combat saves, then picks one of three routes based on
    /// the target combat path.
    /// </summary>
    public void load_combat_path_from_narrative_map(string combat_path_id)
    {
      string profile_name = Profile.GS().get_active_profile_name();
      Game_Storage.clear_dialogue_details(profile_name);
      Game_Storage.clear_combat_state(profile_name);
      Game_Storage.clear_retry_combat_state(profile_name);
      Game_Storage.clear_retry_current_combat_state(profile_name);
      Player_Progress_Data current_progress = Player_Progress_Data.get_active();

      // The special stone level is prepared and loaded directly as a normal progress load, without
      // going through a social hub.
      if (combat_path_id.Equals(Player_Progress_Data.C_STONE_OF_LETHE_LEVEL_ID))
      {
        Player_Progress_Data.get_active().prepare_for_jump_to_stone_level();
        load_level(combat_path_id, E_Load_Type.ELT_NORMAL_PROGRESS_LOAD, null);
      }
      else
      {
        // Looks up the hub the player was last in before this combat path. If it is null and the
        // target is not the stone level, neither branch below runs and no load is requested.
        string social_hub_id = current_progress.get_most_recent_previous_social_hub_for_combat_path_id(combat_path_id);
        // For the dummy intro hub, the current path is reset to a single entry, the first fight
        // level, and the combat path loads directly.
        if (social_hub_id != null && social_hub_id.Equals(Player_Progress_Data.C_DUMMY_INTRO_SOCIAL_HUB))
        {
          List<string> level_path = new List<string>();
          level_path.Add(Player_Progress_Data.C_FIRST_FIGHT_LEVEL_ID);
          current_progress.set_current_path(level_path);
          load_level(combat_path_id, E_Load_Type.ELT_NORMAL_PROGRESS_LOAD, null);
        }
        else if (social_hub_id != null)
        {
          // Otherwise the player is sent back to that hub in its pre-departure state. Hub and path
          // data are restored, the dialogue details captured before leaving are installed in a
          // fresh detail_manager, and they are saved. The saved details are what the
          // ELT_LOAD_FROM_PROFILE_AND_DEPART branch of State_Social_Hub_Active loads back.
          Player_Progress_Data.get_active().restore_social_hub_and_path_data_to_most_recent_state(social_hub_id);
          detail_manager pre_departure_details = current_progress.get_pre_departure_details_for_cp_id(combat_path_id);
          dialogue_resolution_system.GS().set_detail_manager(new detail_manager(pre_departure_details));
          Game_Storage.save_dialogue_details(profile_name);
          string destination_social_hub_id = Game_Map.GS().get_combat_path_destination_social_hub_id(combat_path_id);
          // Element 0 is the hub to travel to and element 1 is the combat path id.
          // State_Social_Hub_Active reads them as departure_args[0] and [1] and fires SELECT_PATH
          // with them in start().
          string[] args = new string[] { destination_social_hub_id, combat_path_id };
          load_level(social_hub_id, E_Load_Type.ELT_LOAD_FROM_PROFILE_AND_DEPART, args);
        }
      }
    }

    /// <summary>
    /// Retries from the current-segment snapshot only if it belongs to the path that is loaded now.
    /// Otherwise, including when no snapshot exists, it falls back to restarting the whole path.
    /// </summary>
    public void restart_current_combat_path()
    {
      Combat_Path_Persistent_Storage_Container persisted_state = Game_Storage.load_retry_current_combat_state(Profile.GS().get_active_profile_name());
      if (persisted_state != null && persisted_state.get_combat_path_id().Equals(Combat_Path.GS().get_id()))
      {
        restart_combat_path(Combat_Path.GS().get_id());
      }
      else
      {
        restart_entire_combat_path();
      }
    }

    /// <summary>
    /// A tier 1 path restarts itself. Any other tier restarts from the first playable combat path
    /// that Game_Map returns for the current id.
    /// </summary>
    public void restart_entire_combat_path()
    {
      if (Combat_Path.GS() != null && Combat_Path.GS().get_tier() == 1)
      {
        restart_combat_path(Combat_Path.GS().get_id());
      }
      else
      {
        string combat_path_id = Game_Map.GS().get_first_playable_combat_path_for_id(Combat_Path.GS().get_id());
        restart_combat_path(combat_path_id);
      }
    }

    /// <summary>
    /// Shared restart step. Only the main combat save is cleared; the retry saves are kept. With
    /// the main save gone or not matching, the ELT_LOAD_FROM_PROFILE branch of
    /// State_Combat_Path_Active takes the retry-current snapshot if it matches, else the first
    /// retry snapshot.
    /// </summary>
    private void restart_combat_path(string combat_path_id)
    {
      string profile_name = Profile.GS().get_active_profile_name();
      Game_Storage.clear_combat_state(profile_name);
      Player_Progress_Data.get_active().revert_path_back_to_previous_level(combat_path_id);
      Game_Storage.save_playthrough_details(profile_name, false);
      GS().load_combat_path(combat_path_id, E_Load_Type.ELT_LOAD_FROM_PROFILE);
    }

    /// <summary>
    /// The state change runs inside the fade-out callback, so the title-return state is entered
    /// only after the load screen has faded.
    /// </summary>
    public void quit_to_main_menu()
    {
      UI_Load_Screen.GS().fade_out_and_run(2000, delegate
      {
        m_state_machine.go_to_state(typeof(State_Return_To_Title_Screen));
      });
    }

    /// <summary>
    /// Routes by id prefix, checked in this order: ids starting "cp_" go to combat path loading and
    /// ids starting "sh" go to social hub loading. For example "sh8_rhodes" loads a hub. An id
    /// matching neither prefix is ignored.
    /// </summary>
    public void load_level(string level_id, E_Load_Type load_type, object args = null)
    {
      if (level_id.StartsWith("cp_"))
      {
        load_combat_path(level_id, load_type, args);
      }
      else if (level_id.StartsWith("sh"))
      {
        load_social_hub(level_id, load_type, args);
      }
    }

    /// <summary>
    /// Args travel as object[] { level_id, load_type, args }; State_Social_Hub_Loading unpacks them
    /// by position.
    /// </summary>
    public void load_social_hub(string level_id, E_Load_Type load_type, object args = null)
    {
      m_state_machine.go_to_state(typeof(State_Social_Hub_Loading), new object[] { level_id, load_type, args });
    }

    /// <summary>
    /// Same three-slot layout as load_social_hub, but State_Combat_Path_Loading forwards only the
    /// first two slots to the Active state.
    /// </summary>
    public void load_combat_path(string level_id, E_Load_Type load_type, object args = null)
    {
      m_state_machine.go_to_state(typeof(State_Combat_Path_Loading), new object[] { level_id, load_type, args });
    }
  }

  /// <summary>
  /// Top of the tree, entered once by the Game_State_Machine constructor.
  /// </summary>
  public class State_Application_Root : State
  {
    public State_Application_Root(State_Machine sm)
      : base(sm)
    {
    }

    protected override void on_enter(object args)
    {
      Game_Map.GS().load();
    }

    protected override void start()
    {
      // Settings are applied only when a saved settings container exists; otherwise nothing is
      // pushed.
      Settings_Persistent_Storage_Container persisted_settings = Game_Storage.load_settings();
      if (persisted_settings != null)
      {
        persisted_settings.push_data();
      }
    }
  }

  public class State_Title_Screen : State
  {
    public State_Title_Screen(State_Machine sm)
      : base(sm)
    {
    }

    /// <summary>
    /// Player progress is initialised here, so it exists before the intro level loads.
    /// </summary>
    protected override void on_enter(object args)
    {
      Intro_UI.GS().start_animation();
      Player_Progress_Data.init();
    }

    protected override void start()
    {
      // Loads the intro combat path as normal progress. State_Combat_Path_Loading shows the intro
      // load screen for this id, and State_Combat_Path_Active keeps the intro helper object alive
      // for it.
      Game_State_Machine.GS().load_level("cp_0_intro", E_Load_Type.ELT_NORMAL_PROGRESS_LOAD);
    }
  }

  public class State_In_Game : State
  {
    public State_In_Game(State_Machine sm)
      : base(sm)
    {
    }

    /// <summary>
    /// Creates progress only if none is active, for example when in-game is entered without passing
    /// through the title screen.
    /// </summary>
    protected override void on_enter(object args)
    {
      if (Player_Progress_Data.get_active() == null)
      {
        Player_Progress_Data.init();
      }
    }

    /// <summary>
    /// Handles profile selection. The local flag is never set, so this method returns false for
    /// every event, including PROFILE_SELECTED.
    /// </summary>
    public override bool on_event(State_Machine_Event sm_event, object args = null)
    {
      bool event_handled = false;

      switch ((E_Game_State_Event_Type)sm_event.type())
      {
        case E_Game_State_Event_Type.PROFILE_SELECTED:
          // The payload is a boxed int profile index, and its decimal text becomes the profile
          // name. For example, 2 gives "2".
          int selected_profile = (int)args;
          Profile.GS().set_active_profile_name("" + selected_profile);
          Playthrough_Persistent_Storage_Container loaded_playthrough_state = Game_Storage.load_playthrough_details(Profile.GS().get_active_profile_name());
          if (loaded_playthrough_state != null)
          {
            loaded_playthrough_state.push_data();
            GameObject intro_cinematic_helper = GameObject.Find("intro_cinematic_helper");
            Object.Destroy(intro_cinematic_helper);
            // A save whose current level is "sh9_airship" resumes in "sh8_rhodes" as a
            // narrative-map load instead. Any other saved level reloads from the profile.
            if (loaded_playthrough_state.get_current_level_name().Equals("sh9_airship"))
            {
              Game_State_Machine.GS().load_level("sh8_rhodes", E_Load_Type.ELT_LOAD_FROM_NARRATIVE_MAP, null);
            }
            else
            {
              Game_State_Machine.GS().load_level(loaded_playthrough_state.get_current_level_name(), E_Load_Type.ELT_LOAD_FROM_PROFILE, null);
            }

          }
          else
          {
            // With no saved playthrough, a new game starts: starting abilities are granted and the
            // scene's intro helper begins its sequence. That object must exist in the scene here,
            // because the Find result is used without a null check.
            Player_Progress_Data.get_active().activate_starting_abilities();
            New_Game_Intro_Helper game_starter = GameObject.Find("intro_cinematic_helper").GetComponent<New_Game_Intro_Helper>();
            game_starter.begin();
          }
          break;
      }

      return event_handled;
    }

    /// <summary>
    /// Leaving in-game clears progress, dialogue resolution and tutorial state so a later game
    /// starts empty.
    /// </summary>
    public override void on_exit()
    {
      Player_Progress_Data.reset();
      dialogue_resolution_system.GS().reset();
      Tutorial_System.GS().reset();
    }
  }

  public class State_Social_Hub : State
  {
    public State_Social_Hub(State_Machine sm)
      : base(sm)
    {
    }
  }

  /// <summary>
  /// Waits for the hub scene to load, then forwards the load request unchanged to
  /// State_Social_Hub_Active.
  /// </summary>
  public class State_Social_Hub_Loading : State
  {
    /// <summary>
    /// Kept from on_enter so they can be passed on when Level_Load_Complete arrives.
    /// </summary>
    string m_level_name = null;
    E_Load_Type m_load_type;
    object m_load_args = null;

    public State_Social_Hub_Loading(State_Machine sm)
      : base(sm)
    {
    }

    protected override void on_enter(object args)
    {
      // Expects the object[] built by Game_State_Machine.load_social_hub: level id, load type and
      // extra args, in that order.
      object[] parsed_args = (object[])args;
      m_level_name = (string)parsed_args[0];
      m_load_type = (E_Load_Type)parsed_args[1];
      m_load_args = parsed_args[2];
      UI_Load_Screen.GS().on_start_loading(UI_Load_Screen.E_Load_Type.ELT_Social_Hub);
      Level_Load_System.GS().load_social_hub(m_level_name);
    }

    public override bool on_event(State_Machine_Event sm_event, object args = null)
    {
      bool event_handled = false;

      switch ((E_Game_State_Event_Type)sm_event.type())
      {
        // On load completion, all three values are passed to the Active state in the same order.
        case E_Game_State_Event_Type.Level_Load_Complete:
          m_state_machine.go_to_state(typeof(State_Social_Hub_Active), new object[] { m_level_name, m_load_type, m_load_args } );
          event_handled = true;
          break;
      }

      return event_handled;
    }
  }

  /// <summary>
  /// Runs a loaded social hub. It plays the opening or resumed dialogue, handles path selection and
  /// defers timeline jumps until dialogue and tutorials are idle.
  /// </summary>
  public class State_Social_Hub_Active : State
  {
    string m_level_name = null;
    E_Load_Type m_load_type;
    Dialogue_Detail_Persistence_Helper m_detail_persistence_helper = null;
    bool m_initial_dialogue_played = false;
    bool m_should_start_initial_social_hub_dialogue = false;
    bool m_needs_new_timeline_SH_load = false;
    bool m_needs_new_timeline_CP_load = false;
    string m_new_timeline_SH_destination = null;
    string m_new_timeline_CP_destination = null;
    string m_queued_departure_destination_id = null;
    string m_queued_departure_combat_path_filter = null;
    /// <summary>
    /// Dialogue chunk to replay on the first update when resuming from a dialogue save.
    /// </summary>
    dialogue_chunk m_autoplay_from_save = null;

    public State_Social_Hub_Active(State_Machine sm)
      : base(sm)
    {
    }

    /// <summary>
    /// All per-visit fields are reset here because this state object is created once and reused for
    /// every hub visit.
    /// </summary>
    protected override void on_enter(object args)
    {
      object[] parsed_args = (object[])args;
      m_level_name = (string)parsed_args[0];
      m_load_type = (E_Load_Type)(int)parsed_args[1];
      m_initial_dialogue_played = false;
      m_should_start_initial_social_hub_dialogue = false;
      m_needs_new_timeline_SH_load = false;
      m_needs_new_timeline_CP_load = false;
      m_new_timeline_SH_destination = null;
      m_new_timeline_CP_destination = null;
      m_queued_departure_destination_id = null;
      m_queued_departure_combat_path_filter = null;
      m_autoplay_from_save = null;

      string profile_name = Profile.GS().get_active_profile_name();
      // A normal progress visit records the hub in analytics, achievements, the current path and
      // the unlocked hubs, and requests the hub's opening dialogue.
      if (m_load_type == E_Load_Type.ELT_NORMAL_PROGRESS_LOAD)
      {
        Game_Analytics.begin_social_hub(m_level_name);
        Game_Achievements.on_social_hub_visited(m_level_name);
        Dialogue_System.set_up_social_hub_details(m_level_name);
        Player_Progress_Data.get_active().add_to_current_path(m_level_name);
        Player_Progress_Data.get_active().unlock_social_hub(m_level_name);
        Player_Progress_Data.get_active().setup_narrative_map_description();
        m_should_start_initial_social_hub_dialogue = true;
      }
      else if (m_load_type == E_Load_Type.ELT_LOAD_FROM_PROFILE)
      {
        // A resumed profile replays the saved active chunk if dialogue details were saved.
        // Otherwise it falls back to the hub's opening dialogue.
        Dialogue_Details_Persistent_Storage_Container persisted_data = Game_Storage.load_dialogue_details(profile_name);
        if (persisted_data != null)
        {
          persisted_data.push_data();
          m_autoplay_from_save = persisted_data.m_active_chunk;
        }
        else
        {
          m_should_start_initial_social_hub_dialogue = true;
        }
      }
      else if (m_load_type == E_Load_Type.ELT_LOAD_FROM_PROFILE_AND_DEPART)
      {
        // This branch expects dialogue details to have been saved just before, as
        // load_combat_path_from_narrative_map does, because the loaded container is used without a
        // null check.
        Dialogue_Details_Persistent_Storage_Container persisted_data = Game_Storage.load_dialogue_details(profile_name);
        persisted_data.push_data();
        // Extra args must be a string[] of destination hub id and combat path filter; start() uses
        // them to queue the departure.
        string[] departure_args = (string[])parsed_args[2];
        m_queued_departure_destination_id = departure_args[0];
        m_queued_departure_combat_path_filter = departure_args[1];
      }
      else if (m_load_type == E_Load_Type.ELT_LOAD_FROM_NARRATIVE_MAP)
      {
        Player_Progress_Data.get_active().restore_social_hub_and_path_data_to_most_recent_state(m_level_name);
      }

      // Runs for every load type, so both the dialogue and playthrough saves reflect this hub
      // right after entering it.
      Game_Storage.save_dialogue_details(profile_name);
      Game_Storage.save_playthrough_details(profile_name, true);
      m_detail_persistence_helper = new Dialogue_Detail_Persistence_Helper();
      Social_Hub.GS().init();
      Conversation_UI_Controller.reset();

      UI_Load_Screen.GS().on_game_is_ready(UI_Load_Screen.E_Load_Type.ELT_Social_Hub);
    }

    /// <summary>
    /// Replays a queued departure by firing SELECT_PATH, which this state's own on_event handles.
    /// The leaving-for detail is set first, keyed by the combat path filter.
    /// </summary>
    protected override void start()
    {
      if (m_queued_departure_destination_id != null)
      {
        dialogue_resolution_system.GS().get_detail_manager().set_detail(C_Detail_Attribute.STORY_MAP_LEAVING_FOR, m_queued_departure_combat_path_filter, "true");

        List<string> event_args = new List<string>(2);
        event_args.Add(m_queued_departure_destination_id);
        event_args.Add(m_queued_departure_combat_path_filter);
        Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.SELECT_PATH), event_args);
      }
    }

    public override void update()
    {
      // The opening dialogue or saved chunk is started once per visit, on the first update after
      // entry.
      if (!m_initial_dialogue_played)
      {
        if (m_should_start_initial_social_hub_dialogue)
        {
          Dialogue_System.start_social_hub_dialogue();
        }
        else if (m_autoplay_from_save != null)
        {
          dialogue_resolution_system.GS().play_dialogue_line(m_autoplay_from_save, false);
        }
        m_initial_dialogue_played = true;
      }

      // Queued timeline loads wait until no dialogue line is active and no tutorial is pending. If
      // both flags are set, the hub load takes priority over the combat path load.
      if (!Prototype_GUI.GS().is_dialogue_active() && !Tutorial_System.GS().has_tutorials_to_process())
      {
        if (m_needs_new_timeline_SH_load)
        {
          Game_State_Machine.GS().load_social_hub_from_narrative_map(m_new_timeline_SH_destination);
        }
        else if (m_needs_new_timeline_CP_load)
        {
          Game_State_Machine.GS().load_combat_path_from_narrative_map(m_new_timeline_CP_destination);
        }
      }
    }

    /// <summary>
    /// Path and timeline events are handled here. Any other event is passed to the detail
    /// persistence helper while it still exists.
    /// </summary>
    public override bool on_event(State_Machine_Event sm_event, object args = null)
    {
      bool event_handled = false;
      bool kick_off_timeline = false;

      switch ((E_Game_State_Event_Type)sm_event.type())
      {
        case E_Game_State_Event_Type.SELECT_PATH:
          // Each of these three events drops the persistence helper, so later unhandled events in
          // this visit are no longer forwarded to it.
          m_detail_persistence_helper = null;
          List<string> parsed_args = (List<string>)args;
          string destination_social_hub_id = parsed_args[0];
          string combat_path_id_to_start_on_completion = parsed_args[1];
          Social_Hub.GS().select_path(destination_social_hub_id, combat_path_id_to_start_on_completion);
          event_handled = true;
          break;
        // Timeline events only record the destination. The load itself happens in update() once
        // dialogue and tutorials are idle.
        case E_Game_State_Event_Type.LOAD_NEW_TIMELINE_SH:
          m_detail_persistence_helper = null;
          kick_off_timeline = true;
          m_needs_new_timeline_SH_load = true;
          m_new_timeline_SH_destination = (string)args;
          event_handled = true;
          break;
        case E_Game_State_Event_Type.LOAD_NEW_TIMELINE_CP:
          m_detail_persistence_helper = null;
          kick_off_timeline = true;
          m_needs_new_timeline_CP_load = true;
          m_new_timeline_CP_destination = (string)args;
          event_handled = true;
          break;
      }

      // Closes the current hub dialogue in a way that leads into the new timeline, for both SH and
      // CP timeline events.
      if (kick_off_timeline)
      {
        Dialogue_System.finish_social_hub_dialogue_to_new_timeline();
      }

      if (!event_handled && m_detail_persistence_helper != null)
      {
        event_handled = m_detail_persistence_helper.on_event(sm_event, args);
      }

      return event_handled;
    }

    /// <summary>
    /// Clears hub dialogue and all hub audio so none carry into the next level.
    /// </summary>
    public override void on_exit()
    {
      m_detail_persistence_helper = null;
      Dialogue_System.reset();
      Sound_Manager.GS().stop_ambient_sound();
      Sound_Manager.GS().stop_music();
      Sound_Manager.GS().clear_sfx_audio_sources();
    }
  }

  public class State_Combat_Path : State
  {
    public State_Combat_Path(State_Machine sm)
      : base(sm)
    {
    }
  }

  /// <summary>
  /// Waits for the combat path scene to load, then enters State_Combat_Path_Active with the path id
  /// and load type.
  /// </summary>
  public class State_Combat_Path_Loading : State
  {
    string m_combat_path_id = null;
    E_Load_Type m_load_type;

    public State_Combat_Path_Loading(State_Machine sm)
      : base(sm)
    {
    }

    /// <summary>
    /// Expects the object[] from Game_State_Machine.load_combat_path. The third slot is not read.
    /// </summary>
    protected override void on_enter(object args)
    {
      object[] parsed_args = (object[])args;
      m_combat_path_id = (string)parsed_args[0];
      m_load_type = (E_Load_Type)(int)parsed_args[1];
      UI_Load_Screen.E_Load_Type load_type = UI_Load_Screen.E_Load_Type.ELT_Combat_Path;
      // The intro path "cp_0_intro" gets the intro load screen; every other id uses the combat
      // path load screen.
      if (m_combat_path_id.Equals("cp_0_intro"))
      {
        load_type = UI_Load_Screen.E_Load_Type.ELT_Intro;
      }
      UI_Load_Screen.GS().on_start_loading(load_type);
      Level_Load_System.GS().load_combat_path(m_combat_path_id);
    }

    public override bool on_event(State_Machine_Event sm_event, object args = null)
    {
      bool event_handled = false;

      switch ((E_Game_State_Event_Type)sm_event.type())
      {
        case E_Game_State_Event_Type.Level_Load_Complete:
          m_state_machine.go_to_state(typeof(State_Combat_Path_Active), new object[] { m_combat_path_id, m_load_type });
          event_handled = true;
          break;
      }

      return event_handled;
    }
  }

  /// <summary>
  /// Sets up a loaded combat path and picks its opening route: intro cinematic, load cinematic, or
  /// placeholder playback when the path is not implemented. It also defers timeline jumps to a hub.
  /// </summary>
  public class State_Combat_Path_Active : State
  {
    string m_combat_path_id = null;
    bool m_should_play_intro_sequence = false;
    bool m_should_show_objectives = false;
    bool m_needs_new_timeline_SH_load = false;
    string m_new_timeline_SH_destination = null;

    public State_Combat_Path_Active(State_Machine sm)
      : base(sm)
    {
    }

    protected override void on_enter(object args)
    {
      object[] parsed_args = (object[])args;
      m_combat_path_id = (string)parsed_args[0];
      E_Load_Type load_type = (E_Load_Type)(int)parsed_args[1];

      // Any path other than the intro removes the leftover intro helper object, if there is one.
      if (!m_combat_path_id.Equals("cp_0_intro"))
      {
        // Do any necessary Opening Sequence clean up here.
        GameObject intro_cinematic_helper = GameObject.Find("intro_cinematic_helper");
        if (intro_cinematic_helper != null)
        {
          Object.Destroy(intro_cinematic_helper);
        }
      }

      // Reset on every entry because this state object is reused across combat paths.
      m_should_play_intro_sequence = false;
      m_should_show_objectives = false;
      m_needs_new_timeline_SH_load = false;
      m_new_timeline_SH_destination = null;
      Combat_Path_Persistent_Storage_Container persisted_data = null;
      // A normal progress load extends the current path and plays the intro sequence. Objectives
      // are shown only when the path asks for customization at start, and bonus objective buffers
      // are restored only when the path carries them over.
      if (load_type == E_Load_Type.ELT_NORMAL_PROGRESS_LOAD)
      {
        Player_Progress_Data.get_active().add_to_current_path(m_combat_path_id);
        Dialogue_System.set_up_combat_path_details(m_combat_path_id);
        if (Combat_Path.GS().should_carry_over_bonus_hard_objective_data())
        {
          Player_Progress_Data.get_active().restore_temporary_objective_buffers();
        }
        m_should_play_intro_sequence = true;
        m_should_show_objectives = Combat_Path.GS().should_show_customization_at_start();
      }
      else if (load_type == E_Load_Type.ELT_LOAD_FROM_PROFILE)
      {
        // Profile loads take the first save that fits, in this order: the main combat save if it
        // belongs to the loaded path, then the retry-current snapshot if it belongs to it, then
        // the first retry snapshot. The last is taken without an id check and always shows
        // objectives. For example, after restart_combat_path clears the main save, a matching
        // retry-current snapshot is used.
        Combat_Path_Persistent_Storage_Container real_data = Game_Storage.load_combat_state(Profile.GS().get_active_profile_name());
        if (real_data != null && real_data.get_combat_path_id().Equals(Combat_Path.GS().get_id()))
        {
          persisted_data = real_data;
        }
        else
        {
          Combat_Path_Persistent_Storage_Container retry_data_current = Game_Storage.load_retry_current_combat_state(Profile.GS().get_active_profile_name());
          if (retry_data_current != null && retry_data_current.get_combat_path_id().Equals(Combat_Path.GS().get_id()))
          {
            persisted_data = retry_data_current;
          }
          else
          {
            Combat_Path_Persistent_Storage_Container retry_data_first = Game_Storage.load_retry_combat_state(Profile.GS().get_active_profile_name());
            persisted_data = retry_data_first;
            m_should_show_objectives = true;
          }
        }
      }

      // UI is initialised and conversation UI reset before saved data is pushed, so the pushed
      // data is not wiped by these resets.
      Combat_Path_UI.GS().initialize();
      Combat_Path_UI.GS().set_visibility(true);
      Conversation_UI_Controller.reset();
      if (persisted_data != null)
      {
        persisted_data.push_data();
        persisted_data.push_dialogue_detail_data();
      }
      // The combat trigger listener is set up after any saved data has been pushed.
      Combat_Path.GS().initialize_combat_trigger_listener();

      // The start-of-combat-path notification goes out only for fresh progress, not when resuming
      // from a profile.
      if (load_type == E_Load_Type.ELT_NORMAL_PROGRESS_LOAD)
      {
        Event_Listener.event_start_combat_path event_data = new Event_Listener.event_start_combat_path();
        Event_System.GS().notify_start_combat_path(ref event_data);
      }

      UI_Load_Screen.GS().on_game_is_ready(UI_Load_Screen.E_Load_Type.ELT_Combat_Path);
    }

    /// <summary>
    /// Chooses the first phase. Fresh loads go through the intro cinematic, profile loads go
    /// through the default load cinematic, and both continue to objectives or pre-planning when the
    /// cinematic completes. An unimplemented path plays its dialogue through the skip-content
    /// state.
    /// </summary>
    protected override void start()
    {
      if (Combat_Path.GS().is_current_path_implemented())
      {
        if (m_should_play_intro_sequence)
        {
          Cinematic_Info cinematic_info = new Cinematic_Info();
          cinematic_info.sequence_prefab = Combat_Path.GS().get_intro_sequence();
          // A path without an intro prefab starts its combat dialogue right away, but still goes
          // through the intro cinematic state.
          if (cinematic_info.sequence_prefab == null)
          {
            Dialogue_System.start_combat_path_dialogue(Combat_Path.GS().get_id());
          }

          if (m_should_show_objectives)
          {
            cinematic_info.game_state_to_trigger_on_completion = typeof(State_Combat_Path_Display_Objectives);
          }
          else
          {
            cinematic_info.game_state_to_trigger_on_completion = typeof(State_Combat_Path_Pre_Planning);
          }
          m_state_machine.go_to_state(typeof(State_Combat_Path_Cinematic_Intro), cinematic_info);
        }
        else
        {
          // Profile loads skip the path's own intro and use its default intro sequence in the load
          // cinematic state.
          Cinematic_Info cinematic_info = new Cinematic_Info();
          cinematic_info.sequence_prefab = Combat_Path.GS().get_default_intro_sequence();
          if (m_should_show_objectives)
          {
            cinematic_info.game_state_to_trigger_on_completion = typeof(State_Combat_Path_Display_Objectives);
          }
          else
          {
            cinematic_info.game_state_to_trigger_on_completion = typeof(State_Combat_Path_Pre_Planning);
          }
          m_state_machine.go_to_state(typeof(State_Combat_Path_Cinematic_Load), cinematic_info);
        }
      }
      else
      {
        // Unimplemented paths start their dialogue here, and State_Combat_Path_Skip_Content steps
        // through it.
        Dialogue_System.start_combat_path_dialogue(Combat_Path.GS().get_id());
        m_state_machine.go_to_state(typeof(State_Combat_Path_Skip_Content));
      }
    }

    /// <summary>
    /// A queued hub jump waits until no dialogue, tutorial or cinematic sequence is active, then
    /// loads the hub as a narrative-map load.
    /// </summary>
    public override void update()
    {
      if (m_needs_new_timeline_SH_load)
      {
        if (!Prototype_GUI.GS().is_dialogue_active() && !Tutorial_System.GS().has_tutorials_to_process() && !Sequence_Controller.GS().has_active_sequence())
        {
          if (m_needs_new_timeline_SH_load)
          {
            Game_State_Machine.GS().load_social_hub_from_narrative_map(m_new_timeline_SH_destination);
          }
        }
      }

    }

    /// <summary>
    /// Only DEBUG_SKIP_TURN reports the event as handled. LOAD_NEW_TIMELINE_SH records its
    /// destination but returns false.
    /// </summary>
    public override bool on_event(State_Machine_Event sm_event, object args = null)
    {
      bool event_handled = false;

      switch ((E_Game_State_Event_Type)sm_event.type())
      {
        // Jumps straight to the pre-execution phase from whatever combat phase is active.
        case E_Game_State_Event_Type.DEBUG_SKIP_TURN:
          m_state_machine.go_to_state(typeof(State_Combat_Path_Pre_Player_Execution));
          event_handled = true;
          break;
          case E_Game_State_Event_Type.LOAD_NEW_TIMELINE_SH:
          m_needs_new_timeline_SH_load = true;
          // The payload is read with 'as', so a payload that is not a string leaves the
          // destination null.
          m_new_timeline_SH_destination = args as string;
          break;
      }

      return event_handled;
    }

    /// <summary>
    /// Shuts down the combat path and clears its dialogue and audio before the next state takes
    /// over.
    /// </summary>
    public override void on_exit()
    {
      Dialogue_System.reset();
      Sound_Manager.GS().stop_music();
      Sound_Manager.GS().stop_ambient_sound();
      Sound_Manager.GS().clear_sfx_audio_sources();
      Combat_Path.GS().shut_down();
    }
  }

  /// <summary>
  /// Stands in for a combat path that is not implemented. It alternates a placeholder line with the
  /// path's next combat dialogue chunk, advancing only while no dialogue line is shown.
  /// </summary>
  public class State_Combat_Path_Skip_Content : State
  {
    bool m_had_line_to_play = false;
    bool m_should_display_combat_interlude_message = false;
    bool m_auto_completed_level = false;

    public State_Combat_Path_Skip_Content(State_Machine sm)
      : base(sm)
    {
    }

    /// <summary>
    /// Both flags start true, so the first idle frame shows the placeholder line. Interactive
    /// combat UI stays hidden until exit.
    /// </summary>
    protected override void on_enter(object args)
    {
      m_had_line_to_play = true;
      m_should_display_combat_interlude_message = true;
      m_auto_completed_level = false;
      Combat_Path_UI.GS().set_interactive_visibility(false);
    }

    /// <summary>
    /// Trace: idle frame 1 shows the placeholder and clears the message flag. Idle frame 2 renders
    /// the next chunk and stores whether one existed. If one did, the placeholder follows on the
    /// next idle frame; if not, the following idle frame marks the level auto-completed, and
    /// updates stop doing anything.
    /// </summary>
    public override void update()
    {
      if (!Prototype_GUI.GS().is_dialogue_active() && !m_auto_completed_level)
      {
        if (m_had_line_to_play)
        {
          if (m_should_display_combat_interlude_message)
          {
            Prototype_GUI.GS().wipe_active_line();
            // The old line is wiped before the placeholder is played.
            dialogue_resolution_system.GS().play_dialogue_line(dialogue_chunk.generate_dialogue_chunk(string.Empty, "(Unimplemented cinematic/combat segment)"), false);
            m_should_display_combat_interlude_message = false;
          }
          else
          {
            Prototype_GUI.GS().wipe_active_line();
            // The return value records whether there was another combat dialogue chunk to render,
            // which decides whether the cycle continues.
            m_had_line_to_play = dialogue_resolution_system.GS().debug_render_next_combat_dialogue_chunk();
            m_should_display_combat_interlude_message = true;
          }
        }
        else
        {
          m_auto_completed_level = true;
        }
        
      }
    }

    public override void on_exit()
    {
      Combat_Path_UI.GS().set_interactive_visibility(true);
    }
  }

  /// <summary>
  /// Only sets the cinematic type; all other behaviour is inherited from
  /// State_Combat_Path_Cinematic. Entered from State_Combat_Path_Active.start() with a
  /// Cinematic_Info as args on fresh loads.
  /// </summary>
  public class State_Combat_Path_Cinematic_Intro : State_Combat_Path_Cinematic
  {
    public State_Combat_Path_Cinematic_Intro(State_Machine sm)
      : base(sm)
    {
      m_type = E_Cinematic_Type.ECT_Intro;
    }
  }

  /// <summary>
  /// Cinematic state used for profile loads. It sets ECT_Load and receives the path's default intro
  /// sequence in its Cinematic_Info.
  /// </summary>
  public class State_Combat_Path_Cinematic_Load : State_Combat_Path_Cinematic
  {
    public State_Combat_Path_Cinematic_Load(State_Machine sm)
      : base(sm)
    {
      m_type = E_Cinematic_Type.ECT_Load;
    }
  }

  /// <summary>
  /// Sets the interstitial cinematic type; the rest of its behaviour comes from the base cinematic
  /// state.
  /// </summary>
  public class State_Combat_Path_Cinematic_Interstitial : State_Combat_Path_Cinematic
  {
    public State_Combat_Path_Cinematic_Interstitial(State_Machine sm)
      : base(sm)
    {
      m_type = E_Cinematic_Type.ECT_Interstitial;
    }
  }

  /// <summary>
  /// Outro cinematic, registered under the victory state. It sets ECT_Outro and inherits everything
  /// else.
  /// </summary>
  public class State_Combat_Path_Cinematic_Outro : State_Combat_Path_Cinematic
  {
    public State_Combat_Path_Cinematic_Outro(State_Machine sm)
      : base(sm)
    {
      m_type = E_Cinematic_Type.ECT_Outro;
    }
  }
}
