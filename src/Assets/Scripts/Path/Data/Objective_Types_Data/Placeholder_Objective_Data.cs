/*
 * Sets the satisfied flag from a serialized setting at initialization and handles no events, so
 * the flag stays as configured.
 */
using UnityEngine;

namespace N_combat_path{
public class Placeholder_Objective_Data : Objective_Data{

  [SerializeField] private bool m_should_be_satisfied;

  public Placeholder_Objective_Data(){
  }

  public override void initialize_buffer(ref Objective_Instance_Buffer buffer){
    buffer.is_satisfied = m_should_be_satisfied;
  }

} // class Placeholder_Objective_Data

} // namespace N_combat_path
