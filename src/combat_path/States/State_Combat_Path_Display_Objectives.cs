/*
 * Shows the battle objectives before combat and branches to customization, to map view or to the
 * start of the battle. Starting takes two events: START_BATTLE hides the objectives and sets
 * m_is_start_requested, and only the later BATTLE_MENU_FINISHED_CLOSING moves on, to player
 * planning or to the enemy turn intro depending on the starting team.
 */
using N_application;

namespace N_game
{
    public class State_Combat_Path_Display_Objectives : State
    {
        /// <summary>
        /// Reset on every entry. It guards the close event so that a menu closing without a start
        /// request does not start the battle, and tells on_exit whether the objectives are already
        /// hidden.
        /// </summary>
        private bool m_is_start_requested;

        public State_Combat_Path_Display_Objectives(State_Machine sm)
        : base(sm)
        {

        }

        protected override void on_enter(object args)
        {
            m_is_start_requested = false;
            
            Combat_Path.GS().get_combat_camera().set_mode(Combat_Camera.E_Camera_Mode.ECM_Display_Objectives);
            Combat_Path_UI.GS().display_objectives();
        }

        public override bool on_event(State_Machine_Event sm_event, object args = null)
        {
            bool event_consumed = false;

            switch(sm_event.type())
            {
                case (int)E_Game_State_Event_Type.OPEN_CUSTOMIZATION_UI_FROM_BATTLE_START:
                    m_state_machine.go_to_state(typeof(State_Combat_Path_Customization));
                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.VIEW_MAP:
                    m_state_machine.go_to_state(typeof(State_Combat_Path_View_Map));
                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.START_BATTLE:
                    m_is_start_requested = true;
                    Combat_Path_UI.GS().hide_objectives();
                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.BATTLE_MENU_FINISHED_CLOSING:
                    // Without an earlier start request this event is left unconsumed.
                    if (m_is_start_requested)
                    {
                        // The battle start is recorded for analytics only here, after the menu has
                        // finished closing.
                        Game_Analytics.begin_combat_path(Combat_Path.GS().get_id());
                        if (Combat_Path.GS().get_starting_team() == E_team.player)
                        {
                            m_state_machine.go_to_state(typeof(State_Combat_Path_Pre_Planning));
                        }
                        else
                        {
                            m_state_machine.go_to_state(typeof(State_Combat_Path_Pre_Enemy_Turn));
                        }
                        event_consumed = true;
                    }
                    break;

                default:
                    break;
            }

            return event_consumed;
        }

        public override void on_exit()
        {
            // Leaving for customization or the map hides the objectives here. After START_BATTLE
            // they were already hidden, so the call is not repeated.
            if (!m_is_start_requested)
            {
                Combat_Path_UI.GS().hide_objectives();
            }
        }
    }
}
