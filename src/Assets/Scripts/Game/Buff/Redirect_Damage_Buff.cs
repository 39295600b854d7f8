/*
 * Diverts a fixed fraction of damage calculated against the buff actor to another actor found by
 * name. It does this through a pre-adjustment damage callback that is registered on apply and
 * unregistered on remove. For each calculation that does not ignore redirects, the diverted share
 * is delivered as a separate damage effect at the other actor's position, and the original
 * calculation is cut by the same fraction.
 */
using UnityEngine;

namespace N_combat_path
{
    /// <summary>
    /// Redirect Damage Buff Class
    /// </summary>
    public class Redirect_Damage_Buff : Buff 
    {
        [SerializeField] private string m_target_actor_name;
        [SerializeField] private float m_percent_damage_to_redirect;
        [SerializeField] private General_Damage_Effect m_redirect_damage_effect;

        private Actor m_target_actor;

        protected override void apply_IMPL()
        {
            m_target_actor = Combat_Path.GS().find_actor_by_name(m_target_actor_name);
            m_buff_actor.add_target_pre_adjustment_damage_callback(split_damage);
        }

        protected override void remove_IMPL ()
        {
            m_buff_actor.remove_target_pre_adjustment_damage_callback(split_damage);
        }

        private void split_damage(ref Damage_Calculator.Damage_Calculation damage)
        {
            if (!damage.get_damage_effect().get_should_ignore_redirects()) {
                uint total_damage = damage.compute_final_damage();
                // For example, a total of 37 with a fraction of 0.25 redirects round(9.25) = 9.
                uint damage_to_redirect = (uint)Mathf.Round(m_percent_damage_to_redirect * (float)total_damage);
                
                // apply damage override
                m_redirect_damage_effect.process_damage_override(damage.get_source_actor(), m_target_actor.get_position(), damage_to_redirect);
                
                // always reduce the damage by the percent being redirected
                damage.update_deferred_add_multiply_modifier(-1 * m_percent_damage_to_redirect);
            }
        }
    }
}
