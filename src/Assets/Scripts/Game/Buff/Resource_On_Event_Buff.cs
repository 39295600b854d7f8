/*
 * Grants a configured set of combat resources to the buff actor when chosen events occur: damage
 * dealt, healing dealt, or an actor dying, each switched on separately. Each path applies its own
 * filters before calling generate_resources: the source must be the buff actor, the damage effect
 * must be in an allow list, or the dead actor must be on a chosen team. An optional once-per-turn
 * limit uses a flag that is set on each generation and cleared when a turn begins for the buff
 * actor's team.
 */
using UnityEngine;
using N_game;

namespace N_combat_path
{
    public class Resource_On_Event_Buff : Buff
    {
        [SerializeField] private Combat_Resource[] m_resources_to_apply;

        /// <summary>
        /// When set, all three event kinds share a single generation between begin-turn events of
        /// the buff actor's team.
        /// </summary>
        [SerializeField] private bool m_generate_only_once_per_turn;

        [SerializeField] private bool m_generate_on_damage;
        /// <summary>
        /// When false, damage from any source counts, including damage that does not involve the
        /// buff actor.
        /// </summary>
        [SerializeField] private bool m_buff_actor_is_damage_source;

        [SerializeField] private bool m_generate_on_healing;
        [SerializeField] private bool m_buff_actor_is_healing_source;

        [SerializeField] private bool m_generate_on_actor_died;
        /// <summary>
        /// Tested relative to the buff actor by Actor.test_targetable_team; the default is any.
        /// </summary>
        [SerializeField] private E_Targetable_Team m_dead_actor_team = E_Targetable_Team.any;

        /// <summary>
        /// Null or empty means every damage effect qualifies; otherwise the event's effect must
        /// equal one of these entries.
        /// </summary>
        [SerializeField] private General_Damage_Effect[] m_affected_damage_effects;

        private bool m_resource_generated_this_turn;

        public override void notify_begin_turn (ref Event_Listener.event_begin_turn e)
        {
            // Turns of other teams leave the flag alone, so the limit covers the buff actor's own
            // team turn.
            if (e.team == m_buff_actor.get_team()) {
                m_resource_generated_this_turn = false;
            }
        }

        public override void notify_damage_dealt (ref Event_Listener.event_damage_dealt e)
        {
            if (m_generate_on_damage && can_generate_this_turn()) {
                bool allow_generation = true;

                if (m_buff_actor_is_damage_source && e.source != m_buff_actor) {
                    allow_generation = false;
                }

                if (m_affected_damage_effects != null && m_affected_damage_effects.Length > 0) {
                    bool found_match = false;
                    foreach (General_Damage_Effect damage_effect in m_affected_damage_effects) {
                        if (damage_effect == e.effect) {
                            found_match = true;
                            break;
                        }
                    }

                    if (!found_match) {
                        allow_generation = false;
                    }
                }

                if (allow_generation) {
                    generate_resources();
                }
            }
        }

        public override void notify_healing_dealt (ref Event_Listener.event_healing_dealt e)
        {
            if (m_generate_on_healing && can_generate_this_turn()) {
                bool allow_generation = true;

                if (m_buff_actor_is_healing_source && e.source != m_buff_actor) {
                    allow_generation = false;
                }

                if (allow_generation) {
                    generate_resources();
                }
            }
        }

        public override void notify_actor_died (ref Event_Listener.event_actor_died e)
        {
            if (m_generate_on_actor_died && can_generate_this_turn()) {
                bool allow_generation = true;

                if (!Actor.test_targetable_team(m_buff_actor, m_dead_actor_team, e.target)) {
                    allow_generation = false;
                }

                if (allow_generation) {
                    generate_resources();
                }
            }
        }

        private bool can_generate_this_turn()
        {
            // True when there is no limit, or when nothing has been generated yet this turn.
            return (!m_generate_only_once_per_turn || !m_resource_generated_this_turn);
        }

        private void generate_resources()
        {
            Combat_Resource_Package source_package = m_buff_actor.get_combat_resource_package();
            source_package.generate_resources(m_resources_to_apply);

            // Set even when the limit is off; it is read only through can_generate_this_turn,
            // where it matters only under the limit.
            m_resource_generated_this_turn = true;
        }
    }
}
