/*
 * Picks between a left-facing and a right-facing texture for a particle system's material each
 * frame, based on which side of the followed actor's facing the active camera lies. Awake keeps
 * the renderer's material, and initialize must then be called with an owner transform to find the
 * Actor above it; until then LateUpdate changes nothing. OnDestroy destroys the kept material.
 */
using UnityEngine;

public class Particle_Facing_Texture_Swapper : MonoBehaviour
{
    [SerializeField]
    private Texture2D m_left_facing_texture = null;
    [SerializeField]
    private Texture2D m_right_facing_texture = null;

    private ParticleSystemRenderer m_ps_renderer = null;
    private Actor m_follow_actor = null;
    private Material m_material_instance = null;
    private Transform m_cached_transform = null;

    private void Awake()
    {
        m_cached_transform = transform;
        if (m_ps_renderer == null)
        {
            m_ps_renderer = gameObject.GetComponent<Renderer>() as ParticleSystemRenderer;
        }
        if (m_material_instance == null)
        {
            // Reading Renderer.material gives this renderer its own material copy; that copy is
            // the one textured in LateUpdate and destroyed in OnDestroy.
            m_material_instance = m_ps_renderer.material;
        }
    }

    public void initialize(Transform owner_transform)
    {
        m_follow_actor = owner_transform.gameObject.GetComponentInParent<Actor>();
        // Renderer.material will cause a copy to be created, causing this component to forget that material
        m_ps_renderer.material = m_material_instance;
    }

    private void LateUpdate()
    {
        Vector3 target_facing_dir = -Vector3.forward; // Default
        if (m_follow_actor != null)
        {
            Transform camera_transform = Camera_Controller.GS().get_active_camera_transform();
            Vector3 own_position = m_cached_transform.position;
            Vector3 camera_position = camera_transform.position;

            // Get the direction that the sprite is facing
            E_Direction direction = m_follow_actor.m_facing;
            // Maps the actor's facing to a world direction, e.g. Up becomes +X and Left becomes
            // +Z; any other value keeps -Z.
            switch (direction)
            {
                case E_Direction.Up:
                    target_facing_dir = Vector3.right;
                    break;
                case E_Direction.Down:
                    target_facing_dir = -Vector3.right;
                    break;
                case E_Direction.Right:
                    target_facing_dir = -Vector3.forward;
                    break;
                case E_Direction.Left:
                    target_facing_dir = Vector3.forward;
                    break;
            }

            // Should we flip or not?
            Vector3 to_camera_flat = camera_position - own_position;
            // A positive dot product means the camera sits on the side the facing direction points
            // to. For example, facing Left (+Z) with the camera at a larger z gives the
            // right-facing texture.
            if (Vector3.Dot(target_facing_dir, to_camera_flat) > 0.0f)
            {
                // Camera is behind the direction we face - put us forward
                m_material_instance.mainTexture = m_right_facing_texture;
            }
            else
            {
                // Camera is below us - put us over the camera
                m_material_instance.mainTexture = m_left_facing_texture;
            }
        }
    }

    private void OnDestroy()
    {
        // Destroys the material copy kept in Awake.
        Destroy(m_material_instance);
        m_material_instance = null;
    }
}
