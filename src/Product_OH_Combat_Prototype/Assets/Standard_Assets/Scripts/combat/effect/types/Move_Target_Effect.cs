/*
 * Pulls the actor on the effect tile as close as it can get to the source actor. It uses the
 * target's own movement ability and Move_Effect's shared movement timeline. compute_movement_path
 * floods the tiles the target can reach, then picks the one nearest the source by horizontal
 * distance, with ties going to the shorter path. The position and facing overrides rerun that
 * search for any actor other than the source. Their predictions therefore match the path the
 * timeline uses, as long as the board has not changed in between.
 */
using UnityEngine;
using System.Collections.Generic;
using N_application;

namespace N_combat_path
{
    public class Move_Target_Effect : Effect
    {
        //- Properties
        public override Timeline get_effect_timeline(Actor  source_actor, 
                                                     Game_Position ability_target_position,
                                                     Game_Position effect_position,
                                                     ref Actor_Position_Sequence position_sequence,
                                                     ref Timeline_Dependency_List dependencies)
        {
            Actor target = Base_Level.GS().get_inhabitant(effect_position);
            Path movement_path = compute_movement_path(target, source_actor);

            // A path with one position means the target is already where it would end up, so an
            // empty timeline is returned.
            if (movement_path.m_positions.Count > 1)
            {
                return Move_Effect.get_movement_effect_timeline(movement_path, target, ability_target_position, effect_position, ref position_sequence, ref dependencies);
            }
            return new Timeline();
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
            Actor target = Base_Level.GS().get_inhabitant(effect_position);
            affected_actors.Add(target);
            return affected_actors;
        }

        public override Game_Position get_result_position_for_actor(Actor actor, Actor source_actor, Game_Position target_tile)
        {
            // Any actor other than the source is treated as the one being pulled. The source
            // itself falls back to the base result.
            if (actor != source_actor)
            {
                Path movement_path = compute_movement_path(actor, source_actor);
                return movement_path.get_last_position();
            }

            return(base.get_result_position_for_actor(actor, source_actor, target_tile));
        }

        public override E_Direction get_result_facing_for_actor(Actor actor, 
                                                                Actor source_actor, 
                                                                Game_Position source_tile, 
                                                                Game_Position target_tile)
        {
            if (actor != source_actor)
            {
                Path movement_path = compute_movement_path(actor, source_actor);

                if (movement_path != null)
                {
                    return Base_Level.compute_expected_facing(movement_path, actor.get_facing());
                }
            }

            return(base.get_result_facing_for_actor(actor, source_actor, source_tile, target_tile));
        }

        private Path compute_movement_path(Actor actor, Actor source_actor)
        {
            Movement_Package.Travel_Params travel_params = actor.get_movement_ability_info().get_ability(actor).get_targeting_params();
            Pathfind_Query query = new Pathfind_Query(actor, travel_params);

            // The lookups below take no start tile. They rely on this call having run the search
            // from the actor's tile just before.
            Pathfind.GS().recalculate_paths(actor.get_position(), query);
            List<Game_Position> visitable_positions = Pathfind.GS().get_visitable_positions();

            int best_distance = int.MaxValue;
            Path best_path = null;
            foreach (Game_Position pos in visitable_positions)
            {
                int distance = Base_Level.get_horizontal_distance(pos, source_actor.get_position());
                // For example, tiles P and Q are both 2 from the source, with paths of 3 and 2
                // positions, so Q wins. When the path lengths are equal, the first tile visited is
                // kept.
                if (distance < best_distance)
                {
                    best_path = Pathfind.GS().get_path_to_position(pos);
                    best_distance = distance;
                }
                else if(distance == best_distance)
                {
                    Path new_path = Pathfind.GS().get_path_to_position(pos);
                    if(new_path.m_positions.Count < best_path.m_positions.Count)
                    {
                        best_path = new_path;
                    }
                }
            }

            // If no tile is visitable, the result is a path holding only the actor's own tile,
            // which the timeline treats as no move.
            if(best_path == null)
            {
                best_path = new Path(actor.get_position());
            }

            return best_path;
        }
    }
}
