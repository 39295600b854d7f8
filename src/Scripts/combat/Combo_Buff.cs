/*
 * On apply, applies each listed buff through the controller to the same actor, with the same
 * source and with m_duration; with no removal hook, those buffs last for their own durations.
 */
using UnityEngine;

namespace N_combat_path
{
    public class Combo_Buff : Buff
    {
        [SerializeField]
        private Buff[] m_buffs_to_apply;

        [SerializeField]
        private int m_duration;

        override protected void apply_IMPL()
        {
            Buff_Controller buff_controller = Combat_Path.GS().get_buff_controller();
            foreach (Buff buff_to_apply in m_buffs_to_apply)
            {
                buff_controller.apply_buff(buff_to_apply, m_source_actor, m_buff_actor, m_duration);
            }
        }
    }
}
