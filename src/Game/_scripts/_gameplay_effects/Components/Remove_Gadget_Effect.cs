/*
 * Adds one clip at time 0 that removes the configured gadget from the effect tile, passing along
 * the source actor.
 */
using UnityEngine;

namespace N_combat_path
{
    public class Remove_Gadget_Effect : Effect
    {
        [SerializeField]
        Gadget_Info m_gadget_to_remove  = null;

        public override N_application.Timeline get_effect_timeline( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position, ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies )
        {
            N_application.Timeline effect_timeline = new N_application.Timeline();

            Remove_Gadget_Clip clip = new Remove_Gadget_Clip( m_gadget_to_remove, effect_position, source_actor );
            effect_timeline.add_clip( 0, clip );

            return effect_timeline;
        }
    }
} // end N_combat_path namespace
