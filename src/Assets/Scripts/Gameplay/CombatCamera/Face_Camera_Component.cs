using UnityEngine;

[ExecuteInEditMode]             // Allow this to run in the editor
public class Face_Camera_Component : MonoBehaviour {

    public static float C_VERTICAL_SCALE_FACTOR = 2.0f / Mathf.Sqrt(3.0f);

    // Set the target for upstream components that don't automatically set themselves
    public void set_target(Transform target)
    {
        m_cached_transform = target;
        m_original_scale = m_cached_transform.localScale;
        set_scale_for_fake_tilt();
    }

	// Use this for initialization
	void Start () {
        m_actor_owner = null;
        m_projectile_owner = null;
        m_actor_owner = gameObject.GetComponentInParent<Actor>();
        m_projectile_owner = gameObject.GetComponentInParent<Projectile>();
	}

    private void OnEnable()
    {
        if (m_cached_transform != null)
        {
            set_scale_for_fake_tilt();
        }
    }

    void LateUpdate () {
        Camera_Controller camera_control = Camera_Controller.GS();

        if (camera_control == null)
        {
            return;
        }

        // Calculate vector to camera
        Transform camera_transform = camera_control.get_active_camera_transform();
        Vector3 own_position = m_cached_transform.position;
        Vector3 camera_position = camera_transform.position;
        Vector3 to_camera = own_position - camera_position;
        // We should only look at the camera horizontally, never vertically
        // Project the displacement vector along the camera's up axis to obtain
        // how much we should look up or down - then subtract that displacement 
        // to always look forward
        float up_displacement = Vector3.Dot(to_camera, camera_transform.up);
        float right_displacement = Vector3.Dot(to_camera, camera_transform.right);

        Vector3 desired_target_location = camera_position + (up_displacement * camera_transform.up) + (right_displacement * camera_transform.right);

        // Look away
        m_cached_transform.LookAt(desired_target_location, camera_transform.up);

        // Eliminate vertical rotation
        m_cached_transform.localEulerAngles = new Vector3(0.0f, m_cached_transform.localEulerAngles.y, 0.0f);

        // Mirror object so that it's always facing the camera 
        if (m_flip_orientation)
        {
            if (m_actor_owner != null || m_projectile_owner != null || m_direction_override != E_Direction.INVALID)
            {
                // Get the direction that the sprite is facing
                Vector3 facing_dir = -Vector3.forward; // default
                if (m_actor_owner != null || m_direction_override != E_Direction.INVALID)
                {
                    E_Direction direction = m_direction_override;
                    if (m_actor_owner != null)
                    {
                        direction = m_actor_owner.m_facing;
                    }
                    switch (direction)
                    {
                        case E_Direction.Up:
                            facing_dir = Vector3.right;
                            break;
                        case E_Direction.Down:
                            facing_dir = -Vector3.right;
                            break;
                        case E_Direction.Right:
                            facing_dir = -Vector3.forward;
                            break;
                        case E_Direction.Left:
                            facing_dir = Vector3.forward;
                            break;
                    }
                }
                else if (m_projectile_owner != null)
                {
                    Vector3 pre_flip_facing_dir = m_projectile_owner.get_facing_direction();
                    facing_dir = new Vector3(pre_flip_facing_dir.z, 0.0f, -pre_flip_facing_dir.x);
                }

                // Should we flip or not?
                Vector3 new_scale = m_cached_transform.localScale;
                Vector3 to_camera_flat = camera_position - own_position;
                if (Vector3.Dot(facing_dir, to_camera_flat) > 0.0f)
                {
                    // Camera is behind the direction we face - put us forward
                    m_cached_transform.localScale = new Vector3(Mathf.Abs(new_scale.x), new_scale.y, new_scale.z);
                }
                else
                {
                    // Camera is below us - put us over the camera
                    m_cached_transform.localScale = new Vector3(-1.0f * Mathf.Abs(new_scale.x), new_scale.y, new_scale.z);
                }
            }
        }
    }

    #region Members

    // If the direction enum doesn't work, manually set the direction override - for sorts of weird components
    [SerializeField]
    private E_Direction m_direction_override = E_Direction.INVALID;
    // Can be used to disable flipping on sprites that flip themselves
    [SerializeField]
    private bool m_perform_scaling = true;
    [SerializeField]
    private bool m_flip_orientation = true;

    [SerializeField]
    private Transform m_cached_transform;
    private Actor m_actor_owner;
    private Projectile m_projectile_owner;
    #endregion

    #region Private Functions

    // Slightly rotate the sprite so that it appears as though the camera is looking down upon it
    // at an angle.  This works fine because the camera's focused axis is centered at the origin
    // of the sprite.  For this to work, the sprite has to have a depth (z) component that is 
    // at least partially equal to its height (y) component.  Otherwise, the object can
    // disappear from the level.  Writing a shader that uses a rotation matrix is a semi-complex
    // but valid alternative; in that case, the object would have an axis-aligned bounding box.
    // As a result, clipping would require more computation to counteract the increased size
    // of the clipping box.  We opt for the more computationally complex axis-aligned approach 
    // for the sake of simplicity!
    private void set_scale_for_fake_tilt()
    {
        if (Application.isPlaying && m_perform_scaling && m_cached_transform != null)
        {
            if (m_original_scale == m_cached_transform.localScale)
            {
                m_cached_transform.localScale = new Vector3(m_original_scale.x, C_VERTICAL_SCALE_FACTOR * m_original_scale.y, m_original_scale.z);
            }
        }
    }

    #endregion

    #region Cached Values
    private Vector3 m_original_scale = Vector3.one; // Initialized to 1 so that we can check if the vector is empty or not
    #endregion

}
