/*
 * Shows the enemy turn banner on entry and waits for PRE_ENEMY_TURN_COMPLETE. It then enters the
 * turn intro state with the enemy team as its argument.
 */
using N_application;

namespace N_game
{
    public class State_Combat_Path_Pre_Enemy_Turn : State
    {
        public State_Combat_Path_Pre_Enemy_Turn(State_Machine sm)
        : base(sm)
        {

        }

        protected override void on_enter(object args)
        {
            Combat_Path_UI.GS().display_enemy_turn_banner();
        }

        public override bool on_event(State_Machine_Event sm_event, object args = null)
        {
            bool event_consumed = false;
            
            E_Game_State_Event_Type event_type = (E_Game_State_Event_Type)sm_event.type();
            switch (event_type)
            {
                case E_Game_State_Event_Type.PRE_ENEMY_TURN_COMPLETE:
                    {
                        // The team is passed as a boxed E_team, which the turn intro state reads
                        // back in its on_enter.
                        m_state_machine.go_to_state(typeof(State_Combat_Path_Turn_Intro), E_team.enemy_npc);
                        event_consumed = true;
                        break;
                    }
            }
            return event_consumed;
        }
    }
}
