/*
 * Asset describing an environment: its tile texture and dimensions, a list of doodad sprites, and
 * a table of named materials. Each material entry gives top and side tile indices and whether
 * random variation is allowed. The per-material getters look entries up by their position in the
 * table, so the index must be within its length.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Environment_Info : ScriptableObject
{
    [Serializable]
    public class Material_Entry
    {
        public string name;
        public int top_index;
        public int side_index;
        public bool allow_random_variation;
    }

    [SerializeField]
    private Texture2D m_texture;

    [SerializeField]
    private Vector2 m_texture_dimensions;

    [SerializeField]
    private List<Sprite> m_doodad_sprites;

    [SerializeField]
    private Material_Entry[] m_material_entries;

    public Texture2D get_texture()
    {
        return m_texture;
    }

    public Vector2 get_texture_dimensions()
    {
        return m_texture_dimensions;
    }

    public List<Sprite> get_doodad_sprites()
    {
        return m_doodad_sprites;
    }

    /// <summary>
    /// Returns a new list over the same entry objects, so reordering the list stays local but
    /// editing an entry changes the asset.
    /// </summary>
    public List<Material_Entry> get_material_entries()
    {
        return new List<Material_Entry>(m_material_entries);
    }

    public string[] get_material_names()
    {
        string[] names = new string[m_material_entries.Length];
        for (int i = 0; i < m_material_entries.Length; ++i)
        {
            names[i] = m_material_entries[i].name;
        }

        return names;
    }

    public int get_top_tile_index_for_material(int material_index)
    {
        return m_material_entries[material_index].top_index;
    }

    public int get_side_tile_index_for_material(int material_index)
    {
        return m_material_entries[material_index].side_index;
    }

    public bool get_allow_random_variation_for_material(int material_index)
    {
        return m_material_entries[material_index].allow_random_variation;
    }
}
