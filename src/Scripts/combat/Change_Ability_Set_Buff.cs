/*
 * Switches the buffed actor to ability set 1 while the buff is applied, and back to set 0 on
 * removal.
 */
using UnityEngine;

namespace N_combat_path
{
    public class Change_Ability_Set_Buff : Buff
    {
        override protected void apply_IMPL()
        {
            Combat_Path.GS().set_active_ability_set(m_buff_actor, 1);
        }

        override protected void remove_IMPL()
        {
            Combat_Path.GS().set_active_ability_set(m_buff_actor, 0);
        }
    }
}
