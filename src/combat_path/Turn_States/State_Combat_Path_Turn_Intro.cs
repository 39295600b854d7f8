/*
 * Starts a team's turn. on_enter stores the team passed as its argument. start sets the camera to
 * its first mode and default zoom and asks Combat_Path to begin that team's turn. When director
 * playback completes, the state moves to player planning or AI planning according to the active
 * team, and on exit it broadcasts the begin-turn event.
 */
using N_application;
using UnityEngine;

namespace N_game
{
    public class State_Combat_Path_Turn_Intro : State
    {
        private E_team m_team_to_activate;

        public State_Combat_Path_Turn_Intro(State_Machine sm)
        : base(sm)
        {
        }

        protected override void on_enter(object args)
        {
            // The boxed argument is read as an int and then converted to E_team.
            m_team_to_activate = (E_team)((int)(args));
        }

        protected override void start()
        {
            Combat_Path.GS().get_combat_camera().set_mode(Combat_Camera.E_Camera_Mode.ECM_FIRST);
            Combat_Path.GS().get_combat_camera().set_default_zoom();
            Combat_Path.GS().begin_next_turn(m_team_to_activate);
        }

        public override bool on_event(State_Machine_Event sm_event, object args = null)
        {
            bool event_consumed = false;

            E_Game_State_Event_Type event_type = (E_Game_State_Event_Type)sm_event.type();
            switch (event_type)
            {
                case E_Game_State_Event_Type.DIRECTOR_PLAYBACK_COMPLETE:
                    {
                        // The branch uses the active team after begin_next_turn, not
                        // m_team_to_activate.
                        if (Combat_Path.GS().get_active_team() == E_team.player)
                        {
                            m_state_machine.go_to_state(typeof(State_Combat_Path_Planning_Incomplete));
                        }
                        else
                        {
                            // NOTE: Need to initialize planning before testing ai
                            m_state_machine.go_to_state(typeof(State_Combat_Path_Planning_Ai));
                        }
                        event_consumed = true;
                        break;
                    }
            }
            return event_consumed;
        }

        public override void on_exit()
        {
            // The begin-turn event takes its team from the first active actor, so the active actor
            // list must not be empty when this state is left.
            E_team active_team = Combat_Path.GS().get_active_actor_list()[0].get_team();
            Event_Listener.event_begin_turn args = new Event_Listener.event_begin_turn(active_team, Combat_Path.GS().get_turn_count());
            Event_System.GS().notify_begin_turn(ref args);
        }
    }
}
