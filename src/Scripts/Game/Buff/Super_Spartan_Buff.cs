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
            m_buff_actor.m_defensive_types[0] = E_Defense_Type.SuperSpartan;
        }
    }
}
