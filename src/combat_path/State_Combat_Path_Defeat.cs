/*
 * Defeat screen state. On entry it reports the failed combat path to analytics, shows the defeat
 * UI and starts the end-of-combat music. On exit it hides the defeat UI.
 */
using N_application;
using N_player_progress_data;

namespace N_game
{
    public class State_Combat_Path_Defeat : State
    {
        public State_Combat_Path_Defeat(State_Machine sm)
        : base(sm)
        {

        }

        protected override void on_enter(object args)
        {
            Game_Analytics.failed_combat_path(Combat_Path.GS().get_id());

            Combat_Path_UI.GS().set_defeat_ui_enabled(true);
            Sound_Manager.GS().start_combat_end_music(false);
        }

        /// <summary>
        /// Only restart and returning to a social hub are handled here; every other event is left
        /// unconsumed.
        /// </summary>
        public override bool on_event(State_Machine_Event sm_event, object args = null)
        {
            bool event_consumed = false;

            switch(sm_event.type())
            {
                case (int)E_Game_State_Event_Type.RESTART_CURRENT_CP:
                    Game_State_Machine.GS().restart_current_combat_path();
                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.TRAVEL_BACK_TO_SH:
                    {
                        // The hub is taken from player progress as the most recent previous social
                        // hub recorded for this combat path id.
                        string most_recent_sh_name = Player_Progress_Data.get_active().get_most_recent_previous_social_hub_for_combat_path_id(Combat_Path.GS().get_id());
                        Game_State_Machine.GS().travel_back_to_social_hub(most_recent_sh_name);
                        event_consumed = true;
                        break;
                    }
            }

            return event_consumed;
        }

        public override void on_exit()
        {
            Combat_Path_UI.GS().set_defeat_ui_enabled(false);
        }
    }
}
