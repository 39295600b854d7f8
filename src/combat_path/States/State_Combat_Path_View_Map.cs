/*
 * Pre-battle map view. The camera stops spinning and switches to map mode, and combat input is
 * enabled so screen drags move the camera. Tile and actor selections are consumed with no effect,
 * and the exit event returns to the objectives display. The exit map button appears only after the
 * battle menu finishes closing and is hidden again on exit.
 */
using N_application;
using N_combat_path;
using UnityEngine;

namespace N_game
{
    public class State_Combat_Path_View_Map : State
    {
        public State_Combat_Path_View_Map(State_Machine sm)
        : base(sm)
        {
        }

        protected override void on_enter(object args)
        {
            Combat_Path.GS().get_combat_camera().set_spin(false);
            Combat_Path.GS().get_combat_camera().set_mode(Combat_Camera.E_Camera_Mode.ECM_View_Map);

            Combat_Path_Control_System.GS().set_enabled(true);
        }

        public override bool on_event(State_Machine_Event sm_event, object args = null)
        {
            bool event_consumed = false;

            switch(sm_event.type())
            {
                // Consumed with no action, so selecting a tile or an actor does nothing while
                // viewing the map.
                case (int)E_Game_State_Event_Type.SELECT_TILE:
                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.SELECT_ACTOR:
                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.SCREEN_DRAG:
                    // The drag delta arrives boxed as a Vector2; any other type makes this cast
                    // throw.
                    Vector2 delta = (Vector2)(args);
                    Combat_Path.GS().get_combat_camera().try_screen_drag(delta);
                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.EXIT_VIEW_MAP:
                    m_state_machine.go_to_state(typeof(State_Combat_Path_Display_Objectives));
                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.BATTLE_MENU_FINISHED_CLOSING:
                    Combat_Path_UI.GS().display_exit_view_map_button();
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
            Combat_Path_UI.GS().hide_exit_view_map_button();
        }
    }
}
