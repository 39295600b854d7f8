/*
 * Marks the objective satisfied when a checkpoint-reached event names the configured checkpoint.
 * The strings are compared with ==, and no buffer slots are used.
 */
using UnityEngine;
using N_game;

namespace N_combat_path{
public class Reach_Checkpoint_Objective_Data : Objective_Data{
  [SerializeField] private string m_checkpoint;

  public Reach_Checkpoint_Objective_Data(){
  }

  public override void notify_checkpoint_reached(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_checkpoint_reached e){
    if(m_checkpoint == e.checkpoint){
      buffer.is_satisfied = true;
    }
  }

} // class Reach_Checkpoint_Objective_Data

} // namespace N_combat_path
