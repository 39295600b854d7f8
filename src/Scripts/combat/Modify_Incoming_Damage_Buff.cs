/*
 * Changes the damage the buffed actor receives, through a target pre-adjustment callback
 * registered in apply_IMPL and removed in remove_IMPL. Damage qualifies first by range or
 * projectile flag, then by which side of the actor the attacker stands on, then by an optional
 * attacker name.
 */
using N_combat_path;
using UnityEngine;

public class Modify_Incoming_Damage_Buff : Buff
{
    [SerializeField]
    private bool m_modify_melee_damage;

    [SerializeField]
    private bool m_modify_ranged_damage;

    [SerializeField]
    private bool m_modify_projectile_damage;

    [SerializeField]
    private bool m_modify_front_damage;

    [SerializeField]
    private bool m_modify_side_damage;

    [SerializeField]
    private bool m_modify_rear_damage;

    /// <summary>
    /// The default of 1 leaves damage unchanged.
    /// </summary>
    [SerializeField]
    private float m_multiplicative_modifier = 1f;

    [SerializeField]
    private float m_add_multiply_modifier;

    [SerializeField]
    private int m_post_additive_modifier;

    [SerializeField]
    private string m_damage_source_actor_name_filter;

    protected override void apply_IMPL()
    {
        m_buff_actor.add_target_pre_adjustment_damage_callback(modify_damage);
    }

    protected override void remove_IMPL()
    {
        m_buff_actor.remove_target_pre_adjustment_damage_callback(modify_damage);
    }

    private void modify_damage(ref Damage_Calculator.Damage_Calculation damage)
    {
        E_Damage_Range range =  damage.get_damage_effect().get_damage_range();
        bool is_projectile_damage = damage.get_damage_effect().get_is_projectile_damage();

        // Any one enabled category is enough; with all three flags off, the buff never changes
        // damage.
        if ((m_modify_melee_damage && range == E_Damage_Range.EDR_Melee) ||
            (m_modify_ranged_damage && range == E_Damage_Range.EDR_Ranged) ||
            (m_modify_projectile_damage && is_projectile_damage))
        {
            bool is_damage_valid = true;

            Actor source_actor = damage.get_source_actor();
            if (source_actor != null)
            {
                // Direction points from the buffed actor toward the attacker: matching the facing
                // counts as a front hit, the reverse counts as rear, and anything else counts as
                // side. Without a source actor this check is skipped and the damage stays valid.
                E_Direction direction = Base_Level.get_direction_to_position(m_buff_actor.get_position(), source_actor.get_position());

                if (m_buff_actor.get_facing() == direction)
                {
                    if (!m_modify_front_damage) { is_damage_valid = false; }
                }
                else if (m_buff_actor.get_facing() == Base_Level.get_reverse_direction(direction))
                {
                    if (!m_modify_rear_damage) { is_damage_valid = false; }
                }
                else
                {
                    if (!m_modify_side_damage) { is_damage_valid = false; }
                }
            }

            // filter by source actor name
            if (!string.IsNullOrEmpty(m_damage_source_actor_name_filter))
            {
                // A non-empty name filter rejects damage that has no source actor.
                if (damage.get_source_actor() == null ||
                    m_damage_source_actor_name_filter != damage.get_source_actor().get_name())
                {
                    is_damage_valid = false;
                }
            }

            if (is_damage_valid)
            {
                damage.update_add_multiply_modifier(m_add_multiply_modifier);
                damage.update_multiply_modifier(m_multiplicative_modifier);
                damage.update_add_modifier(m_post_additive_modifier);
            }
        }
    }
}
