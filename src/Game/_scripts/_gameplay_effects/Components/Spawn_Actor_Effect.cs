/*
 * Creates an actor from a character definition on the effect tile. The timeline needs the tile to
 * be empty at time 0, spawns the actor at time 0, and records it in the position sequence as
 * appearing at time 1. get_spawned_actor decides which way the new actor faces: the configured
 * direction, or else the direction from the source actor to the effect tile.
 */
using UnityEngine;

namespace N_combat_path
{
    public class Spawn_Actor_Effect : Effect
    {
        //----------------------------------------------------------------------------------------------------------------
        [SerializeField]
        Character_Definition            m_definition        = null;

        [SerializeField]
        E_Direction                     m_spawn_direction   = E_Direction.INVALID;
        
        //----------------------------------------------------------------------------------------------------------------        
        public override N_application.Timeline get_effect_timeline( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position, ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies )
        {
            N_application.Timeline effect_timeline = new N_application.Timeline();

            // The spawn can only play once the effect tile holds no actor.
            dependencies.add_empty_dependency( 0, effect_position );

            Spawn_Actor_Clip clip = new Spawn_Actor_Clip( get_spawned_actor( source_actor, ability_target_position, effect_position ) );
            effect_timeline.add_clip( 0, clip );
            
            // The INVALID starting tile marks the actor as appearing, not moving from somewhere.
            // The event is placed at time 1, one step after the spawn clip.
            position_sequence.add_event( 1, clip.get_actor(), Game_Position.INVALID, effect_position );

            return effect_timeline;
        }

        //----------------------------------------------------------------------------------------------------------------
        public override bool modifies_actor_list( Actor source_actor, Game_Position effect_position )
        {
            // Always true.
            return true;
        }

        //----------------------------------------------------------------------------------------------------------------
        public override Combat_Path_Data.Actor_Data get_spawned_actor( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position )
        {
            E_Direction spawn_direction = m_spawn_direction;
            // With INVALID, the default, the spawned actor faces away from the source. For
            // example, when the source is west of the tile, the new actor faces the same way the
            // line from the source to the tile points.
            if( spawn_direction == E_Direction.INVALID )
            {
                spawn_direction = Base_Level.get_direction_to_position( source_actor.get_position(), effect_position );
            }

            // The definition's name doubles as the actor's name, and the last argument is passed
            // as null.
            return new Combat_Path_Data.Actor_Data( m_definition.get_name(), m_definition, effect_position, spawn_direction, null );
        }
    }
} // end N_combat_path namespace
