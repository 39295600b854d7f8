/*
 * Grants a configured buff to the buff actor when it deals damage to an actor that already died
 * this turn with a different, non-null source. Deaths are recorded as they are reported, cleared
 * at each turn start, and searched when the buff actor deals damage. Marking the target overkilled
 * stops later hits on it from granting the buff again.
 */
using UnityEngine;
using System.Collections.Generic;
using N_game;

namespace N_combat_path
{
    /// <summary>
    /// On Overkill Buff class - when the buff actor deals damage to an actor
    /// that was already killed by another actor since the start of the turn,
    /// apply the specified buff
    /// </summary>
    public class On_Overkill_Buff : Buff 
    {
        [SerializeField] private Buff m_buff_to_apply;
        [SerializeField] private int m_duration = 1;

        /// <summary>
        /// Deaths reported since the last begin-turn notification, kept in arrival order.
        /// </summary>
        private List<Event_Listener.event_actor_died> m_death_events;

        protected override void apply_IMPL()
        {
            m_death_events = new List<Event_Listener.event_actor_died>();
        }

        public override void notify_begin_turn(ref Event_Listener.event_begin_turn ebt)
        {
            m_death_events.Clear();
        }

        public override void notify_damage_dealt (ref Event_Listener.event_damage_dealt edd)
        {
            if (edd.source == m_buff_actor && !edd.target.is_overkilled()) {
                bool was_found = false;
                bool was_dealt_by_another = true;
                bool was_dealt_by_any_actor = false;

                // Only the first recorded death of the target is examined, because of the break
                // below.
                foreach (Event_Listener.event_actor_died death_event in m_death_events) {
                    if (death_event.target == edd.target) {
                        was_found = true;
                        was_dealt_by_another = death_event.source != m_buff_actor;
                        // A death with no source counts as nobody's kill, so it does not trigger
                        // the grant.
                        was_dealt_by_any_actor = death_event.source != null;
                        break;
                    }
                }

                if (was_found && was_dealt_by_another && was_dealt_by_any_actor) {
                    // this actor overkill other actors
                    edd.target.set_overkilled();
                    Combat_Path.GS().get_buff_controller().apply_buff(m_buff_to_apply, m_buff_actor, m_buff_actor, m_duration);
                }
            }
        }

        public override void notify_actor_died (ref Event_Listener.event_actor_died ead)
        {
            m_death_events.Add(ead);
        }
    }
}
