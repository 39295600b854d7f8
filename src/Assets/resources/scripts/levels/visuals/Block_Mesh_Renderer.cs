/*
 * Builds a level's block geometry as one combined mesh per visual group, then lets callers tint
 * the groups and switch each one between an opaque and a see-through material. initialize must run
 * first. It fills the block mesh map and the group renderer map that every other method reads. It
 * also creates the two material copies that shut_down later destroys. Visibility works by swapping
 * which of the two shared material copies a group's renderer uses, so a tint or render queue
 * change reaches every group on that material at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class Block_Mesh_Renderer : MonoBehaviour
{
    [SerializeField]
    private Material m_default_material;

    [SerializeField]
    private Material m_occluding_material;

    /// <summary>
    /// Level read only by the context-menu entries, which build and tear down the geometry from the
    /// editor.
    /// </summary>
    public Block_Mesh_Level _DEBUG_BLOCK_MESH_LEVEL;

    /// <summary>
    /// Copies of the serialized materials; every group renderer shares one of these, so edits to
    /// them leave the material assets untouched.
    /// </summary>
    private Material m_default_material_instance;
    private Material m_occluding_material_instance;
    /// <summary>
    /// One generated mesh per non-empty block, kept so shut_down can destroy it; a block whose
    /// instance data equals an earlier key replaces that entry.
    /// </summary>
    private Dictionary< Block_Mesh_Instance_Data, Mesh > m_id_mesh_map;
    /// <summary>
    /// Keys are the visual group ids read from the level, not the numbers in the visgroup object
    /// names.
    /// </summary>
    private Dictionary< int, MeshRenderer > m_visual_group_renderer_map;
    /// <summary>
    /// Alpha of the occluding material's _Color, read once in initialize and reused by set_tint so
    /// that tinting keeps see-through groups see-through.
    /// </summary>
    private float m_occluded_alpha;

    [ContextMenu("Create editor level")]
    private void DEBUG_INITIALIZE()
    {
        initialize(_DEBUG_BLOCK_MESH_LEVEL);
    }

    [ContextMenu("Clean-up editor level")]
    private void DEBUG_CLEANUP()
    {
        shut_down();
    }

    public void initialize(Block_Mesh_Level block_mesh_level)
    {
        Mesh visual_group_mesh = null;
        Dictionary<int, List<CombineInstance>> visual_group_mesh_map = new Dictionary<int, List<CombineInstance>>();

        if (m_id_mesh_map == null)
        {
            m_id_mesh_map = new Dictionary<Block_Mesh_Instance_Data, Mesh>();
        }

        Vector3 dimensions = block_mesh_level.get_dimensions();
        // Visits every cell and skips DEFAULT_ID cells; every other block gets its own mesh, a
        // transform from its grid coordinates and rotation, and a place in its visual group's list
        // for combining.
        for (int x = 0; x < dimensions.x; ++x)
        {
            for (int z = 0; z < dimensions.z; ++z)
            {
                for (int y = 0; y < dimensions.y; ++y)
                {
                    Vector3 block_position = new Vector3(x, y, z);
                    int id = block_mesh_level.get_block_id(block_position);
                    if(id != Block_Mesh_Level.DEFAULT_ID)
                    {
                        Block_Mesh_Instance_Data block_data = block_mesh_level.get_block_mesh_instance_data(block_position);
                        visual_group_mesh = new Mesh();
                        block_mesh_level.populate_block_mesh(visual_group_mesh, block_position);
                        m_id_mesh_map[block_data] = visual_group_mesh;

                        CombineInstance instance = new CombineInstance();
                        instance.mesh = visual_group_mesh;
                        // Unit scale with the cell coordinate as translation: a block at (2, 0, 3)
                        // sits at local offset (2, 0, 3) inside the combined mesh.
                        instance.transform = Matrix4x4.TRS(block_position,
                                                           block_mesh_level.get_quaternion_for_rotation(block_mesh_level.get_block_rotation(block_position)),
                                                           Vector3.one);
                        int visual_group = block_mesh_level.get_block_visual_group(block_position);
                        if(!visual_group_mesh_map.ContainsKey(visual_group))
                        {
                            visual_group_mesh_map[visual_group] = new List<CombineInstance>();
                        }
                        visual_group_mesh_map[visual_group].Add(instance);
                    }
                }
            }
        }

        m_visual_group_renderer_map = new Dictionary<int, MeshRenderer>();

        Environment_Info env_info = block_mesh_level.get_environment_info();

        // Both copies get the environment texture, so the opaque and occluding looks differ only
        // in their other material settings.
        m_default_material_instance = new Material(m_default_material);
        m_occluding_material_instance = new Material(m_occluding_material);
        m_default_material_instance.mainTexture = env_info.get_texture();
        m_occluding_material_instance.mainTexture = env_info.get_texture();

        int visual_group_index = 0;
        Transform my_transform = this.transform;
        foreach(KeyValuePair< int, List<CombineInstance> > combine_instance in visual_group_mesh_map)
        {
            // The name counts groups in enumeration order, so visgroup0 need not hold group id 0.
            GameObject visual_group_object = new GameObject("visgroup" + visual_group_index);
            visual_group_object.transform.parent = my_transform;
            MeshFilter visual_group_filter = visual_group_object.AddComponent<MeshFilter>();
            // Reading MeshFilter.mesh gives the filter its own mesh, which then receives all of
            // this group's blocks merged at their transformed positions.
            visual_group_filter.mesh.CombineMeshes(combine_instance.Value.ToArray());

            MeshRenderer visual_group_renderer = visual_group_object.AddComponent<MeshRenderer>();
            // Every group starts visible, on the opaque material.
            visual_group_renderer.sharedMaterial = m_default_material_instance;

            m_visual_group_renderer_map[combine_instance.Key] = visual_group_renderer;

            ++visual_group_index;
        }

        m_occluded_alpha = m_occluding_material.GetColor("_Color").a;
    }// initialize

    public void shut_down()
    {
        // Must follow initialize, because it walks maps that only initialize creates; afterwards
        // the maps are empty and another initialize can rebuild the geometry.
        foreach(KeyValuePair< int, MeshRenderer > visual_group in m_visual_group_renderer_map)
        {
            MeshFilter mesh_filter = visual_group.Value.gameObject.GetComponent<MeshFilter>();
            GameObject.DestroyImmediate(mesh_filter.mesh);
            GameObject.DestroyImmediate(visual_group.Value.gameObject);
        }

        foreach(Mesh block_mesh in m_id_mesh_map.Values)
        {
            GameObject.DestroyImmediate(block_mesh);
        }
        m_id_mesh_map.Clear();
        m_visual_group_renderer_map.Clear();

        GameObject.DestroyImmediate(m_occluding_material_instance);
        GameObject.DestroyImmediate(m_default_material_instance);
    }// shut_down

    public int[] get_active_visual_group_indices()
    {
        // Returns a copy of the group ids, so callers may hold it while groups change.
        int[] indices = new int[m_visual_group_renderer_map.Keys.Count];
        m_visual_group_renderer_map.Keys.CopyTo(indices, 0);
        return indices;
    }

    public void set_tint(float tint)
    {
        // One value gives a grey, so tint 0.5 gives (0.5, 0.5, 0.5). The alpha is then picked per
        // material: 1 for opaque groups and m_occluded_alpha for occluding ones, so darkening
        // keeps each group's transparency. Because the materials are shared, the same colour is
        // written once per renderer.
        Color color = new Color(tint, tint, tint);
        foreach(MeshRenderer visual_group_renderer in m_visual_group_renderer_map.Values)
        {
            if (visual_group_renderer.sharedMaterial == m_default_material_instance)
            {
                color.a = 1.0f;
            }
            else if (visual_group_renderer.sharedMaterial == m_occluding_material_instance)
            {
                color.a = m_occluded_alpha;
            }
            visual_group_renderer.sharedMaterial.SetColor("_Color", color);
        }
    }// set_tint

    public void set_visual_group_visibility(int visual_group, bool is_visible)
    {
        // An id not among get_active_visual_group_indices makes the dictionary lookup throw
        // KeyNotFoundException.
        set_renderer_visibility(m_visual_group_renderer_map[visual_group], is_visible);
    }

    public void set_all_visual_group_visibility(bool is_visible)
    {
        foreach(MeshRenderer renderer in m_visual_group_renderer_map.Values)
        {
            set_renderer_visibility(renderer, is_visible);
        }
    }

    private void set_renderer_visibility(MeshRenderer renderer, bool is_visible)
    {
        // 2000 is Unity's Geometry queue and 3002 lies just past the Transparent queue (3000), so
        // occluded groups draw after opaque geometry; the queue is set on the shared copy and so
        // changes for every group using it.
        if (is_visible)
        {
            renderer.sharedMaterial = m_default_material_instance;
            renderer.sharedMaterial.renderQueue = 2000;
        }
        else
        {
            renderer.sharedMaterial = m_occluding_material_instance;
            renderer.sharedMaterial.renderQueue = 3002;
        }
    }
}
