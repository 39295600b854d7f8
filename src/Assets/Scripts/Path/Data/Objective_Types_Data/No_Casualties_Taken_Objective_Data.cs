/*
 * Marks the objective satisfied on winning the final combat point if no qualifying actor has died.
 * notify_actor_died sets a flag in slot 0 for any death that passes the team and character filters
 * and is not a summoned character. notify_combat_won checks that flag.
 */
using UnityEngine;
using N_game;

namespace N_combat_path{
public class No_Casualties_Taken_Objective_Data : Objective_Data{

  private const int C_HAS_TAKEN_CASUALTY_INDEX = 0;

  [SerializeField] Character_Definition[] m_character_constraints;
  /// <summary>
  /// INVALID turns the team filter off, so deaths on any team can count as casualties.
  /// </summary>
  [SerializeField] E_team m_team_constraint = E_team.INVALID;

  public No_Casualties_Taken_Objective_Data(){
  }

  public override void initialize_buffer(ref Objective_Instance_Buffer buffer){
    buffer.ints[C_HAS_TAKEN_CASUALTY_INDEX] = 0;
  }

  public override void notify_actor_died(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_actor_died e){
    bool conflict = false;

    //Need a team constraint.
    if(m_team_constraint != E_team.INVALID && e.target.get_team() != m_team_constraint){
      conflict = true;
    }

    //Need a character constraint.
    if(m_character_constraints != null && m_character_constraints.Length > 0){
      bool found_character = false;
      for(int i = 0; i < m_character_constraints.Length; ++i){
        if(e.target.get_character_definition() == m_character_constraints[i]){
          found_character = true;
          break;
        }
      }

      if(!found_character){
        conflict = true;
      }
    }

    // Summoned characters are never casualties, even when they pass the other filters.
    if(e.target.get_character_definition().get_is_summoned()){
      conflict = true;
    }

    if(!conflict){
      // Nothing here clears the flag after initialize_buffer, so a single casualty keeps
      // notify_combat_won from marking the objective satisfied.
      buffer.ints[C_HAS_TAKEN_CASUALTY_INDEX] = 1;
    }
  }

  public override void notify_combat_won(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_combat_won e){
    if(e.is_final_cp && buffer.ints[C_HAS_TAKEN_CASUALTY_INDEX] == 0){
      buffer.is_satisfied = true;
    }
  }

} // class No_Casualties_Taken_Objective_Data

} // namespace N_combat_path
