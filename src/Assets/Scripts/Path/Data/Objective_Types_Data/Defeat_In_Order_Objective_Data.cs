/*
 * Satisfied when the configured character dies at a given zero-based position among deaths on the
 * accepted teams. Only slot 0 is used, and it counts the accepted deaths seen so far.
 */
using System.Collections.Generic;
using UnityEngine;
using N_game;

namespace N_combat_path{
public class Defeat_In_Order_Objective_Data : Objective_Data{
  private const int C_CURRENT_DEAD_ACTOR_COUNT_INDEX = 0;

  [SerializeField] private int m_death_index;
  [SerializeField] private Character_Definition m_actor_to_defeat;
  [SerializeField] private List<E_team> m_teams_to_accept;

  public Defeat_In_Order_Objective_Data(){
  }

  public override void initialize_buffer(ref Objective_Instance_Buffer buffer){
    buffer.ints[C_CURRENT_DEAD_ACTOR_COUNT_INDEX] = 0;
  }

  public override void notify_actor_died(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_actor_died e){
    if(!buffer.is_satisfied){
      if(m_teams_to_accept.Contains(e.target.get_team())){
        // The test comes before the increment. An index of 0 means the target must die first; with
        // index 2, two other accepted deaths must come before it.
        if(e.target.get_character_definition() == m_actor_to_defeat && buffer.ints[C_CURRENT_DEAD_ACTOR_COUNT_INDEX] == m_death_index){
          buffer.is_satisfied = true;
        }

        buffer.ints[C_CURRENT_DEAD_ACTOR_COUNT_INDEX]++;
      }
    }
  }

} // class Defeat_In_Order_Objective_Data

} // namespace N_combat_path
