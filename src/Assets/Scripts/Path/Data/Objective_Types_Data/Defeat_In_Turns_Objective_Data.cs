/*
 * Satisfied when a goal is met within a configured number of player turns. m_type chooses the
 * goal: winning the final combat point or killing one specific character. notify_end_turn counts
 * ended player turns in slot 0, and the other two handlers compare that count against the limit in
 * slot 1.
 */
using UnityEngine;
using N_game;

namespace N_combat_path{
public class Defeat_In_Turns_Objective_Data : Objective_Data{
  private const int C_CURRENT_TURN_COUNT_INDEX = 0;
  private const int C_REQUIRED_TURN_COUNT_INDEX = 1;

  public enum E_Type{
    ET_INVALID = -1,

    ET_Victory,
    ET_Defeat_Specific_Actor,
    ET_COUNT,
  }

  [SerializeField] private int m_turn_count;
  /// <summary>
  /// While this stays at ET_INVALID, neither handler can mark the objective satisfied.
  /// </summary>
  [SerializeField] private E_Type m_type = E_Type.ET_INVALID;
  [SerializeField] private Character_Definition m_specific_actor_character_definition;

  public Defeat_In_Turns_Objective_Data(){
  }

  public override void initialize_buffer(ref Objective_Instance_Buffer buffer){
    buffer.ints[C_CURRENT_TURN_COUNT_INDEX] = 0;
    buffer.ints[C_REQUIRED_TURN_COUNT_INDEX] = m_turn_count;
  }

  public override void notify_end_turn(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_end_turn e){
    if(!buffer.is_satisfied){
      if(e.team == E_team.player){
        buffer.ints[C_CURRENT_TURN_COUNT_INDEX]++;
      }
    }
  }

  public override void notify_actor_died(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_actor_died e){
    if(!buffer.is_satisfied){
      if(m_type == E_Type.ET_Defeat_Specific_Actor){
        // The comparison uses <=. With a limit of 2, the kill still counts after two player turns
        // have ended, while the third is in progress.
        if(buffer.ints[C_CURRENT_TURN_COUNT_INDEX] <= buffer.ints[C_REQUIRED_TURN_COUNT_INDEX] && e.target.get_character_definition() == m_specific_actor_character_definition){
          buffer.is_satisfied = true;
        }
      }
    }
  }

  public override void notify_combat_won(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_combat_won e){
    if(m_type == E_Type.ET_Victory){
      if(e.is_final_cp && buffer.ints[C_CURRENT_TURN_COUNT_INDEX] <= buffer.ints[C_REQUIRED_TURN_COUNT_INDEX]){
        buffer.is_satisfied = true;
      }
    }
  }

} // class Defeat_In_Turns_Objective_Data

} // namespace N_combat_path
