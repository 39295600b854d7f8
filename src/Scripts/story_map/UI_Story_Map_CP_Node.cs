/*
 * Draws one combat path node and keeps its state. initialize and the setters only change flags and
 * mark the node dirty. Update then redraws at most once per frame, hiding every image and
 * re-enabling the base image and objective icons that fit the flags. Active ranks above visited,
 * visited above unlocked, and unlocked above known. initialize reads the visited state from player
 * data and attaches click forwarding. The node has at most one outgoing connection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Story_Map_CP_Node : UI_Story_Map_Node
{
    [SerializeField]
    private Image m_unknown_image;
    [SerializeField]
    private Image m_unvisited_image;
    [SerializeField]
    private Image m_unvisited_selected_image;
    [SerializeField]
    private Image m_visited_image;
    [SerializeField]
    private Image m_visited_selected_image;
    [SerializeField]
    private Image m_active_image;
    [SerializeField]
    private Image m_active_selected_image;
    [SerializeField]
    private Image m_moon_image;
    [SerializeField]
    private Image m_star_image;
    [SerializeField]
    private Image m_shield_image;

    [SerializeField]
    private Sprite m_inactive_moon_sprite;
    [SerializeField]
    private Sprite m_active_moon_sprite;
    [SerializeField]
    private Sprite m_inactive_star_sprite;
    [SerializeField]
    private Sprite m_active_star_sprite;
    [SerializeField]
    private Sprite m_inactive_shield_sprite;
    [SerializeField]
    private Sprite m_active_shield_sprite;

    /// <summary>
    /// The single outgoing connection, or null for a node with none.
    /// </summary>
    [SerializeField]
    private UI_Story_Map_Connection m_connection;
    [SerializeField]
    private string m_filter_string;

    private bool m_is_known;
    private bool m_is_unlocked;
    private bool m_is_visited;
    private bool m_is_active;
    private bool m_is_selected;
    private bool m_is_animating;
    /// <summary>
    /// Set by any change that affects the images and cleared by Update after redrawing.
    /// </summary>
    private bool m_is_dirty;
    /// <summary>
    /// Reset in Awake and set by initialize, so the map's graph walk initializes each node only
    /// once.
    /// </summary>
    private bool m_is_initialized;

    private void Awake()
    {
        m_is_initialized = false;
    }

    /// <summary>
    /// Click helpers go on the unvisited, visited and active images and on the unvisited and
    /// visited selected images, so clicks on the unknown or active selected image are not
    /// forwarded. Visited means the main objective is complete, and only a visited node shows its
    /// outgoing connection.
    /// </summary>
    public override void initialize(UI_Story_Map map)
    {
        m_is_active = false;
        m_is_dirty = true;

        UI_Story_Map_Clickable_Helper clickable = m_unvisited_image.gameObject.AddComponent<UI_Story_Map_Clickable_Helper>();
        clickable.initialize(map, this);

        clickable = m_unvisited_selected_image.gameObject.AddComponent<UI_Story_Map_Clickable_Helper>();
        clickable.initialize(map, this);

        clickable = m_visited_image.gameObject.AddComponent<UI_Story_Map_Clickable_Helper>();
        clickable.initialize(map, this);

        clickable = m_visited_selected_image.gameObject.AddComponent<UI_Story_Map_Clickable_Helper>();
        clickable.initialize(map, this);

        clickable = m_active_image.gameObject.AddComponent<UI_Story_Map_Clickable_Helper>();
        clickable.initialize(map, this);

        m_is_visited = N_player_progress_data.Player_Progress_Data.get_active().is_objective_complete(get_level_id(), N_player_progress_data.Player_Progress_Data.E_Objective_Type.EOT_Main);

        if(m_connection != null)
        {
            m_connection.set_is_visible(m_is_visited);
        }

        m_is_initialized = true;
    }

    public override bool get_is_initialized()
    {
        return m_is_initialized;
    }

    public override List<UI_Story_Map_Connection> get_outgoing_connections()
    {
        List<UI_Story_Map_Connection> connections = new List<UI_Story_Map_Connection>();

        if(m_connection != null)
        {
            connections.Add(m_connection);
        }

        return connections;
    }

    public void set_is_known(bool value)
    {
        if (m_is_known != value)
        {
            m_is_known = value;
            m_is_dirty = true;
        }
    }

    public void set_is_unlocked(bool value, string prev_sh_id)
    {
        if (m_is_unlocked != value)
        {
            m_is_unlocked = value;
            m_is_dirty = true;
        }
    }

    /// <summary>
    /// Unlike the other setters, this runs even when the value is unchanged and drives an Animator
    /// directly. It uses the visited selected image if the node is visited, otherwise the unvisited
    /// selected image if it is unlocked, and that image must carry an Animator. Turning animation
    /// off resets the image's alpha to 1.
    /// </summary>
    public void set_is_animating(bool value)
    {
        m_is_animating = value;
        m_is_dirty = true;
        if(m_is_visited)
        {
            m_visited_selected_image.enabled = true;
            Animator anim = m_visited_selected_image.gameObject.GetComponent<Animator>();
            anim.enabled = value;
            if(!value)
            {
                Color col = m_visited_selected_image.color;
                col.a = 1.0f;
                m_visited_selected_image.color = col;
            }
        }
        else if(m_is_unlocked)
        {
            Animator anim = m_unvisited_selected_image.gameObject.GetComponent<Animator>();
            anim.enabled = value;
            if (!value)
            {
                Color col = m_unvisited_selected_image.color;
                col.a = 1.0f;
                m_unvisited_selected_image.color = col;
            }
        }
    }

    public bool get_is_visited()
    {
        return m_is_visited;
    }

    public override void set_active(bool value)
    {
        if(m_is_active != value)
        {
            m_is_active = value;
            m_is_dirty = true;
        }
    }

    /// <summary>
    /// Selecting a node stops its animation, so an unlocked path animates only until it is picked.
    /// </summary>
    public override void set_selected(bool value)
    {
        if(m_is_selected != value)
        {
            m_is_selected = value;
            if(value)
            {
                set_is_animating(false);
            }
            m_is_dirty = true;
        }
    }

    public string get_filter_string()
    {
        return m_filter_string;
    }

    /// <summary>
    /// Objective results are read from player data on each redraw, so changes there show only once
    /// something marks the node dirty.
    /// </summary>
    private void Update()
    {
        if(m_is_dirty)
        {
            m_unknown_image.enabled = false;
            m_unvisited_image.enabled = false;
            m_unvisited_selected_image.enabled = false;
            m_visited_image.enabled = false;
            m_visited_selected_image.enabled = false;
            m_active_image.enabled = false;
            m_active_selected_image.enabled = false;
            m_moon_image.enabled = false;
            m_star_image.enabled = false;
            m_shield_image.enabled = false;

            N_player_progress_data.Player_Progress_Data player_data = N_player_progress_data.Player_Progress_Data.get_active();
            string level_id = get_level_id();

            bool main_objective_complete = player_data.is_objective_complete(level_id, N_player_progress_data.Player_Progress_Data.E_Objective_Type.EOT_Main);
            bool bonus_objective_complete = player_data.is_objective_complete(level_id, N_player_progress_data.Player_Progress_Data.E_Objective_Type.EOT_Bonus);
            bool hard_objective_complete = player_data.is_objective_complete(level_id, N_player_progress_data.Player_Progress_Data.E_Objective_Type.EOT_Hard);

            // An active node shows active sprites for completed objectives, a visited inactive
            // node shows inactive sprites, and unlocked or known nodes show no objective icons.
            if (m_is_active)
            {
                if (m_is_selected)
                {
                    m_active_selected_image.enabled = true;
                }
                else
                {
                    m_active_image.enabled = true;
                }

                m_moon_image.enabled = main_objective_complete;
                m_star_image.enabled = bonus_objective_complete;
                m_shield_image.enabled = hard_objective_complete;
                m_moon_image.sprite = m_active_moon_sprite;
                m_star_image.sprite = m_active_star_sprite;
                m_shield_image.sprite = m_active_shield_sprite;
            }
            else
            {
                if (m_is_visited)
                {
                    if(m_is_selected)
                    {
                        m_visited_selected_image.enabled = true;
                    }
                    else
                    {
                        m_visited_image.enabled = true;
                    }
                    // While animating, the selected image is on even if the node is not selected.
                    if(m_is_animating)
                    {
                        m_visited_selected_image.enabled = true;
                    }
                    m_moon_image.enabled = main_objective_complete;
                    m_star_image.enabled = bonus_objective_complete;
                    m_shield_image.enabled = hard_objective_complete;
                    m_moon_image.sprite = m_inactive_moon_sprite;
                    m_star_image.sprite = m_inactive_star_sprite;
                    m_shield_image.sprite = m_inactive_shield_sprite;
                }
                else if(m_is_unlocked)
                {
                    if (m_is_selected)
                    {
                        m_unvisited_selected_image.enabled = true;
                    }
                    else
                    {
                        m_unvisited_image.enabled = true;
                    }
                    if(m_is_animating)
                    {
                        m_unvisited_selected_image.enabled = true;
                    }
                }
                else if(m_is_known)
                {
                    // A node that is only known shows the unknown image; with no flag set, nothing
                    // is drawn.
                    m_unknown_image.enabled = true;
                }
            }

            m_is_dirty = false;
        }
    }
}
