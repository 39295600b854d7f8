/*
 * Stores a level as a flat grid of per-cell block records plus a list of block definitions, and
 * builds meshes, heights and standable positions from that grid. Each cell holds a definition id
 * that indexes m_definition_references, and DEFAULT_ID marks an empty cell, so any lookup through
 * a definition needs a filled cell. Reading methods work in any build. Editing methods carry
 * Conditional("UNITY_EDITOR"), so calls to them are dropped unless that symbol is defined. The
 * public editing methods check that the cell is filled, then call private setters that reach the
 * stored record through block_info and get_map_index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Block_Mesh_Level : ScriptableObject
{
    /// <summary>
    /// Id stored in a cell that has no block; get_id_for_definition also returns it for a
    /// definition this level has not registered.
    /// </summary>
    public static readonly int DEFAULT_ID = -1;
    public static readonly int DEFAULT_BLOCK_TYPE = -1;
    /// <summary>
    /// Number of empty cells that get_valid_game_positions requires directly above a block before
    /// it lists that block.
    /// </summary>
    private const int C_EMPTY_SPACE_REQUIREMENT = 3;

    /// <summary>
    /// EBST_COUNT equals the number of valid surface kinds (4), and EBST_INVALID sits below them at
    /// -1.
    /// </summary>
    public enum E_Block_Surface_Type : int
    {
        EBST_INVALID = -1,
        EBST_Default,
        EBST_Wedge,
        EBST_Wedge_Corner,
        EBST_Inverted_Corner,
        EBST_COUNT
    }

    /// <summary>
    /// The numeric order matters, because get_sub_tile_height derives its quarter-turn count from
    /// these values.
    /// </summary>
    public enum E_Block_Rotation : int
    {
        EBR_South = 0,
        EBR_West,
        EBR_North,
        EBR_East
    }

    /// <summary>
    /// Flat array of dimensions.x * y * z cell records, laid out as get_map_index describes;
    /// update_dimensions rebuilds it.
    /// </summary>
    [SerializeField]
    private Block_Mesh_Instance_Data[] m_block_info_map;

    [SerializeField]
    private Vector3 m_dimensions;

    /// <summary>
    /// Definitions addressed by the ids stored in cells; this class only appends to it, so an id
    /// keeps pointing at the same definition.
    /// </summary>
    [SerializeField]
    private List<Block_Definition> m_definition_references;

    /// <summary>
    /// May be null; the doodad methods create it on the first add and treat null as an empty list.
    /// </summary>
    [SerializeField]
    private List<Doodad_Instance_Data> m_doodad_data;

    [SerializeField]
    private Environment_Info m_env_info;

    public Vector3 get_dimensions()
    {
        return m_dimensions;
    }

    public Environment_Info get_environment_info()
    {
        return m_env_info;
    }

    /// <summary>
    /// Returns a new record constructed from the stored one rather than the array element;
    /// set_block_mesh_instance_data writes a record back.
    /// </summary>
    public Block_Mesh_Instance_Data get_block_mesh_instance_data(Vector3 position)
    {
        return new Block_Mesh_Instance_Data(block_info((uint)position.x,
                                                       (uint)position.y,
                                                       (uint)position.z));
    }

    /// <summary>
    /// Position components are truncated to uint and must lie inside the dimensions; the record is
    /// stored as given.
    /// </summary>
    public void set_block_mesh_instance_data(Vector3 position, Block_Mesh_Instance_Data data)
    {
        m_block_info_map[get_map_index((uint)position.x, (uint)position.y, (uint)position.z)] = data;
    }

    public bool has_block_at_position(N_combat_path.Game_Position game_position)
    {
        Vector3 vec_pos = (Vector3)game_position;
        return get_block_id(vec_pos) != DEFAULT_ID;
    }

    /// <summary>
    /// Coordinates are truncated, so (2.7, 0, 1) reads cell (2, 0, 1).
    /// </summary>
    public int get_block_id(Vector3 position)
    {
        return block_info((uint)position.x,
                          (uint)position.y,
                          (uint)position.z).get_id();
    }

    private void set_block_id(int block_id, Vector3 position)
    {
        Block_Mesh_Instance_Data data = block_info((uint)position.x,
                                                   (uint)position.y,
                                                   (uint)position.z);
        // Face overrides are reset to the new definition's face count only when a real definition
        // replaces a different id; clearing to DEFAULT_ID or setting the same id again keeps the
        // existing overrides.
        if (block_id != DEFAULT_ID &&
            data.get_id() != block_id)
        {
            Block_Definition definition = get_block_mesh_definition_for_id(block_id);
            data.initialize_face_overrides(definition.get_face_count());
        }
        data.set_id(block_id);
    }

    public int get_block_visual_group(Vector3 position)
    {
        return block_info((uint)position.x,
                          (uint)position.y,
                          (uint)position.z).get_visual_group();
    }

    private void set_block_visual_group(int visual_group, Vector3 position)
    {
        Block_Mesh_Instance_Data data = block_info((uint)position.x,
                                                   (uint)position.y,
                                                   (uint)position.z);
        data.set_visual_group(visual_group);
    }

    /// <summary>
    /// Precondition: the cell must hold a block, because an empty cell's id of -1 is not a valid
    /// index into m_definition_references.
    /// </summary>
    public E_Block_Surface_Type get_block_surface_type(Vector3 position)
    {
        int id = get_block_id(position);
        Block_Definition definition = get_block_mesh_definition_for_id(id);
        return definition.get_block_surface_type();
    }

    public int get_block_type(Vector3 position)
    {
        return block_info((uint)position.x,
                          (uint)position.y,
                          (uint)position.z).get_block_type();
    }

    private void set_block_type(int block_type, Vector3 position)
    {
        Block_Mesh_Instance_Data data = block_info((uint)position.x,
                                                   (uint)position.y,
                                                   (uint)position.z);
        data.set_block_type(block_type);
    }

    private void set_block_face_type(Vector3 position, int triangle_index, int block_type)
    {
        Block_Mesh_Instance_Data data = block_info((uint)position.x,
                                                   (uint)position.y,
                                                   (uint)position.z);
        // The definition translates the triangle index into a face index, so overrides are stored
        // per face rather than per triangle.
        Block_Definition definition = get_block_mesh_definition_for_id(data.get_id());
        int face_index = definition.get_face_index_for_triangle_index(triangle_index);
        data.set_face_override(face_index, block_type);
    }

    public E_Block_Rotation get_block_rotation(Vector3 position)
    {
        return block_info((uint)position.x,
                          (uint)position.y,
                          (uint)position.z).get_rotation();
    }

    private void set_block_rotation(Vector3 position, E_Block_Rotation rotation)
    {
        Block_Mesh_Instance_Data data = block_info((uint)position.x,
                                                   (uint)position.y,
                                                   (uint)position.z);
        data.set_rotation(rotation);
    }

    /// <summary>
    /// Takes sub_tile_position in the tile's 0..1 space. It rotates that point about the tile
    /// centre by a number of quarter turns taken from the block's rotation, then samples the
    /// definition's height at the result.
    /// </summary>
    public float get_sub_tile_height(Vector3 position, Vector2 sub_tile_position)
    {
        Block_Mesh_Instance_Data block_data = block_info((uint)position.x,
                                                         (uint)position.y,
                                                         (uint)position.z);
        Block_Definition definition = get_block_mesh_definition_for_id(block_data.get_id());
        E_Block_Rotation rotation = block_data.get_rotation();
        // Quarter-turn count: South 0, West 3, North 2, East 1. Theta is that count times
        // -k_angle_90_in_radians.
        int sign = (4 - (int)rotation) % 4;
        float theta = sign * (-1.0f * N_combat_path.Base_Level.k_angle_90_in_radians);
        float cos_theta = Mathf.Cos(theta);
        float sin_theta = Mathf.Sin(theta);
        // Shift so the tile centre is the origin, apply the 2D rotation matrix, then shift back.
        // Taking k_angle_90_in_radians as a quarter turn, West gives theta -270 degrees (cos about
        // 0, sin 1): point (1, 0.5) becomes offset (0.5, 0), rotates to (0, 0.5) and ends at (0.5,
        // 1).
        Vector2 origin = sub_tile_position - new Vector2(0.5f, 0.5f);
        origin = new Vector2(cos_theta * origin.x - sin_theta * origin.y,
                             sin_theta * origin.x + cos_theta * origin.y);
        origin += new Vector2(0.5f, 0.5f);
        return definition.get_height_at_position(origin);
    }

    /// <summary>
    /// Returns a new list, so callers can add or remove items without touching the stored one; the
    /// doodad objects themselves are shared.
    /// </summary>
    public List<Doodad_Instance_Data> get_doodad_data()
    {
        if (m_doodad_data != null)
        {
            return new List<Doodad_Instance_Data>(m_doodad_data);
        }
        else
        {
            return new List<Doodad_Instance_Data>();
        }
    }

    public void add_doodad(Doodad_Instance_Data data)
    {
        if (m_doodad_data == null)
        {
            m_doodad_data = new List<Doodad_Instance_Data>();
        }

        m_doodad_data.Add(data);
    }

    /// <summary>
    /// Doodad_Instance_Data does not override Equals, so removal matches by reference and needs the
    /// same instance, for example one taken from get_doodad_data.
    /// </summary>
    public void remove_doodad(Doodad_Instance_Data data)
    {
        if (m_doodad_data != null)
        {
            m_doodad_data.Remove(data);
        }
    }

    /// <summary>
    /// Resizes the grid. Each cell that lies inside both the old and the new dimensions is kept,
    /// and every other cell gets a new default record.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void update_dimensions(Vector3 new_dimensions)
    {
        Block_Mesh_Instance_Data[] new_block_map = new Block_Mesh_Instance_Data[(uint)new_dimensions.x *
                                                                                (uint)new_dimensions.y *
                                                                                (uint)new_dimensions.z];
        // The loop variable named z walks the x axis and x walks the z axis. The index below and
        // block_info(z, y, x) use the same swap, so both follow get_map_index's x-fastest layout.
        // Example: growing from (2,1,1) to (3,1,1) keeps cells 0 and 1 and adds a default cell at
        // index 2.
        for (uint z = 0; z < new_dimensions.x; ++z)
        {
            for (uint x = 0; x < new_dimensions.z; ++x)
            {
                for (uint y = 0; y < new_dimensions.y; ++y)
                {
                    if (z < m_dimensions.x &&
                        y < m_dimensions.y &&
                        x < m_dimensions.z)
                    {
                        new_block_map[x * (uint)new_dimensions.x * (uint)new_dimensions.y +
                                      y * (uint)new_dimensions.x +
                                      z] = new Block_Mesh_Instance_Data(block_info(z, y, x));
                    }
                    else
                    {
                        new_block_map[x * (uint)new_dimensions.x * (uint)new_dimensions.y +
                                      y * (uint)new_dimensions.x +
                                      z] = new Block_Mesh_Instance_Data();
                    }
                }
            }
        }

        // The dimensions change only after the old grid has been read, because block_info indexes
        // with m_dimensions.
        m_dimensions = new_dimensions;
        m_block_info_map = new_block_map;
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void set_environment_info(Environment_Info env_info)
    {
        m_env_info = env_info;
    }

    /// <summary>
    /// Places a definition in a cell, registering the definition first if this level has no id for
    /// it. If the cell already holds the same definition with the same rotation, nothing changes
    /// and block_type is not applied either; set_type covers that case.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void add_block(Vector3 position,
                          Block_Definition definition,
                          int block_type,
                          E_Block_Rotation rotation)
    {
        int old_id = get_block_id(position);
        E_Block_Rotation old_rotation = get_block_rotation(position);
        int definition_id = get_id_for_definition(definition);
        if (old_id == DEFAULT_ID ||
            old_id != definition_id ||
            old_rotation != rotation)
        {
            // add_definition_reference appends, so the lookup that follows finds the new last
            // index.
            if (definition_id == DEFAULT_ID)
            {
                add_definition_reference(definition);
                definition_id = get_id_for_definition(definition);
            }

            // set_block_id resets face overrides when the definition changes; type and rotation
            // are then written to the same record.
            set_block_id(definition_id, position);
            set_block_type(block_type, position);
            set_block_rotation(position, rotation);
        }
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void remove_block(Vector3 position)
    {
        // Only the id and the visual group are cleared; block type, rotation and face overrides
        // stay in the record.
        if (get_block_id(position) != DEFAULT_ID)
        {
            set_block_id(DEFAULT_ID, position);
            set_block_visual_group(0, position);
        }
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void set_visual_group(int visual_group, Vector3 position)
    {
        // This setter and the ones after it ignore empty cells, so an empty cell never receives
        // these properties through them.
        if (get_block_id(position) != DEFAULT_ID)
        {
            set_block_visual_group(visual_group, position);
        }
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void set_type(int block_type, Vector3 position)
    {
        if (get_block_id(position) != DEFAULT_ID)
        {
            set_block_type(block_type, position);
        }
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void set_face_type(Vector3 position, int triangle_index, int block_type)
    {
        if (get_block_id(position) != DEFAULT_ID)
        {
            set_block_face_type(position, triangle_index, block_type);
        }
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void set_rotation(Vector3 position, E_Block_Rotation rotation)
    {
        if (get_block_id(position) != DEFAULT_ID)
        {
            set_block_rotation(position, rotation);
        }
    }

    /// <summary>
    /// Copies every cell of another level into this one, with that level's origin placed at
    /// mesh_position, remapping definition ids into this level's list. Empty source cells are
    /// written too and clear what the destination held. mesh_position plus the other level's
    /// dimensions must fit inside this level's dimensions.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void append_mesh(Block_Mesh_Level mesh, Vector3 mesh_position)
    {
        // Converts the grid offset to world units by scaling each axis with the block size; this
        // offset is used to shift doodad world positions.
        Vector3 offset = Vector3.Scale(mesh_position, N_combat_path.Base_Level.get_block_size());
        // Maps each source definition to its id here, so each definition is searched for only once
        // per call.
        Dictionary<Block_Definition, int> block_definition_mapping = new Dictionary<Block_Definition, int>();
        Vector3 other_dimensions = mesh.get_dimensions();
        for (int x = 0; x < (int)other_dimensions.x; ++x)
        {
            for (int y = 0; y < (int)other_dimensions.y; ++y)
            {
                for (int z = 0; z < (int)other_dimensions.z; ++z)
                {
                    Vector3 source_index = new Vector3(x, y, z);
                    Vector3 destination_index = mesh_position + source_index;
                    Block_Mesh_Instance_Data data = mesh.get_block_mesh_instance_data(source_index);
                    int id = data.get_id();
                    int new_id = DEFAULT_ID;
                    if (id != DEFAULT_ID)
                    {
                        Block_Definition new_definition = mesh.get_block_mesh_definition_for_id(id);
                        if (block_definition_mapping.ContainsKey(new_definition))
                        {
                            new_id = block_definition_mapping[new_definition];
                        }
                        else
                        {
                            new_id = get_id_for_definition(new_definition);
                            if (new_id == DEFAULT_ID)
                            {
                                add_definition_reference(new_definition);
                                // add_definition_reference has just appended the definition, so
                                // its id is the last index.
                                new_id = m_definition_references.Count - 1;
                            }

                            block_definition_mapping[new_definition] = new_id;
                        }
                    }

                    data.set_id(new_id);
                    set_block_mesh_instance_data(destination_index, data);
                }
            }
        }// append blocks

        // Each doodad is copied before its position is shifted, so the other level's doodad
        // objects stay unchanged.
        List<Doodad_Instance_Data> other_doodad_data = mesh.get_doodad_data();
        foreach (Doodad_Instance_Data other in other_doodad_data)
        {
            Doodad_Instance_Data new_data = new Doodad_Instance_Data(other);
            new_data.set_world_position(offset + new_data.get_world_position());
            add_doodad(new_data);
        }

        Debug.Log("TODO(alex): append custom meshes to new level");
    }

    /// <summary>
    /// Lists every filled cell that has C_EMPTY_SPACE_REQUIREMENT empty cells directly above it
    /// inside the grid, ordered by x, then z, then y. A block in the top three layers fails because
    /// the space above runs out of bounds. Example with height 5: a block at y 1 passes if cells 2,
    /// 3 and 4 are empty, while a block at y 2 fails once the check reaches y 5.
    /// </summary>
    public List<N_combat_path.Game_Position> get_valid_game_positions()
    {
        List<N_combat_path.Game_Position> game_positions = new List<N_combat_path.Game_Position>();
        for (int x = 0; x < m_dimensions.x; ++x)
        {
            for (int z = 0; z < m_dimensions.z; ++z)
            {
                for (int y = 0; y < m_dimensions.y; ++y)
                {
                    int id = get_block_id(new Vector3(x, y, z));
                    if (id != DEFAULT_ID)
                    {
                        bool is_occluded = false;
                        for (int occlusion_count = 0, occlusion_index = 1;
                            occlusion_count < C_EMPTY_SPACE_REQUIREMENT;
                            ++occlusion_count, ++occlusion_index)
                        {
                            if (y + occlusion_index >= m_dimensions.y ||
                                get_block_id(new Vector3(x, y + occlusion_index, z)) != DEFAULT_ID)
                            {
                                is_occluded = true;
                                break;
                            }
                        }
                        
                        if (!is_occluded)
                        {
                            game_positions.Add(new N_combat_path.Game_Position(x, y, z));
                        }
                    }
                }
            }
        }


        return game_positions;
    }

    /// <summary>
    /// Maps a rotation to a turn about the vertical axis: West is +90 degrees and East is -90. Any
    /// other value falls back to no rotation.
    /// </summary>
    public Quaternion get_quaternion_for_rotation(E_Block_Rotation rotation)
    {
        switch (rotation)
        {
            case E_Block_Rotation.EBR_South:
                {
                    return Quaternion.identity;
                }
            case E_Block_Rotation.EBR_West:
                {
                    return Quaternion.Euler(0.0f, 90.0f, 0.0f);
                }
            case E_Block_Rotation.EBR_North:
                {
                    return Quaternion.Euler(0.0f, 180.0f, 0.0f);
                }
            case E_Block_Rotation.EBR_East:
                {
                    return Quaternion.Euler(0.0f, -90.0f, 0.0f);
                }
            default:
                return Quaternion.identity;
        }
    }

    /// <summary>
    /// Rebuilds the mesh from the cell's definition, with UVs generated by the record from the
    /// environment info; the cell must hold a block. Clear comes first so the old triangle list
    /// never refers past the end of a new, shorter vertex array.
    /// </summary>
    public void populate_block_mesh(Mesh mesh, Vector3 position)
    {
        Block_Mesh_Instance_Data data = block_info((uint)position.x,
                                                   (uint)position.y,
                                                   (uint)position.z);
        Block_Definition definition = get_block_mesh_definition_for_id(data.get_id());

        mesh.Clear();
        mesh.vertices = definition.get_vertices();
        mesh.triangles = definition.get_triangles();
        mesh.normals = definition.get_normals();
        mesh.uv = data.generate_uvs(get_environment_info(), definition);
    }

    /// <summary>
    /// Uses the same geometry, but every UV is zero and every vertex gets the given color, so the
    /// block is drawn in one flat colour.
    /// </summary>
    public void populate_block_mesh(Mesh mesh, Vector3 position, Color color)
    {
        Block_Mesh_Instance_Data data = block_info((uint)position.x,
                                                   (uint)position.y,
                                                   (uint)position.z);
        Block_Definition definition = get_block_mesh_definition_for_id(data.get_id());

        mesh.Clear();
        mesh.vertices = definition.get_vertices();
        mesh.triangles = definition.get_triangles();
        mesh.normals = definition.get_normals();
        Vector2[] uvs = new Vector2[definition.get_vertices().Length];
        Color[] colors = new Color[definition.get_vertices().Length];
        for (int i = 0; i < definition.get_vertices().Length; ++i)
        {
            uvs[i] = Vector2.zero;
            colors[i] = color;
        }
        mesh.uv = uvs;
        mesh.colors = colors;
    }

    /// <summary>
    /// Precondition: block_id must be in 0..Count-1; DEFAULT_ID makes the List indexer throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    private Block_Definition get_block_mesh_definition_for_id(int block_id)
    {
        return m_definition_references[block_id];
    }

    /// <summary>
    /// Linear search with ==; returns DEFAULT_ID when the list is null or does not contain the
    /// definition.
    /// </summary>
    private int get_id_for_definition(Block_Definition definition)
    {
        if (m_definition_references != null)
        {
            for (int i = 0; i < m_definition_references.Count; ++i)
            {
                if (m_definition_references[i] == definition)
                {
                    return i;
                }
            }
        }

        return DEFAULT_ID;
    }

    /// <summary>
    /// Creates the list when needed and skips a definition already present, so each definition
    /// appears only once.
    /// </summary>
    private void add_definition_reference(Block_Definition definition)
    {
        if (m_definition_references == null)
        {
            m_definition_references = new List<Block_Definition>();
        }

        if (!m_definition_references.Contains(definition))
        {
            m_definition_references.Add(definition);
        }
    }

    /// <summary>
    /// South pairs with Down, West with Left, North with Up and East with Right; any other value
    /// gives E_Direction.INVALID.
    /// </summary>
    private E_Direction block_rotation_to_direction(E_Block_Rotation rotation)
    {
        switch (rotation)
        {
            case E_Block_Rotation.EBR_South:
                {
                    return E_Direction.Down;
                }
            case E_Block_Rotation.EBR_West:
                {
                    return E_Direction.Left;
                }
            case E_Block_Rotation.EBR_North:
                {
                    return E_Direction.Up;
                }
            case E_Block_Rotation.EBR_East:
                {
                    return E_Direction.Right;
                }
            default:
                return E_Direction.INVALID;
        }
    }

    /// <summary>
    /// Reverses block_rotation_to_direction, except that an unknown direction maps to South instead
    /// of an invalid value.
    /// </summary>
    private E_Block_Rotation direction_to_block_rotation(E_Direction direction)
    {
        switch (direction)
        {
            case E_Direction.Up:
                {
                    return E_Block_Rotation.EBR_North;
                }
            case E_Direction.Down:
                {
                    return E_Block_Rotation.EBR_South;
                }
            case E_Direction.Left:
                {
                    return E_Block_Rotation.EBR_West;
                }
            case E_Direction.Right:
                {
                    return E_Block_Rotation.EBR_East;
                }
            default:
                return E_Block_Rotation.EBR_South;
        }
    }

    /// <summary>
    /// Single accessor that every getter and private setter uses to reach a cell.
    /// </summary>
    private Block_Mesh_Instance_Data block_info(uint x, uint y, uint z)
    {
        return m_block_info_map[get_map_index(x, y, z)];
    }

    /// <summary>
    /// x varies fastest, then y, then z. With dimensions (4, 3, 2), cell (1, 2, 1) maps to 1*4*3 +
    /// 2*4 + 1 = 21.
    /// </summary>
    private uint get_map_index(uint x, uint y, uint z)
    {
        return z * (uint)m_dimensions.x * (uint)m_dimensions.y +
               y * (uint)m_dimensions.x +
               x;
    }
}
