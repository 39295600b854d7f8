/*
 * Reacts to one chosen event by applying further buffs through the controller. On damage events it
 * can buff the damage source and the damage target; on deaths it can buff the actor carrying this
 * buff. m_source_actor_type picks the actor recorded as the source of those new buffs. The
 * controller queues the new buffs, so they receive events only after its next
 * resolve_buff_changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace N_combat_path
{
    public class On_Event_Buff : Buff
    {
        public enum E_Event_Type
        {
            EET_INVALID = 0,
            EET_Damage_Received,
            EET_Damage_Dealt,
            EET_Actor_Died,            

            EET_COUNT
        }


        public enum E_Source_Actor_Type
        {
            ESAT_INVALID = -1,
            ESAT_Source_Actor_As_Source,
            ESAT_Buff_Actor_As_Source,

            ESAT_COUNT
        }

        /// <summary>
        /// Only one event type is watched; each handler compares against it.
        /// </summary>
        [SerializeField]
        private E_Event_Type m_watched_event;
        /// <summary>
        /// Null or empty accepts every damage range.
        /// </summary>
        [SerializeField]
        private List<E_Damage_Range> m_allowable_damage_ranges;

        [SerializeField]
        private Buff m_buff_to_apply_to_damage_source;
        [SerializeField]
        private int m_buff_to_damage_source_duration;
        [SerializeField]
        private E_Source_Actor_Type m_source_actor_type = E_Source_Actor_Type.ESAT_Buff_Actor_As_Source;

        [SerializeField]
        private Buff m_buff_to_apply_to_damage_target;
        [SerializeField]
        private int m_buff_to_damage_target_duration;

        [SerializeField]
        private string m_source_actor_name;

        [SerializeField]
        private string m_target_actor_name;

        [SerializeField]
        private Buff m_buff_to_apply_to_buff_actor;
        [SerializeField]
        private int m_buff_to_apply_to_buff_actor_duration;
        public override void notify_damage_dealt(ref event_damage_dealt e)
        {
            bool watch_event = false;
            // Zero or negative damage never triggers anything. Damage received requires the buff
            // actor to be the target, and damage dealt requires it to be the source; only the
            // watched case is tested.
            if (e.damage > 0)
            {
                if (is_watching_event(E_Event_Type.EET_Damage_Received) && e.target == m_buff_actor)
                {
                    watch_event = true;
                }
                else if (is_watching_event(E_Event_Type.EET_Damage_Dealt) && e.source == m_buff_actor)
                {
                    watch_event = true;
                }
            }

            bool is_valid_damage_range = false;
            if (m_allowable_damage_ranges == null || m_allowable_damage_ranges.Count == 0 ||
                m_allowable_damage_ranges.Contains(e.range))
            {
                is_valid_damage_range = true;
            }

            // Each configured buff is applied, so one hit can buff both the source and the target,
            // each with its own duration.
            if (watch_event && is_valid_damage_range)
            {
                if (m_buff_to_apply_to_damage_source != null)
                {
                    Combat_Path.GS().get_buff_controller().
                        apply_buff(m_buff_to_apply_to_damage_source, get_new_buff_source_actor(), e.source, m_buff_to_damage_source_duration);
                }
                
                if (m_buff_to_apply_to_damage_target != null)
                {
                    Combat_Path.GS().get_buff_controller().
                        apply_buff(m_buff_to_apply_to_damage_target, get_new_buff_source_actor(), e.target, m_buff_to_damage_target_duration);
                }
            }
        }
        public override void notify_actor_died(ref event_actor_died e)
        {
            bool watch_event = is_watching_event(E_Event_Type.EET_Actor_Died);

            bool is_valid_actor = true;
            // Each non-empty name filter must match exactly; the else-if skips the target check
            // only when the source check has already failed, so both filters must pass.
            if (!string.IsNullOrEmpty(m_source_actor_name) && m_source_actor_name != e.source.get_name())
            {
                is_valid_actor = false;
            }
            else if (!string.IsNullOrEmpty(m_target_actor_name) && m_target_actor_name != e.target.get_name())
            {
                is_valid_actor = false;
            }

            if (watch_event && is_valid_actor)
            {
                // The new buff always goes on this buff's own actor, not on the actor that died.
                if (m_buff_to_apply_to_buff_actor != null)
                {
                    Combat_Path.GS().get_buff_controller().
                        apply_buff(m_buff_to_apply_to_buff_actor, get_new_buff_source_actor(), m_buff_actor, m_buff_to_apply_to_buff_actor_duration);

                }
            }
        }

        private bool is_watching_event(E_Event_Type event_type)
        {
            return m_watched_event == event_type;
        }

        /// <summary>
        /// Returns null for any other enum value, such as ESAT_INVALID, and the new buff then has
        /// no source actor.
        /// </summary>
        private Actor get_new_buff_source_actor()
        {
            if (m_source_actor_type == E_Source_Actor_Type.ESAT_Source_Actor_As_Source)
            {
                return m_source_actor;
            }
            else if (m_source_actor_type == E_Source_Actor_Type.ESAT_Buff_Actor_As_Source)
            {
                return m_buff_actor;
            }
            return null;
        }
    }
}
