/*
 * Serializable record of one doodad placement: a sprite index, a world position, a local rotation
 * and scale, and a flag for facing the camera. Each field has a getter and setter pair with no
 * validation, so any value is accepted. Block_Mesh_Level keeps a list of these records. When it
 * merges another level, it builds a copy of each record through the copy constructor before moving
 * it.
 */
using UnityEngine;

[System.Serializable]
public class Doodad_Instance_Data
{
    [SerializeField]
    private int m_sprite_index;

    [SerializeField]
    private Vector3 m_world_position;

    [SerializeField]
    private Quaternion m_local_rotation;

    [SerializeField]
    private Vector3 m_local_scale;

    [SerializeField]
    private bool m_should_face_camera;

    public Doodad_Instance_Data(int sprite_index,
                                Vector3 world_position,
                                Quaternion local_rotation,
                                Vector3 local_scale,
                                bool should_face_camera)
    {
        m_sprite_index = sprite_index;
        m_world_position = world_position;
        m_local_rotation = local_rotation;
        m_local_scale = local_scale;
        m_should_face_camera = should_face_camera;
    }

    /// <summary>
    /// Copies all five fields from another instance, so the copy can be moved or edited without
    /// changing the original; data must not be null.
    /// </summary>
    public Doodad_Instance_Data(Doodad_Instance_Data data) :
        this(data.get_sprite_index(),
             data.get_world_position(),
             data.get_local_rotation(),
             data.get_local_scale(),
             data.get_should_face_camera())
    {
    }

    public int get_sprite_index()
    {
        return m_sprite_index;
    }

    public void set_sprite_index(int new_index)
    {
        m_sprite_index = new_index;
    }

    public Vector3 get_world_position()
    {
        return m_world_position;
    }

    public void set_world_position(Vector3 new_position)
    {
        m_world_position = new_position;
    }

    public Quaternion get_local_rotation()
    {
        return m_local_rotation;
    }

    public void set_local_rotation(Quaternion new_rotation)
    {
        m_local_rotation = new_rotation;
    }

    public Vector3 get_local_scale()
    {
        return m_local_scale;
    }

    public void set_local_scale(Vector3 new_scale)
    {
        m_local_scale = new_scale;
    }

    public bool get_should_face_camera()
    {
        return m_should_face_camera;
    }

    public void set_should_face_camera(bool new_value)
    {
        m_should_face_camera = new_value;
    }
}
