/*
 * Swaps the acting actor with the actor standing on the effect tile and turns each of them to face
 * along the line between the two tiles. process performs the swap on the live board.
 * get_effect_timeline builds the animation and dependency data for the swap and briefly moves both
 * actors so that entry-triggered gadgets on both tiles can add their timelines. The prediction
 * queries report where each actor ends up and which way it faces. A swap is skipped when either
 * actor cannot be moved.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu( "Game/Effects/Swap Position Effect" )]
public class Swap_Position_Effect : Effect
{
    /// <summary>
    /// Reads the source actor's tile before moving anything, because that tile becomes the
    /// inhabitant's destination once the source actor has been placed on the effect tile.
    /// </summary>
    public override bool process( Actor source_actor, N_combat_path.Game_Position ability_target_tile, N_combat_path.Game_Position effect_tile )
    {
        base.process( source_actor, ability_target_tile, effect_tile );
        
        N_combat_path.Game_Position source_actor_position = source_actor.get_position();
        // The effect tile must hold an actor, since the inhabitant is dereferenced below without a
        // null check.
        Actor inhabitant = N_combat_path.Base_Level.GS().get_inhabitant( effect_tile );

        // Positions are exchanged only when both actors can be moved, but the facing changes and
        // position commits below run in every case, so an immovable pair still turns toward each
        // other.
        if( source_actor.can_be_moved() && inhabitant.can_be_moved() )
        {
            source_actor.set_position( effect_tile );
            inhabitant.set_position( source_actor_position );
        }

        source_actor.set_facing( N_combat_path.Base_Level.get_direction_to_position( effect_tile, source_actor_position ) );
        inhabitant.set_facing( N_combat_path.Base_Level.get_direction_to_position( source_actor_position, effect_tile ) );

        source_actor.commit_position_change( true );
        inhabitant.commit_position_change( true );    

        return false;       
    }

    /// <summary>
    /// Both actors must hold their current tiles at time 0. The swap's game logic and both position
    /// events run at time 1, and gadget timelines are appended after that.
    /// </summary>
    public override N_application.Timeline get_effect_timeline( Actor source_actor, N_combat_path.Game_Position ability_target_tile, N_combat_path.Game_Position effect_tile, ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies )
    {
        N_application.Timeline timeline = new N_application.Timeline();

        N_combat_path.Game_Position source_position = source_actor.get_position();
        N_combat_path.Game_Position destination_position = effect_tile;
        Actor inhabitant = N_combat_path.Base_Level.GS().get_inhabitant( effect_tile );

        dependencies.add_specific_actor_dependency( 0, source_actor, source_actor.get_position() );
        dependencies.add_specific_actor_dependency( 0, inhabitant, effect_tile );

        // The clip runs process at playback time, so the board is actually changed only when the
        // timeline reaches this point.
        timeline.add_clip( 1, new N_combat_path.Process_Game_Logic_Clip( this, source_actor, ability_target_tile, effect_tile ) );

        position_sequence.add_event( 1, source_actor, source_position, destination_position );
        position_sequence.add_event( 1, inhabitant, destination_position, source_position );

        // simulate this to compute the end result of potential gadgets in the list and how it goes on the timeline
        source_actor.set_position( destination_position );
        // The positions are swapped temporarily so that each gadget sees the actor that would
        // enter its tile when it builds its timeline.
        inhabitant.set_position( source_position );

        // Gadgets on the source tile are the ones the inhabitant enters. Only gadgets that trigger
        // on entry contribute a timeline.
        List<N_combat_path.Gadget> gadgets = Combat_Path.GS().get_gadget_controller().get_gadgets_for_position( source_position );
        if( gadgets != null && gadgets.Count > 0 )
        {
            foreach( N_combat_path.Gadget gadget in gadgets )
            {
                if( gadget.is_triggered_on_entry() )
                {
                    timeline.append_timeline( gadget.get_effect_timeline() );
                }
            }
        }

        // Gadgets on the destination tile are the ones the source actor enters.
        gadgets = Combat_Path.GS().get_gadget_controller().get_gadgets_for_position( destination_position );
        if( gadgets != null && gadgets.Count > 0 )
        {
            foreach( N_combat_path.Gadget gadget in gadgets )
            {
                if( gadget.is_triggered_on_entry() )
                {
                    timeline.append_timeline( gadget.get_effect_timeline() );
                }
            }
        }

        // restore actual positions
        source_actor.set_position( source_position );
        // Restores both real positions, so that building a timeline leaves the board as it was and
        // process can read the true starting tiles later.
        inhabitant.set_position( destination_position );

        return timeline;
    }

    public override bool modifies_actor_position( Actor source_actor, N_combat_path.Game_Position effect_tile )
    {
        return true;
    }

    public override bool modifies_actor_facing( Actor source_actor, N_combat_path.Game_Position effect_tile )
    {
        return true;
    }
    
    /// <summary>
    /// Looks up the inhabitant on target_tile rather than effect_tile, and returns the source actor
    /// first and that inhabitant second.
    /// </summary>
    public override List<Actor> get_affected_actors( Actor source_actor, N_combat_path.Game_Position target_tile, N_combat_path.Game_Position effect_tile )
    {
        Actor inhabitant = N_combat_path.Base_Level.GS().get_inhabitant( target_tile );

        List<Actor> result = new List<Actor>();
        result.Add( source_actor );
        result.Add( inhabitant );
        return result;
    }

    /// <summary>
    /// Example: the source is on A and the inhabitant is on B. If both can move, the source
    /// resolves to B and the inhabitant to A. If either cannot move, each stays where it is. Any
    /// other actor falls through to the base result.
    /// </summary>
    public override N_combat_path.Game_Position get_result_position_for_actor( Actor actor, Actor source_actor, N_combat_path.Game_Position target_tile )
    {
        Actor inhabitant = N_combat_path.Base_Level.GS().get_inhabitant( target_tile );
        if( !source_actor.can_be_moved() || !inhabitant.can_be_moved() )
        {
            if( inhabitant == actor )
            {
                return target_tile;
            }
            else if( source_actor == actor )
            {
                return source_actor.get_position();
            }
        }
        else
        {
            if( inhabitant == actor )
            {
                return source_actor.get_position();
            }
            else if( source_actor == actor )
            {
                return target_tile;
            }            
        }

        return base.get_result_position_for_actor( actor, source_actor, target_tile );
    }

    /// <summary>
    /// The inhabitant and the source actor get opposite directions built from the same two tiles,
    /// the same pairing that process applies.
    /// </summary>
    public override E_Direction get_result_facing_for_actor( Actor actor, Actor source_actor, N_combat_path.Game_Position source_tile, N_combat_path.Game_Position target_tile ) 
    {
        Actor inhabitant = N_combat_path.Base_Level.GS().get_inhabitant( target_tile );
        if( inhabitant == actor )
        {
            return N_combat_path.Base_Level.get_direction_to_position( source_tile, target_tile ); 
        }
        else if( source_actor == actor )
        {
            return N_combat_path.Base_Level.get_direction_to_position( target_tile, source_tile ); 
        }

        return base.get_result_facing_for_actor( actor, source_actor, source_tile, target_tile );        
    }
}
