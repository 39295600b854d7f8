/*
 * Counts how many times one configured buff is applied and marks the objective satisfied once that
 * count reaches the configured total. initialize_buffer must run first: it zeroes slot 0 and
 * copies the target into slot 1. notify_buff_applied then raises slot 0 for each matching event.
 */
using UnityEngine;
using N_combat_path;
using N_game;

namespace N_combat_path{
public class Apply_Buff_Objective_Data : Objective_Data{

  private const int C_CURRENT_BUFFS_APPLIED_COUNT_INDEX = 0;
  private const int C_TOTAL_BUFFS_APPLIED_COUNT_INDEX = 1;

  [SerializeField] private Buff m_buff_constraint;
  [SerializeField] private int m_buffs_applied_count;

  public Apply_Buff_Objective_Data(){
  }

  public override void initialize_buffer(ref Objective_Instance_Buffer buffer){
    buffer.ints[C_CURRENT_BUFFS_APPLIED_COUNT_INDEX] = 0;
    buffer.ints[C_TOTAL_BUFFS_APPLIED_COUNT_INDEX] = m_buffs_applied_count;
  }

    public override void notify_buff_applied(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_buff_applied e){
    if(!buffer.is_satisfied){
      // An event matches only when the prefab reference returned by the applied buff is the
      // configured buff, so other buffs leave the count alone.
      if(e.buff.get_buff_prefab() == m_buff_constraint){
        buffer.ints[C_CURRENT_BUFFS_APPLIED_COUNT_INDEX]++;

        // This is an equality test. With a total of 3, the third matching application satisfies
        // it. Because the count is raised before the comparison, a total of 0 or less is never
        // reached.
        if(buffer.ints[C_CURRENT_BUFFS_APPLIED_COUNT_INDEX] == buffer.ints[C_TOTAL_BUFFS_APPLIED_COUNT_INDEX]){
          buffer.is_satisfied = true;
        }
      }
    }
  }

} // class Apply_Buff_Objective_Data

} // namespace N_combat_path
