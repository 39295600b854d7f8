/*
 * Animates an actor model along a tile path as a timed clip, for ordinary walking, being pushed or
 * dashing. The constructor derives the total travel time in milliseconds from the path and the
 * model's run and hop speeds. get_time_at_tile gives the arrival time at any tile by the same
 * rules, and process uses it to find which path segment the normalized time falls in and how far
 * through it the model is. Each segment is split into two half-moves that meet at the shared tile
 * edge, with its own height curve when the edge heights differ (a hop). Animations are queued on
 * enter, when a new segment starts and on exit, and the camera follows the actor while it moves.
 */
using N_application;
using UnityEngine;

namespace N_combat_path
{
    [System.Serializable]
    public class Move_Actor_Model_Clip : Timeline_Clip
    {
        /// <summary>
        /// Push and Dash time every step evenly from the speed. Normal Movement times each step
        /// from the run or hop animation length when the model has movement animations, and evenly
        /// otherwise. The type also picks the animations, the camera priority and how much lift a
        /// hop gets.
        /// </summary>
        public enum E_Move_Type
        {
            EMT_Normal_Movement = 0,
            EMT_Push = 1,
            EMT_Dash = 2
        }

        private Actor m_actor;

        [SerializeField]
        private Game_Position m_source_tile;
        [SerializeField]
        private Game_Position m_target_tile;

        [SerializeField]
        private bool m_should_set_facing;

        [SerializeField]
        private Path m_path;
        [SerializeField]
        private int m_number_tiles_to_move;
        [SerializeField]
        private int m_travel_time;
        /// <summary>
        /// Index of the segment whose start was last handled. It is -1 until on_enter or the first
        /// process tick sets it, so a hop animation is queued once per segment rather than on every
        /// tick.
        /// </summary>
        [SerializeField]
        private int m_last_tile_index;

        [SerializeField]
        private float m_speed;
        [SerializeField]
        private float m_hop_speed;

        [SerializeField]
        private E_Move_Type m_move_type;

        /// <summary>
        /// Speeds are read from the model once here; set_speed_override can replace them later.
        /// </summary>
        public Move_Actor_Model_Clip(Actor actor, Path path, bool should_set_facing, E_Move_Type move_type)
        {
            m_actor = actor;
            // The path must hold at least one position. Source and target are compared only later,
            // to decide whether facing is updated.
            m_source_tile = path.m_positions[0];
            m_target_tile = path.m_positions[path.m_positions.Count - 1];
            m_path = path;
            m_should_set_facing = should_set_facing;
            m_speed = m_actor.get_model().get_run_speed();
            m_hop_speed = m_actor.get_model().get_hop_speed();
            m_move_type = move_type;

            // Counts positions including the starting tile, so a path of 4 positions has 3 steps.
            // It must be set before compute_travel_time, which reads it.
            m_number_tiles_to_move = m_path.m_positions.Count;
            m_travel_time = compute_travel_time(m_speed, m_hop_speed);
            m_last_tile_index = -1;
        }

        public override E_Type get_type()
        {
            return E_Type.Duration;
        }

        public override int get_duration()
        {
            return m_travel_time;
        }

        /// <summary>
        /// Returns milliseconds from clip start until the model reaches the given tile, and 0 for
        /// the first position. Push, and Normal Movement with animations, add a time for each step
        /// before the tile, so a tile not on the path gets the sum of all steps. Dash and
        /// animation-less movement take the tile's index fraction of the total travel time, and
        /// return 0 for a tile not on the path.
        /// </summary>
        public int get_time_at_tile(Game_Position tile)
        {
            int time = 0;
            if (m_move_type == E_Move_Type.EMT_Push)
            {
                // Example: speed 4 gives 250 ms per step, so the third position (index 2) is
                // reached at 500 ms. Each step is truncated to whole milliseconds before it is
                // added.
                float travel_time_per_tile = 1.0f / m_speed;
                for (int i = 0; i < m_path.m_positions.Count - 1; ++i)
                {
                    if (tile == m_path.m_positions[i])
                    {
                        break;
                    }
                    time += (int)(1000.0f * travel_time_per_tile);
                }
            }
            else if (m_move_type == E_Move_Type.EMT_Dash)
            {
                for (int i = 0; i < m_path.m_positions.Count; ++i)
                {
                    if (tile == m_path.m_positions[i])
                    {
                        // Example: 5 positions and a 2000 ms travel time put index 2 at 2 / 4 *
                        // 2000 = 1000 ms.
                        time = (int)(((1.0f * i) / (1.0f * (m_number_tiles_to_move - 1))) * m_travel_time);
                        break;
                    }
                }
            }
            else if (m_move_type == E_Move_Type.EMT_Normal_Movement)
            {
                if (m_actor.get_model().has_movement_animations())
                {
                    //find how long does a run and a hop take with our current speed/hop settings
                    float run_time = m_actor.get_model().get_animation_duration(Actor_Model.E_Animation_Type.EAT_run, Actor_Model.E_Animation_Event.EAE_none) * (1.0f / m_speed);
                    // Both durations are divided by their speed, so doubling the run speed halves
                    // each run step's time.
                    float hop_time = m_actor.get_model().get_animation_duration(Actor_Model.E_Animation_Type.EAT_hop, Actor_Model.E_Animation_Event.EAE_none) * (1.0f / m_hop_speed);

                    for (int i = 0; i < m_path.m_positions.Count - 1; ++i)
                    {
                        if (tile == m_path.m_positions[i])
                        {
                            break;
                        }

                        // Each step is judged on the edge between tile i and tile i + 1, the same
                        // test and the same truncation as compute_travel_time, so the per-step
                        // times add up to the clip's duration.
                        bool is_hop_transition = get_is_hop_transition(m_path.m_positions[i], m_path.m_positions[i + 1]);

                        //not a hop transition so just add the time of a regular run
                        if (is_hop_transition == false)
                        {
                            time += (int)(1000.0f * run_time);
                        }
                        //hop transition so add the longer time it takes to do a hop
                        else
                        {
                            time += (int)(1000.0f * hop_time);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < m_path.m_positions.Count; ++i)
                    {
                        if (tile == m_path.m_positions[i])
                        {
                            // Same index fraction as the dash branch, matching the even split that
                            // process uses for this case.
                            time = (int)(((1.0f * i) / (1.0f * (m_number_tiles_to_move - 1))) * m_travel_time);
                            break;
                        }
                    }
                }
            }
            return time;
        }

        /// <summary>
        /// Recomputes the duration from the new speeds and stores them, so get_duration and
        /// get_time_at_tile both use them. compute_travel_time takes the speeds as arguments, so
        /// the order of these lines does not matter.
        /// </summary>
        public void set_speed_override(float speed, float hop_speed)
        {
            m_travel_time = compute_travel_time(speed, hop_speed);
            m_speed = speed;
            m_hop_speed = hop_speed;
        }

        public override void on_enter()
        {
            // A push plays the push reaction whenever the model has any animations; the other
            // types need movement animations.
            if (m_actor.get_model().has_animations() && m_move_type == E_Move_Type.EMT_Push)
            {
                m_actor.get_model().queue_animation(Actor_Model.E_Animation_Type.EAT_push_reaction);
            }
            else if (m_actor.get_model().has_movement_animations())
            {
                if (m_move_type == E_Move_Type.EMT_Normal_Movement)
                {
                    // A single-position path has no first step, so run is queued instead.
                    bool is_hop_transition = m_path.m_positions.Count > 1 && get_is_hop_transition(m_path.m_positions[0], m_path.m_positions[1]);
                    if (is_hop_transition)
                    {
                        m_actor.get_model().queue_animation(Actor_Model.E_Animation_Type.EAT_hop);

                        // The hop particle comes with the hop animation for the first step; hops
                        // on later steps are spawned in process.
                        Particle_Controller.GS().spawn(E_Particle_Type.EPT_Hop, m_actor);
                    }
                    else
                    {
                        m_actor.get_model().queue_animation(Actor_Model.E_Animation_Type.EAT_run);
                    }

                    // Marks segment 0 as handled because its run or hop was just queued, so
                    // process reacts only when a later segment starts.
                    m_last_tile_index = 0;
                }
                else if (m_move_type == E_Move_Type.EMT_Dash)
                {
                    m_actor.get_model().queue_animation(Actor_Model.E_Animation_Type.EAT_run);
                }
            }
        }
        public override void on_exit()
        {
            // Idle is skipped while a hit reaction or idle is already active, so a hit taken
            // during the move is not cut off.
            if (m_actor.get_model().has_animations() &&
                m_actor.get_model().is_animation_active(Actor_Model.E_Animation_Type.EAT_hit_reaction) == false &&
                m_actor.get_model().is_animation_active(Actor_Model.E_Animation_Type.EAT_idle) == false)
            {
                m_actor.get_model().queue_animation(Actor_Model.E_Animation_Type.EAT_idle);
            }
        }
        public override void process(float t_start, float t_end)
        {
            // t_end is the clip's progress from 0 to 1. Each branch below finds the segment from
            // travel_start_index to travel_end_index, the time already spent in it (residual_time)
            // and that segment's length (tile_time), all on that 0 to 1 scale.
            float tile_time = t_end;
            int travel_start_index = 0;
            int travel_end_index = 0;

            float residual_time = t_end;
            if (m_move_type == E_Move_Type.EMT_Dash)
            {
                // Even segments: with 5 positions tile_time is 0.25, and t_end 0.6 subtracts it
                // twice, leaving a residual of 0.1 in segment 2 to 3. A single-position path gives
                // tile_time 1 and end index 1, which the range check below returns on.
                tile_time = (m_number_tiles_to_move == 1) ? 1.0f : (1.0f / (m_number_tiles_to_move - 1));
                travel_start_index = 0;
                residual_time = t_end;
                while (residual_time > tile_time)
                {
                    residual_time -= tile_time;
                    travel_start_index++;
                }
                travel_end_index = travel_start_index + 1;
            }
            else if (m_move_type == E_Move_Type.EMT_Push || 
                m_actor.get_model().has_movement_animations())
            {
                // Segments here have their own lengths, taken from get_time_at_tile and divided by
                // the travel time, and the first segment whose end lies past t_end is chosen. If
                // none does, tile_time and residual_time both keep the value t_end, so the tween
                // is 1 and the model rests on the last tile.
                float prev_normalized_time = 0.0f;
                for (int i = 0; i < m_path.m_positions.Count - 1; ++i)
                {
                    travel_start_index = i;
                    travel_end_index = i + 1;

                    int tile_index_time = get_time_at_tile(m_path.m_positions[travel_end_index]);
                    float normalized_time = (float)tile_index_time / (float)m_travel_time;
                    if (normalized_time > t_end)
                    {
                        residual_time = t_end - prev_normalized_time;
                        tile_time = normalized_time - prev_normalized_time;
                        break;
                    }
                    prev_normalized_time = normalized_time;
                }
            }
            else
            {
                // Same even split as the dash branch, used for normal movement on a model without
                // movement animations.
                tile_time = (m_number_tiles_to_move == 1) ? 1.0f : (1.0f / (m_number_tiles_to_move-1));
                travel_start_index = 0;
                residual_time = t_end;
                while (residual_time > tile_time)
                {
                    residual_time -= tile_time;
                    travel_start_index++;
                }
                travel_end_index = travel_start_index + 1;
            }

            // Returns without moving the model when there is no segment, such as on a
            // single-position path.
            if (travel_end_index >= m_path.m_positions.Count)
            {
                return;
            }

            Game_Position tile_start = m_path.m_positions[travel_start_index];
            Game_Position tile_end = m_path.m_positions[travel_end_index];

            // This direction drives both the facing and the tile edges where the two half-moves
            // meet.
            E_Direction direction = Base_Level.get_direction_to_position(tile_start, tile_end);
            bool is_hop_transition = get_is_hop_transition(tile_start, tile_end);

            // Runs once when a new segment starts. It queues the hop animation and particle for
            // Normal Movement steps that change height; run is not queued again here.
            if (m_last_tile_index != travel_start_index)
            {
                if (is_hop_transition && 
                    (m_move_type == E_Move_Type.EMT_Normal_Movement) &&
                    m_actor.get_model().has_movement_animations())
                {
                    m_actor.get_model().queue_animation(Actor_Model.E_Animation_Type.EAT_hop);
                    Particle_Controller.GS().spawn(E_Particle_Type.EPT_Hop, m_actor);
                }
                m_last_tile_index = travel_start_index;
            }

            // Facing is left unchanged when the path starts and ends on the same tile.
            if(m_should_set_facing && (m_source_tile != m_target_tile))
            {
                m_actor.set_facing(direction);
            }
            

            Vector3 start_position = Base_Level.GS().get_world_position(tile_start);
            Vector3 end_position = Base_Level.GS().get_world_position(tile_end);

            //Calculate Position
            //If we travel between the center of prev to the edge of the new tile
            //Then we transition to the edge of the new tile to the center (So we go in against the wall)

            float tween_value = residual_time / tile_time;
            // First half: from the start tile's centre to the edge of the end tile that faces back
            // toward the start. Second half: from the start tile's edge in the travel direction to
            // the end tile's centre. Example: a segment fraction of 0.3 becomes 0.6 of the first
            // half, and 0.8 becomes 0.6 of the second.
            if (tween_value < 0.5f)
            {
                start_position = Base_Level.GS().get_world_position(tile_start);
                end_position = get_edge_position_for_tile(tile_end, Base_Level.get_reverse_direction(direction));
                tween_value *= 2.0f;
            }
            else
            {
                start_position = get_edge_position_for_tile(tile_start, direction);
                end_position = Base_Level.GS().get_world_position(tile_end);
                tween_value = 2.0f * (tween_value - 0.5f);
            }

            Vector3 position = Vector3.Lerp(start_position, end_position, tween_value);

            //Modify the height for Jump Transition
            //If we jump/drop:
            //Source tile gets a little lift, then during the transition (The drop/jump itself) we tween directly to the destination height.
            if (is_hop_transition)
            {
                //WE DROP
                float prev_height = Base_Level.GS().get_world_position(tile_start).y;
                // Only y is replaced; x and z still come from the two-half lerp above. The height
                // curves take the whole segment fraction, not the halved one.
                float new_height = Base_Level.GS().get_world_position(tile_end).y;
                float final_height = new_height;
                if (prev_height > new_height) //Drop transition
                {
                    final_height = calculate_height_for_drop_transition(prev_height, new_height, residual_time / tile_time);
                }
                else //Jump Transition
                {
                    final_height = calculate_height_for_jump_transition(prev_height, new_height, residual_time / tile_time);
                }
                position.y = final_height;
            }

            // Goes through Actor_Model's set_position rather than writing the transform directly.
            set_actor_model_position(position);

            //remove / add dynamic focus objects
            if (Application.isPlaying)
            {
                // Within 0.001 of the end, the actor is removed from camera focus. Otherwise it is
                // registered again on every tick, at involuntary priority for a push and voluntary
                // priority for the other types. These camera calls run only in play mode.
                if (Mathf.Abs(1.0f - t_end) < 0.001f)
                {
                    Combat_Path.GS().get_combat_camera().remove_dynamic_focus_object(m_actor.gameObject);
                }
                else
                {
                    Combat_Camera.E_Camera_Priority priority = Combat_Camera.E_Camera_Priority.ECP_Actor_Voluntary_Movement;
                    if (m_move_type == E_Move_Type.EMT_Push)
                    {
                        priority = Combat_Camera.E_Camera_Priority.ECP_Actor_Involuntary_Movement;
                    }
                    Combat_Path.GS().get_combat_camera().set_dynamic_focus_object(m_actor.gameObject, priority);
                }
            }
        }

        /// <summary>
        /// Maps a direction to the sub-tile point in the middle of that side of the tile, where Up
        /// is y 1 and Right is x 1. Any other direction leaves the point at (0, 0).
        /// </summary>
        private Vector3 get_edge_position_for_tile(Game_Position tile, E_Direction travel_direction)
        {
            Vector2 sub_tile_pos = Vector2.zero;
            switch (travel_direction)
            {
                case E_Direction.Up:
                    {
                        sub_tile_pos = new Vector2(0.5f, 1.0f);
                        break;
                    }
                case E_Direction.Down:
                    {
                        sub_tile_pos = new Vector2(0.5f, 0.0f);
                        break;
                    }
                case E_Direction.Left:
                    {
                        sub_tile_pos = new Vector2(0.0f, 0.5f);
                        break;
                    }
                case E_Direction.Right:
                    {
                        sub_tile_pos = new Vector2(1.0f, 0.5f);
                        break;
                    }
                default:
                    break;
            }

            return Base_Level.GS().get_world_position(tile, sub_tile_pos);
        }

        /// <summary>
        /// Samples each tile at the sub-tile point Base_Level gives for the direction toward the
        /// other tile, and reports a hop whenever the two heights differ. The exact float
        /// comparison means only identical heights count as level.
        /// </summary>
        private bool get_is_hop_transition(Game_Position start_tile, Game_Position end_tile)
        {
            //Check if we go down or up between tile a and tile b
            //Get Direction A to B
            E_Direction direction = Base_Level.get_direction_to_position(start_tile, end_tile);
            E_Direction reverse_direction = Base_Level.get_direction_to_position(end_tile, start_tile);

            float height_start = Base_Level.GS().get_world_position(start_tile, Base_Level.get_sub_tile_position_for_direction(direction)).y;
            float height_end = Base_Level.GS().get_world_position(end_tile, Base_Level.get_sub_tile_position_for_direction(reverse_direction)).y;

            if (height_start != height_end)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drop arc: the first half eases up from prev_height to a quarter block above it, and the
        /// second half eases down from there to next_height, so the peak is at fraction 0.5. Push
        /// and Dash use no lift, so they stay level for the first half and then fall.
        /// </summary>
        private float calculate_height_for_drop_transition(float prev_height, float next_height, float tween_value)
        {
            float lift = 0.25f * Base_Level.get_block_size().y;
            if (m_move_type == E_Move_Type.EMT_Push || m_move_type == E_Move_Type.EMT_Dash)
            {
                lift = 0.0f;
            }

            //1st half of tween: 
            if (tween_value < 0.5f)
            {
                //how far from old block to lifted position of old block
                float start = prev_height;
                float end = prev_height + lift;
                float tween = Ease.QuadOut(2.0f * tween_value);
                //Ease*(height_jump) + lift
                return tween * (end - start) + start;
            }
            //2nd half of tween: How far from the lifted position of the old block to the top of the new block, minus the lift because we'll transition from the 
            //lifted block height to the top of the block
            else
            {
                float start = prev_height + lift;
                float end = next_height;
                float tween = Ease.QuadIn(2.0f * (tween_value -0.5f));
                //Ease*(height_jump)
                return tween * (end - start) + start;
            }
        }

        private float calculate_height_for_jump_transition(float prev_height, float next_height, float tween_value)
        {
            // Jump arc: the first half eases up from prev_height to a quarter block above
            // next_height, and the second half settles onto next_height. Only Dash drops the lift
            // here, so a push up a step still rises above the new height.
            float lift = 0.25f * Base_Level.get_block_size().y;
            if (m_move_type == E_Move_Type.EMT_Dash)
            {
                lift = 0.0f;
            }
            //1st half of tween: 
            if (tween_value < 0.5f)
            {
                //how far from old block to lifted position of old block
                float start = prev_height;
                float end = next_height + lift;
                float tween = Ease.QuadOut(2.0f * tween_value);
                //Ease*(height_jump) + lift
                return tween * (end - start) + start;
            }
            //2nd half of tween: How far from the lifted position of the old block to the top of the new block, minus the lift because we'll transition from the 
            //lifted block height to the top of the block
            else
            {
                float start = next_height + lift;
                float end = next_height;
                float tween = Ease.QuadIn(2.0f * (tween_value - 0.5f));
                //Ease*(height_jump)
                return tween * (end - start) + start;
            }
        }

        private void set_actor_model_position(Vector3 position)
        {
            Actor_Model actor_model = m_actor.get_model();
            actor_model.set_position(position);
        }

        /// <summary>
        /// Returns whole milliseconds. Push and Dash use 1000 * positions / speed; for example, 4
        /// positions at speed 2 give 2000 ms. Normal Movement with animations adds the run or hop
        /// time of each step.
        /// </summary>
        private int compute_travel_time(float speed, float hop_speed)
        {
            if (m_move_type == E_Move_Type.EMT_Push)
            {
                return (int)(1000 * m_number_tiles_to_move / speed);
            }
            else if (m_move_type == E_Move_Type.EMT_Dash)
            {
                return (int)(1000 * m_number_tiles_to_move / speed);
            }
            else
            {
                if (m_actor.get_model().has_movement_animations())
                {
                    int time = 0;
                    //find how long does a run and a hop take with our current speed/hop settings
                    float run_time = m_actor.get_model().get_animation_duration(Actor_Model.E_Animation_Type.EAT_run, Actor_Model.E_Animation_Event.EAE_none) * (1.0f / speed);
                    float hop_time = m_actor.get_model().get_animation_duration(Actor_Model.E_Animation_Type.EAT_hop, Actor_Model.E_Animation_Event.EAE_none) * (1.0f / hop_speed);

                    for (int i = 0; i < m_path.m_positions.Count - 1; ++i)
                    {
                        bool is_hop_transition = get_is_hop_transition(m_path.m_positions[i], m_path.m_positions[i + 1]);
                        //not a hop transition so just add the time of a regular run
                        if (is_hop_transition == false)
                        {
                            time += (int)(1000.0f * run_time);
                        }
                        //hop transition so add the longer time it takes to do a hop
                        else
                        {
                            time += (int)(1000.0f * hop_time);
                        }
                    }
                    return time;
                }
                else //take 1 second per tile
                {
                    // One second per position at speed 1; at speed 2, 3 positions take 1500 ms.
                    return (int)(1000 * m_number_tiles_to_move / speed);
                }
            }
        }

        public override string ToString()
        {
            return "Move Actor Model Clip for " + m_actor.get_name();
        }
    }
}
