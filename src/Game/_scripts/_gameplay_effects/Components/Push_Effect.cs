/*
 * Pushes the actor on the effect tile in a straight line away from a chosen origin tile, then
 * works out what the push causes. The private compute_destination_position walks tile by tile in
 * the push direction for up to the push distance. It stops at invalid terrain, at an unvisitable
 * tile, or on a lower occupied tile, and reports through ref parameters where it stopped, what it
 * hit and whether a bounce must follow. get_effect_timeline turns that walk into a move clip,
 * per-tile position clips, dependencies, fall and gadget timelines, and collision damage scaled by
 * the distance left unused. The other overrides repeat the same walk to answer preview queries:
 * the final tile, output modifiers and highlight segments. Only get_effect_timeline moves the
 * target in the level while it works, and it puts the target back on its starting tile before
 * returning.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace N_combat_path
{
    [AddComponentMenu( "Game/Effects/Push Effect" )]
    public class Push_Effect : Effect
    {
        //----------------------------------------------------------------------------------------------------------
        public enum E_Push_Source
        {
            /// <summary>
            /// get_push_source_position returns Game_Position.INVALID for this value and for
            /// EPS_COUNT, because it only handles the two real sources.
            /// </summary>
            EPS_INVALID = -1,

            /// <summary>
            /// The push runs from the ability user's tile through the effect tile, so the target is
            /// driven away from whoever used the ability.
            /// </summary>
            EPS_Ability_Source_Position,
            /// <summary>
            /// The push runs from the tile the ability targeted through the effect tile, so actors
            /// around that tile are driven outward from it.
            /// </summary>
            EPS_Ability_Target_Position,
            
            EPS_COUNT,
        };

        //----------------------------------------------------------------------------------------------------------
        [SerializeField] Movement_Package               m_push_package                  = null;
        /// <summary>
        /// When this name is non-empty and the source actor has a resource by that name, the push
        /// distance becomes the resource amount times m_resource_to_distance_ratio, truncated. For
        /// example, an amount of 5 and a ratio of 0.5 give 2 tiles.
        /// </summary>
        [SerializeField] string m_resource_to_scale_push_distance                       = null;
        /// <summary>
        /// Used only together with m_resource_to_scale_push_distance. A ratio of 0 with a matching
        /// resource gives a push distance of 0, so the target does not move.
        /// </summary>
        [SerializeField] float m_resource_to_distance_ratio                             = 0.0f;
        /// <summary>
        /// Passed to the move clip as a speed override. It sets how fast the push plays, not how
        /// far it goes.
        /// </summary>
        [SerializeField] float m_push_speed                                             = 0f;
        /// <summary>
        /// The default of 0 is EPS_Ability_Source_Position, because EPS_INVALID is -1.
        /// </summary>
        [SerializeField] E_Push_Source                  m_push_source                   = 0;
        /// <summary>
        /// Applied at the stop tile when the walk ends against terrain or against an unvisitable
        /// tile with no qualifying actor. Its damage is scaled by the share of the push distance
        /// that went unused.
        /// </summary>
        [SerializeField] General_Damage_Effect          m_effect_on_collision_with_terrain = null;
        /// <summary>
        /// Its scaled damage is halved, and that half is applied to both the pushed actor and the
        /// actor it ran into.
        /// </summary>
        [SerializeField] General_Damage_Effect          m_effect_on_collision_with_actor   = null;
        /// <summary>
        /// Evaluated for each step of the path. Only drops that give positive fall damage add a
        /// timeline.
        /// </summary>
        [SerializeField] General_Damage_Effect          m_effect_on_fall                = null;
        /// <summary>
        /// Used only when the walk ends on a lower occupied tile. In that case it supplies the
        /// onward path, the timeline and the reposition segments.
        /// </summary>
        [SerializeField] Bounce_Effect                  m_bounce_effect                 = null;

        //----------------------------------------------------------------------------------------------------------
        public override N_application.Timeline get_effect_timeline( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position, ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies )
        {
            // Builds the timeline in this order: the move clip with per-tile events, then fall and
            // gadget timelines at each arrival time, then collision damage at push_time, then the
            // bounce.
            N_application.Timeline effect_timeline = new N_application.Timeline();

            // The pushed actor is whoever stands on the effect tile when the timeline is built.
            Actor target_actor = Base_Level.GS().get_inhabitant( effect_position );

            // These defaults mean no collision and no bounce. compute_destination_position
            // overwrites only the values that apply.
            Game_Position collision_position            = Game_Position.INVALID;
            bool          did_collide_with_terrain      = false;
            Actor         collided_with_actor           = null;
            bool          requires_additional_bounce    = false;

            // At time 0 both actors must still be on their current tiles before the push can play.
            dependencies.add_specific_actor_dependency( 0, source_actor, source_actor.get_position() );
            dependencies.add_specific_actor_dependency( 0, target_actor, effect_position );
            
            Game_Position push_source = get_push_source_position( source_actor.get_position(), ability_target_position );
            // The direction points from the push origin toward the effect tile, so the target
            // keeps moving the same way, away from the origin.
            E_Direction push_direction = Base_Level.get_direction_to_position( push_source, effect_position );

            Path push_path = compute_destination_position( source_actor, target_actor, effect_position, push_direction, 
                                                           ref collision_position, 
                                                           ref did_collide_with_terrain, 
                                                           ref collided_with_actor,
                                                           ref requires_additional_bounce
                                                         );

            // push_time stays 0 when the target never leaves its tile, so any collision damage and
            // bounce play at the start.
            int push_time = 0;
            // The stop tile equals the effect tile when the target can't be moved or its first
            // step is blocked. In that case no move clip is added.
            if( effect_position != collision_position )
            {
                // A single clip animates the whole path. The per-tile clips added below only
                // update the logical position at the matching times.
                Move_Actor_Model_Clip push_clip = new Move_Actor_Model_Clip( target_actor, push_path, false, Move_Actor_Model_Clip.E_Move_Type.EMT_Push );
                push_clip.set_speed_override( m_push_speed, 1f );
                effect_timeline.add_clip( 0, push_clip );

                // INVALID marks the first iteration. The first path entry is the start tile, which
                // is not a move, so no event is recorded for it.
                Game_Position current_position = Game_Position.INVALID;
                
                //compile the reposition sequences
                for( int i = 0; i < push_path.m_positions.Count; ++i )
                {
                    Game_Position path_position = push_path.m_positions[i];
                    // The time the move clip reaches this tile drives the dependency, the
                    // set-position clip, the sequence event, and the fall and gadget timelines for
                    // that step.
                    int time_at_position = push_clip.get_time_at_tile( path_position );

                    if( current_position != Game_Position.INVALID )
                    {
                        // if the next spot in the path is free, then simply record that
                        if( Base_Level.GS().get_inhabitant( path_position ) == null )
                        {
                            // At this time the tile must either be empty or already hold the
                            // pushed actor.
                            dependencies.add_empty_or_specific_actor_dependency( time_at_position, target_actor, path_position );
                            
                            // The last argument is true only on the stop tile.
                            effect_timeline.add_clip( time_at_position, new Set_Position_Clip( target_actor, path_position, path_position == collision_position ) );
                            position_sequence.add_event( time_at_position, target_actor, current_position, path_position );

                            // Moving the actor in the level now lets each later step see it on its
                            // new tile. The start tile is restored after the collision damage is
                            // worked out.
                            target_actor.set_position( path_position );

                            // evaluate whether falling and taking fall damage
                            if( m_effect_on_fall != null )
                            {
                                // Fall damage comes from the drop between the previous tile and
                                // this one. A zero or negative result adds nothing.
                                int fall_damage = (int)Base_Level.GS().calculate_fall_damage( m_effect_on_fall.get_effect_damage( source_actor ), current_position, path_position, 0 );
                                if( fall_damage > 0 )
                                {
                                    effect_timeline.add_timeline( time_at_position, m_effect_on_fall.get_damage_override_effect_timeline( source_actor, path_position, (uint)fall_damage ) );
                                }
                            }

                            // if it's not the first tile in the path, see if there's a gadget to process so we can trigger the gadget's effect and report on it
                            if( i != 0 )
                            {
                                // Each gadget on the entered tile that triggers on entry adds its
                                // own timeline at the arrival time.
                                List<Gadget> gadgets = Combat_Path.GS().get_gadget_controller().get_gadgets_for_position( path_position );
                                if( gadgets != null && gadgets.Count > 0 )
                                {
                                    foreach( Gadget gadget in gadgets )
                                    {
                                        if( gadget.is_triggered_on_entry() )
                                        {
                                            effect_timeline.add_timeline( time_at_position, gadget.get_effect_timeline() );
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An occupied tile on the path can only be the lower actor the walk
                            // ended on for a bounce. The push waits on that occupant and records
                            // the move, but adds no set-position clip and runs no fall or gadget
                            // checks.
                            dependencies.add_specific_actor_dependency( time_at_position, Base_Level.GS().get_inhabitant( path_position ), path_position );
                            position_sequence.add_event( time_at_position, target_actor, current_position, path_position );
                        }
                    }

                    current_position = path_position;
                }
                // push_time is the moment the move clip reaches the stop tile, so collision damage
                // and the bounce line up with the impact.
                push_time = push_clip.get_time_at_tile( collision_position );
            }

            //calculate percentage based on speed of push
            int push_distance = Base_Level.get_horizontal_distance( effect_position, collision_position );
            // The divisor is the package's own move_speed, read again here, not the distance after
            // resource scaling.
            int move_speed = m_push_package.get_params().move_speed;

            // Damage scales with the distance left unused. With a move_speed of 4 and a push of 1
            // tile, percent is (4-1)/4 = 0.75, and a full 4-tile push gives 0.
            float percent = (float)(move_speed - push_distance)/(float)move_speed;
            
            // The target sits on its stop tile while the collision damage timelines are built.
            target_actor.set_position( collision_position );

            if( did_collide_with_terrain && m_effect_on_collision_with_terrain != null )
            {
                uint terrain_collide_damage = (uint)m_effect_on_collision_with_terrain.get_effect_damage( source_actor );
                // The uint cast truncates the result. A base of 10 at percent 0.75 gives 7.
                uint scaled_damage = (uint)( percent * terrain_collide_damage );
                effect_timeline.add_timeline( push_time, m_effect_on_collision_with_terrain.get_damage_override_effect_timeline( source_actor, collision_position, scaled_damage ) );
            }
            
            if( collided_with_actor != null && m_effect_on_collision_with_actor != null )
            {
                // The actor that was hit must still be on its tile at the moment of impact.
                dependencies.add_specific_actor_dependency( push_time, collided_with_actor, collided_with_actor.get_position() );
                
                // split up the scaled damage between the two targets since they technically collide at the same time
                uint actor_collide_damage = (uint)m_effect_on_collision_with_actor.get_effect_damage( source_actor );
                float scaled_value = actor_collide_damage * percent;
                // A base of 10 at percent 0.75 gives 7.5. Halving and truncating that gives 3 to
                // each actor.
                uint scaled_damage = (uint)(scaled_value/2.0f);

                effect_timeline.add_timeline( push_time, m_effect_on_collision_with_actor.get_damage_override_effect_timeline( source_actor, collision_position, scaled_damage ));
                // The second half lands on the actor that was hit, at that actor's own tile.
                effect_timeline.add_timeline( push_time, m_effect_on_collision_with_actor.get_damage_override_effect_timeline( source_actor, collided_with_actor.get_position(), scaled_damage ));
            }

            // The start tile is restored so the level is unchanged once this method returns. The
            // clips and the position sequence carry the move when the timeline plays.
            target_actor.set_position( effect_position );

            // if the collision was with a overly tall structure, we compute a path to bounce back down with some timeline
            if( requires_additional_bounce )
            {
                // The bounce fills in a fresh sequence and a fresh dependency list, which are then
                // merged in at push_time so their times become relative to the impact.
                Actor_Position_Sequence       new_position_sequence = new Actor_Position_Sequence();
                Timeline_Dependency_List      new_dependencies      = new Timeline_Dependency_List();
                effect_timeline.add_timeline( push_time, m_bounce_effect.get_bounce_timeline( collision_position, target_actor, push_direction, ref new_position_sequence, ref new_dependencies ) );
                position_sequence.add_sequence( push_time, new_position_sequence );
                dependencies.add_dependency_list( push_time, new_dependencies );
            }

            return effect_timeline;
        }

        //----------------------------------------------------------------------------------------------------------
        public override bool modifies_actor_position( Actor source_actor, Game_Position effect_position )
        {
            // Always true, even for immovable targets or blocked pushes.
            return true;
        }

        //----------------------------------------------------------------------------------------------------------
        public override List<Actor> get_affected_actors( Actor source_actor, Game_Position target_position, Game_Position effect_position )
        {
            // The list holds exactly one entry: the value get_inhabitant returns for the effect
            // tile.
            Actor target_actor = Base_Level.GS().get_inhabitant( effect_position );

            List<Actor> result           = new List<Actor>();
            result.Add( target_actor );

            return result;
        }

        //----------------------------------------------------------------------------------------------------------
        public override Game_Position get_result_position_for_actor( Actor actor, Actor source_actor, Game_Position target_position )
        {
            // Runs the same walk from the actor's own tile instead of the effect tile, without
            // building clips and without moving anyone in the level.
            Game_Position collision_position            = Game_Position.INVALID;
            bool          did_collide_with_terrain      = false;
            Actor         collided_with_actor           = null;
            bool          requires_additional_bounce    = false;         

            Game_Position push_source = get_push_source_position( source_actor.get_position(), target_position );
            E_Direction push_direction = Base_Level.get_direction_to_position( push_source, actor.get_position() );

            compute_destination_position( source_actor, actor, actor.get_position(), push_direction, 
                                          ref collision_position, 
                                          ref did_collide_with_terrain, 
                                          ref collided_with_actor, 
                                          ref requires_additional_bounce 
                                        );

            if( requires_additional_bounce )
            {
                // figure out where the actor will get to after the bounce
                List<Game_Position> bounce_path = m_bounce_effect.compute_bounce_path( actor, collision_position, push_direction );
                // The final tile is the last entry of the bounce path, not the tile where the
                // impact happened.
                collision_position = bounce_path[bounce_path.Count - 1];
            }

            return collision_position;
        } 

        //----------------------------------------------------------------------------------------------------------
        public override List<Effect_Output_Modifier> get_output_modifiers( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position )
        {
            // Adds at most one collision modifier and at most one fall modifier.
            List<Effect_Output_Modifier> output_modifiers = new List<Effect_Output_Modifier>();

            Actor target_actor = Base_Level.GS().get_inhabitant( effect_position );

            Game_Position collision_position            = Game_Position.INVALID;
            bool          did_collide_with_terrain      = false;
            Actor         collided_with_actor           = null;
            bool          requires_additional_bounce    = false;

            Game_Position push_source = get_push_source_position( source_actor.get_position(), ability_target_position );
            E_Direction push_direction = Base_Level.get_direction_to_position( push_source, effect_position );

            Path push_path = compute_destination_position( source_actor, target_actor, effect_position, push_direction, 
                                                           ref collision_position, 
                                                           ref did_collide_with_terrain, 
                                                           ref collided_with_actor,
                                                           ref requires_additional_bounce
                                                         );

            // check for output modifiers around collision
            if( (did_collide_with_terrain && m_effect_on_collision_with_terrain != null) ||
                (collided_with_actor != null && m_effect_on_collision_with_actor != null ) )
            {
                // A collision counts only when the matching collision effect is configured, so an
                // effect left null adds no modifier.
                output_modifiers.Add( new Effect_Output_Modifier( E_Modifier_Type.EMT_Collision, E_Matchup_Result.EMR_Positive ) );
            }
            
            // check for output modifiers around fall
            bool evaluated_fall_damage = false;
            // Fall damage is checked along the path without moving the actor in the level, so each
            // height check uses the level as it was before the push.
            if( m_effect_on_fall != null )
            {
                Game_Position current_position = Game_Position.INVALID;

                for( int i = 0; i < push_path.m_positions.Count; ++i )
                {
                    Game_Position path_position = push_path.m_positions[i];

                    if( current_position != Game_Position.INVALID)
                    {
                        // if the next spot in the path is free, then simply record that
                        if( Base_Level.GS().get_inhabitant( path_position ) == null )
                        {
                            int fall_damage = (int)Base_Level.GS().calculate_fall_damage( m_effect_on_fall.get_effect_damage( source_actor ), current_position, path_position, 0 );
                            if( fall_damage > 0 )
                            {
                                output_modifiers.Add( new Effect_Output_Modifier( E_Modifier_Type.EMT_Fall, E_Matchup_Result.EMR_Positive ) );
                                evaluated_fall_damage = true;
                                // The first damaging drop is enough to add one fall modifier.
                                break;
                            }
                        }
                    }
                    current_position = path_position;
                }
            }

            // check bounce back for fall damage
            if( !evaluated_fall_damage )
            {
                if( requires_additional_bounce )
                {
                    int fall_damage = m_bounce_effect.get_fall_damage( target_actor, collision_position, push_direction );
                    if( fall_damage > 0 )
                    {
                        output_modifiers.Add( new Effect_Output_Modifier( E_Modifier_Type.EMT_Fall, E_Matchup_Result.EMR_Positive ) );
                    }
                }
            }

            return output_modifiers;
        }

        //----------------------------------------------------------------------------------------------------------
        public override List<Reposition_Path_Segment> get_reposition_path_segments( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position )
        {
            // Turns the walk into straight segments for the reposition highlight, splitting at
            // each height change into horizontal and vertical parts.
            List<Reposition_Path_Segment> results = new List<Reposition_Path_Segment>();

            Actor target_actor = Base_Level.GS().get_inhabitant( effect_position );

            Game_Position collision_position            = Game_Position.INVALID;
            bool          did_collide_with_terrain      = false;
            Actor         collided_with_actor           = null;
            bool          requires_additional_bounce    = false;

            Game_Position push_source = get_push_source_position( source_actor.get_position(), ability_target_position );
            E_Direction push_direction = Base_Level.get_direction_to_position( push_source, effect_position );

            Path push_path = compute_destination_position( source_actor, target_actor, effect_position, push_direction, 
                                                           ref collision_position, 
                                                           ref did_collide_with_terrain, 
                                                           ref collided_with_actor,
                                                           ref requires_additional_bounce
                                                         );

            // A path that holds only the start tile gives an empty list, with no bounce segments
            // either.
            if( push_path.m_positions.Count > 1 )
            {
                Reposition_Path_Segment segment;
                segment = new Reposition_Path_Segment();
                segment.type = Reposition_Path_Segment.E_Type.ET_Straight;
                segment.source = push_path.m_positions[0];

                for( int i = 1; i < push_path.m_positions.Count; ++i )
                {
                    // Despite its name, old_position is the next tile along the path.
                    Game_Position old_position = push_path.m_positions[i];

                    // if these two positions don't share the same level, then we split it into two horizontal lines
                    if( segment.source.y != old_position.y )
                    {
                        // Moving up: the climb is drawn as a vertical rise at the current column,
                        // then a horizontal run at the new height.
                        if( segment.source.y < old_position.y )
                        {
                            // if the result will be a jump that the actor can't actually perform, then create a placeholder destination
                            if( Game_Position.RectilinearDistance( segment.source, old_position ) > 1)
                            {
                                segment.destination = push_path.m_positions[i-1];
                                results.Add( segment );

                                segment = new Reposition_Path_Segment();
                                segment.type = Reposition_Path_Segment.E_Type.ET_Straight;
                                segment.source = push_path.m_positions[i-1];
                            }

                            Game_Position considered_position = segment.source;
                            // The corner point keeps the segment start's column but takes the next
                            // tile's height.
                            considered_position.y = old_position.y;

                            segment.destination = considered_position;
                            results.Add( segment );

                            segment = new Reposition_Path_Segment();
                            segment.type = Reposition_Path_Segment.E_Type.ET_Straight;
                            segment.source = considered_position;
                        }
                        else if( segment.source.y > old_position.y )
                        {
                            // Moving down: a horizontal run at the current height to just above
                            // the next tile, a vertical drop onto it, then a new segment starting
                            // from it.
                            Game_Position considered_position = old_position;
                            considered_position.y = segment.source.y;

                            segment.destination = considered_position;
                            results.Add( segment );

                            segment = new Reposition_Path_Segment();
                            segment.type = Reposition_Path_Segment.E_Type.ET_Straight;
                            segment.source = considered_position;
                            segment.destination = old_position;
                            results.Add( segment );

                            segment = new Reposition_Path_Segment();
                            segment.type = Reposition_Path_Segment.E_Type.ET_Straight;
                            segment.source = old_position;
                        }
                    }

                    // On level ground the open segment simply reaches further, so a straight flat
                    // push becomes one segment.
                    segment.destination = old_position;
                }

                results.Add( segment );

                // if it requires an additional bounce, simply add that route since we're getting information for the reposition highlight only
                if( requires_additional_bounce )
                {
                    // The bounce segments are appended after the push segments.
                    results.AddRange( m_bounce_effect.get_reposition_path_segments( target_actor, collision_position, push_direction ) );
                }
            }

            return results;
        }

        //----------------------------------------------------------------------------------------------------------        
        private Game_Position get_push_source_position( Game_Position ability_source_position, Game_Position ability_target_position )
        {
            if( m_push_source == E_Push_Source.EPS_Ability_Source_Position )
            {
                return ability_source_position;
            }
            else if( m_push_source == E_Push_Source.EPS_Ability_Target_Position )
            {
                return ability_target_position;
            }
            // Reached for EPS_INVALID and EPS_COUNT.
            return Game_Position.INVALID;   
        }

        //----------------------------------------------------------------------------------------------------------
        private Path compute_destination_position( Actor source_actor, Actor target_actor, Game_Position start_position, E_Direction push_direction, ref Game_Position destination_position, ref bool collides_with_terrain, ref Actor collides_with_actor, ref bool requires_bounce_resolution )
        {
            // The path always starts with the start tile. The ref flags are not reset here, so
            // callers must set them to their no-collision defaults first.
            Path result = new Path( start_position );

            destination_position         = start_position;

            // can't move the target if they aren't moveable
            if( !target_actor.can_be_moved() )
            {
                // The target stays on its start tile and no collision flags are set, so no
                // collision damage is applied.
                return result;
            }

            // The package's params are copied into a local before the resource scaling below
            // changes move_speed.
            Movement_Package.Travel_Params travel_params = m_push_package.get_params();

            if( !String.IsNullOrEmpty( m_resource_to_scale_push_distance ) )
            {
                Combat_Resource combat_resource = source_actor.get_combat_resource_package().get_resource( m_resource_to_scale_push_distance );
                if( combat_resource != null )
                {
                    travel_params.move_speed = (int)(combat_resource.m_amount * m_resource_to_distance_ratio);
                }
            }

            Pathfind_Query query = new Pathfind_Query( target_actor, travel_params );

            //make some assumptions there will be no other units in here
            Pathfind.GS().recalculate_paths( start_position, query );

            // Each step tries to move exactly one tile. move_speed caps the number of steps, and a
            // speed of 0 or less moves nothing.
            for( int i = 1; i <= travel_params.move_speed; ++i )
            {
                // The highest height allowed for the next tile is the current height plus the
                // allowed climb. For example, height 2 with an ascent of 1 allows up to 3.
                int height = Base_Level.GS().get_height( destination_position ) + travel_params.max_ascent_per_step;

                Game_Position trial_position = Base_Level.GS().get_highest_valid_adjacent_position( destination_position, push_direction, height );

                // if the trial position is useless, we stop where we are at
                if( !Base_Level.GS().is_valid_position( trial_position ) )
                {
                    // With no usable tile ahead, the walk stops on the current tile as a terrain
                    // collision.
                    collides_with_terrain = true;
                    break;
                }

                // if the target position can't be visited, stop at current position, unless it's a unit, then apply collision damage to that unit
                if( !Pathfind.GS().is_visitable( trial_position ) )
                {
                    Actor inhabitant = Base_Level.GS().get_inhabitant( trial_position );

                    // if there is an occupant in the collision position, we record it to calculate damage only where the target is going to collide
                    if( inhabitant != null )
                    {
                        // Example: standing at height 3 with an occupant at height 1 gives -2. The
                        // occupant is lower, so the pushed actor ends on that tile and bounces off
                        // it.
                        int height_difference = Base_Level.GS().get_height( trial_position ) - Base_Level.GS().get_height( destination_position );
                        if( height_difference < 0 )
                        {
                            requires_bounce_resolution  = true;
                            destination_position        = trial_position;
                            result.add_position( trial_position );
                            break;
                        }
                        else if( ( height_difference ) <= travel_params.max_ascent_per_step )
                        {
                            collides_with_actor = inhabitant;
                        }
                    }

                    // An empty unvisitable tile, or an occupant too high to reach, is treated as
                    // terrain.
                    if( collides_with_actor == null )
                    {
                        collides_with_terrain = true;
                    }
                    break;
                } 

                destination_position = trial_position;
                result.add_position( trial_position );
            }

            return result;
        }
    }
} // end N_combat_path namespace
