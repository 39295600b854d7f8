/*
 * Short-lived state that commits one actor's confirmed action. On entry it unpacks the
 * finalized_action_data argument, finalizes the selected actor in Combat_Path and starts the ally
 * action UI transition. start then returns straight to the incomplete-planning state.
 */
using N_application;
using N_combat_path;
using UnityEngine;

namespace N_game
{
    public class State_Combat_Path_Planning_Action_Confirmed : State
    {
        public State_Combat_Path_Planning_Action_Confirmed(State_Machine sm)
        : base(sm)
        {
        }

        protected override void on_enter(object args)
        {
            // The argument must be a boxed finalized_action_data; any other value makes this cast
            // throw.
            finalized_action_data confirmed_action_data = (finalized_action_data)(args);

            Combat_Path.GS().finalize_selected_actor();

            Combat_Path_UI.GS().start_ally_action_transition(confirmed_action_data.actor, confirmed_action_data.action, confirmed_action_data.target);
        }

        protected override void start()
        {
            m_state_machine.go_to_state(typeof(State_Combat_Path_Planning_Incomplete));
        }
    }
}
