/*
 * Makes the buff actor use a configured ability at its own position at the end of every
 * m_turn_frequency-th turn, counted by end-turn notifications. Unlike the begin-turn version, no
 * costs are checked or paid.
 */
using UnityEngine;
using N_application;
using N_game;

namespace N_combat_path
{
    /// <summary>
    /// Use Ability On End Turn Buff Class
    /// </summary>
    public class Use_Ability_On_End_Turn_Buff : Buff 
    {
        [SerializeField] private Ability_Info m_ability;
        [SerializeField] private int m_turn_frequency;

        private int m_turn_count;
        
        public override void notify_end_turn(ref Event_Listener.event_end_turn eet)
        {
            m_turn_count++;
        }

        public override bool has_end_of_turn_effect_timeline ()
        {
            // For example, a frequency of 2 fires at counts 0, 2 and 4, so a check made before any
            // end-turn notification also fires.
            return (m_turn_count % m_turn_frequency == 0);
        }

        public override Timeline get_end_of_turn_effect_timeline(ref Actor_Position_Sequence position_sequence,
                                                                 ref Timeline_Dependency_List dependency_list)
        {
            return m_ability.get_ability(m_buff_actor).get_effect_timeline(m_buff_actor, m_buff_actor.get_position(),
                                                                           ref position_sequence, ref dependency_list);
        }
    }
}
