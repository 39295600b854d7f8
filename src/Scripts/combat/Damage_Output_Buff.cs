/*
 * Changes the damage the buffed actor deals. apply_IMPL registers buff_damage as a source
 * pre-adjustment callback on the actor, and remove_IMPL unregisters it. For each calculation, the
 * callback filters by damage effect and can scale the three configured modifiers by how many whole
 * resource units the source holds. It then passes the modifiers into the calculation.
 */
using UnityEngine;

namespace N_combat_path
{
    public class Damage_Output_Buff : Buff
    {
        [SerializeField]
        private int m_additive_damage_modifier;

        /// <summary>
        /// Defaults to 1 so an unconfigured buff leaves multiplication neutral.
        /// </summary>
        [SerializeField]
        private float m_multiplicative_damage_modifier = 1f;

        [SerializeField]
        private float m_add_multiply_damage_modifier;

        [SerializeField]
        private General_Damage_Effect[] m_affected_damage_effects;

        [SerializeField]
        private General_Damage_Effect[] m_ignored_damage_effects;

        [SerializeField]
        private bool m_scale_by_resource_unit;

        [SerializeField]
        private Combat_Resource m_resource_unit;

        protected override void apply_IMPL()
        {
            m_buff_actor.add_source_pre_adjustment_damage_callback(buff_damage);
        }

        protected override void remove_IMPL()
        {
            m_buff_actor.remove_source_pre_adjustment_damage_callback(buff_damage);
        }

        private void buff_damage(ref Damage_Calculator.Damage_Calculation damage)
        {
            bool damage_valid = true;
            // if there are affected damage effects, sift through them
            if (m_affected_damage_effects != null && m_affected_damage_effects.Length > 0)
            {
                // A non-empty affected list works as a whitelist, so damage from any other effect
                // is left untouched; a null or empty list allows every effect.
                bool can_modify = false;
                foreach (General_Damage_Effect damage_effect in m_affected_damage_effects)
                {
                    if (damage_effect == damage.get_damage_effect())
                    {
                        can_modify = true;
                        break;
                    }
                }
                if (!can_modify) { damage_valid = false; }
            }

            // if there are ignored damage effects, sift through them
            if (m_ignored_damage_effects != null && m_ignored_damage_effects.Length > 0)
            {
                // The ignore list is checked afterwards and overrides the whitelist.
                foreach (General_Damage_Effect damage_effect in m_ignored_damage_effects)
                {
                    if (damage_effect == damage.get_damage_effect())
                    {
                        damage_valid = false;
                        break;
                    }
                }
            }

            if (damage_valid)
            {
                int add = m_additive_damage_modifier;
                float mult = m_multiplicative_damage_modifier;
                float add_mult= m_add_multiply_damage_modifier;

                if (m_scale_by_resource_unit)
                {
                    Actor source_actor = damage.get_source_actor();
                    if (source_actor != null)
                    {
                        Combat_Resource_Package resource_package = source_actor.get_combat_resource_package();
                        Combat_Resource resource = resource_package.get_resource(m_resource_unit.m_name);
                        if (resource != null)
                        {
                            // Once the resource exists, values start out neutral, so holding less
                            // than one unit gives no bonus at all; if the resource is missing, the
                            // unscaled values are used.
                            add = 0;
                            mult = 1f;
                            add_mult = 0f;

                            // Both amounts are cast to int, so this counts whole units. Example:
                            // holding 7 with a unit of 3 gives 2, so add is doubled, mult is
                            // squared and add_mult is doubled.
                            int unit_total = (int)resource.m_amount / (int)m_resource_unit.m_amount;
                            if (unit_total > 0)
                            {
                                add = unit_total * m_additive_damage_modifier;
                                float mult_stack = 1f;
                                for (int i = 0; i < unit_total; ++i)
                                {
                                    mult_stack *= m_multiplicative_damage_modifier;
                                }
                                mult = mult_stack;
                                add_mult = unit_total * m_add_multiply_damage_modifier;
                            }
                        }
                    }
                }

                damage.update_add_modifier(add);
                damage.update_multiply_modifier(mult);
                damage.update_add_multiply_modifier(add_mult);
            }
        }
    }
}
