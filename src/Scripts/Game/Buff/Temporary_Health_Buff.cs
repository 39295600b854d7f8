/*
 * Adds bonus health to both the current and the maximum hitpoints of the buff actor while active.
 * On removal it restores the old maximum and lowers current health to that maximum if needed. The
 * bonus comes from a scaling value when one is set, and otherwise from a flat amount. The pre-buff
 * health and maximum are written to save data in that order and read back in the same order by
 * load_state_data.
 */
using UnityEngine;
using static N_application.Persistent_Storage;

namespace N_combat_path
{
    /// <summary>
    /// Temporary Health Buff Class
    /// </summary>
    public class Temporary_Health_Buff : Buff 
    {
        [SerializeField] private Scaling_Value m_temporary_health = null;
        [SerializeField] private int m_non_scaling_temporary_health = 0;
        
        private int m_previous_health;
        private int m_previous_maximum_health;

        // data entries
        private static readonly string PREVIOUS_HEALTH = "health";
        private static readonly string PREVIOUS_MAX_HEALTH = "max_health";

        protected override void apply_IMPL()
        {
            m_previous_health = m_buff_actor.get_health();
            m_previous_maximum_health = m_buff_actor.get_max_hitpoints();

            int bonus_health = get_bonus_health();
            // For example, 30 of 50 health with a bonus of 20 becomes 50 of 70.
            m_buff_actor.set_health(bonus_health + m_previous_health);
            m_buff_actor.set_max_hitpoints(bonus_health + m_previous_maximum_health);
        }

        protected override void remove_IMPL ()
        {            
            // if the shield is being removed because it has been depleted, set the health
            // appropriately so that it doesn't cause the un-intended overheal
            if (m_buff_actor.get_health() > m_previous_maximum_health) {
                m_buff_actor.set_health(m_previous_maximum_health);
            }

            m_buff_actor.set_max_hitpoints(m_previous_maximum_health);
        }

        public override bool requires_special_save_data() { return true; }

        private int get_bonus_health()
        {
            // A set scaling value replaces the flat amount instead of adding to it.
            int bonus_health = m_non_scaling_temporary_health;
            if (m_temporary_health != null) {
                bonus_health = m_temporary_health.eval();
            }

            return bonus_health;
        }

        public override void store_state_data(ref Generic_Data_Store data_store)
        {
            data_store.add_entry(PREVIOUS_HEALTH, m_previous_health);
            data_store.add_entry(PREVIOUS_MAX_HEALTH, m_previous_maximum_health);
        }

        public override void load_state_data(Generic_Data_Store.Iterator data_iterator)
        {
            // Read in the same order store_state_data wrote them.
            int store_previous_health = data_iterator.get_next_value_int();
            int store_previous_max_health = data_iterator.get_next_value_int();

            // first revert the actor to what it was pre shield modifying operation
            int previous_health = m_previous_health;
            // The buffed maximum is rebuilt from the saved maximum plus a fresh evaluation of the
            // bonus, for example 50 + 20 = 70.
            int new_max_health = store_previous_max_health + get_bonus_health();

            m_buff_actor.set_health(previous_health);
            m_buff_actor.set_max_hitpoints(new_max_health);

            // now re-apply modifier
            m_previous_health = store_previous_health;
            m_previous_maximum_health = store_previous_max_health;
        }
    }
}
