/*
 * Owns the tile caps for the board. initialize builds one cap per static position,
 * install_tile_cap_on_platform gives each platform its own cap, and lookups go through
 * Platform_Controller. Highlights are applied at once, but collider state is rebuilt lazily. The
 * public setters only record flags or the interactive tile list and set m_dirty. The next Update
 * then turns every collider off and back on for living actors' positions and interactive tiles, so
 * several setter calls in one frame cost a single rebuild.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using N_combat_path;

public class Tile_Cap_Controller : MonoBehaviour
{
    /// <summary>
    /// Indexed by the integer value of Block_Mesh_Level.E_Block_Surface_Type, so the array order
    /// must follow that enum. Platforms always use entry 0.
    /// </summary>
    [SerializeField] private Tile_Cap[] m_tile_cap_prefabs;
    [SerializeField] private Transform m_collider_anchor;

    private bool m_enable_collisions_active_tiles;
    private bool m_enable_collisions_actor_tiles;
    private bool m_dirty;

    private Dictionary<Game_Position, Tile_Cap> m_tile_cap_map;
    private List<Game_Position> m_interactive_tiles;

    private static Tile_Cap_Controller m_self_reference;

    /// <summary>
    /// GS() returns whatever instance last ran Awake, and null before any has.
    /// </summary>
    void Awake() {
        m_self_reference = this;
    }

    public static Tile_Cap_Controller GS() { return m_self_reference; }

    /// <summary>
    /// Must run before any highlight or collision call, because those calls index m_tile_cap_map.
    /// </summary>
    public void initialize() {

        m_tile_cap_map = new Dictionary<Game_Position, Tile_Cap>();

        foreach(Game_Position position in Base_Level.GS().get_static_game_positions()) {

            Block_Mesh_Level.E_Block_Surface_Type sType = Base_Level.GS().get_block_surface_type_for_position(position);
            Tile_Cap prefab = m_tile_cap_prefabs[(int)sType];

            Tile_Cap cap = Instantiate(prefab);
            cap.transform.parent = m_collider_anchor;
            cap.transform.localPosition = Base_Level.GS().get_world_position(position);
            cap.transform.localRotation = Base_Level.GS().get_block_rotation_for_position(position);
            // Caps are placed in the anchor's local space, so moving m_collider_anchor moves the
            // whole grid.
            cap.transform.localScale = Base_Level.m_block_size;

            m_tile_cap_map[position] = cap;
        }
    }

    public void install_tile_cap_on_platform(Platform platform) {

        Tile_Cap prefab = m_tile_cap_prefabs[0];

        Tile_Cap cap = Instantiate(prefab);
        cap.transform.parent = platform.transform;
        // Sits on top of the platform in the platform's local space. For example, height 2 with a
        // block height of 1 puts the cap at y = 2.5.
        cap.transform.localPosition = new Vector3(0, (platform.get_height() + 0.5f) * Base_Level.m_block_size.y, 0);
        cap.transform.localScale = Base_Level.m_block_size;

        platform.set_tile_cap(cap);
    }

    void Update() {

        if(m_dirty) {

            // Clearing every collider first makes the result depend only on the current flags and
            // list, not on what was enabled before.
            enable_tile_collisions(false);

            if(m_enable_collisions_actor_tiles) {
                foreach(Actor actor in Combat_Path.GS().get_actor_list()) {
                    if(actor.is_alive()) {
                        enable_tile_collision(actor.get_position(), true);
                    }
                }
            }

            if(m_enable_collisions_active_tiles && m_interactive_tiles != null) {
                foreach(Game_Position position in m_interactive_tiles) {
                    enable_tile_collision(position, true);
                }
            }

            m_dirty = false;
        }
    }

    public void disable_tile_collisions() {
        m_enable_collisions_active_tiles = false;
        m_enable_collisions_actor_tiles = false;
        m_dirty = true;
    }
    
    public void enable_actor_tile_collisions(bool enabled) {
        m_enable_collisions_actor_tiles = enabled;
        m_dirty = true;
    }

    public void enable_active_tile_collisions(bool enabled) {
        m_enable_collisions_active_tiles = enabled;
        m_dirty = true;
    }

    /// <summary>
    /// start enables every collider immediately and ignores the flags. stop only marks the state
    /// dirty, so the next Update restores the flag-driven set.
    /// </summary>
    public void start_enable_all_tile_collisions() { enable_tile_collisions(true); }
    public void stop_enable_all_tile_collisions() {
        m_dirty = true;
    }

    public void set_interactive_tiles(List<Game_Position> interactive_tiles) {
        // The list is kept by reference, so the caller's later changes to it show up at the next
        // rebuild.
        m_interactive_tiles = interactive_tiles;
        m_dirty = true;
    }

    public void clear_interactive_tiles() {
        m_interactive_tiles = null;
        m_dirty = true;
    }
    
    public void highlight_currently_visitable_tiles(E_Highlight_Type highlight) {

        do_for_each_tile_cap((Game_Position position, Tile_Cap tile_cap) => {
            if(Pathfind.GS().is_visitable(position)) {
                tile_cap.set_highlight(highlight);
            }
        });

        if(m_enable_collisions_active_tiles) {
            m_dirty = true;
        }
    }

    public void highlight_tile(Game_Position position, E_Highlight_Type highlight) {
        get_tile_cap_at_position(position).set_highlight(highlight);
    }

    public void clear_highlights() {
        do_for_each_tile_cap((Game_Position position, Tile_Cap tile_cap) => {
            tile_cap.reset_highlights();
        });
    }

    private void enable_tile_collision(Game_Position position, bool enabled) {
        get_tile_cap_at_position(position).enable_collisions(enabled);
    }
    
    private void enable_tile_collisions(bool enabled) {
        do_for_each_tile_cap((Game_Position position, Tile_Cap tile_cap) => {
            tile_cap.enable_collisions(enabled);
        });
    }

    private Tile_Cap get_tile_cap_at_position(Game_Position position) {
        // Here a platform takes precedence over a static cap, whereas do_for_each_tile_cap checks
        // the static map first. If a position is in neither, it is logged and then the dictionary
        // indexer throws KeyNotFoundException.
        if(Platform_Controller.GS().has_platform_at_position(position)) {
            Platform platform = Platform_Controller.GS().get_platform_at_position(position);
            return platform.get_tile_cap();
        }
        else {
            if(!m_tile_cap_map.ContainsKey(position)) {
                Debug.Log("no tile cap for " + position);
            }
            return m_tile_cap_map[position];
        }
    }

    private void do_for_each_tile_cap(Action<Game_Position, Tile_Cap> action) {
        // Positions that have neither a static cap nor a platform are skipped.
        foreach(Game_Position position in Base_Level.GS().get_game_positions()) {
            if(m_tile_cap_map.ContainsKey(position)) {
                // is static
                action(position, m_tile_cap_map[position]);
            }
            else if(Platform_Controller.GS().has_platform_at_position(position)) {
                // is platform
                Platform platform = Platform_Controller.GS().get_platform_at_position(position);
                action(position, platform.get_tile_cap());
            }
            else {
                // is neither -- off board
            }
        }
    }
}
