/*
 * Pre-battle customization state. It shows the customization UI and waits for the exit event,
 * which returns to the objectives display. On exit it notifies the UI and recomputes abilities and
 * buffs in Combat_Path.
 */
using N_application;

namespace N_game
{
    public class State_Combat_Path_Customization : State
    {
        public State_Combat_Path_Customization(State_Machine sm)
        : base(sm)
        {
        }

        protected override void on_enter(object args)
        {
            Combat_Path_UI.GS().show_customization_ui();
        }

        public override bool on_event(State_Machine_Event sm_event, object args = null)
        {
            bool event_consumed = false;
            E_Game_State_Event_Type event_type = (E_Game_State_Event_Type)sm_event.type();
            switch (event_type)
            {
                case E_Game_State_Event_Type.EXIT_CUSTOMIZATION_UI:
                    m_state_machine.go_to_state(typeof(State_Combat_Path_Display_Objectives));
                    event_consumed = true;
                    break;
            }
            return event_consumed;
        }

        public override void on_exit()
        {
            // These run on every exit, not only on the exit event, so abilities and buffs are
            // recomputed however the state is left.
            Combat_Path_UI.GS().customization_ui_closed();

            Combat_Path.GS().recompute_abilities_and_buffs();
        }
    }
}
