/*
 * Records where actors of tracked teams died and, when begin-turn timelines are gathered, plays
 * the configured ability's effect from the buffed actor at each of those positions. The list is
 * emptied on every begin-turn event.
 */
using System.Collections.Generic;
using N_application;
using UnityEngine;

namespace N_combat_path
{
    public class On_Begin_Turn_Per_Death_Buff : Buff
    {
        [SerializeField]
        private List<E_team> m_deaths_to_track;

        [SerializeField]
        private Ability_Info m_ability;
        
        private List<Game_Position> m_newly_dead_actor_positions;

        override protected void apply_IMPL()
        {
            // Created here because the controller registers this buff as a listener only after
            // apply, so death events cannot arrive before the list exists.
            m_newly_dead_actor_positions = new List<Game_Position>();
        }
        
        public override void notify_begin_turn(ref event_begin_turn ebt)
        {
            m_newly_dead_actor_positions.Clear();
        }
        
        public override void notify_actor_died(ref event_actor_died e)
        {
            if (m_deaths_to_track.Contains(e.target.get_team()))
            {
                m_newly_dead_actor_positions.Add(e.target.get_position());
            }
        }

        public override bool has_begin_turn_effect_timeline()
        {
            return m_newly_dead_actor_positions.Count > 0;
        }

        public override Timeline get_begin_turn_effect_timeline(
            ref Actor_Position_Sequence position_sequence,
            ref Timeline_Dependency_List dependency_list)
        {
            Timeline ret = new Timeline();
            foreach (Game_Position position in m_newly_dead_actor_positions)
            {
                // All effects start at time 0 and run in parallel.
                ret.add_timeline(0, m_ability.get_ability(m_buff_actor).get_effect_timeline(m_buff_actor, position, ref position_sequence, ref dependency_list));
            }
            return ret;
        }
    }
}
