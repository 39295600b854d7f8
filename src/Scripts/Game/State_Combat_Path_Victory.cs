/*
 * Two states close out a won combat path. The victory state takes a string array holding the path
 * id and the next level id, stores the objective buffers, then hands control to the victory menu
 * state. If the base objective is worth points, the menu awards points once, records and reports
 * objectives, saves the playthrough and shows the victory UI. Otherwise the menu fires
 * BATTLE_MENU_FINISHED_CLOSING at once. The victory state answers that event by starting the outro
 * cinematic state, and its update loads the next level once no dialogue, tutorial slide or
 * sequence is active. A third state loads the title scene.
 */
using N_application;

namespace N_game
{
    public class State_Combat_Path_Victory_Menu : State
    {
        /// <summary>
        /// This flag is set on entry only when the base objective gives more than zero points. If
        /// it stays false, the screen is skipped entirely.
        /// </summary>
        bool m_should_show_victory_screen;
        /// <summary>
        /// This flag makes the award, save and analytics block run on the first update only, not
        /// every frame. on_exit clears it.
        /// </summary>
        bool m_victory_screen_enabled;

        public State_Combat_Path_Victory_Menu(State_Machine sm) : base(sm) { }

        protected override void on_enter(object args)
        {
            if (Combat_Path.GS().get_ability_points_for_base_objective() > 0)
                m_should_show_victory_screen = true;
        }

        public override void update()
        {
            // When there is no screen to show, the else branch fires the finished-closing event on
            // each update until a transition happens.
            if (m_should_show_victory_screen) {
                if (!m_victory_screen_enabled) {
                    // The check uses the base-objective points, but the amount awarded is the
                    // separate victory points value.
                    N_player_progress_data.Player_Progress_Data.get_active().add_combat_ability_points(Combat_Path.GS().get_ability_points_for_victory());
                    N_combat_path.Objective_Controller.GS().unlock_hard_objective();

                    Combat_Path_UI.GS().set_victory_ui_enabled(true);
                    m_victory_screen_enabled = true;

                    Sound_Manager.GS().start_combat_end_music(true);

                    // Stores the main, bonus and hard satisfied flags under this combat path's id.
                    N_player_progress_data.Player_Progress_Data.get_active().set_cp_objective_data
                        (Combat_Path.GS().get_id()
                        , N_combat_path.Objective_Controller.GS().is_main_objective_satisfied()
                        , N_combat_path.Objective_Controller.GS().is_bonus_objective_satisfied()
                        , N_combat_path.Objective_Controller.GS().is_hard_objective_satisfied());

                    // Each of the three newly-satisfied checks sends its own analytics event, so
                    // between zero and three events fire.
                    if (N_combat_path.Objective_Controller.GS().is_main_objective_newly_satisfied())
                        Game_Analytics.earned_objective(Combat_Path.GS().get_id(), N_player_progress_data.Player_Progress_Data.E_Objective_Type.EOT_Main);

                    if (N_combat_path.Objective_Controller.GS().is_bonus_objective_newly_satisfied())
                        Game_Analytics.earned_objective(Combat_Path.GS().get_id(), N_player_progress_data.Player_Progress_Data.E_Objective_Type.EOT_Bonus);

                    if (N_combat_path.Objective_Controller.GS().is_hard_objective_newly_satisfied())
                        Game_Analytics.earned_objective(Combat_Path.GS().get_id(), N_player_progress_data.Player_Progress_Data.E_Objective_Type.EOT_Hard);

                    // The save runs after the points and objective data have been written above.
                    Game_Storage.save_playthrough_details(Profile.GS().get_active_profile_name(), true);
                }
            }
            else
                Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.BATTLE_MENU_FINISHED_CLOSING), null);
        }

        /// <summary>
        /// Returns true for the four events listed and false for any other event.
        /// </summary>
        public override bool on_event(State_Machine_Event sm_event, object args = null)
        {
            bool handled = false;

            switch ((E_Game_State_Event_Type)sm_event.type())
            {
            case E_Game_State_Event_Type.OPEN_CUSTOMIZATION_UI_FROM_VICTORY_MENU:
                Combat_Path_UI.GS().show_customization_ui();
                handled = true;
                break;
            case E_Game_State_Event_Type.EXIT_CUSTOMIZATION_UI:
                Combat_Path_UI.GS().customization_ui_closed();
                handled = true;
                break;
            case E_Game_State_Event_Type.RESTART_ENTIRE_CP:
                Game_State_Machine.GS().restart_entire_combat_path();
                handled = true;
                break;
            case E_Game_State_Event_Type.EXIT_VICTORY_SCREEN:
                // This only hides the UI. It does not fire the finished-closing event.
                Combat_Path_UI.GS().set_victory_ui_enabled(false);
                handled = true;
                break;
            default:
                break;
            }

            return handled;
        }

        public override void on_exit()
        {
            // Both flags are reset here, so entering the state again re-evaluates the points and
            // can show the screen again.
            Combat_Path_UI.GS().set_victory_ui_enabled(false);
            m_victory_screen_enabled = false;
            m_should_show_victory_screen = false;
        }
    } // State_Combat_Path_Victory_Menu

    public class State_Combat_Path_Victory : State
    {
        string m_combat_path_id;
        string m_next_level_id;
        bool m_outro_has_started;

        public State_Combat_Path_Victory(State_Machine sm) : base(sm) { }

        protected override void on_enter(object args)
        {
            // args must be a string[] with at least two elements. A null or non-array value makes
            // the "as" cast yield null, and indexing it then throws.
            m_combat_path_id = (args as string[])[0];
            m_next_level_id = (args as string[])[1];

            N_player_progress_data.Player_Progress_Data.get_active().save_temporary_objective_buffers();

            // Cleared on entry so that the update below cannot load the next level before the
            // outro event arrives.
            m_outro_has_started = false;

        }

        protected override void start()
        {
            // Control passes straight to the menu state with no arguments.
            m_state_machine.go_to_state(typeof(State_Combat_Path_Victory_Menu), null);
        }

        public override void update()
        {
            // All four conditions must hold in the same update before the next level loads.
            if (m_outro_has_started && !Prototype_GUI.GS().is_dialogue_active() && !Tutorial_System.GS().is_slide_open() && !Sequence_Controller.GS().has_active_sequence())
            {
                // Move to next level in CP list.
                Game_State_Machine.GS().load_level(m_next_level_id, E_Load_Type.ELT_NORMAL_PROGRESS_LOAD, null);
            }
        }

        public override bool on_event(State_Machine_Event sm_event, object args = null)
        {
            bool handled = false;
            switch ((E_Game_State_Event_Type)sm_event.type())
            {
                case E_Game_State_Event_Type.BATTLE_MENU_FINISHED_CLOSING:
                {
                // Play cinematic.
                m_outro_has_started = true;
                // The flag above is set before this lookup, so the level load can begin once the
                // outro is under way.
                WellFired.USSequencer outro_sequence = Combat_Path.GS().get_outro_sequence();
                // When there is no outro, the music stops and the dialogue is finished here. The
                // code then still falls through to the cinematic state with a null
                // sequence_prefab.
                if (outro_sequence == null)
                {
                    UnityEngine.Debug.LogWarning("No outro cinematic, you should probably slot in one of the defaults.");
                    Sound_Manager.GS().stop_music();
                    Dialogue_System.finish_combat_path_dialogue(m_combat_path_id);
                }

                Cinematic_Info outro_cinematic_info = new Cinematic_Info();
                outro_cinematic_info.sequence_prefab = outro_sequence;

                m_state_machine.go_to_state(typeof(State_Combat_Path_Cinematic_Outro), outro_cinematic_info);
                handled = true;
                

            } break;
            default: break;
            } // switch event

            return handled;
        }

        public override void on_exit()
        {
            // Clearing the ids and the flag here stops stale values from carrying into a later
            // entry.
            m_combat_path_id = null;
            m_next_level_id = null;
            m_outro_has_started = false;
        }

    } // State_Combat_Path_Victory

    public class State_Return_To_Title_Screen : State
    {
        public State_Return_To_Title_Screen(State_Machine sm) : base(sm) { }

        protected override void start()
        {
            // LoadScene with no mode replaces the open scenes. Objects marked DontDestroyOnLoad,
            // such as the intro helper, remain.
            UnityEngine.SceneManagement.SceneManager.LoadScene("intro");
        }
    } // State_Return_To_Title_Screen

} // namespace
