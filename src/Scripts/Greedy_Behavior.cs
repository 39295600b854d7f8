/*
 * Moves toward and attacks the nearest reachable actor outside the enemy_npc team, using the
 * ability at index 1 of the actor's list. For each such living actor, it finds the free attack
 * spots around it, searches from them back to the actor with inverted movement, and keeps the path
 * with the fewest tiles. It then moves up to move_speed steps along that path and sets the ability
 * target when the path is short enough to attack this turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace N_combat_path
{
	public class Greedy_Behavior : Ai_Behavior
    {
		public override IEnumerator process()
		{
            //Get target we want to attack closest to
            List<Actor> actors = Combat_Path.GS().get_actor_list();
            Effect_Control_Wrapper movement_wrapper = m_actor.get_movement_ability_info().get_ability(m_actor);
            Movement_Package.Travel_Params movement_params = movement_wrapper.get_targeting_params();
            Movement_Package.Travel_Params inverted_movement_params = movement_params.get_inverse();

            // Fixed index 1, so every actor using this behavior needs at least two abilities.
            m_ability_info = m_actor.get_abilities()[1];
            Effect_Control_Wrapper attack_ability = m_ability_info.get_ability(m_actor);

            Path shortest_path = null;
            Actor actor_to_target = null;

            foreach (Actor target_actor in actors)
            {
                if (target_actor.get_team() != E_team.enemy_npc && target_actor.is_alive())
                {
                    List<Game_Position> start_positions = get_positions_in_single_target_attack_range(m_actor, target_actor, attack_ability.get_targeting_params());
                    if (0 == start_positions.Count)
                    {
                        // No valid attack spots.
                        continue;
                    }

                    Pathfind_Query query = new Pathfind_Query(m_actor, inverted_movement_params);
                    Path new_path = Pathfind.GS().a_star_search(start_positions, m_actor.get_position(), query);
                    if (null == new_path)
                    {
                        // Cannot reach target.
                        continue;
                    }

                    // On a tie, the earlier actor is kept, since only a strictly shorter path
                    // replaces it.
                    if (shortest_path == null)
                    {
                        shortest_path = new_path;
                        actor_to_target = target_actor;
                    }
                    else if (new_path.m_positions.Count < shortest_path.m_positions.Count)
                    {
                        shortest_path = new_path;
                        actor_to_target = target_actor;
                    }
                    yield return null;
                }
            }

            // With no target, the move and ability targets are left unchanged.
            if (null == shortest_path)
            {
                // No valid target.
                yield break;
            }

            bool can_attack = false;
            // When the path is longer than one turn's reach, e.g. 8 tiles with move_speed 3, it
            // picks index 4, three entries before the last, and does not attack this turn.
            if (shortest_path.m_positions.Count > movement_params.move_speed + 1)
            {
                m_target_move_position = shortest_path.m_positions[shortest_path.m_positions.Count - movement_params.move_speed - 1]; //-1 is to get an ability attack position
            }
            else if (shortest_path.m_positions.Count > 1)
            {
                // Within reach: moves straight to index 0, the attack spot, and attacks.
                m_target_move_position = shortest_path.m_positions[0];
                can_attack = true;
            }
            else
            {
                // A single-tile path means no move is chosen here; the move target is left
                // unchanged while the attack is still set.
                can_attack = true;
                if (m_actor.get_position() != shortest_path.m_positions[0])
                {
                }
            }

            if (can_attack)
            {
                m_target_ability_position = actor_to_target.get_position();
            }
		}
	}
}
