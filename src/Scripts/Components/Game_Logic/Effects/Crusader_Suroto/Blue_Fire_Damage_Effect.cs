/*
 * Deals a configured higher damage when the source actor could pay the listed combat resources,
 * and falls back to the base damage otherwise.
 */
using UnityEngine;

using N_combat_path;

public class Blue_Fire_Damage_Effect : General_Damage_Effect
{
    [SerializeField]
    Combat_Resource[] m_required_resources;

    [SerializeField]
    int m_increased_damage;

    public override int get_effect_damage(Actor source_actor)
    {
        if (source_actor != null)
        {
            Combat_Resource_Package resource_package = source_actor.get_combat_resource_package();
            // This only checks affordability; nothing here spends the resources.
            bool can_pay_resources = resource_package.can_pay_resources(m_required_resources);
            if (can_pay_resources)
            {
                return m_increased_damage;
            }
        }

        return base.get_effect_damage(source_actor);
    }
}
