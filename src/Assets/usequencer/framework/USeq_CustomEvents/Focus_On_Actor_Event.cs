/*
 * Moves the cinematic camera towards an actor found by name. On firing, it finds the cinematic and
 * gameplay cameras through the camera controller, or by scene path when there is no controller. It
 * then moves the gameplay camera's parent onto the actor and keeps the gameplay camera's new
 * position as the target. Each update lerps the cinematic camera from where it was towards that
 * target.
 */
using UnityEngine;
using WellFired;
using N_combat_path;

[USequencerFriendlyName("Focus on Actor")]
[USequencerEvent("Hellenica/Camera/Focus on Actor")]
public class Focus_On_Actor_Event : USEventBase
{
    [SerializeField] private string m_actor_name;
    
    private Vector3 m_start_position;
    private Vector3 m_end_position;
    private Transform m_camera_transform;

    public override void FireEvent()
    {
        Actor v_actor = Combat_Path.GS().find_actor_by_name(m_actor_name);
        if(v_actor != null)
        {
            m_camera_transform = null;
            Transform v_gameplay_camera_transform = null;

            if(Camera_Controller.GS() != null)
            {
                m_camera_transform = Camera_Controller.GS().get_cinematic_camera().transform;
                v_gameplay_camera_transform = Camera_Controller.GS().get_gameplay_camera().transform;
            }
            else
            {
                GameObject v_cinematic_camera = GameObject.Find("cameras/cinematic_camera");
                if(v_cinematic_camera != null)
                {
                    m_camera_transform = v_cinematic_camera.transform;
                }
                GameObject v_gameplay_camera = GameObject.Find("cameras/main_camera/camera");
                if(v_gameplay_camera != null)
                {
                    v_gameplay_camera_transform = v_gameplay_camera.transform;
                }
            }

            // The target is read from the gameplay camera, so without it the cinematic camera is
            // cleared and updates do nothing.
            if(v_gameplay_camera_transform == null)
            {
                m_camera_transform = null;
            }

            if(m_camera_transform != null)
            {
                m_start_position = m_camera_transform.position;

                Vector3 v_actor_position_in_world = Base_Level.GS().get_world_position(v_actor.get_position());                
                // Moving the parent carries the gameplay camera with its offset, so its position
                // afterwards is the framing for the actor.
                v_gameplay_camera_transform.parent.position = v_actor_position_in_world;

                m_end_position = v_gameplay_camera_transform.position;
            }
        }
    }

    public override void ProcessEvent(float time_since_fire_event)
    {
        // The positive duration check avoids dividing by zero.
        if(m_camera_transform != null && this.Duration > 0.0f)
        {
            // For example, 1 into a 4 event places the camera a quarter of the way; Lerp clamps
            // past the end, so it stays on the target.
            m_camera_transform.position = Vector3.Lerp(m_start_position, m_end_position, time_since_fire_event / this.Duration);
        }
    }
}
