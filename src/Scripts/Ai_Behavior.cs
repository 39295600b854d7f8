/*
 * Base AI for one actor's turn. reset clears the per-turn lists. The coroutine initialize then
 * picks an ability option, gathers enemy tiles, finds the tiles the actor can reach and records
 * the attacks possible from each, and a subclass's process chooses a move tile and an ability
 * target from that data. The results are read back through get_move_target, get_ability_info and
 * get_ability_target. The order is set_actor, reset, initialize, then process, because each step
 * reads m_actor and initialize appends to the attack-position list and map without clearing them.
 * All searches go through the shared Pathfind singleton, where recalculate_paths has to precede
 * each get_visitable_positions read, and the coroutines yield between chunks so the caller can
 * step them over several frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace N_combat_path
{
    public class Ai_Behavior : MonoBehaviour
    {
        /// <summary>
        /// One candidate ability for the actor; initialize takes the first option in
        /// m_ability_options whose conditions all hold, so array order sets priority.
        /// </summary>
        [System.Serializable]
        protected class Ai_Ability_Option
        {
            /// <summary>
            /// Index into the actor's get_abilities() list, so it has to be valid for every actor
            /// that uses this behavior.
            /// </summary>
            public int m_ability_index;
            public Ai_Ability_Condition[] m_conditions;
            public Ai_Motivation_Info m_motivation_info;
        }

        [System.Serializable]
        protected struct Ai_Ability_Condition
        {
            /// <summary>
            /// ET_None and the sentinel values have no case in initialize's switch, so a condition
            /// of those types never rejects an option.
            /// </summary>
            public enum E_Type
            {
                ET_INVALID = -1,
                ET_None,
                ET_Resources_Available,
                ET_Adjacent_Enemy_Count_GreaterThanEqual,
                ET_COUNT
            };

            public E_Type type;
            /// <summary>
            /// Threshold for ET_Adjacent_Enemy_Count_GreaterThanEqual; e.g. a value of 2 rejects
            /// the option when only one qualifying enemy is adjacent.
            /// </summary>
            public int adjacent_enemy_count;
        }

        /// <summary>
        /// Weights that are summed additively by get_attack_score and Blitz_Behavior; a zero weight
        /// switches its term off and a negative weight acts as a penalty.
        /// </summary>
        [System.Serializable]
        protected struct Ai_Motivation_Info
        {
            /// <summary>
            /// Only one of these three facing weights is added per target, chosen from the attack
            /// direction and the target's facing.
            /// </summary>
            public float attack_from_behind;
            public float attack_from_side;
            public float attack_from_front;
            
            public float weakened_actor_bonus; // Currently, the actor is weakened if it's lost hitpoints.

            /// <summary>
            /// Multiplied by the target's current health, so a negative value favours targets with
            /// little health left.
            /// </summary>
            public float bonus_per_remaining_health;

            /// <summary>
            /// Multiplied by source height minus target height; e.g. attacking from height 3 onto
            /// height 1 with a weight of 0.5 adds 1.
            /// </summary>
            public float bonus_per_unit_height;

            public float bonus_per_unit_distance_to_target;

            /// <summary>
            /// Applied per tile of distance to the nearest enemy, and only when that distance is
            /// below proximity_to_consider_distance_bonus.
            /// </summary>
            public float bonus_per_unit_distance_to_enemy;
            public float proximity_to_consider_distance_bonus;

            /// <summary>
            /// Added once for each matching entry in the target's m_defensive_types.
            /// </summary>
            public float bonus_for_light_defense;
            public float bonus_for_armored_defense;

            public float bonus_for_neutral_team;
            public Character_Definition bonus_character_definition;
            public float bonus_for_character;

            /// <summary>
            /// Added when the attack source tile is the actor's current tile, that is, when the
            /// actor attacks without moving.
            /// </summary>
            public float bonus_for_remaining_stationary;

            public float adjacent_ally_bonus; // Bonus for every adjacent ally, in any direction.

            public float bonus_for_affecting_self; // Additional bonus if the actor will affect themself with an area effect.
        };

        /// <summary>
        /// Set by set_actor; initialize and process both read it.
        /// </summary>
        protected Actor m_actor;
        /// <summary>
        /// Tiles of the enemies considered this turn: only the override target while it is alive,
        /// otherwise every living enemy.
        /// </summary>
        protected List<Game_Position> m_enemy_positions;
        /// <summary>
        /// Tiles the actor can reach with its movement ability, taken from the Pathfind result in
        /// initialize.
        /// </summary>
        protected List<Game_Position> m_visitable_positions;

        /// <summary>
        /// Option chosen by initialize; process reads its ability index and motivation weights.
        /// </summary>
        protected Ai_Ability_Option m_selected_ability_option;

        /// <summary>
        /// Reachable tiles from which at least one enemy can be hit; these are the candidate move
        /// targets for process.
        /// </summary>
        protected List<Game_Position> m_visitable_attack_positions;

        /// <summary>
        /// One possible use of the selected ability: the tile it is aimed at and the enemy tiles it
        /// would hit.
        /// </summary>
        protected class Attack_Target
        {
            public Game_Position position;
            public List<Game_Position> affected_positions;
            public bool is_source_actor_affected;
            /// <summary>
            /// Single-target form, where the aimed tile is the only affected tile.
            /// </summary>
            public Attack_Target(Game_Position target_position)
            {
                position = target_position;
                affected_positions = new List<Game_Position>();
                affected_positions.Add(target_position);
                is_source_actor_affected = false;
            }
            /// <summary>
            /// Area form, which stores the given list itself rather than a copy, so each target
            /// needs its own list.
            /// </summary>
            public Attack_Target(Game_Position target_position, List<Game_Position> affected_positions)
            {
                position = target_position;
                this.affected_positions = affected_positions;
                this.is_source_actor_affected = false;
            }
        }
        /// <summary>
        /// Maps each attack source tile to every attack possible from it; in the single-target
        /// branch it also holds source tiles the actor cannot reach, so use
        /// m_visitable_attack_positions when only reachable tiles matter.
        /// </summary>
        protected Dictionary<Game_Position, List<Attack_Target>> m_attack_source_position_attack_target_map;

        /// <summary>
        /// initialize uses it only while it is alive and not killed; otherwise it falls back to all
        /// enemies.
        /// </summary>
        protected Actor m_target_actor_override; //used to override the default movement target.

        protected Game_Position m_target_move_position; //the chose travel target.

        protected Ability_Info m_ability_info; //the ability to use.
        protected Game_Position m_target_ability_position; //if the ability is targeted, the target location.

        [SerializeField] protected Ai_Ability_Option[] m_ability_options;

        /// <summary>
        /// Reuses the existing collections, empties them and sets the targets to INVALID so the
        /// previous turn's results do not carry over; it has to run before initialize, which
        /// appends to m_visitable_attack_positions and the map without clearing them.
        /// </summary>
        public void reset()
        {
            if (null == m_enemy_positions)
            {
                m_enemy_positions = new List<Game_Position>();
            }
            m_enemy_positions.Clear();

            if (null == m_visitable_positions)
            {
                m_visitable_positions = new List<Game_Position>();
            }
            m_visitable_positions.Clear();

            if (null == m_visitable_attack_positions)
            {
                m_visitable_attack_positions = new List<Game_Position>();
            }
            m_visitable_attack_positions.Clear();

            if (null == m_attack_source_position_attack_target_map)
            {
                m_attack_source_position_attack_target_map = new Dictionary<Game_Position, List<Attack_Target>>();
            }
            m_attack_source_position_attack_target_map.Clear();

            // INVALID makes get_move_target fall back to the actor's current tile.
            m_target_move_position = Game_Position.INVALID;

            m_ability_info = null;
            m_target_ability_position = Game_Position.INVALID;
        }

        /// <summary>
        /// Coroutine that builds the per-turn data process relies on; each yield returns null so
        /// the caller can spread the work over frames.
        /// </summary>
        public IEnumerator initialize()
        {
            Combat_Resource_Package actor_resources = (m_actor.get_combat_resource_package());
            // The first option whose conditions all pass wins, and an option with an empty
            // condition list always passes.
            foreach (Ai_Ability_Option option in m_ability_options)
            {
                bool conditions_satisfied = true;
                foreach (Ai_Ability_Condition condition in option.m_conditions)
                {
                    switch (condition.type)
                    {
                        case Ai_Ability_Condition.E_Type.ET_Resources_Available:
                            // Checks whether the actor's resource package can cover the costs of
                            // this option's ability right now.
                            Combat_Resource[] ability_costs = get_actor_ability(option.m_ability_index).get_ability(m_actor).get_costs();
                            if (!actor_resources.can_pay_resources(ability_costs))
                            {
                                conditions_satisfied = false;
                            }
                            break;
                        case Ai_Ability_Condition.E_Type.ET_Adjacent_Enemy_Count_GreaterThanEqual:
                            Game_Position ai_position = m_actor.get_position();
                            // Gathers the valid neighbours in all four directions into one list.
                            List<Game_Position> adjacent_positions = Base_Level.GS().get_valid_adjacent_positions(ai_position, E_Direction.Up);
                            adjacent_positions.AddRange(Base_Level.GS().get_valid_adjacent_positions(ai_position, E_Direction.Down));
                            adjacent_positions.AddRange(Base_Level.GS().get_valid_adjacent_positions(ai_position, E_Direction.Left));
                            adjacent_positions.AddRange(Base_Level.GS().get_valid_adjacent_positions(ai_position, E_Direction.Right));

                            int adjacent_count = 0;
                            foreach (Game_Position position in adjacent_positions)
                            {
                                Actor adjacent_actor = Base_Level.GS().get_inhabitant(position);
                                // Counts only threatening enemies whose tile's y differs from the
                                // actor's by at most 2; e.g. an enemy at y 5 next to an actor at y
                                // 2 is ignored.
                                if (adjacent_actor != null &&
                                    m_actor.is_enemy(adjacent_actor) &&
                                    adjacent_actor.get_character_definition().get_is_threatening() &&
                                    Mathf.Abs(ai_position.y - position.y) <= 2)
                                {
                                    adjacent_count++;
                                }
                            }
                            if (adjacent_count < condition.adjacent_enemy_count)
                            {
                                conditions_satisfied = false;
                            }
                            break;
                    }
                    // Stops checking this option's remaining conditions once one of them fails.
                    if (false == conditions_satisfied)
                    {
                        break;
                    }
                }
                if (conditions_satisfied)
                {
                    m_selected_ability_option = option;
                    break;
                }
            }

            // An override target that is alive and not killed narrows the enemy list to that
            // single tile.
            if (m_target_actor_override != null && m_target_actor_override.is_alive() && false == m_target_actor_override.is_killed())
            {
                m_enemy_positions = new List<Game_Position>();
                m_enemy_positions.Add(m_target_actor_override.get_position());
            }
            else
            {
                m_enemy_positions = new List<Game_Position>();
                // Otherwise every living enemy in the combat path's actor list counts, threatening
                // or not.
                List<Actor> actors = Combat_Path.GS().get_actor_list();
                foreach (Actor actor in actors)
                {
                    if (m_actor.is_enemy(actor) && actor.is_alive())
                    {
                        m_enemy_positions.Add(actor.get_position());
                    }
                }
            }

            // Movement reach: recalculate_paths fills the shared Pathfind state from the actor's
            // tile, and get_visitable_positions reads it back.
            Movement_Package.Travel_Params movement = m_actor.get_movement_ability_info().get_ability(m_actor).get_targeting_params();
            Pathfind_Query query = new Pathfind_Query(m_actor, movement);

            Pathfind.GS().recalculate_paths(m_actor.get_position(), query);
            m_visitable_positions = Pathfind.GS().get_visitable_positions();

            yield return null;

            // Uses the option selected above, so at least one option has to have passed its
            // conditions.
            Ability_Info attack_ability_info = get_actor_ability(m_selected_ability_option.m_ability_index);
            E_Ability_Type attack_ability_type = attack_ability_info.get_ability(m_actor).get_ability_type();
            Movement_Package.Travel_Params attack_targeting = attack_ability_info.get_ability(m_actor).get_targeting_params();


            // Single-target attacks of Neighbor type are resolved per enemy by inverting the
            // targeting; every other attack is tested from each reachable tile.
            if (E_Movement_Package_Type.EMPT_Neighbor == attack_targeting.type &&
                attack_ability_type != E_Ability_Type.area_target)
            {
                foreach (Game_Position enemy_position in m_enemy_positions)
                {
                    Actor actor = Base_Level.GS().get_inhabitant(enemy_position);
                    // Tiles from which the attack reaches this enemy, excluding tiles that another
                    // actor occupies.
                    List<Game_Position> attack_source_positions = get_positions_in_single_target_attack_range(m_actor, actor, attack_targeting);

                    if (attack_source_positions.Count > 0)
                    {
                        foreach (Game_Position source_position in attack_source_positions)
                        {
                            // Only reachable tiles become candidate move targets, each added once,
                            // while the map records every source tile.
                            if (false == m_visitable_attack_positions.Contains(source_position) && m_visitable_positions.Contains(source_position))
                            {
                                m_visitable_attack_positions.Add(source_position);
                            }
                            if (m_attack_source_position_attack_target_map.ContainsKey(source_position))
                            {
                                List<Attack_Target> attack_target = m_attack_source_position_attack_target_map[source_position];
                                attack_target.Add(new Attack_Target(enemy_position));
                            }
                            else
                            {
                                List<Attack_Target> attack_target = new List<Attack_Target>();
                                attack_target.Add(new Attack_Target(enemy_position));
                                m_attack_source_position_attack_target_map[source_position] = attack_target;
                            }
                        }
                    }

                    // Yields once per enemy.
                    yield return null;
                }
            }
            else
            {
                // For every reachable tile, runs the attack's own targeting from there and checks
                // what each aim tile would hit.
                Pathfind_Query attack_query = new Pathfind_Query(m_actor, attack_targeting);
                // Gives constant-time membership tests inside the nested loops below.
                HashSet<Game_Position> enemy_position_set = new HashSet<Game_Position>(m_enemy_positions);

                foreach (Game_Position visitable_position in m_visitable_positions)
                {
                    // Attack reach from this candidate tile.
                    Pathfind.GS().recalculate_paths(visitable_position, attack_query);
                    List<Game_Position> positions_in_attack_range = Pathfind.GS().get_visitable_positions();

                    bool enemy_in_range = false;
                    foreach (Game_Position attackable_position in positions_in_attack_range)
                    {
                        List<Game_Position> affected_positions = new List<Game_Position>();
                        bool is_source_actor_affected = false;
                        // Effect tiles for aiming from visitable_position at attackable_position;
                        // only enemy tiles are kept in affected_positions.
                        foreach (Game_Position area_target_position in attack_ability_info.get_ability(m_actor).get_potential_effect_tiles(m_actor, visitable_position, attackable_position))
                        {
                            if (enemy_position_set.Contains(area_target_position))
                            {
                                affected_positions.Add(area_target_position);
                                enemy_in_range = true;
                            }
                            // Flags attacks whose effect covers the actor's own source tile, which
                            // Blitz_Behavior scores with bonus_for_affecting_self.
                            if (visitable_position == area_target_position)
                            {
                                is_source_actor_affected = true;
                            }
                        }
                        // Aim tiles that would hit no enemy are not recorded.
                        if (affected_positions.Count > 0)
                        {
                            if (m_attack_source_position_attack_target_map.ContainsKey(visitable_position))
                            {
                                List<Attack_Target> attack_targets = m_attack_source_position_attack_target_map[visitable_position];
                                Attack_Target at = new Attack_Target(attackable_position, affected_positions);
                                at.is_source_actor_affected = is_source_actor_affected;
                                attack_targets.Add(at);
                            }
                            else
                            {
                                List<Attack_Target> attack_targets = new List<Attack_Target>();
                                Attack_Target at = new Attack_Target(attackable_position, affected_positions);
                                at.is_source_actor_affected = is_source_actor_affected;
                                attack_targets.Add(at);
                                m_attack_source_position_attack_target_map[visitable_position] = attack_targets;
                            }
                        }
                    }
                    // The tile becomes a candidate move target when any aim tile from it hits an
                    // enemy.
                    if (enemy_in_range)
                    {
                        m_visitable_attack_positions.Add(visitable_position);
                    }
                    yield return null;
                }
            }

            yield return null;
        }

        /// <summary>
        /// Overridden by subclasses to choose the move and ability targets after initialize; this
        /// base version returns null and chooses nothing.
        /// </summary>
        public virtual IEnumerator process()
        {
            return null;
        }

        /// <summary>
        /// Hook for subclasses; this base version does nothing.
        /// </summary>
        public virtual void activate()
        {
        }

        public void set_actor(Actor actor)
        {
            m_actor = actor;
        }

        public void set_target_actor_override(Actor target_actor)
        {
            m_target_actor_override = target_actor;
        }

        /// <summary>
        /// Returns the chosen tile, or the actor's current tile while the target is still INVALID.
        /// </summary>
        public Game_Position get_move_target()
        {
            return (m_target_move_position != Game_Position.INVALID) ? m_target_move_position : m_actor.get_position();
        }

        public Ability_Info get_ability_info()
        {
            return m_ability_info;
        }

        public Game_Position get_ability_target()
        {
            return m_target_ability_position;
        }

        /// <summary>
        /// Looks up an ability by index in the actor's ability list.
        /// </summary>
        protected Ability_Info get_actor_ability(int index)
        {
            return m_actor.get_abilities()[index];
        }

        /// <summary>
        /// Records the chosen ability and target tile for get_ability_info and get_ability_target;
        /// callers set the move tile themselves.
        /// </summary>
        protected void attack_from_position(Game_Position source_position, Ability_Info attack_ability_info, Game_Position target_position)
        {
            Effect_Control_Wrapper attack_ability_wrapper = attack_ability_info.get_ability(m_actor);
            m_target_ability_position = target_position;
            m_ability_info = attack_ability_info;
        }

        /// <summary>
        /// Searches from the enemy tiles back to the actor with inverted movement, then picks the
        /// reachable path tile with the lowest index. When that tile is a recorded attack source,
        /// any actor on the path tile just below it that is not an enemy NPC is returned as
        /// obstacle_in_path.
        /// </summary>
        protected Game_Position get_position_closest_to_target(List<Game_Position> enemy_positions, out Actor obstacle_in_path)
        {
            Game_Position closest_position = Game_Position.INVALID;

            List<Game_Position> start_positions = new List<Game_Position>();
            start_positions.AddRange(enemy_positions);

            Movement_Package.Travel_Params movement = m_actor.get_movement_ability_info().get_ability(m_actor).get_targeting_params();
            // Inverted because the search runs from the enemy tiles to the actor.
            Movement_Package.Travel_Params inverted_movement = movement.get_inverse();
            Pathfind_Query query = new Pathfind_Query(m_actor, inverted_movement);
            // Neighbor movement searches through occupied tiles and sets the neutral-obstacle flag
            // on the travel params; Direct movement does not ignore inhabitants.
            if (E_Movement_Package_Type.EMPT_Neighbor == inverted_movement.type)
            {
                query.ignore_inhabitant = true;
                inverted_movement.AI_add_full_turn_movement_for_neutral_obstacles = true;
            }
            else if (E_Movement_Package_Type.EMPT_Direct == inverted_movement.type)
            {
                query.ignore_inhabitant = false;
            }
            else if (E_Movement_Package_Type.EMPT_Actor == inverted_movement.type)
            {
                // Actor-type movement skips the search, keeping the actor in place with no
                // obstacle.
                obstacle_in_path = null;
                return m_actor.get_position();
            }

            Path path = Pathfind.GS().a_star_search(start_positions, m_actor.get_position(), query);

            Game_Position position_with_obstacle_attack_along_path = Game_Position.INVALID;

            if (path != null)
            {
                int closest_position_index = -1;
                // Walks from the last index down to 0 and keeps overwriting, so the result is the
                // reachable tile with the lowest index; e.g. reachable indices 5, 6 and 7 leave
                // index 5.
                for (int position_index = path.m_positions.Count - 1; position_index >= 0; position_index--)
                {
                    if (m_visitable_positions.Contains(path.m_positions[position_index]))
                    {
                        closest_position = path.m_positions[position_index];
                        closest_position_index = position_index;
                    }
                }

                // Only when that tile is an attack source does it check the previous path entry
                // for an actor that is not an enemy NPC.
                if (m_attack_source_position_attack_target_map.ContainsKey(closest_position))
                {
                    Game_Position position_along_path = path.m_positions[closest_position_index - 1];
                    Actor position_actor = Base_Level.GS().get_inhabitant(position_along_path);
                    if (null != position_actor && E_team.enemy_npc != position_actor.get_team())
                    {
                        position_with_obstacle_attack_along_path = position_along_path;
                    }
                }
            }
            else
            {
               //no path
            }

            // obstacle_in_path stays null unless that check found one; when there is no path,
            // closest_position stays INVALID.
            if (position_with_obstacle_attack_along_path != Game_Position.INVALID)
            {
                obstacle_in_path = Base_Level.GS().get_inhabitant(position_with_obstacle_attack_along_path);
            }
            else
            {
                obstacle_in_path = null;
            }

            return closest_position;
        }

        /// <summary>
        /// Inverts the attack's targeting and runs it from the target's tile to get the tiles from
        /// which the attack reaches the target, then removes tiles held by any actor other than the
        /// source.
        /// </summary>
        protected static List<Game_Position> get_positions_in_single_target_attack_range(Actor source_actor, Actor target_actor, Movement_Package.Travel_Params attack_targeting_params)
        {
            Movement_Package.Travel_Params inverse = attack_targeting_params.get_inverse();

            Pathfind_Query query = new Pathfind_Query(source_actor, inverse);
            Pathfind.GS().recalculate_paths(target_actor.get_position(), query);

            List<Game_Position> positions_in_attack_range = Pathfind.GS().get_visitable_positions();
            // Iterates over a copy because removing from a list while enumerating it with foreach
            // throws.
            List<Game_Position> derefrenceable_in_range_copy = new List<Game_Position>(positions_in_attack_range);

            foreach (Game_Position position in derefrenceable_in_range_copy)
            {
                Actor actor = Base_Level.GS().get_inhabitant(position);
                if (null != actor && actor != source_actor)
                {
                    positions_in_attack_range.Remove(position);
                }
            }

            return positions_in_attack_range;
        }

        /// <summary>
        /// Sums independent weighted terms for one target hit from attack_source_position; e.g. a
        /// side weight of 2, a weakened bonus of 1 and a height difference of 1 at 0.5 give 3.5
        /// before the distance, defense and ally terms.
        /// </summary>
        protected static float get_attack_score(Actor ai_actor, Game_Position attack_source_position, List<Game_Position> enemy_positions, Actor target_actor, Ai_Motivation_Info motivation_info)
        {
            float attack_score = 0;

            // Targets that ignore facing always give the front weight.
            if (target_actor.get_character_definition().get_ignore_facing_modifiers())
            {
                attack_score += motivation_info.attack_from_front;
            }
            else
            {
                // When the direction from the source to the target equals the target's facing, the
                // source is behind it; the reverse direction is the front, and anything else is
                // the side.
                E_Direction attack_direction = Base_Level.get_direction_to_position(attack_source_position, target_actor.get_position());
                if (attack_direction == target_actor.get_facing())
                {
                    attack_score += motivation_info.attack_from_behind;
                }
                else if (target_actor.get_facing() == Base_Level.get_reverse_direction(attack_direction))
                {
                    attack_score += motivation_info.attack_from_front;
                }
                else
                {
                    attack_score += motivation_info.attack_from_side;
                }
            }

            if (target_actor.get_health() < target_actor.get_max_hitpoints())
            {
                attack_score += motivation_info.weakened_actor_bonus;
            }

            if (target_actor.get_team() == E_team.neutral)
            {
                attack_score += motivation_info.bonus_for_neutral_team;
            }

            if (null != motivation_info.bonus_character_definition &&
                target_actor.get_character_definition() == motivation_info.bonus_character_definition)
            {
                attack_score += motivation_info.bonus_for_character;
            }

            float remaining_health = target_actor.get_health();
            float remaining_health_score = motivation_info.bonus_per_remaining_health * remaining_health;
            attack_score += remaining_health_score;

            int src_height = Base_Level.GS().get_height(attack_source_position);
            int tar_height = Base_Level.GS().get_height(target_actor.get_position());
            int height_difference = src_height - tar_height;
            float height_score = height_difference * motivation_info.bonus_per_unit_height;
            attack_score += height_score;

            // Distance to the nearest enemy, which may be the target itself; with an empty list it
            // stays int.MaxValue and the term below drops out unless the threshold is larger
            // still.
            int closest_distance = int.MaxValue;
            foreach (Game_Position enemy_position in enemy_positions)
            {
                int distance = Game_Position.RectilinearDistance(enemy_position, attack_source_position);
                if (distance < closest_distance)
                {
                    closest_distance = distance;
                }
            }
            // e.g. with the nearest enemy 2 tiles away, a threshold of 3 and a weight of -1, this
            // adds -2; at 3 or more tiles it adds 0.
            float target_distance_score = (closest_distance < motivation_info.proximity_to_consider_distance_bonus) ? closest_distance * motivation_info.bonus_per_unit_distance_to_enemy : 0;
            attack_score += target_distance_score;

            int position_actor_distance = Game_Position.RectilinearDistance(attack_source_position, target_actor.get_position());
            float position_distance_score = motivation_info.bonus_per_unit_distance_to_target * position_actor_distance;
            attack_score += position_distance_score;

            foreach (E_Defense_Type defense_type in target_actor.m_defensive_types)
            {
                float defense_score = 0;
                switch (defense_type)
                {
                    case E_Defense_Type.Light:
                        defense_score += motivation_info.bonus_for_light_defense;
                        break;
                    case E_Defense_Type.Armored:
                        defense_score += motivation_info.bonus_for_armored_defense;
                        break;
                }
                attack_score += defense_score;
            }

            if (attack_source_position == ai_actor.get_position())
            {
                attack_score += motivation_info.bonus_for_remaining_stationary;
            }

            // Scans the actor list only when the ally weight is non-zero; a rectilinear distance
            // of 1 counts the four orthogonal neighbours of the source tile.
            if (Mathf.Abs(motivation_info.adjacent_ally_bonus) > float.Epsilon)
            {
                int adjacent_ally_count = 0;
                List<Actor> actors = Combat_Path.GS().get_actor_list();
                foreach (Actor actor in actors)
                {
                    if (ai_actor.is_ally(actor) && Game_Position.RectilinearDistance(actor.get_position(), attack_source_position) == 1)
                    {
                        adjacent_ally_count += 1;
                    }
                }

                attack_score += adjacent_ally_count * motivation_info.adjacent_ally_bonus;
            }

            return attack_score;
        }
    };
}
