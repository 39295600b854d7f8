using UnityEngine;

// The mesh of a kind of block, in block units around the block's centre (-0.5 to 0.5 on each axis), split into faces that can each take a block type.
public class Block_Definition : ScriptableObject
{
    [SerializeField]
    private Vector3[] m_vertices;

    [SerializeField]
    private int[] m_triangles;

    [SerializeField]
    private Vector3[] m_normals;

    // the face of each triangle
    [SerializeField]
    private int[] m_triangle_faces;

    [SerializeField]
    private Block_Mesh_Level.E_Block_Surface_Type m_surface_type;

    public Vector3[] get_vertices()
    {
        return m_vertices;
    }

    public int[] get_triangles()
    {
        return m_triangles;
    }

    public Vector3[] get_normals()
    {
        return m_normals;
    }

    public Block_Mesh_Level.E_Block_Surface_Type get_block_surface_type()
    {
        return m_surface_type;
    }

    public int get_face_count()
    {
        int face_count = 0;
        foreach (int face in m_triangle_faces)
        {
            face_count = Mathf.Max(face_count, face + 1);
        }
        return face_count;
    }

    public int get_face_index_for_triangle_index(int triangle_index)
    {
        return m_triangle_faces[triangle_index];
    }

    // Height of the top of the mesh over a point of the block's square, from (0, 0) to (1, 1) along x and z; -0.5 where nothing covers it.
    public float get_height_at_position(Vector2 position)
    {
        float x = position.x - 0.5f;
        float z = position.y - 0.5f;
        float height = -0.5f;
        for (int i = 0; i < m_triangles.Length; i += 3)
        {
            Vector3 a = m_vertices[m_triangles[i]];
            Vector3 b = m_vertices[m_triangles[i + 1]];
            Vector3 c = m_vertices[m_triangles[i + 2]];
            float area = (b.z - c.z) * (a.x - c.x) + (c.x - b.x) * (a.z - c.z);
            if (Mathf.Abs(area) < 1e-6f)
            {
                continue; // upright triangle
            }
            float weight_a = ((b.z - c.z) * (x - c.x) + (c.x - b.x) * (z - c.z)) / area;
            float weight_b = ((c.z - a.z) * (x - c.x) + (a.x - c.x) * (z - c.z)) / area;
            float weight_c = 1.0f - weight_a - weight_b;
            if (weight_a >= -1e-4f && weight_b >= -1e-4f && weight_c >= -1e-4f)
            {
                height = Mathf.Max(height, weight_a * a.y + weight_b * b.y + weight_c * c.y);
            }
        }
        return height;
    }
}
