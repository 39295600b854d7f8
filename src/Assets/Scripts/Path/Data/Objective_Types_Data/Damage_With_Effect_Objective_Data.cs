/*
 * Counts damage events against enemy NPC targets that pass every configured filter: source
 * character, effect, backstab, and an optional limit of one hit per target per turn. The objective
 * is satisfied when the count reaches the configured total. initialize_buffer resets the counters
 * and creates the per-turn list of hit targets, so it must run before any notify call.
 * notify_end_turn empties that list.
 */
using System.Collections.Generic;
using UnityEngine;
using N_game;

namespace N_combat_path{
public class Damage_With_Effect_Objective_Data : Objective_Data{
  private const int C_CURRENT_DAMAGE_EVENT_COUNT_INDEX = 0;
  private const int C_TOTAL_DAMAGE_EVENT_COUNT_INDEX = 1;

  [SerializeField] private int m_damage_event_count;
  [SerializeField] private List<Effect> m_effect_constraints;
  [SerializeField] private List<Character_Definition> m_source_actor_constraints;
  [SerializeField] private bool m_is_backstab_constraint;
  [SerializeField] private bool m_limit_one_per_actor_per_turn;

  /// <summary>
  /// Holds the names of targets counted since the last end-of-turn notice. Names are added on every
  /// counted hit but are only consulted when the one-per-actor limit is on.
  /// </summary>
  private List<string> m_affected_actor_ids;

  public Damage_With_Effect_Objective_Data(){
  }

  public override void initialize_buffer(ref Objective_Instance_Buffer buffer){
    buffer.ints[C_CURRENT_DAMAGE_EVENT_COUNT_INDEX] = 0;
    buffer.ints[C_TOTAL_DAMAGE_EVENT_COUNT_INDEX] = m_damage_event_count;
    m_affected_actor_ids = new List<string>();
  }

  public override void notify_end_turn(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_end_turn e){
    m_affected_actor_ids.Clear();
  }

  public override void notify_damage_dealt(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_damage_dealt e){
    if(e.target.get_team() == E_team.enemy_npc){
      bool conflict = false;

      // An empty constraint list lets any source pass, while a non-empty list rejects events that
      // have no source.
      if(m_source_actor_constraints.Count > 0){
        if(e.source == null || !m_source_actor_constraints.Contains(e.source.get_character_definition())){
          conflict = true;
        }
      }

      if((m_effect_constraints.Count > 0) && (!m_effect_constraints.Contains(e.effect))){
        conflict = true;
      }

      if(m_is_backstab_constraint && !e.is_backstab){
        conflict = true;
      }

      // The check is keyed by target name, so two targets that report the same name count as one
      // per turn.
      if(m_limit_one_per_actor_per_turn && m_affected_actor_ids.Contains(e.target.get_name())){
        conflict = true;
      }

      if(!conflict){
        buffer.ints[C_CURRENT_DAMAGE_EVENT_COUNT_INDEX]++;

        if(buffer.ints[C_CURRENT_DAMAGE_EVENT_COUNT_INDEX] >= buffer.ints[C_TOTAL_DAMAGE_EVENT_COUNT_INDEX]){
          buffer.is_satisfied = true;
        }

        m_affected_actor_ids.Add(e.target.get_name());
      }
    }
  }

} // class Damage_With_Effect_Objective_Data

} // namespace N_combat_path
