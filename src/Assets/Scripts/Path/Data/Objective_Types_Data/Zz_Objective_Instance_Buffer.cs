/*
 * Holds per-instance objective state. initialize allocates two zeroed integer slots and clears the
 * satisfied flag, and the objective types then use those slots as counters or flags.
 */
using UnityEngine;

namespace N_combat_path{
[System.Serializable]
public struct Objective_Instance_Buffer{
  public int[] ints;
  public bool is_satisfied;

  public void initialize(){
    ints = new int[2];
    for(int i = 0; i < ints.Length; ++i){
      ints[i] = 0;
    }

    is_satisfied = false;
  }

} // class Objective_Instance_Buffer

} // namespace N_combat_path
