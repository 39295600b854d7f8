/*
 * Keeps a second buff on the buff actor while it stands within a rectilinear distance of any
 * gadget of a configured kind, and removes that buff once the actor is out of range. The check
 * reruns at each turn start, when the buff actor spawns, and when a move of the buff actor reaches
 * its final position. The granted instance is tracked so that it is applied at most once and is
 * removed together with this buff. Its handle is saved, read back by load_state_data and resolved
 * to a live buff by fix_up_buff_references, which has to run after the load.
 */
using UnityEngine;
using System.Collections.Generic;
using static N_application.Persistent_Storage;
using N_game;

namespace N_combat_path
{
    public class On_Proximity_To_Gadget_Buff : Buff
    {
        [SerializeField] private Gadget_Info m_target_gadget_info;
        [SerializeField] private int m_allowable_distance;
        [SerializeField] private Buff m_buff_to_apply;

        private Buff m_buff_instance;
        /// <summary>
        /// Handle read from save data; it is used only by fix_up_buff_references, which turns it
        /// back into m_buff_instance.
        /// </summary>
        private uint m_reference_buff_handle;

        // data entries
        private static readonly string BUFF_REFERENCE = "reference";

        protected override void apply_IMPL()
        {
            m_buff_instance = null;
        }

        protected override void remove_IMPL ()
        {
            reset_instance_buff();
        }

        public override bool requires_special_save_data() { return true; }
        public override void store_state_data(ref Generic_Data_Store data_store) {
            // uint.MaxValue is written when no instance is active.
            data_store.add_entry(BUFF_REFERENCE, (m_buff_instance != null) ? m_buff_instance.get_unique_handle() : uint.MaxValue);
        }

        public override void load_state_data(Generic_Data_Store.Iterator data_iterator)
        {
            m_reference_buff_handle = data_iterator.get_next_value_uint();
        }

        public override void fix_up_buff_references (Buff_Controller controller) {
            m_buff_instance = controller.get_buff_for_handle(m_reference_buff_handle);
        }

        public override void notify_begin_turn(ref Event_Listener.event_begin_turn ebt)
        {
            perform_proximity_test();
        }

        public override void notify_actor_spawned(ref Event_Listener.event_actor_spawned eas)
        {
            if (eas.actor == m_buff_actor) {
                perform_proximity_test();
            }
        }

        public override void notify_actor_position_modified (ref Event_Listener.event_actor_position_modified eapm)
        {
            if (eapm.actor == m_buff_actor && eapm.is_final_position) {
                perform_proximity_test();
            }
        }

        private void perform_proximity_test()
        {
            List<Gadget> gadgets = Combat_Path.GS().get_gadget_controller().get_gadgets_for_gadget_info(m_target_gadget_info);

            bool within_proximity = false;
            foreach (Gadget gadget in gadgets) {
                // For example, an actor at (2,3) and a gadget at (4,1) are 2+2 = 4 apart, which
                // passes when m_allowable_distance is 4 or more.
                int distance = Game_Position.RectilinearDistance(m_buff_actor.get_position(), gadget.get_position());
                if (distance <= m_allowable_distance) {
                    within_proximity = true;
                    break;
                }
            }

            // Applying only when no instance exists, and removing only when one does, lets the
            // test run any number of times without stacking copies.
            if (within_proximity && m_buff_instance == null) {
                // The granted buff's source is this buff's source actor, not the buff actor.
                m_buff_instance = Combat_Path.GS().get_buff_controller().apply_buff(m_buff_to_apply, m_source_actor, m_buff_actor);
            }
            else if (!within_proximity && m_buff_instance != null) {
                Combat_Path.GS().get_buff_controller().remove_buff(m_buff_instance);
                m_buff_instance = null;
            }
        }

        /// <summary>
        /// Called from remove_IMPL, so the granted buff is removed along with this one.
        /// </summary>
        private void reset_instance_buff()
        {
            if (m_buff_instance != null) {
                Combat_Path.GS().get_buff_controller().remove_buff(m_buff_instance);
                m_buff_instance = null;
            }
        }
    }
}
