/*
 * A timed clip that adds actors, or one fixed tile, to the combat camera's dynamic focus for its
 * duration. on_enter registers each tracked object at the clip's priority and on_exit removes them
 * again. A tile is represented by a temporary GameObject placed at the tile's world position; it
 * is created by the position constructor and destroyed on exit.
 */
using UnityEngine;
using System.Collections.Generic;

using N_application;

namespace N_combat_path
{
  public class Camera_Tracking_Clip : Timeline_Clip
  {
    private Game_Position m_position;
    private List<Actor> m_actors;

    /// <summary>
    /// Stays at the enum's default value unless set_camera_priority is called before on_enter.
    /// </summary>
    private Combat_Camera.E_Camera_Priority m_camera_priority;

    private int m_duration;
    /// <summary>
    /// Only the position constructor creates this; on_enter, on_exit and ToString use null to tell
    /// actor tracking from tile tracking.
    /// </summary>
    private GameObject m_dummy_go;

    public Camera_Tracking_Clip(Game_Position position, int duration)
    {
      m_position = position;
      m_actors = null;
      m_duration = duration;
      m_dummy_go = new GameObject("CameraTrackingDummy");
      // Created at construction, not in on_enter, so the dummy exists in the scene from the moment
      // the clip is built.
      m_dummy_go.transform.position = Base_Level.GS().get_world_position(m_position);
    }

    public Camera_Tracking_Clip(Actor actor_to_track, int duration)
    {
      m_position = Game_Position.INVALID;
      m_actors = new List<Actor>();
      m_actors.Add(actor_to_track);
      m_duration = duration;
    }

    public Camera_Tracking_Clip(List<Actor> actors_to_track, int duration)
    {
      m_position = Game_Position.INVALID;
      // The caller's list is kept, not copied, so later changes to it change which actors are
      // focused and released.
      m_actors = actors_to_track;
      m_duration = duration;
    }

    // Mutators
    public void set_camera_priority(Combat_Camera.E_Camera_Priority priority)
    {
      m_camera_priority = priority;
    }

    // Methods
    public override E_Type get_type()
    {
      return(E_Type.Duration);
    }

    public override int get_duration()
    {
      return(m_duration);
    }

    public override void on_enter()
    {
      Combat_Camera combat_camera = Combat_Path.GS().get_combat_camera();
      if(m_actors != null) {
        foreach(Actor _actor in m_actors) {
          combat_camera.set_dynamic_focus_object(_actor.gameObject, m_camera_priority);
        }
      }
      if(m_dummy_go != null) {
        combat_camera.set_dynamic_focus_object(m_dummy_go, m_camera_priority);
      }
    }

    public override void process(float start, float end)
    {
      
    }

    public override void on_exit()
    {
      Combat_Camera combat_camera = Combat_Path.GS().get_combat_camera();
      if(m_actors != null) {
        foreach(Actor _actor in m_actors) {
          combat_camera.remove_dynamic_focus_object(_actor.gameObject);
        }
      }
      if(m_dummy_go != null) {
        combat_camera.remove_dynamic_focus_object(m_dummy_go);
        // Removed from the camera first, then destroyed at once so no placeholder object is left
        // behind.
        GameObject.DestroyImmediate(m_dummy_go);
      }
    }

    public override string ToString()
    {
      string retVal = "Camera Tracking Clip for: ";
      if(m_actors != null) {
        foreach(Actor _actor in m_actors) {
          retVal += _actor.get_name() + " ";
        }
      }
      if(m_dummy_go != null) {
        retVal += m_position + " ";
      }
      retVal += m_duration;

      return(retVal);
    }
  };
};
