/*
 * Game state in which the player builds the plan for one player actor. It tracks a source actor, a
 * hovered ability, a selected ability and a target tile, and mirrors each change into Combat_Path
 * and the action detail panel. Tile and actor clicks are tried in a fixed order: first as an
 * ability target, then as a move destination (tiles only), then as a switch to another player
 * actor whose plan is not finalized. Confirming passes actor, ability and target to the confirmed
 * state, while the cancel events set m_is_cancelled so that on_exit undoes the pending plan.
 */
using N_application;
using N_combat_path;
using UnityEngine;

namespace N_game
{
    public class State_Combat_Path_Planning_Describe_Action : State
    {
        /// <summary>
        /// Set only through select_source_actor, which also clears the selected ability and the
        /// target tile.
        /// </summary>
        private Actor                      m_source_actor;
        
        /// <summary>
        /// Ability previewed in the detail panel. Hover events change it only while no ability is
        /// selected.
        /// </summary>
        private Ability_Info                 m_hovered_ability;
        private Ability_Info                 m_selected_ability;
        /// <summary>
        /// INVALID until a target is picked, and reset whenever the ability or the source actor
        /// changes.
        /// </summary>
        private Game_Position                m_target_tile;

        /// <summary>
        /// Set only by the two cancel events. Confirming or going to execution leaves it false, so
        /// on_exit keeps the plan.
        /// </summary>
        private bool                        m_is_cancelled;

        public State_Combat_Path_Planning_Describe_Action(State_Machine sm)
        : base(sm)
        {
        
        }

        protected override void on_enter(object args)
        {
            // select_source_actor runs before the fields below are reset. It already clears the
            // selected ability and target, and the hovered ability is cleared right after.
            select_source_actor(args as Actor);

            // Both kinds of tile collision stay on only while this state is active; on_exit turns
            // them off again.
            Tile_Cap_Controller.GS().enable_active_tile_collisions(true);
            Tile_Cap_Controller.GS().enable_actor_tile_collisions(true);
            
            m_is_cancelled = false;

            m_hovered_ability = null;
            m_selected_ability = null;
            m_target_tile = Game_Position.INVALID;
        }

        /// <summary>
        /// Event types that carry a tile or an actor only record it inside the switch, and the
        /// shared code after the switch decides what the click means. Event types not listed pass
        /// through unconsumed.
        /// </summary>
        public override bool on_event(State_Machine_Event sm_event, object args = null)
        {
            bool event_consumed = false;

            Game_Position selected_tile = Game_Position.INVALID;
            Actor selected_actor = null;
            Ability_Info selected_ability = null;
            bool is_actor_portrait_selected = false;

            switch (sm_event.type())
            {
                case (int)E_Game_State_Event_Type.SELECT_TILE:
                    selected_tile = (Game_Position)args;
                    break;

                case (int)E_Game_State_Event_Type.SELECT_ACTOR:
                    selected_actor = (args as Actor);
                    break;

                case (int)E_Game_State_Event_Type.SELECT_ACTOR_PORTRAIT:
                    selected_actor = (args as Actor);
                    is_actor_portrait_selected = true;
                    break;

                case (int)E_Game_State_Event_Type.SELECT_ACTION_ABILITY:
                    selected_ability = (args as Ability_Info);

                    // Clicking the selected ability again deselects it, so the ability button
                    // works as a toggle.
                    if(selected_ability == m_selected_ability)
                    {
                        select_ability(null);
                    }
                    else
                    {
                        select_ability(selected_ability);
                    }

                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.HOVER_ACTION_ABILITY:
                    // The event is consumed even when ignored, so a selected ability's preview
                    // cannot be replaced by hovering other abilities.
                    if(m_selected_ability == null)
                    {
                        hover_ability(args as Ability_Info);
                    }
                    
                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.CANCEL_ACTION_DETAIL:
                    // Both cancel paths set m_is_cancelled before leaving, so on_exit undoes the
                    // selections and clears the source actor.
                    m_is_cancelled = true;
                    m_state_machine.go_to_state(typeof(State_Combat_Path_Planning_Incomplete));
                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.CANCEL_PARTIAL_PLAN:
                    Actor canceled_actor = (args as Actor);
                    // The actor named in the event may differ from m_source_actor. Its plan is
                    // dropped in both Combat_Path and the UI before leaving as a plain cancel
                    // does.
                    Combat_Path.GS().cancel_fate_for_specific_actor(canceled_actor);
                    Combat_Path_UI.GS().cancel_actor_plan(canceled_actor);
                    m_is_cancelled = true;
                    m_state_machine.go_to_state(typeof(State_Combat_Path_Planning_Incomplete));
                    event_consumed = true;
                    break;
                    
                case (int)E_Game_State_Event_Type.CONFIRM_ENTIRE_PLAN:
                    // Leaves without setting m_is_cancelled, so this actor's plan in progress is
                    // kept for execution.
                    m_state_machine.go_to_state(typeof(State_Combat_Path_Pre_Player_Execution));
                    event_consumed = true;
                    break;

                case (int)E_Game_State_Event_Type.CONFIRM:
                    {
                        // The target actor is looked up from m_target_tile at confirm time rather
                        // than stored when the tile was picked. m_selected_ability may still be
                        // null here.
                        finalized_action_data action_data = new finalized_action_data(m_source_actor,
                                                                                       m_selected_ability,
                                                                                       Base_Level.GS().get_inhabitant(m_target_tile));
                        m_state_machine.go_to_state(typeof(State_Combat_Path_Planning_Action_Confirmed), action_data);
                        event_consumed = true;
                        break;
                    }
            }

            // Each later step runs only if the earlier ones did not consume the event. For
            // example, with an ability selected, a tile that Combat_Path rejects as a target can
            // still become the move destination.
            if (selected_tile != Game_Position.INVALID)
            {
                if (m_selected_ability != null)
                {
                    bool is_successful_target_selected = Combat_Path.GS().select_ability_target(selected_tile);

                    if (is_successful_target_selected)
                    {
                        select_target_tile(selected_tile);
                        event_consumed = true;
                    }
                }

                if (!event_consumed)
                {
                    bool is_successful_move_selected = Combat_Path.GS().select_move_target(selected_tile);

                    if (is_successful_move_selected)
                    {
                        // A self-position ability targets wherever the actor will stand, so a
                        // successful move also sets the target to the new tile. Any other ability
                        // has its target reset to INVALID after a move.
                        if (m_selected_ability != null && m_selected_ability.get_ability(m_source_actor).get_target_selection_type() == E_Target_Selection_Type.ETST_Auto_Select_Self_Position)
                        {
                            select_target_tile(selected_tile);
                        }
                        else
                        {
                            select_target_tile(Game_Position.INVALID);
                        }

                        Combat_Path.GS().get_combat_camera().set_focus_on_position(Base_Level.GS().get_world_position(selected_tile), true, false);
                        
                        event_consumed = true;
                    }
                }

                if (!event_consumed)
                {
                    Actor inhabiting_actor = Base_Level.GS().get_inhabitant(selected_tile);

                    // Clicking the source actor's own tile is consumed and has no effect.
                    if(inhabiting_actor == m_source_actor)
                    {
                        event_consumed = true;
                    }

                    // Switching is allowed only to a player actor whose plan is not finalized.
                    // undo_selections cancels the current actor's pending plan before the new
                    // actor becomes the source.
                    if(!event_consumed && inhabiting_actor != null && inhabiting_actor.get_team() == E_team.player && !Combat_Path.GS().get_fate().is_finalized_for_actor(inhabiting_actor))
                    {
                        undo_selections();
                        select_source_actor(inhabiting_actor);
                        event_consumed = true;
                    }
                }
            }
            else if (selected_actor != null)
            {
                // Actor clicks on the field first try ability targeting at that actor's position.
                // Portrait clicks skip this step and can only switch actors.
                if (m_selected_ability != null && !is_actor_portrait_selected)
                {
                    Game_Position selected_actor_position = selected_actor.get_position();
                    bool is_successful_target_selected = Combat_Path.GS().select_ability_target(selected_actor_position);

                    if (is_successful_target_selected)
                    {
                        select_target_tile(selected_actor_position);
                        event_consumed = true;
                    }
                }

                if (!event_consumed)
                {
                    if (selected_actor == m_source_actor)
                    {
                        event_consumed = true;
                    }

                    // Uses the same switching rule as tile clicks. An enemy, or a player actor
                    // whose plan is finalized, leaves the event unconsumed.
                    if (!event_consumed && selected_actor.get_team() == E_team.player && !Combat_Path.GS().get_fate().is_finalized_for_actor(selected_actor))
                    {
                        undo_selections();
                        select_source_actor(selected_actor);
                        event_consumed = true;
                    }
                }
            }

            return event_consumed;
        }

        public override void on_exit()
        {
            // Only a cancelled exit clears the plan and the source actor. The highlight, the
            // action detail panel and the collisions are reset on every exit.
            if (m_is_cancelled)
            {
                undo_selections();
                select_source_actor(null);
            }

            Combat_Path_UI.GS().highlight_actor(null);
            Combat_Fate.fate_step invalid_step = Combat_Fate.fate_step.INVALID;
            Combat_Path_UI.GS().show_action_detail(ref invalid_step, null);

            Tile_Cap_Controller.GS().enable_active_tile_collisions(false);
            Tile_Cap_Controller.GS().enable_actor_tile_collisions(false);
        }

        private void undo_selections()
        {
            // Cancels the fate of whichever actor Combat_Path has selected. select_source_actor
            // keeps that actor equal to m_source_actor.
            Combat_Path.GS().cancel_fate_for_selected_actor();
        }

        /// <summary>
        /// Single place where the edited actor changes. It clears the ability and target, updates
        /// Combat_Path and the highlight, and then either shows the actor's existing fate step and
        /// focuses the camera on it, or shows an INVALID step when the actor is null.
        /// </summary>
        private void select_source_actor(Actor source_actor)
        {
            m_source_actor = source_actor;
            
            m_selected_ability = null;
            m_target_tile = Game_Position.INVALID;

            Combat_Path.GS().select_actor(m_source_actor);

            Combat_Path_UI.GS().highlight_actor(m_source_actor);

            if (m_source_actor != null)
            {
                Combat_Fate.fate_step existing_plan_for_actor = Combat_Path.GS().get_fate().get_step_for_actor(m_source_actor);
                Combat_Path_UI.GS().show_action_detail(ref existing_plan_for_actor, null);

                Combat_Path.GS().get_combat_camera().set_focus_on_actor(m_source_actor, true);
            }
            else
            {
                // show_action_detail takes its step by ref, so a local holds the INVALID step.
                Combat_Fate.fate_step invalid_stepA = Combat_Fate.fate_step.INVALID;
                Combat_Path_UI.GS().show_action_detail(ref invalid_stepA, null);
            }
        }

        private void hover_ability(Ability_Info ability)
        {
            m_hovered_ability = ability;
            
            reflect_ability_selection(m_hovered_ability, m_selected_ability);
        }

        /// <summary>
        /// On deselection (null), the former selection becomes the hovered ability, so
        /// reflect_ability_selection applies it again as a preview. On selection, any hover preview
        /// is dropped.
        /// </summary>
        private void select_ability(Ability_Info ability)
        {
            if(ability == null)
            {
                Combat_Path.GS().select_ability((Ability_Info)(null));
                m_hovered_ability = m_selected_ability;
            }
            else
            {
                m_hovered_ability = null;
            }

            m_selected_ability = ability;
            m_target_tile = Game_Position.INVALID;

            reflect_ability_selection(m_hovered_ability, m_selected_ability);
        }

        /// <summary>
        /// Combat_Path receives the selected ability if there is one, otherwise the hovered one;
        /// for example, with A selected and B hovered, A is applied. The detail panel receives the
        /// actor's current fate step together with the hovered ability.
        /// </summary>
        private void reflect_ability_selection(Ability_Info hovered_ability, Ability_Info selected_ability)
        {
            Combat_Path.GS().select_ability((selected_ability != null) ? selected_ability : hovered_ability);

            Combat_Fate.fate_step existing_plan_for_actor = Combat_Path.GS().get_fate().get_step_for_actor(m_source_actor);
            Combat_Path_UI.GS().show_action_detail(ref existing_plan_for_actor, hovered_ability);

            // A self-position ability needs no target pick, so its target is set to the actor's
            // current tile at once.
            if(selected_ability != null && selected_ability.get_ability(m_source_actor).get_target_selection_type() == E_Target_Selection_Type.ETST_Auto_Select_Self_Position)
            {
                select_target_tile(m_source_actor.get_position());
            }
        }

        /// <summary>
        /// Records the target and passes it to Combat_Path without checking the result, then
        /// refreshes the panel from the actor's updated fate step.
        /// </summary>
        private void select_target_tile(Game_Position target_tile)
        {
            m_target_tile = target_tile;

            Combat_Path.GS().select_ability_target(target_tile);

            Combat_Fate.fate_step existing_plan_for_actor = Combat_Path.GS().get_fate().get_step_for_actor(m_source_actor);
            Combat_Path_UI.GS().show_action_detail(ref existing_plan_for_actor, null);
        }
    }
}
