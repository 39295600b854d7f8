/*
 * Counts deaths that pass optional source, target and effect filters and marks the objective
 * satisfied when enough of them happen before the next end-of-turn notice. By default only
 * enemy-team deaths count. notify_end_turn clears the running count while the objective is
 * unsatisfied, so only kills between two end-turn events add up. initialize_buffer stores zero and
 * the required count.
 */
using System.Collections.Generic;
using UnityEngine;
using N_game;

namespace N_combat_path{
public class Defeat_In_Single_Turn_Objective_Data : Objective_Data{

  private const int C_CURRENT_KO_COUNT_INDEX = 0;
  private const int C_REQUIRED_KO_COUNT_INDEX = 1;

  [SerializeField] private int m_ko_count;
  [SerializeField] private List<Character_Definition> m_source_actor_constraints;
  [SerializeField] private List<Character_Definition> m_target_actor_constraints;
  [SerializeField] private List<Effect> m_effect_constraints;
  /// <summary>
  /// Only deaths of actors on this team are counted; the default is the enemy NPC team.
  /// </summary>
  [SerializeField] private E_team m_team_constraint = E_team.enemy_npc;

  public Defeat_In_Single_Turn_Objective_Data(){
  }

  public override void initialize_buffer(ref Objective_Instance_Buffer buffer){
    buffer.ints[C_CURRENT_KO_COUNT_INDEX] = 0;
    buffer.ints[C_REQUIRED_KO_COUNT_INDEX] = m_ko_count;
  }

  public override void notify_end_turn(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_end_turn e){
    if(!buffer.is_satisfied){
      // The count is reset only while unsatisfied. With a required count of 3, two kills in one
      // turn and one kill in the next never combine.
      buffer.ints[C_CURRENT_KO_COUNT_INDEX] = 0;
    }
  }

  public override void notify_actor_died(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_actor_died e){
    if(!buffer.is_satisfied){
      if(e.target.get_team() == m_team_constraint){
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

        // An empty effect list accepts any kill effect.
        if(m_effect_constraints.Count > 0 && !m_effect_constraints.Contains(e.kill_effect)){
          conflict = true;
        }

        if(!conflict){
          buffer.ints[C_CURRENT_KO_COUNT_INDEX]++;

          if(buffer.ints[C_CURRENT_KO_COUNT_INDEX] >= buffer.ints[C_REQUIRED_KO_COUNT_INDEX]){
            buffer.is_satisfied = true;
          }
        }
      }
    }
  }

} // class Defeat_In_Single_Turn_Objective_Data

} // namespace N_combat_path
