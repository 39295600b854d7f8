/*
 * Counts deaths of enemy NPC actors and marks the objective satisfied when the count equals the
 * configured enemy total. initialize_buffer stores zero and the total. notify_actor_died does the
 * counting and stops once the objective is satisfied.
 */
using UnityEngine;
using N_game;

namespace N_combat_path{
public class Defeat_All_Enemies_Objective_Data : Objective_Data{

  private const int C_CURRENT_DEFEATED_ENEMY_COUNT_INDEX = 0;
  private const int C_TOTAL_ENEMY_COUNT_INDEX = 1;

  [SerializeField] private int m_enemy_count;

  public Defeat_All_Enemies_Objective_Data(){
  }

  public override void initialize_buffer(ref Objective_Instance_Buffer buffer){
    buffer.ints[C_CURRENT_DEFEATED_ENEMY_COUNT_INDEX] = 0;
    buffer.ints[C_TOTAL_ENEMY_COUNT_INDEX] = m_enemy_count;
  }

  public override void notify_actor_died(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_actor_died e){
    if(!buffer.is_satisfied){
      //We're only concerned about units on the enemy team dying.
      //  It gets confusing otherwise.
      if(e.target.get_team() == E_team.enemy_npc){
        buffer.ints[C_CURRENT_DEFEATED_ENEMY_COUNT_INDEX]++;

        // This needs an exact match. With a total of 4, the fourth enemy death satisfies it, and
        // the outer check ignores any later deaths.
        if(buffer.ints[C_CURRENT_DEFEATED_ENEMY_COUNT_INDEX] == buffer.ints[C_TOTAL_ENEMY_COUNT_INDEX]){
          buffer.is_satisfied = true;
        }
      }
    }
  }

} // class Defeat_All_Enemies_Objective_Data

} // namespace N_combat_path
