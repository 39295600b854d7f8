/*
 * On apply, sets each listed resource on the buff actor to its configured amount; at every turn
 * start while the buff remains, removes the listed buffs from the buff actor.
 */
using UnityEngine;
using N_game;

namespace N_combat_path
{
    /// <summary>
    /// Super Scylax Buff Class
    /// </summary>
    public class Super_Scylax_Buff : Buff 
    {
        [SerializeField] private Combat_Resource[] m_resources_to_apply;
        [SerializeField] private Buff[] m_buffs_to_remove;

        protected override void apply_IMPL()
        {
            Combat_Resource_Package target_package = m_buff_actor.get_combat_resource_package();
            foreach (Combat_Resource combat_resource in m_resources_to_apply) {
                // Clear first then generate
                target_package.clear_resource(combat_resource.m_name);
                // Clearing first makes the result a set value rather than an addition: a resource
                // at 3 with an amount of 2 ends at 2, not 5.
                target_package.generate_resource(combat_resource.m_name, combat_resource.m_amount);
            }
        }

        public override void notify_begin_turn (ref Event_Listener.event_begin_turn e)
        {
            foreach (Buff buff_to_remove in m_buffs_to_remove) {
                // This runs at each turn start, not just the first, for as long as this buff is in
                // place.
                Combat_Path.GS().get_buff_controller().remove_buff(buff_to_remove, m_buff_actor);
            }
        }
    }
}
