/*
 * Applies a serialized list of resource changes through a single clip at time 0. A serialized
 * target type chooses whether the changes go to the source actor or to the actor on the effect
 * tile. No dependencies or position events are recorded.
 */
using UnityEngine;
using N_application;

namespace N_combat_path
{
    public class Modify_Resources_Effect : Effect
    {
        /// <summary>
        /// Values count up from -1, so ETT_Source_Actor is 0, ETT_Effect_Actor is 1 and ETT_COUNT
        /// is 2.
        /// </summary>
        public enum E_Target_Type : int
        {
            ETT_INVALID = -1,
            ETT_Source_Actor,
            ETT_Effect_Actor,

            ETT_COUNT
        }

        //- Serialized
        [SerializeField] private E_Target_Type m_target_type;
        [SerializeField] private Combat_Resource[] m_resources_to_apply;

        //- Properties
        public override Timeline get_effect_timeline( Actor source_actor, 
                                                      Game_Position ability_target_position, 
                                                      Game_Position effect_position,
                                                      ref Actor_Position_Sequence position_sequence,
                                                      ref Timeline_Dependency_List dependencies)
        {
            Timeline t = new Timeline();

            Actor target = null;
            // ETT_Source_Actor picks the caster. ETT_Effect_Actor picks whoever currently stands
            // on the effect tile.
            if (m_target_type == E_Target_Type.ETT_Source_Actor)
            {
                target = source_actor;
            }
            else if (m_target_type == E_Target_Type.ETT_Effect_Actor)
            {
                target = Base_Level.GS().get_inhabitant(effect_position);
            }

            t.add_clip(0, new Modify_Resources_Clip(target, m_resources_to_apply));

            return t;
        }
    }
}
