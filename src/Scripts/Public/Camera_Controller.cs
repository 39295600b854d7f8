/*
 * Holds a gameplay camera and a cinematic camera and exposes whichever is active, together with
 * its Camera_Shaker and transform, through a static accessor. The first instance to wake becomes
 * the shared instance, and any later instance destroys itself; a context-menu command sets up the
 * accessor in edit mode. Switching modes enables one camera, disables the other, and copies
 * position, rotation and orthographic size across so the view carries over.
 */
using UnityEngine;

public class Camera_Controller : MonoBehaviour
{
	public enum E_Camera_Mode
	{
		ECM_Combat,
		ECM_Cinematic
	};
	
	#region editor fields
	[SerializeField] private Camera m_gameplay_camera = null;
	[SerializeField] private Camera m_cinematic_camera = null;
	#endregion
	
	#region member fields
	/// <summary>
	/// Shared instance returned by GS(); it is null until Awake or EDIT_MODE_initialize has run.
	/// </summary>
	private static Camera_Controller m_self_reference = null;
	
	private Camera m_active_camera;
	private Camera_Shaker m_active_camera_shaker = null;
	private Transform m_active_camera_transform = null;
	#endregion
	
	#region public properties
	public static Camera_Controller GS()
	{
		return m_self_reference;
	}
	#endregion

    #region MonoBehaviour methods
	void Awake ()
	{
		// make sure only one instance of this class exists at a time
		if (m_self_reference != null) {
			// Removes the duplicate's whole GameObject at once rather than at the end of the
			// frame.
			DestroyImmediate(gameObject);
			return;
		}
		
		// set self reference
		m_self_reference = this;

        // The gameplay camera is the starting camera.
        set_active_camera(m_gameplay_camera);
	}
	
    [ContextMenu("Initialize")]
	public void EDIT_MODE_initialize ()
	{
		// initialize self reference - this will allow singleton accessor start working in edit mode
        if (m_self_reference == null) {
            m_self_reference = this;
            set_active_camera(m_gameplay_camera);
        }
	}
    #endregion
	
	#region public methods
	public Camera get_active_camera() {
		return m_active_camera;
	}
	
	public Camera_Shaker get_active_camera_shaker() {
		return m_active_camera_shaker;
	}
	
	public Transform get_active_camera_transform() {
		return m_active_camera_transform;
	}

    public Camera get_gameplay_camera() {
        return m_gameplay_camera;
    }

    public Camera get_cinematic_camera() {
        return m_cinematic_camera;
    }

	public void set_camera_mode(E_Camera_Mode mode)
	{
		switch (mode) {
		case E_Camera_Mode.ECM_Combat:
			m_gameplay_camera.enabled = true;
			m_cinematic_camera.enabled = false;
			
			// The pose is copied only when switching from the cinematic camera; a repeated combat
			// request leaves the gameplay rig where it is.
			if (m_active_camera != m_gameplay_camera) {
                Vector3 pos = m_cinematic_camera.transform.localPosition;
                Quaternion rot = m_cinematic_camera.transform.localRotation;
                float zoom = m_cinematic_camera.orthographicSize;

                // The gameplay camera sits under a parent rig with its own local offset. Moving
                // the parent to the cinematic position minus that offset, expressed in the
                // cinematic camera's frame, places the gameplay camera where the cinematic one
                // was.
                Vector3 gameplay_pos = m_cinematic_camera.transform.TransformVector(-1f* m_gameplay_camera.transform.localPosition);
                pos += gameplay_pos;

                m_gameplay_camera.transform.parent.localPosition = pos;
                m_gameplay_camera.transform.parent.localRotation = rot;

                m_gameplay_camera.orthographicSize = zoom;
                
                // set transition parameters on gameplay camera
                m_gameplay_camera.transform.parent.gameObject.GetComponent<Isometric_Camera>().initialize(pos, rot, zoom);
			}
			
			set_active_camera(m_gameplay_camera);
			break;
		case E_Camera_Mode.ECM_Cinematic:
			m_gameplay_camera.enabled = false;
            m_cinematic_camera.enabled = true;

            // The gameplay camera's world pose is written into the cinematic camera's local pose.
            // The two match only when the cinematic camera's parent, if it has one, has an
            // identity transform.
            if (m_active_camera != m_cinematic_camera) {
                // only set the child transform, not the parent transform
                // do pan
                Vector3 pos = m_gameplay_camera.transform.position;
                Quaternion rot = m_gameplay_camera.transform.rotation;
                float zoom = m_gameplay_camera.orthographicSize;
                
                m_cinematic_camera.transform.localPosition = pos;
                m_cinematic_camera.transform.localRotation = rot;

                m_cinematic_camera.orthographicSize = zoom;
            }
			
			set_active_camera(m_cinematic_camera);
			break;
		}
	}
	#endregion
	
	#region private methods
	/// <summary>
	/// Keeps the three cached fields in step, so every change of active camera goes through here.
	/// </summary>
	private void set_active_camera(Camera camera)
	{
		m_active_camera = camera;
		// Null when the camera's GameObject has no Camera_Shaker component.
		m_active_camera_shaker = camera.gameObject.GetComponent<Camera_Shaker>();
		m_active_camera_transform = camera.transform;
	}
	#endregion
}
