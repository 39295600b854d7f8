/*
 * Clears the named resources from the buffed actor at the end of a turn in which it dealt no
 * positive damage.
 */
using UnityEngine;

namespace N_combat_path
{
    public class On_End_Turn_Buff : Buff
    {
        [SerializeField]
        private bool m_no_damage_dealt;

        [SerializeField]
        private string[] m_resources_to_clear;

        [SerializeField]
        private bool m_only_check_on_owner_turn = true;

        private bool m_damage_dealt_this_turn;

        public override void notify_end_turn(ref event_end_turn eet)
        {
            bool clear_resources = false;
            // With m_only_check_on_owner_turn set, only the end of the buffed actor's own team's
            // turn is judged; with m_no_damage_dealt off, nothing is ever cleared.
            if (!m_only_check_on_owner_turn || eet.team == m_buff_actor.get_team())
            {
                if (m_no_damage_dealt)
                {
                    if (!m_damage_dealt_this_turn)
                    {
                        clear_resources = true; 
                    }
                }
            }

            if (clear_resources && m_resources_to_clear != null)
            {
                Combat_Resource_Package resource_pool = m_buff_actor.get_combat_resource_package();
                foreach (string resource in m_resources_to_clear)
                {
                    resource_pool.clear_resource(resource);                
                }
            }
            
            // Reset at every end-turn event, including those of other teams, so damage counts only
            // since the most recent end of any turn.
            m_damage_dealt_this_turn = false;
        }

        public override void notify_damage_dealt(ref event_damage_dealt edd)
        {
            if (edd.source == m_buff_actor && edd.damage > 0)
            {
                m_damage_dealt_this_turn = true;
            }
        }
    }
}
