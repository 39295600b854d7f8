/*
 * While active, replaces the buff actor's first defensive type with SuperSpartan and puts the
 * earlier value back on removal.
 */
using UnityEngine;

namespace N_combat_path
{
    /// <summary>
    /// Super Spartan Buff Class
    /// </summary>
    public class Super_Spartan_Buff : Buff 
    {
        protected override void apply_IMPL()
        {
            Actor_Model model = m_buff_actor.get_model();
            if (model != null) {
            }

            // first one is guaranteed --> double spartan
            m_previous_defense_type = m_buff_actor.m_defensive_types[0];
            // Only index 0 is changed, and the defensive types are expected to have at least one
            // entry. The value saved above is what remove_IMPL restores.
            m_buff_actor.m_defensive_types[0] = E_Defense_Type.SuperSpartan;
        }

        private E_Defense_Type m_previous_defense_type;

        protected override void remove_IMPL()
        {
            m_buff_actor.m_defensive_types[0] = m_previous_defense_type;
        }
    }
}
