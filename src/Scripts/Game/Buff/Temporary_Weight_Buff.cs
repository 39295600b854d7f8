/*
 * Replaces the buff actor's bounce damage with a fixed value while active and restores the earlier
 * value on removal. The earlier value is stored in save data; loading reads it back and sets the
 * fixed value on the actor again.
 */
using UnityEngine;
using static N_application.Persistent_Storage;

namespace N_combat_path
{
    /// <summary>
    /// Temporary Weight Buff Class
    /// </summary>
    public class Temporary_Weight_Buff : Buff 
    {
        [SerializeField] private int m_temporary_weight = 0;
        
        private uint m_previous_weight;

        // data entries
        private static readonly string PREVIOUS_WEIGHT = "weight";
        
        protected override void apply_IMPL()
        {
            m_previous_weight = m_buff_actor.get_bounce_damage();
            // This replaces the value rather than adding to it, whatever the actor had before.
            m_buff_actor.set_bounce_damage((uint)m_temporary_weight);
        }
        
        protected override void remove_IMPL ()
        {            
            m_buff_actor.set_bounce_damage(m_previous_weight);
        }
        
        public override bool requires_special_save_data() { return true; }

        public override void store_state_data(ref Generic_Data_Store data_store)
        {
            data_store.add_entry(PREVIOUS_WEIGHT, m_previous_weight);
        }
        
        public override void load_state_data(Generic_Data_Store.Iterator data_iterator)
        {
            m_previous_weight = data_iterator.get_next_value_uint();
            // The saved number is the pre-buff value, so the fixed value has to be set again here
            // to put the actor back in its buffed state.
            m_buff_actor.set_bounce_damage((uint)m_temporary_weight);
        }
    }
}
