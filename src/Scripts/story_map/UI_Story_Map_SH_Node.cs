/*
 * A story map node that shows one of five images, chosen by whether it is visited, active and
 * selected. initialize adds click helpers to three of the images and reads from player progress
 * whether the node's social hub is unlocked. It then shows or hides the outgoing connections to
 * match. set_active and set_selected only mark the node dirty when a value changes, and the next
 * Update redraws the images once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Story_Map_SH_Node : UI_Story_Map_Node
{
    [SerializeField]
    private Image m_unknown_image;
    [SerializeField]
    private Image m_visited_image;
    [SerializeField]
    private Image m_visited_selected_image;
    [SerializeField]
    private Image m_active_image;
    [SerializeField]
    private Image m_active_selected_image;

    [SerializeField]
    private List<UI_Story_Map_Connection> m_connections;

    private bool m_is_visited;
    private bool m_is_active;
    private bool m_is_selected;
    /// <summary>
    /// Set whenever a flag changes; Update redraws the images and clears it, so several changes in
    /// one frame cost one redraw.
    /// </summary>
    private bool m_is_dirty;
    private bool m_is_initialized;

    private void Awake()
    {
        // Keeps get_is_initialized false until initialize has run.
        m_is_initialized = false;
    }

    public override void initialize(UI_Story_Map map)
    {
        // m_is_selected keeps its value; setting m_is_dirty forces a first redraw even when no
        // flag changes.
        m_is_active = false;
        m_is_dirty = true;

        // Only the visited, visited-selected and active images get click helpers; the unknown and
        // active-selected images get none.
        UI_Story_Map_Clickable_Helper clickable = m_visited_image.gameObject.AddComponent<UI_Story_Map_Clickable_Helper>();
        clickable.initialize(map, this);

        clickable = m_visited_selected_image.gameObject.AddComponent<UI_Story_Map_Clickable_Helper>();
        clickable.initialize(map, this);

        clickable = m_active_image.gameObject.AddComponent<UI_Story_Map_Clickable_Helper>();
        clickable.initialize(map, this);

        // The Stone of Lethe's node names its combat path: it is visited once the hub that path leads to is.
        string social_hub_id = N_game.Game_Map.is_social_hub(get_level_id()) ? get_level_id() : N_game.Game_Map.GS().get_combat_path_destination_social_hub_id(get_level_id());
        m_is_visited = N_player_progress_data.Player_Progress_Data.get_active().is_social_hub_unlocked(social_hub_id);

        foreach(UI_Story_Map_Connection connection in m_connections)
        {
            connection.set_is_visible(m_is_visited);
        }

        m_is_initialized = true;
    }

    public override bool get_is_initialized()
    {
        return m_is_initialized;
    }

    public override List<UI_Story_Map_Connection> get_outgoing_connections()
    {
        // A copy, so callers can add or remove entries without touching the node's own list.
        return new List<UI_Story_Map_Connection>(m_connections);
    }

    public override void set_active(bool value)
    {
        if(m_is_active != value)
        {
            m_is_active = value;
            m_is_dirty = true;
        }
    }

    public override void set_selected(bool value)
    {
        if(m_is_selected != value)
        {
            m_is_selected = value;
            m_is_dirty = true;
        }
    }

    private void Update()
    {
        if(m_is_dirty)
        {
            // Exactly one image is enabled for each combination of the three flags. For example,
            // inactive and unvisited shows only the unknown image whatever the selection, and
            // active and selected shows only m_active_selected_image.
            m_unknown_image.enabled = !m_is_active && !m_is_visited;
            m_visited_image.enabled = !m_is_active && m_is_visited && !m_is_selected;
            m_visited_selected_image.enabled = !m_is_active && m_is_visited && m_is_selected;
            m_active_image.enabled = m_is_active && !m_is_selected;
            m_active_selected_image.enabled = m_is_active && m_is_selected;

            m_is_dirty = false;
        }
    }
}
