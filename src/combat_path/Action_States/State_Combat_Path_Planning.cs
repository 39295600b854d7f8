/*
 * Game state for the general planning view. Entering it enables combat input, resets and shows the
 * planning UI, starts planning in Combat_Path, turns on the fate view and focuses the camera on
 * the first active actor. Leaving it undoes each of those steps and clears actor outlines. Tile,
 * actor and portrait picks all go through select_secondary_actor, which toggles a highlighted
 * secondary actor. Other events drag the camera or hand off to the game state machine to restart,
 * open options, return to a social hub or quit.
 */
using N_application;
using N_combat_path;
using N_player_progress_data;
using UnityEngine;

namespace N_game
{
    public class State_Combat_Path_Planning : State
    {
        public State_Combat_Path_Planning(State_Machine sm)
        : base(sm)
        {

        }

        protected override void on_enter(object args)
        {
            Combat_Path_Control_System.GS().set_enabled(true);

            Combat_Path_UI.GS().reset_planning_ui();
            Combat_Path_UI.GS().set_planning_ui_enabled(true);

            Combat_Path.GS().initialize_planning();
            
            Combat_Path.GS().get_fate().set_is_view_enabled(true);

            // Reads element 0 directly, so the active actor list must not be empty when this state
            // is entered.
            Combat_Path.GS().get_combat_camera().set_focus_on_actor(Combat_Path.GS().get_active_actor_list()[0], true);
        }

        /// <summary>
        /// Returns true only for the listed event types. Anything else falls to default and is
        /// reported as unconsumed.
        /// </summary>
        public override bool on_event(State_Machine_Event sm_event, object args = null)
        {
            bool event_consumed = false;

            Game_Position selected_tile = Game_Position.INVALID;
            Actor selected_actor = null;
            switch(sm_event.type())
            {
                case (int)E_Game_State_Event_Type.SELECT_TILE:
                    selected_tile = (Game_Position)args;
                    // A tile with no inhabitant gives a null actor, and a null actor clears the
                    // secondary selection.
                    selected_actor = Base_Level.GS().get_inhabitant(selected_tile);
                    select_secondary_actor(selected_actor);
                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.SELECT_ACTOR:
                    selected_actor = (args as Actor);
                    select_secondary_actor(selected_actor);
                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.SELECT_ACTOR_PORTRAIT:
                    selected_actor = (args as Actor);
                    select_secondary_actor(selected_actor);
                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.SCREEN_DRAG:
                    Vector2 delta = (Vector2)(args);
                    Combat_Path.GS().get_combat_camera().try_screen_drag(delta);
                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.RESTART_CURRENT_CP:
                    Game_State_Machine.GS().restart_current_combat_path();
                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.OPEN_OPTIONS_UI:
                    Combat_Path_UI.GS().show_settings_ui();
                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.TRAVEL_BACK_TO_SH:
                    {
                        // The hub to travel back to is looked up in player progress using the
                        // current combat path id.
                        string most_recent_sh_name = Player_Progress_Data.get_active().get_most_recent_previous_social_hub_for_combat_path_id(Combat_Path.GS().get_id());
                        Game_State_Machine.GS().travel_back_to_social_hub(most_recent_sh_name);
                        event_consumed = true;
                        break;
                    }

                case (int)E_Game_State_Event_Type.QUIT_TO_MAIN_MENU:
                    Game_State_Machine.GS().quit_to_main_menu();
                    event_consumed = true;
                    break;

                default:
                    break;
            }

            return event_consumed;
        }

        public override void on_exit()
        {
            Combat_Path_Control_System.GS().set_enabled(false);
            
            // Passing null clears the secondary selection in both Combat_Path and the UI highlight
            // before the planning UI is hidden.
            select_secondary_actor(null);
            Combat_Path_UI.GS().set_planning_ui_enabled(false);

            Combat_Path.GS().get_fate().set_is_view_enabled(false);

            // Resets outlines on every actor in the full actor list, not only the active ones, so
            // no outline set during planning stays visible.
            foreach(Actor actor in Combat_Path.GS().get_actor_list())
            {
                actor.get_model().reset_outline();
            }
        }

        /// <summary>
        /// Every selection path in this state ends here, so the rules below apply to tiles, actors
        /// and portraits alike.
        /// </summary>
        private void select_secondary_actor(Actor actor)
        {
            // Picking the actor that is already selected deselects it. For example, picking A and
            // then A again leaves nothing selected.
            if(actor == Combat_Path.GS().get_selected_secondary_actor())
            {
                actor = null;
            }

            // A neutral-team actor can never become the secondary selection; picking one clears
            // the selection instead.
            if(actor != null && actor.get_team() == E_team.neutral)
            {
                actor = null;
            }

            Combat_Path.GS().select_secondary_actor(actor);
            Combat_Path_UI.GS().highlight_secondary_actor(actor);
        }
    }
}
