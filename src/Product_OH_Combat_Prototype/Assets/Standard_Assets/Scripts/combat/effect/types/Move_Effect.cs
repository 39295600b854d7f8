/*
 * Walks the source actor along an A* path to the effect tile, built with the travel parameters of
 * the actor's own movement ability. The static get_movement_effect_timeline turns any path into a
 * timeline for any actor, and Move_Target_Effect shares it. It adds one move clip, then for each
 * tile a dependency, a position clip, a position event and any entry-triggered gadget timelines.
 * The actor's position is stepped along the path while this happens and restored at the end. The
 * overrides tell callers that only the source actor moves, ending on the target tile with a facing
 * taken from a freshly searched path.
 */
using UnityEngine;
using System.Collections.Generic;
using N_application;

namespace N_combat_path
{
    [AddComponentMenu("Game/Effects/Move Effect")]
    public class Move_Effect : Effect
    {
        //- Properties
        public override Timeline get_effect_timeline(Actor  source_actor, 
                                                     Game_Position ability_target_position,
                                                     Game_Position effect_position,
                                                     ref Actor_Position_Sequence position_sequence,
                                                     ref Timeline_Dependency_List dependencies)
        {
            Movement_Package.Travel_Params travel_params = source_actor.get_movement_ability_info().get_ability(source_actor).get_targeting_params();
            Pathfind_Query query = new Pathfind_Query(source_actor, travel_params);

            Path movement_path = Pathfind.GS().a_star_search(source_actor.get_position(), effect_position, query);

            return get_movement_effect_timeline(movement_path, source_actor, ability_target_position, effect_position, ref position_sequence, ref dependencies);
        }

        public static Timeline get_movement_effect_timeline(Path movement_path,
                                                     Actor  movement_actor, 
                                                     Game_Position ability_target_position,
                                                     Game_Position effect_position,
                                                     ref Actor_Position_Sequence position_sequence,
                                                     ref Timeline_Dependency_List dependencies)
        {
            Timeline t = new Timeline();

            // Saved so the actor can be put back once every tile has been stepped through.
            Game_Position movement_actor_position = movement_actor.get_position();
            dependencies.add_specific_actor_dependency(0, movement_actor, movement_actor_position);

            Move_Actor_Model_Clip move_clip = new Move_Actor_Model_Clip(movement_actor, movement_path, true, Move_Actor_Model_Clip.E_Move_Type.EMT_Normal_Movement);
            t.add_clip(0, move_clip);
            // The loop starts at 1 because index 0 is the starting tile: for the path [A, B, C] it
            // handles B, then C. A path with a single position adds only the move clip and the
            // start dependency.
            for(int movement_index = 1; movement_index < movement_path.m_positions.Count; ++movement_index)
            {
                Game_Position previous_tile = movement_path.m_positions[movement_index - 1];
                Game_Position current_tile = movement_path.m_positions[movement_index];
                // Arrival times come from the move clip, so each tile's dependency, position clip,
                // event and gadgets line up with the animation.
                int arrival_time = move_clip.get_time_at_tile(current_tile);

                dependencies.add_empty_or_ally_dependency(arrival_time, current_tile);

                // The flag is true only for the last tile, C in the example above.
                t.add_clip(arrival_time, new Set_Position_Clip(movement_actor, current_tile, movement_index == movement_path.m_positions.Count - 1));
                position_sequence.add_event(arrival_time, movement_actor, previous_tile, current_tile);
                // Stepping the actor forward lets the gadget timelines built for this tile see it
                // standing there.
                movement_actor.set_position(current_tile);

                List<Gadget> gadgets = Combat_Path.GS().get_gadget_controller().get_gadgets_for_position(current_tile);
                if (gadgets != null && gadgets.Count > 0)
                {
                    foreach (Gadget gadget in gadgets)
                    {
                        if (gadget.is_triggered_on_entry())
                        {
                            t.add_timeline(arrival_time, gadget.get_effect_timeline());
                        }
                    }
                }
            }

            // Restoring the position means building the timeline leaves no lasting position change
            // for the caller.
            movement_actor.set_position(movement_actor_position);
            return t;
        }

        public override bool modifies_actor_position(Actor source_actor, Game_Position effect_position)
        {
            return true;
        }

        public override bool modifies_actor_facing(Actor source_actor, Game_Position effect_position)
        {
            return true;
        }

        public override List<Actor> get_affected_actors(Actor source_actor, Game_Position target_position, Game_Position effect_position)
        {
            List<Actor> affected_actors = new List<Actor>(1);
            affected_actors.Add(source_actor);
            return affected_actors;
        }

        public override Game_Position get_result_position_for_actor(Actor actor, Actor source_actor, Game_Position target_position)
        {
            if (actor == source_actor)
            {
                return target_position;
            }
            return(base.get_result_position_for_actor(actor, source_actor, target_position));
        }

        public override E_Direction get_result_facing_for_actor(Actor actor, 
                                                                Actor source_actor, 
                                                                Game_Position source_position, 
                                                                Game_Position target_position)
        {
            if(actor == source_actor)
            {
                // The path is searched again from source_position, which can differ from the
                // actor's current tile, using the same travel parameters as the move itself.
                Movement_Package.Travel_Params travel_params = source_actor.get_movement_ability_info().get_ability(source_actor).get_targeting_params();
                Pathfind_Query query = new Pathfind_Query(source_actor, travel_params);

                Path movement_path = Pathfind.GS().a_star_search(source_position, target_position, query);

                // If no path is found, the base facing is returned.
                if (movement_path != null)
                {
                    return Base_Level.compute_expected_facing(movement_path, actor.get_facing());
                }
            }

            return(base.get_result_facing_for_actor(actor, source_actor, source_position, target_position));
        }
    }
}
