using System;
using UnityEngine;

// One cell of a Block_Mesh_Level: which block definition (id) fills it, its block type (material of the environment), visual group and rotation.
[Serializable]
public class Block_Mesh_Instance_Data
{
    [SerializeField]
    private int m_id = Block_Mesh_Level.DEFAULT_ID;

    [SerializeField]
    private int m_block_type = Block_Mesh_Level.DEFAULT_BLOCK_TYPE;

    [SerializeField]
    private int m_visual_group;

    [SerializeField]
    private Block_Mesh_Level.E_Block_Rotation m_rotation;

    // block type of each face of the definition; DEFAULT_BLOCK_TYPE keeps the block's own
    [SerializeField]
    private int[] m_face_overrides;

    public Block_Mesh_Instance_Data()
    {
    }

    public Block_Mesh_Instance_Data(Block_Mesh_Instance_Data other)
    {
        m_id = other.m_id;
        m_block_type = other.m_block_type;
        m_visual_group = other.m_visual_group;
        m_rotation = other.m_rotation;
        m_face_overrides = other.m_face_overrides == null ? null : (int[])other.m_face_overrides.Clone();
    }

    public int get_id()
    {
        return m_id;
    }

    public void set_id(int id)
    {
        m_id = id;
    }

    public int get_block_type()
    {
        return m_block_type;
    }

    public void set_block_type(int block_type)
    {
        m_block_type = block_type;
    }

    public int get_visual_group()
    {
        return m_visual_group;
    }

    public void set_visual_group(int visual_group)
    {
        m_visual_group = visual_group;
    }

    public Block_Mesh_Level.E_Block_Rotation get_rotation()
    {
        return m_rotation;
    }

    public void set_rotation(Block_Mesh_Level.E_Block_Rotation rotation)
    {
        m_rotation = rotation;
    }

    public void initialize_face_overrides(int face_count)
    {
        m_face_overrides = new int[face_count];
        for (int i = 0; i < face_count; ++i)
        {
            m_face_overrides[i] = Block_Mesh_Level.DEFAULT_BLOCK_TYPE;
        }
    }

    public void set_face_override(int face_index, int block_type)
    {
        m_face_overrides[face_index] = block_type;
    }

    // Texture coordinates of the definition's vertices in the environment's tile atlas (get_texture_dimensions tiles across and down):
    // each face takes the top tile of its block type when it faces up, the side tile otherwise, laid over the face from the block's sides.
    public Vector2[] generate_uvs(Environment_Info env_info, Block_Definition definition)
    {
        Vector3[] vertices = definition.get_vertices();
        Vector3[] normals = definition.get_normals();
        int[] triangles = definition.get_triangles();
        Vector2 atlas_size = env_info.get_texture_dimensions();
        Vector2[] uvs = new Vector2[vertices.Length];
        for (int i = 0; i < triangles.Length; ++i)
        {
            int face = definition.get_face_index_for_triangle_index(i / 3);
            int block_type = m_face_overrides != null && m_face_overrides[face] != Block_Mesh_Level.DEFAULT_BLOCK_TYPE ? m_face_overrides[face] : m_block_type;
            Vector3 vertex = vertices[triangles[i]];
            Vector3 normal = normals[triangles[i]];
            int tile;
            Vector2 tile_position;
            if (normal.y > 0.5f)
            {
                tile = env_info.get_top_tile_index_for_material(block_type);
                tile_position = new Vector2(vertex.x + 0.5f, vertex.z + 0.5f);
            }
            else
            {
                tile = env_info.get_side_tile_index_for_material(block_type);
                tile_position = new Vector2((Mathf.Abs(normal.x) > Mathf.Abs(normal.z) ? vertex.z : vertex.x) + 0.5f, vertex.y + 0.5f);
            }
            int columns = (int)atlas_size.x;
            uvs[triangles[i]] = new Vector2((tile % columns + tile_position.x) / atlas_size.x,
                                            1.0f - (tile / columns + 1.0f - tile_position.y) / atlas_size.y);
        }
        return uvs;
    }
}
