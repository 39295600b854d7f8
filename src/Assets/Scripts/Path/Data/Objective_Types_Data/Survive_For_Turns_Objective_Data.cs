using UnityEngine;
using N_game;

namespace N_combat_path{
public class Survive_For_Turns_Objective_Data : Objective_Data{
  private const int C_CURRENT_TURN_COUNT_INDEX = 0;
  private const int C_REQUIRED_TURN_COUNT_INDEX = 1;

  [SerializeField] private int m_turn_count;

  public Survive_For_Turns_Objective_Data(){
  }

  public override void initialize_buffer(ref Objective_Instance_Buffer buffer){
    buffer.ints[C_CURRENT_TURN_COUNT_INDEX] = 0;
    buffer.ints[C_REQUIRED_TURN_COUNT_INDEX] = m_turn_count;
  }

  public override void notify_end_turn(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_end_turn e){
    //Note: This works off the assumption that there is one ally turn and one enemy turn before a new turn starts.
    int new_turn = (e.turn_count + 1) / 2;

    buffer.ints[C_CURRENT_TURN_COUNT_INDEX] = new_turn;
    if(buffer.ints[C_CURRENT_TURN_COUNT_INDEX] >= buffer.ints[C_REQUIRED_TURN_COUNT_INDEX]){
      buffer.is_satisfied = true;
    }
  }

} // class Survive_For_Turns_Objective_Data

} // namespace N_combat_path
