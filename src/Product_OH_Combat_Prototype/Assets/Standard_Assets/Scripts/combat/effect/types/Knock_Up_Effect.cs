/*
 * Lifts the actor on the effect tile by some height and, if a fall effect is set, schedules fall
 * damage for when the lift clip ends. The height is the serialized default, unless a named combat
 * resource on the source actor picks an entry from a per-resource height table. Both the source
 * and the target must be on their current tiles at time 0.
 */
using UnityEngine;
using N_application;

namespace N_combat_path
{
    public class Knock_Up_Effect : Effect
    {
        //- Serialized
        [SerializeField] private int m_height_to_add;
        [SerializeField] private string m_resource_to_scale_knock_up_height;
        [SerializeField] private int[] m_explicit_height_to_add_per_resource;
        [SerializeField] private AnimationCurve m_arc_animation_curve;
        [SerializeField] private General_Damage_Effect m_effect_on_fall;

        //- Properties
        public override Timeline get_effect_timeline(Actor source_actor,
                                                     Game_Position ability_target_position,
                                                     Game_Position effect_position,
                                                     ref Actor_Position_Sequence position_sequence,
                                                     ref Timeline_Dependency_List dependencies)
        {
            Timeline t = new Timeline();

            Actor target = Base_Level.GS().get_inhabitant(effect_position);
            dependencies.add_specific_actor_dependency(0, source_actor, source_actor.get_position());
            dependencies.add_specific_actor_dependency(0, target, effect_position);

            int final_height_moved = m_height_to_add;
            // The table is used only when a resource name is set and the table has entries.
            // Otherwise the default height stands.
            if(!string.IsNullOrEmpty(m_resource_to_scale_knock_up_height) && m_explicit_height_to_add_per_resource.Length > 0)
            {
                Combat_Resource resource = source_actor.get_combat_resource_package().get_resource(m_resource_to_scale_knock_up_height);
                if (resource != null)
                {
                    //- Gain 1 stack of resource, use index 0. aka: resource_to_use - 1
                    int index = (int)(resource.m_amount) - 1;
                    // With amount 1 the index is 0, and with amount 3 it is 2. An amount of 0, or
                    // one that points past the end of the table, keeps the default height.
                    if (index >= 0 && index < m_explicit_height_to_add_per_resource.Length)
                    {
                        final_height_moved = m_explicit_height_to_add_per_resource[index];
                    }
                }
            }

            Knock_Up_Actor_Model_Clip motion_clip = new Knock_Up_Actor_Model_Clip(target, final_height_moved, m_arc_animation_curve);
            t.add_clip(0, motion_clip);

            if (m_effect_on_fall != null)
            {
                // The effect tile is passed as both positions. The other inputs are the fall
                // effect's base damage and the chosen lift height.
                int damage = Base_Level.GS().calculate_fall_damage(m_effect_on_fall.get_effect_damage(source_actor),
                                                                       effect_position,
                                                                       effect_position,
                                                                       final_height_moved);

                // A zero or negative result adds nothing. Positive damage is scheduled at the end
                // of the lift clip and passed on as an unsigned override amount.
                if (damage > 0)
                {
                    int damage_event_time = motion_clip.get_duration();
                    t.add_timeline(damage_event_time, m_effect_on_fall.get_damage_override_effect_timeline(source_actor, effect_position, (uint)damage));
                }
            }
            return t;
        }
    }
}
