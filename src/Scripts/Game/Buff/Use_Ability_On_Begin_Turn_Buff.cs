/*
 * Makes the buff actor use a configured ability at its own position at the start of turns, every
 * m_turn_frequency begin-turn events. has_begin_turn_effect_timeline decides whether it fires: the
 * actor may need to be active, the ability's costs must be payable, and the counter must be a
 * multiple of the frequency. get_begin_turn_effect_timeline then builds the ability's timeline and
 * pays the costs.
 */
using System;
using UnityEngine;
using N_application;
using N_game;

namespace N_combat_path
{
    /// <summary>
    /// Use Ability On Begin Turn Buff Class
    /// </summary>
    public class Use_Ability_On_Begin_Turn_Buff : Buff 
    {
        [SerializeField] private Ability_Info m_ability;
        [SerializeField] private int m_turn_frequency;
        [SerializeField] private bool m_allow_turn_count_zero;
        [SerializeField] private bool m_requires_active_buff_actor;

        private int m_turn_count;
        
        public override void notify_begin_turn(ref Event_Listener.event_begin_turn ebt)
        {
            // Counts begin-turn events of every team, because the event's team is not checked.
            m_turn_count++;
        }

        public override bool has_begin_turn_effect_timeline ()
        {
            bool has_timeline = true;

            if (m_requires_active_buff_actor) {
                has_timeline &= Combat_Path.GS().get_active_actor_list().Contains(m_buff_actor);
            }

            has_timeline &= m_buff_actor.get_combat_resource_package().can_pay_resources(m_ability.get_ability(m_buff_actor).get_costs());
            // A count of 0 is a multiple of any frequency, so this flag decides whether the
            // ability can fire before the first begin-turn notification.
            has_timeline &= (m_allow_turn_count_zero || m_turn_count != 0);

            // For example, a frequency of 3 fires at counts 3, 6 and 9. m_turn_frequency must be
            // nonzero, because % by zero throws.
            has_timeline &= (m_turn_count % m_turn_frequency == 0);

            return has_timeline;
        }

        public override Timeline get_begin_turn_effect_timeline(ref Actor_Position_Sequence position_sequence,
                                                                ref Timeline_Dependency_List dependency_list)
        {
            Timeline timeline = m_ability.get_ability(m_buff_actor).get_effect_timeline(m_buff_actor, m_buff_actor.get_position(),
                                                                                        ref position_sequence, ref dependency_list);
            // Costs are paid only after the timeline has been built.
            m_ability.get_ability(m_buff_actor).pay_costs(m_buff_actor);

            return timeline;
        }
    }
}
