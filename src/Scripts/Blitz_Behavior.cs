/*
 * Picks the best-scoring attack the actor can make after moving. Each recorded attack from each
 * reachable attack tile is scored by summing get_attack_score over the threatening actors it would
 * hit. With no such attack, the actor moves toward threatening enemies instead, and attacks an
 * actor blocking that route when the destination tile can hit it. In every case it ends by setting
 * m_target_move_position, falling back to the actor's own tile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace N_combat_path
{
	public class Blitz_Behavior : Ai_Behavior
    {
        public override IEnumerator process()
        {
            Game_Position best_source_position = Game_Position.INVALID;
            Game_Position best_target_position = Game_Position.INVALID;
            if (m_visitable_attack_positions.Count > 0)
            {
                // Starts below any realistic score, so the first attack that hits a threatening
                // actor is taken.
                float score_to_beat = int.MinValue;

                foreach (Game_Position source_position in m_visitable_attack_positions)
                {
                    List<Attack_Target> attack_targets = m_attack_source_position_attack_target_map[source_position];
                    foreach (Attack_Target attack_target in attack_targets)
                    {
                        bool affected_actor_found = false;
                        float score = 0;
                        // The self-hit bonus is added once per attack, before the per-actor
                        // scores.
                        if (attack_target.is_source_actor_affected)
                        {
                            score += m_selected_ability_option.m_motivation_info.bonus_for_affecting_self;
                        }
                        foreach (Game_Position affected_position in attack_target.affected_positions)
                        {
                            Actor affected_actor = Base_Level.GS().get_inhabitant(affected_position);
                            // Non-threatening actors add nothing, and an attack that hits none of
                            // them is not eligible.
                            if (affected_actor.get_character_definition().get_is_threatening())
                            {
                                affected_actor_found = true;
                                float actor_score = get_attack_score(m_actor, source_position, m_enemy_positions, affected_actor, m_selected_ability_option.m_motivation_info);
                                score += actor_score;
                            }
                        }

                        if (affected_actor_found)
                        {
                            // A higher score wins; on a tie, the source tile nearer the actor's
                            // current tile wins, e.g. of two 5.0 attacks from 4 and 2 tiles away,
                            // the 2-tile one is kept.
                            if (score > score_to_beat)
                            {
                                score_to_beat = score;
                                best_source_position = source_position;
                                best_target_position = attack_target.position;
                            }
                            else if (score == score_to_beat &&
                                     Game_Position.RectilinearDistance(m_actor.get_position(), source_position) < Game_Position.RectilinearDistance(m_actor.get_position(), best_source_position))
                            {
                                best_source_position = source_position;
                                best_target_position = attack_target.position;
                            }
                        }
                    }
                }
            }

            // Stays INVALID only when no eligible attack was found.
            if (best_target_position != Game_Position.INVALID)
            {
                attack_from_position(best_source_position, get_actor_ability(m_selected_ability_option.m_ability_index), best_target_position);
            }
            else
            {

                Actor obstacle_in_path = null;
                // Only threatening enemies pull the actor toward them.
                List<Game_Position> threatening_positions = new List<Game_Position>();
                foreach (Game_Position position in m_enemy_positions)
                {
                    Actor actor = Base_Level.GS().get_inhabitant(position);
                    if (actor.get_character_definition().get_is_threatening())
                    {
                        threatening_positions.Add(position);
                    }
                }
                // Can return INVALID when no path exists; the check at the end handles that case.
                best_source_position = get_position_closest_to_target(threatening_positions, out obstacle_in_path);

                if (obstacle_in_path != null)
                {
                    Game_Position obstacle_position = obstacle_in_path.get_position();
                    // Attacks the obstacle only when a recorded attack from the destination tile
                    // covers its tile, using the first match found.
                    if (m_attack_source_position_attack_target_map.ContainsKey(best_source_position))
                    {
                        List<Attack_Target> viable_obstacle_targets = m_attack_source_position_attack_target_map[best_source_position];
                        bool found = false;
                        foreach (Attack_Target attack_target in viable_obstacle_targets)
                        {
                            foreach (Game_Position affected_position in attack_target.affected_positions)
                            {
                                if (affected_position.Equals(obstacle_position))
                                {
                                    found = true;
                                    attack_from_position(best_source_position, get_actor_ability(m_selected_ability_option.m_ability_index), obstacle_position);
                                    break;
                                }
                            }
                            if (found)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // When no destination was found, the actor stays on its current tile.
            if (Game_Position.INVALID == best_source_position)
            {
                best_source_position = m_actor.get_position();
            }

            m_target_move_position = best_source_position;
            yield return null;
        }
	}
}
