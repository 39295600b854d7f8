using UnityEngine;
using N_combat_path;
using N_game;

namespace N_combat_path{
public class No_Damage_Taken_Objective_Data : Objective_Data{

  private const int C_HAS_TAKEN_DAMAGE_INDEX = 0;

  public No_Damage_Taken_Objective_Data(){
  }

  public override void initialize_buffer(ref Objective_Instance_Buffer buffer){
    buffer.ints[C_HAS_TAKEN_DAMAGE_INDEX] = 0;
  }

  public override void notify_damage_dealt(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_damage_dealt e){
    //We're only concerned about units on the ally team taking damage.
    //  It gets confusing otherwise.
    if(e.target.get_team() == E_team.player && e.damage > 0){
      buffer.ints[C_HAS_TAKEN_DAMAGE_INDEX] = 1;
    }
  }

  public override void notify_combat_won(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_combat_won e){
    if(e.is_final_cp && buffer.ints[C_HAS_TAKEN_DAMAGE_INDEX] == 0){
      buffer.is_satisfied = true;
    }
  }

} // class No_Damage_Taken_Objective_Data

} // namespace N_combat_path
