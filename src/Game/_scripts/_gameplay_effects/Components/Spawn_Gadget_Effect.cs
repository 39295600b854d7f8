/*
 * Places the configured gadget on the effect tile with a single clip at time 0. It answers
 * damage-type, output-modifier, damage and healing queries by forwarding them to the effect
 * carried by that gadget's info, so previews show what the gadget itself will do. When the gadget
 * has no effect, these queries return None, an empty list or 0.
 */
using UnityEngine;
using System.Collections.Generic;

namespace N_combat_path
{
    public class Spawn_Gadget_Effect : Effect
    {
        //----------------------------------------------------------------------------------------------------------------
        [SerializeField]
        Gadget_Info                     m_gadget_to_spawn               = null;
        
        /// <summary>
        /// This only controls whether get_effect_damage and get_effect_healing pass on the gadget's
        /// values. Damage type and output modifiers are always forwarded.
        /// </summary>
        [SerializeField]
        bool                            m_should_report_damage_healing  = true;

        //----------------------------------------------------------------------------------------------------------------        
        public override N_application.Timeline get_effect_timeline( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position, ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies )
        {
            N_application.Timeline effect_timeline = new N_application.Timeline();

            Spawn_Gadget_Clip clip = new Spawn_Gadget_Clip( m_gadget_to_spawn, effect_position, source_actor );
            effect_timeline.add_clip( 0, clip );

            return effect_timeline;
        }

        //----------------------------------------------------------------------------------------------------------------
        public override bool modifies_gadget_list( Actor source_actor, Game_Position effect_position )
        {
            // Always true, because this effect adds a gadget.
            return true;
        }
       
        //----------------------------------------------------------------------------------------------------------------
        public override Combat_Path_Data.Gadget_Data get_spawned_gadget( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position )
        {
            // The gadget data for previews uses the same gadget info and tile as the spawn clip.
            return new Combat_Path_Data.Gadget_Data( m_gadget_to_spawn, effect_position );
        }

        //----------------------------------------------------------------------------------------------------------------
        public override E_Damage_Type get_effect_damage_type()
        {
            Effect effect = m_gadget_to_spawn.get_effect();
            if( effect != null )
            {            
                return effect.get_effect_damage_type();
            }

            // When the gadget carries no effect, the damage type is None.
            return E_Damage_Type.None;
        }

        //----------------------------------------------------------------------------------------------------------------
        public override List<Effect_Output_Modifier> get_output_modifiers( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position )
        {
            Effect effect = m_gadget_to_spawn.get_effect();
            if( effect != null )
            {            
                return effect.get_output_modifiers( source_actor, ability_target_position, effect_position );
            }

            // A gadget without an effect gives a new, empty list instead of null.
            return new List<Effect_Output_Modifier>();
        }

        //----------------------------------------------------------------------------------------------------------------
        public override int get_effect_damage( Actor source_actor )
        {
            // When reporting is turned off, the result is 0 even if the gadget's effect deals
            // damage.
            if( m_should_report_damage_healing )
            {
                Effect effect = m_gadget_to_spawn.get_effect();
                if( effect != null )
                {
                    return effect.get_effect_damage( source_actor );
                }
            }

            return 0;
        }

        //----------------------------------------------------------------------------------------------------------------
        public override int get_effect_healing( Actor source_actor )
        {
            // Healing follows the same rule as damage: 0 when reporting is off or the gadget has
            // no effect.
            if( m_should_report_damage_healing )
            {
                Effect effect = m_gadget_to_spawn.get_effect();
                if( effect != null )
                {
                    return effect.get_effect_healing( source_actor );
                }
            }

            return 0;
        }
    }
} // end N_combat_path namespace
