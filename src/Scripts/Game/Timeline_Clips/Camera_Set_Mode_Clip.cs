/*
 * An instantaneous timeline clip that switches the combat camera to the mode given at construction
 * when the timeline processes it.
 */
using UnityEngine;

using N_combat_path;
using N_application;

public class Camera_Set_Mode_Clip : Timeline_Clip
{
  private Combat_Camera.E_Camera_Mode m_mode;

  public Camera_Set_Mode_Clip(Combat_Camera.E_Camera_Mode mode)
  {
    m_mode = mode;
  }

  public override E_Type get_type()
  {
    return(E_Type.Instantaneous);
  }

  public override int get_duration()
  {
    return(0);
  }

  public override void process(float t_start, float t_end)
  {
    Combat_Path.GS().get_combat_camera().set_mode(m_mode);
  }
};
