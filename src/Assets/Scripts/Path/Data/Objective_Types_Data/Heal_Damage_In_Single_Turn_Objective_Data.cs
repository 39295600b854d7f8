/*
 * Counts healing and damage events that pass optional source, target and effect filters, and marks
 * the objective satisfied when enough of them occur before the next end-of-turn notice. Both event
 * handlers forward to test_satisfaction, so a heal and a hit are counted alike. notify_end_turn
 * clears the count while the objective is unsatisfied, and initialize_buffer stores zero and the
 * required count.
 */
using System.Collections.Generic;
using UnityEngine;
using N_combat_path;
using N_game;

namespace N_combat_path{
public class Heal_Damage_In_Single_Turn_Objective_Data : Objective_Data{

  private const int C_CURRENT_EVENT_COUNT_INDEX = 0;
  private const int C_REQUIRED_EVENT_COUNT_INDEX = 1;

  [SerializeField] private int m_event_count;
  [SerializeField] private List<Character_Definition> m_source_actor_constraints;
  [SerializeField] private List<Character_Definition> m_target_actor_constraints;
  [SerializeField] private List<Effect> m_effect_constraints;

  public Heal_Damage_In_Single_Turn_Objective_Data(){
  }

  public override void initialize_buffer(ref Objective_Instance_Buffer buffer){
    buffer.ints[C_CURRENT_EVENT_COUNT_INDEX] = 0;
    buffer.ints[C_REQUIRED_EVENT_COUNT_INDEX] = m_event_count;
  }

  public override void notify_end_turn(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_end_turn e){
    if(!buffer.is_satisfied){
      buffer.ints[C_CURRENT_EVENT_COUNT_INDEX] = 0;
    }
  }

  public override void notify_healing_dealt(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_healing_dealt e){
    // Heals and damage share one counter. With a required count of 2, one heal plus one hit in the
    // same turn satisfies it.
    test_satisfaction(ref buffer, e.source, e.target, e.effect);
  }

  public override void notify_damage_dealt(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_damage_dealt e){
    test_satisfaction(ref buffer, e.source, e.target, e.effect);
  }

  /// <summary>
  /// Applies every filter and raises slot 0 only if all of them pass. An empty filter list accepts
  /// anything, while a non-empty source or target list rejects a null actor. No team is checked, so
  /// events on allies and enemies both count.
  /// </summary>
  private void test_satisfaction(ref Objective_Instance_Buffer buffer, Actor source, Actor target, Effect effect){
    if(!buffer.is_satisfied){
      bool should_increment = true;
      if(m_source_actor_constraints.Count > 0){
        if(source == null || !m_source_actor_constraints.Contains(source.get_character_definition())){
          should_increment = false;
        }
      }

      if(m_target_actor_constraints.Count > 0){
        if(target == null || !m_target_actor_constraints.Contains(target.get_character_definition())){
          should_increment = false;
        }
      }

      if(m_effect_constraints.Count > 0 && !m_effect_constraints.Contains(effect)){
        should_increment = false;
      }

      if(should_increment){
        buffer.ints[C_CURRENT_EVENT_COUNT_INDEX]++;
        if(buffer.ints[C_CURRENT_EVENT_COUNT_INDEX] >= buffer.ints[C_REQUIRED_EVENT_COUNT_INDEX]){
          buffer.is_satisfied = true;
        }
      }
    }
  }

} // class Heal_Damage_In_Single_Turn_Objective_Data

} // namespace N_combat_path
