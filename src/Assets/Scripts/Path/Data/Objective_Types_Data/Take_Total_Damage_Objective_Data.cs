/*
 * Sums damage taken by player-team actors from events that pass optional source, target and effect
 * filters. The objective is satisfied once the total reaches the configured amount.
 * initialize_buffer stores zero in slot 0 and the required amount in slot 1. notify_damage_dealt
 * adds to slot 0 and keeps adding after satisfaction.
 */
using System.Collections.Generic;
using UnityEngine;
using N_combat_path;
using N_game;

namespace N_combat_path{
public class Take_Total_Damage_Objective_Data : Objective_Data{

  private const int C_DAMAGE_AMOUNT_INDEX = 0;
  private const int C_REQUIRED_DAMAGE_AMOUNT_INDEX = 1;

  [SerializeField] private int m_damage_amount;
  [SerializeField] private List<Character_Definition> m_source_actor_constraints;
  [SerializeField] private List<Character_Definition> m_target_actor_constraints;
  [SerializeField] private List<Effect> m_effect_constraints;
  /// <summary>
  /// When this is set, the sum uses each event's damage before modification instead of the damage
  /// actually applied.
  /// </summary>
  [SerializeField] private bool m_use_unmodified_damage;

  public Take_Total_Damage_Objective_Data(){
  }

  public override void initialize_buffer(ref Objective_Instance_Buffer buffer){
    buffer.ints[C_DAMAGE_AMOUNT_INDEX] = 0;
    buffer.ints[C_REQUIRED_DAMAGE_AMOUNT_INDEX] = m_damage_amount;
  }

  public override void notify_damage_dealt(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_damage_dealt e){
    //We're only concerned against units on the ally team taking damage.
    //  It gets confusing otherwise.
    if(e.target.get_team() == E_team.player){
      bool conflict = false;

      if(m_source_actor_constraints.Count > 0){
        if(e.source == null || !m_source_actor_constraints.Contains(e.source.get_character_definition())){
          conflict = true;
        }
      }

      if(m_target_actor_constraints.Count > 0){
        if(e.target == null || !m_target_actor_constraints.Contains(e.target.get_character_definition())){
          conflict = true;
        }
      }

      if(m_effect_constraints.Count > 0 && !m_effect_constraints.Contains(e.effect)){
        conflict = true;
      }

      if(!conflict){
        // For example, with a required amount of 50, hits of 20 and 35 give 55 and satisfy it. The
        // unsigned value is cast to int before it is added.
        uint final_damage = m_use_unmodified_damage ? e.initial_unmodified_damage : e.damage;
        buffer.ints[C_DAMAGE_AMOUNT_INDEX] += (int)final_damage;

        if(buffer.ints[C_DAMAGE_AMOUNT_INDEX] >= buffer.ints[C_REQUIRED_DAMAGE_AMOUNT_INDEX]){
          buffer.is_satisfied = true;
        }
      }
    }
  }

} // class Take_Total_Damage_Objective_Data

} // namespace N_combat_path
