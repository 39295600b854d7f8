/*
 * Applies a configured buff to the buff actor the first time one of its resources, matched by
 * name, is reported at a value that passes a configured comparison against a threshold. Once
 * applied, the granted buff stays until this buff is removed; later updates that fail the
 * comparison do not take it off. The granted instance's handle is saved and read back, then
 * resolved by fix_up_buff_references after the load, so remove_IMPL can still find it.
 */
using System;
using UnityEngine;
using N_game;
using static N_application.Persistent_Storage;

namespace N_combat_path
{
    /// <summary>
    /// On Resources Gathered Buff Class
    /// </summary>
    public class On_Resources_Gathered_Buff : Buff
    {
        private enum E_Comparison
        {
            not_equal,
            less_than,
            less_than_equal,
            equal,
            greater_than_equal,
            greater_than
        }

        /// <summary>
        /// Tolerance for float equality: against a threshold of 5, a value of 5.0004 counts as
        /// equal and 5.002 does not.
        /// </summary>
        private const float COMPARISON_EPSILON = 0.001f;
        
        [SerializeField] private string m_resource_name;
        [SerializeField] private E_Comparison m_comparison;
        [SerializeField] private float m_resource_value;
        [SerializeField] private Buff m_buff_to_apply;

        /// <summary>
        /// Excluded from serialization; after a load it is restored from m_reference_buff_handle.
        /// </summary>
        [NonSerialized] private Buff m_applied_buff;
        private uint m_reference_buff_handle;

        private static readonly string BUFF_REFERENCE = "reference";

        protected override void apply_IMPL()
        {
            m_applied_buff = null;
        }

        protected override void remove_IMPL ()
        {
            if (m_applied_buff != null) {
                Combat_Path.GS().get_buff_controller().remove_buff(m_applied_buff);
                m_applied_buff = null;
            }
        }

        

        public override bool requires_special_save_data() { return true; }
        public override void store_state_data(ref Generic_Data_Store data_store) {
            // uint.MaxValue marks that no buff has been granted.
            data_store.add_entry(BUFF_REFERENCE, (m_applied_buff != null) ? m_applied_buff.get_unique_handle() : uint.MaxValue);
        }

        public override void load_state_data(Generic_Data_Store.Iterator data_iterator)
        {
            m_reference_buff_handle = data_iterator.get_next_value_uint();
        }

        public override void fix_up_buff_references (Buff_Controller controller) {
            m_applied_buff = controller.get_buff_for_handle(m_reference_buff_handle);
        }

        public override void notify_resource_updated (ref Event_Listener.event_resource_updated e)
        {
            if (e.owner == m_buff_actor && satisfies_criteria(e.resource_name, e.value)) {
                // The null check stops repeated qualifying updates from stacking extra copies.
                if (m_applied_buff == null) {
                    m_applied_buff = Combat_Path.GS().get_buff_controller().apply_buff(m_buff_to_apply, m_buff_actor, m_buff_actor);
                }
            }
        }

        private bool satisfies_criteria(string name, float value)
        {
            // Updates for any other resource never match, whatever their value.
            if (name != m_resource_name) {
                return false;
            }

            switch (m_comparison) {
                // not_equal also uses the tolerance, so 5.0005 against 5 is not treated as
                // unequal.
                case E_Comparison.not_equal: return Mathf.Abs(value - m_resource_value) > COMPARISON_EPSILON;
                // less_than and greater_than are strict and ignore the tolerance: 4.9995 is less
                // than 5 here, even though the equal case would accept it.
                case E_Comparison.less_than: return value < m_resource_value;
                // The inclusive comparisons join the strict test with the tolerance, so 5.0005
                // satisfies both less_than_equal and greater_than_equal against 5.
                case E_Comparison.less_than_equal: return value < m_resource_value || Mathf.Abs(value - m_resource_value) < COMPARISON_EPSILON;
                case E_Comparison.equal: return Mathf.Abs(value - m_resource_value) < COMPARISON_EPSILON;
                case E_Comparison.greater_than_equal: return value > m_resource_value || Mathf.Abs(value - m_resource_value) < COMPARISON_EPSILON;
                case E_Comparison.greater_than: return value > m_resource_value;
                // Any other enum value passes.
                default: return true;
            }
        }
    }
}
