/*
 * Builds a bounce chain from a starting tile. The bouncing actor hops along one direction over
 * occupied tiles and lands on the first unoccupied, visitable tile, turning clockwise when it is
 * blocked. compute_bounce_path produces the hop list that the other methods use.
 * get_bounce_timeline turns that list into jump clips, bounce damage on each tile hopped over,
 * optional fall damage, and landing gadget effects. get_fall_damage and
 * get_reposition_path_segments rebuild the same path to predict damage and motion without creating
 * a timeline.
 */
using UnityEngine;
using System.Collections.Generic;

using N_game;
using N_application;
using N_combat_path;

public class Bounce_Effect : Effect
{
    [SerializeField]
    Movement_Package m_bounce_package;

    [SerializeField]
    General_Damage_Effect m_effect_on_bounce;

    [SerializeField]
    float m_horizontal_bounce_speed;

    [SerializeField]
    float m_bounce_height;

    [SerializeField]
    General_Damage_Effect m_effect_on_fall;

    /// <summary>
    /// Example: the path is [B, C, D], where B and C are occupied and D is empty. The actor jumps
    /// start→B, B→C and C→D. Bounce damage lands on the start tile, B and C. Fall damage is
    /// measured from C to D.
    /// </summary>
    public Timeline get_bounce_timeline(Game_Position effect_position, Actor bounce_actor, E_Direction start_direction
        , ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies)
    {
        int bounce_count = 0;
        Timeline timeline = new Timeline();

        // determine where we are going to bounce (how far)
        List<Game_Position> bounce_path = compute_bounce_path(bounce_actor, effect_position, start_direction);

        Actor inhabitant = Base_Level.GS().get_inhabitant(effect_position);
        dependencies.add_specific_actor_dependency(0, inhabitant, effect_position);

        // first effect isn't part of the bounce path
        timeline.add_timeline(0, m_effect_on_bounce.get_damage_override_effect_timeline(bounce_actor, effect_position, bounce_actor.get_bounce_damage()));
        ++bounce_count;

        Game_Position last_position = effect_position;
        int sequence_time = 0;
        int index = 0;
        foreach (Game_Position position in bounce_path)
        {
            Actor target = Base_Level.GS().get_inhabitant(position);

            // The source height offset follows whoever stands on the tile being left. The
            // destination offset follows the target's height only for tiles before the final
            // landing, so the final jump lands on the ground.
            Jump_Actor_Model_Clip jump_clip = new Jump_Actor_Model_Clip(bounce_actor, last_position, position, Jump_Actor_Model_Clip.E_Jump_Type.EJT_Bounce
                , m_horizontal_bounce_speed, m_bounce_height);
            Actor last_actor = Base_Level.GS().get_inhabitant(last_position);
            if (last_actor != null)
            {
                jump_clip.set_source_height_offset(last_actor.get_height());
            }
            if (index != bounce_path.Count - 1 && target != null)
            {
                jump_clip.set_destination_height_offset(target.get_height());
            }
            timeline.add_clip(sequence_time, jump_clip);
            last_position = position;
            // Each jump starts when the previous one ends, so sequence_time is the sum of the jump
            // durations so far.
            sequence_time += jump_clip.get_duration();

            ++index;
            // index has already been incremented, so this branch skips only the final landing
            // tile. Only tiles that were hopped over take bounce damage.
            if (index != bounce_path.Count)
            {
                if (target != null)
                {
                    dependencies.add_specific_actor_dependency(sequence_time, target, position);

                    Actor_Position_Sequence actor_position_sequence = new Actor_Position_Sequence();
                    Timeline_Dependency_List dependency_list = new Timeline_Dependency_List();

                    timeline.add_timeline(sequence_time, m_effect_on_bounce.get_damage_override_effect_timeline(bounce_actor, position, bounce_actor.get_bounce_damage()));
                    ++bounce_count;

                    // Empty sequence and dependency containers are merged at this time.
                    position_sequence.add_sequence(sequence_time, actor_position_sequence);
                    dependencies.add_dependency_list(sequence_time, dependency_list);

                    // The fifth hit in a chain adds an achievement clip once. Hits after the fifth
                    // never match the comparison again.
                    if (bounce_count == 5)
                    {
                        timeline.add_clip(sequence_time, new Set_Achievement_Clip(Game_Achievements.E_Combat_Event.ECE_Challenge_Bounce_Chain));
                    }
                }
            }
        }

        // actor position
        dependencies.add_empty_or_specific_actor_dependency(sequence_time, bounce_actor, last_position);
        timeline.add_clip(sequence_time, new Set_Position_Clip(bounce_actor, last_position, true));
        position_sequence.add_event(sequence_time, bounce_actor, effect_position, last_position);

        // process this effect position to trigger any gadget or platform logic
        Game_Position refund_bounce_actor_position = bounce_actor.get_position();
        bounce_actor.set_position(last_position);

        // also account for the fall from the end of the last bounce to the landing position
        if (m_effect_on_fall != null)
        {
            Game_Position reference_position = effect_position;
            // Falls are measured from the last tile bounced on. With a single-entry path there is
            // no such tile, so the start tile is used instead.
            if (bounce_path.Count > 1)
            {
                reference_position = bounce_path[bounce_path.Count - 2];
            }

            int fall_damage = Base_Level.GS().calculate_fall_damage(m_effect_on_fall.get_effect_damage(bounce_actor), reference_position, last_position, 0);
            if (fall_damage > 0)
            {
                // Fall damage is added at landing time only when the calculated amount is
                // positive.
                timeline.add_timeline(sequence_time, m_effect_on_fall.get_damage_override_effect_timeline(bounce_actor, last_position, (uint)fall_damage));
            }
        }
        List<Gadget> gadgets = Combat_Path.GS().get_gadget_controller().get_gadgets_for_position(last_position);
        if (gadgets != null && gadgets.Count > 0)
        {
            foreach (Gadget gadget in gadgets)
            {
                if (gadget.is_triggered_on_entry())
                {
                    timeline.add_timeline(sequence_time, gadget.get_effect_timeline());
                }
            }
        }
        bounce_actor.set_position(refund_bounce_actor_position);

        return timeline;

    }

    /// <summary>
    /// Repeats the fall calculation from get_bounce_timeline without building a timeline. It
    /// returns 0 when no fall effect is configured.
    /// </summary>
    public int get_fall_damage(Actor target_actor, Game_Position start_position, E_Direction initial_direction)
    {
        int fall_damage = 0;
        if (m_effect_on_fall != null)
        {
            List<Game_Position> bounce_path = compute_bounce_path(target_actor, start_position, initial_direction);
            Game_Position reference_position = start_position;
            if (bounce_path.Count > 1)
            {
                reference_position = bounce_path[bounce_path.Count - 2];
            }
            // compute_bounce_path always returns at least one tile, so reading the last element is
            // safe here.
            Game_Position last_position = bounce_path[bounce_path.Count - 1];
            fall_damage = Base_Level.GS().calculate_fall_damage(m_effect_on_fall.get_effect_damage(target_actor), reference_position, last_position, 0);
        }
        return fall_damage;
    }

    /// <summary>
    /// Produces one curve segment per hop. The chain starts at start_position, and each hop starts
    /// where the previous one ended.
    /// </summary>
    public List<Reposition_Path_Segment> get_reposition_path_segments(Actor target_actor, Game_Position start_position, E_Direction initial_direction)
    {
        List<Reposition_Path_Segment> reposition_segment_list = new List<Reposition_Path_Segment>();

        List<Game_Position> bounce_path = compute_bounce_path(target_actor, start_position, initial_direction);
        Game_Position last_position = start_position;

        foreach (Game_Position position in bounce_path)
        {
            Reposition_Path_Segment segment = new Reposition_Path_Segment();
            segment.type = Reposition_Path_Segment.E_Type.ET_Curve;
            segment.source = last_position;
            segment.destination = position;

            reposition_segment_list.Add(segment);

            last_position = position;
        }

        return reposition_segment_list;
    }

    public List<Game_Position> compute_bounce_path(Actor target_actor, Game_Position start_position, E_Direction initial_direction)
    {
        List<Game_Position> bounce_path = new List<Game_Position>();
        Movement_Package.Travel_Params package_params = m_bounce_package.get_params();

        // Recalculating paths from the start tile with the bounce package's travel parameters sets
        // up the visitability checks that Pathfind.GS().is_visitable runs in the loop.
        Pathfind_Query pathfind_query = new Pathfind_Query(target_actor, package_params);

        Pathfind.GS().recalculate_paths(start_position, pathfind_query);

        E_Direction direction = initial_direction;
        Game_Position search_position = start_position;
        int turn_count = 0;
        bounce_path.Clear();
        while (true)
        {
            // try to go in our direction
            bool turn_clockwise = false;
            // A step may climb at most max_ascent_per_step above the current tile's height.
            int ascent = Base_Level.GS().get_height(search_position) + package_params.max_ascent_per_step;
            Game_Position next_position = Base_Level.GS().get_highest_valid_adjacent_position(search_position, direction, ascent);

            // if we don't select a valid position
            if (Base_Level.GS().is_valid_position(next_position) == false)
            {
                turn_clockwise = true; // leave if we are stuck
            }
            // if it is visitable
            else if (Pathfind.GS().is_visitable(next_position))
            {
                // check if it's occupied
                Actor occupant = Base_Level.GS().get_inhabitant(next_position);
                // An empty tile, or one holding the bouncing actor itself, ends the chain there. A
                // tile held by another actor is neither a stop nor a turn, so it is recorded below
                // and the walk continues past it.
                if (occupant == null || occupant == target_actor) // we just move through targets right now (this can kill our actors)
                {
                    // record it, stop searching, and apply our effects
                    bounce_path.Add(next_position);
                    break;
                }
            }
            // if it's not visitable we try and turn and switch to the next direction
            else
            {
                turn_clockwise = true;
            }

            // Every turn is counted. After four turns with no progress, every direction has been
            // tried.
            if (turn_clockwise)
            {
                // we don't record tiles we cannot visit and we turn clockwise
                direction = Base_Level.get_next_direction_CW(direction);
                ++turn_count;
                if (turn_count >= 4)
                {
                    // every direction is blocked, so stay where we are
                    if (bounce_path.Count == 0)
                    {
                        // If the actor never moved, its own tile becomes the only entry. The path
                        // is therefore never empty.
                        bounce_path.Add(search_position);
                    }
                    break;
                }
            }
            else
            {
                // record it, increment our search position, and move on
                turn_count = 0;
                bounce_path.Add(next_position);
                search_position = next_position;
            }
        }

        return bounce_path;
    }
}
