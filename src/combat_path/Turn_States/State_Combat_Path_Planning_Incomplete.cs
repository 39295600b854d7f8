/*
 * Idle planning state between actor plans. Entering it clears the primary and secondary selection
 * and enables actor tile collisions but not active tile collisions. A tile, actor or portrait
 * click resolves to an actor, and a player actor whose plan is not finalized opens Describe_Action
 * for that actor. The state also cancels a single actor's plan or confirms the whole plan for
 * execution.
 */
using N_application;
using N_combat_path;
using UnityEngine;

namespace N_game
{
    public class State_Combat_Path_Planning_Incomplete : State
    {
        public State_Combat_Path_Planning_Incomplete(State_Machine sm)
        : base(sm)
        {
        }

        protected override void on_enter(object args)
        {
            Combat_Path.GS().select_actor((Actor)(null));
            Combat_Path.GS().select_secondary_actor(null);

            Tile_Cap_Controller.GS().enable_active_tile_collisions(false);
            Tile_Cap_Controller.GS().enable_actor_tile_collisions(true);
        }

        public override bool on_event(State_Machine_Event sm_event, object args = null)
        {
            bool event_consumed = false;

            Game_Position selected_tile = Game_Position.INVALID;
            Actor selected_actor = null;

            switch (sm_event.type())
            {
                case (int)E_Game_State_Event_Type.SELECT_TILE:
                    {
                        selected_tile = (Game_Position)args;
                        // A tile resolves to its inhabitant. An empty tile gives null and is then
                        // ignored.
                        selected_actor = Base_Level.GS().get_inhabitant(selected_tile);
                        break;
                    }

                case (int)E_Game_State_Event_Type.SELECT_ACTOR:
                    {
                        selected_actor = (args as Actor);
                        break;
                    }

                case (int)E_Game_State_Event_Type.SELECT_ACTOR_PORTRAIT:
                    {
                        selected_actor = (args as Actor);
                        break;
                    }

                case (int)E_Game_State_Event_Type.CANCEL_PARTIAL_PLAN:
                    {
                        Actor canceled_actor = (args as Actor);
                        // Stays in this state, clearing that actor's plan in both Combat_Path and
                        // the UI.
                        Combat_Path.GS().cancel_fate_for_specific_actor(canceled_actor);
                        Combat_Path_UI.GS().cancel_actor_plan(canceled_actor);
                        event_consumed = true;
                        break;
                    }

                case (int)E_Game_State_Event_Type.CONFIRM_ENTIRE_PLAN:
                    {
                        m_state_machine.go_to_state(typeof(State_Combat_Path_Pre_Player_Execution));
                        event_consumed = true;
                        break;
                    }
            }

            // Any player actor consumes the click, but a finalized one is not opened for editing.
            // Enemy or neutral actors leave the event unconsumed.
            if(selected_actor != null && selected_actor.get_team() == E_team.player)
            {
                if (!Combat_Path.GS().get_fate().is_finalized_for_actor(selected_actor))
                {
                    m_state_machine.go_to_state(typeof(State_Combat_Path_Planning_Describe_Action), selected_actor);
                }

                event_consumed = true;
            }

            return event_consumed;
        }
    }
}
