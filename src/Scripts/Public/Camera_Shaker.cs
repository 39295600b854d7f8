using UnityEngine;

[ExecuteInEditMode]
public class Camera_Shaker : MonoBehaviour
{
	#region member fields
    public float m_magnitude = 0.0f;
    public float m_damping = 0.0f;
    public bool m_constrain_x = false;
    public bool m_constrain_y = false;

    private Vector3 m_previous_offset = Vector3.zero;
	#endregion
	
	#region public methods
    /// <summary>
    /// Sets the shake parameters on this camera shaker
    /// </summary>
    /// <param name="magnitude"> the magnitude (multiplicative factor) of the shake effect </param>
    /// <param name="damping"> the rate at which this effect has, uh, 'damped' over time </param>
    /// <param name="constrain_x"> optional: constrains the shake to the x dimension when true </param>
    /// <param name="constrain_y"> optional: constrains the shake to the y dimension when true </param>
    public void set_shake_params(float magnitude, float damping, bool constrain_x=false, bool constrain_y=false) {
        m_magnitude = magnitude;
        m_damping = damping;
        m_constrain_x = constrain_x;
        m_constrain_y = constrain_y;
    }
	#endregion
	
	#region monobehavior functions
	void LateUpdate()
    {
        Vector2 cam_offset = Vector2.zero;
        if (m_magnitude > 0.01f)
        {
            cam_offset.x = m_constrain_x ? 0 : Random.Range(-1f, 1f) * m_magnitude;
            cam_offset.y = m_constrain_y ? 0 : Random.Range(-1f, 1f) * m_magnitude;
        }

		Camera camera = null;
		// use same method to shake ui that we use to shake the combat view
        if (Camera_Controller.GS() != null) {
			camera = Camera_Controller.GS().get_active_camera();
        } else {
			camera = Camera.main;
        }
		
		if (camera != null) {
	        Transform camera_transform = camera.transform;
	        Vector3 camera_right = camera_transform.TransformDirection(new Vector3(1, 0, 0));
	        Vector3 camera_up = camera_transform.TransformDirection(new Vector3(0, 1, 0));

	        Vector3 offset = cam_offset.x * camera_right + cam_offset.y * camera_up;
	        // ensures that the rate at which you damp is multiplicative
	        offset = Vector3.Lerp(m_previous_offset, offset, 1 - m_damping);
	        // ensures you dont 'shake' off the current camera center position
	        Vector3 new_local_position = transform.localPosition - m_previous_offset;

	        transform.localPosition = new_local_position + offset;
	        m_previous_offset = offset;
		}
    }
	#endregion
}
