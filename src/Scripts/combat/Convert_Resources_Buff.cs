/*
 * On every begin-turn event, the buffed actor pays all of m_from and gains each resource in m_to,
 * but only when it can afford all of m_from; otherwise nothing changes.
 */
using UnityEngine;

namespace N_combat_path
{
    public class Convert_Resources_Buff : Buff
    {
        [SerializeField]
        private Combat_Resource[] m_from;

        [SerializeField]
        private Combat_Resource[] m_to;

        public override void notify_begin_turn(ref event_begin_turn ebt)
        {
            Combat_Resource_Package resource_package = m_buff_actor.get_combat_resource_package();
            if (resource_package.can_pay_resources(m_from))
            {
                resource_package.pay_resources(m_from);
                foreach (Combat_Resource resource in m_to)
                {
                    resource_package.generate_resource(resource.m_name, resource.m_amount);
                }
            }
        }
    }
}
