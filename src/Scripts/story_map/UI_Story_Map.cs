/*
 * Builds and drives the story map screen. initialize walks the node graph from the start node and
 * initializes each reachable node once. It then replays the player's saved path to light the
 * traveled connections and nodes and to find the current node. set_visible shows the map, unlocks
 * combat paths leaving a current social hub, and scrolls to the current node. Node clicks reach
 * set_selection through on_node_click, and the dialogue button's handler fires a game state event
 * chosen by the selected level's kind and its link to the current node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Story_Map : MonoBehaviour
{
    /// <summary>
    /// Keys for the dialogue button label in the UI string table. The previous-node key is the
    /// default. The next-node key is used for a combat path leading directly out of the current
    /// node, and the third key is used for the special social hub level.
    /// </summary>
    private static string C_PREVIOUS_NODE_STRING_ID = "travel_to_previous_node";
    private static string C_NEXT_ENCOUNTER_STRING_ID = "travel_to_next_node";
    private static readonly string C_FACE_GAIA_STRING_ID = "face_gaia";

    [SerializeField]
    private Scrollbar m_scrollbar;
    [SerializeField]
    private RectTransform m_scroll_content_transform;
    [SerializeField]
    private RectTransform m_scroll_mask_transform;

    [SerializeField]
    private GameObject m_visuals_anchor;
    [SerializeField]
    private UI_Story_Map_CP_Node m_start_node;
    [SerializeField]
    private UI_Story_Map_Objectives m_objectives;
    [SerializeField]
    private UI_Story_Map_Dialogue m_dialogue;

    [SerializeField]
    private Image m_agesilaus_portrait;
    [SerializeField]
    private Image m_jackal_portrait;
    [SerializeField]
    private Image m_makarios_portrait;
    [SerializeField]
    private Image m_nyx_portrait;
    [SerializeField]
    private Image m_pollux_portrait;
    [SerializeField]
    private Image m_xenophon_portrait;

    [SerializeField]
    private AudioClip m_soundFX_node_select;

    /// <summary>
    /// m_selected_node is the highlighted node described in the dialogue panel. m_current_node is
    /// the last node matched on the saved path, set by initialize. The two differ after the player
    /// clicks some other node.
    /// </summary>
    private UI_Story_Map_Node m_selected_node;
    private UI_Story_Map_Node m_current_node;

    /// <summary>
    /// Scrollbar values indexed by map position: combat path n uses index 2n and social hub n uses
    /// index 2n - 1. For example, combat path 3 gives index 6 and value 0.653, and social hub 3
    /// gives index 5 and value 0.715.
    /// </summary>
    private static readonly float[] C_SCROLL_OFFSETS = new float[] { 1.0f, 1.0f, 0.922f, 0.856f, 0.787f, 0.715f, 0.653f, 0.573f, 0.517f, 0.429f, 0.384f, 0.287f, 0.249f, 0.144f, 0.117f, 0.0f, 0.0f, 0.0f }; 

    /// <summary>
    /// Needs a non-null start node and active player progress data, and has to run before the map
    /// is shown or clicked, since it sets m_current_node and the first selection.
    /// </summary>
    public void initialize()
    {
        int combat_path_counter = 0;

        UI_Story_Map_Node current_node = m_start_node;

        // Level ids of every node reachable from the start node; the path replay skips saved
        // entries that are not in this list.
        List<string> visited_level_ids = new List<string>();

        List<UI_Story_Map_Node> nodes = new List<UI_Story_Map_Node>();
        nodes.Add(m_start_node);
        // Breadth-first walk in which nodes grows while it is iterated. A node with several
        // incoming connections is queued more than once, and the get_is_initialized check stops it
        // from being initialized again, which for a combat path node would add a second set of
        // click helpers and requeue its children.
        for(int i = 0; i < nodes.Count; ++i)
        {
            UI_Story_Map_Node node = nodes[i];
            if(!node.get_is_initialized())
            {
                if(!visited_level_ids.Contains(node.get_level_id()))
                {
                    visited_level_ids.Add(node.get_level_id());
                }

                // This has to happen before set_active below, because a combat path node's
                // initialize resets it to inactive.
                node.initialize(this);

                foreach(UI_Story_Map_Connection connection in node.get_outgoing_connections())
                {
                    UI_Story_Map_Node destination = connection.get_destination();
                    nodes.Add(destination);
                }
            }
        }

        m_start_node.set_active(true);
        ++combat_path_counter;

        // The frontier: the connections leaving the last matched node, or leaving nodes further
        // out once the search has widened.
        List<UI_Story_Map_Connection> active_connections = new List<UI_Story_Map_Connection>();
        active_connections.AddRange(m_start_node.get_outgoing_connections());

        List<string> current_path = N_player_progress_data.Player_Progress_Data.get_active().get_current_path();
        // The start node is already active, so its id is dropped from the saved path.
        current_path.Remove(m_start_node.get_level_id());
        foreach(string level_id in current_path)
        {
            if(!visited_level_ids.Contains(level_id))
            {
                continue;
            }

            UI_Story_Map_Connection connection = null;
            // Searches the frontier for a connection into level_id. On a match, the connection is
            // lit, its destination becomes the current node, and the frontier moves to that node's
            // outgoing connections. With no match, the frontier is replaced by the connections one
            // step further out, and the nodes passed over are not marked active. Example: current
            // node A, frontier A->B, and the next entry C beyond B; the first pass misses, the
            // frontier becomes B->C, and the second pass matches.
            while(connection == null)
            {
                foreach(UI_Story_Map_Connection connec in active_connections)
                {
                    string id = connec.get_destination().get_level_id();
                    if(id.Equals(level_id))
                    {
                        connection = connec;
                        break;
                    }
                }

                if(connection != null)
                {
                    connection.set_active(true);
                    connection.set_is_visible(true);

                    current_node = connection.get_destination();
                    current_node.set_active(true);
                    ++combat_path_counter;

                    active_connections.Clear();
                    active_connections.AddRange(current_node.get_outgoing_connections());
                }
                else
                {
                    List<UI_Story_Map_Node> active_nodes = new List<UI_Story_Map_Node>();
                    foreach(UI_Story_Map_Connection temp_from_connection in active_connections)
                    {
                        active_nodes.Add(temp_from_connection.get_destination());
                    }

                    active_connections.Clear();
                    foreach(UI_Story_Map_Node active_node in active_nodes)
                    {
                        active_connections.AddRange(active_node.get_outgoing_connections());
                    }
                }
            }
        }

        // If the path has no entries left, this stays the start node.
        m_current_node = current_node;

        N_player_progress_data.Player_Progress_Data player_data = N_player_progress_data.Player_Progress_Data.get_active();
        // Each portrait is switched on for an acquired ally; none is switched off here.
        if(player_data.is_agesilaus_acquired())
        {
            m_agesilaus_portrait.enabled = true;
        }

        if(player_data.is_jackal_acquired())
        {
            m_jackal_portrait.enabled = true;
        }

        if(player_data.is_makarios_acquired())
        {
            m_makarios_portrait.enabled = true;
        }

        if(player_data.is_nyx_acquired())
        {
            m_nyx_portrait.enabled = true;
        }

        if(player_data.is_pollux_acquired())
        {
            m_pollux_portrait.enabled = true;
        }

        if(player_data.is_xenophon_acquired())
        {
            m_xenophon_portrait.enabled = true;
        }

        set_selection(m_current_node);
    }

    public void toggle_visible()
    {
        set_visible(!m_visuals_anchor.activeSelf);
    }

    /// <summary>
    /// Does nothing when the visuals already match visible. On showing, node state and selection
    /// are prepared, the anchor is activated, and then the scrollbar is positioned.
    /// </summary>
    public void set_visible(bool visible)
    {
        if (visible != m_visuals_anchor.activeSelf)
        {
            if(visible)
            {
                // Each combat path leaving the current social hub that player data reports as
                // unlocked is unlocked and set animating; the cast requires these destinations to
                // be combat path nodes.
                if(m_current_node is UI_Story_Map_SH_Node) // this means we are leaving a social hub to a combat path
                {
                    foreach(UI_Story_Map_Connection connection in m_current_node.get_outgoing_connections())
                    {
                        UI_Story_Map_Node destination = connection.get_destination();
                        if(destination != null && N_player_progress_data.Player_Progress_Data.get_active().is_combat_path_unlocked(destination.get_level_id()))
                        {
                            UI_Story_Map_CP_Node cp_destination = destination as UI_Story_Map_CP_Node;
                            cp_destination.set_is_unlocked(true, m_current_node.get_level_id());
                            cp_destination.set_is_animating(true);
                        }
                    }
                }
                // Each opening resets the selection to the current node, discarding whatever was
                // selected last time.
                set_selection(m_current_node);
            }

            m_visuals_anchor.SetActive(visible);

            if(visible)
            {
                string node_level_id = m_current_node.get_level_id();

                // Scrollbar Positioning
                float target_scrollbar_value = 0.0f;

                // Social hub numbers are treated as starting at 1, hence the minus one; any other
                // node type leaves the value at 0.
                if (m_current_node is UI_Story_Map_CP_Node)
                {
                    
                    int combat_path_number = N_game.Game_Map.get_combat_path_number(node_level_id);
                    target_scrollbar_value = C_SCROLL_OFFSETS[2 * combat_path_number];
                }
                else if (m_current_node is UI_Story_Map_SH_Node)
                {
                    int social_hub_number = N_game.Game_Map.get_social_hub_number(node_level_id) - 1;
                    target_scrollbar_value = C_SCROLL_OFFSETS[2 * social_hub_number + 1];
                }

                m_scrollbar.value = target_scrollbar_value;
                // Scrollbar Positioning
            }
        }
    }

    public bool is_visible()
    {
        return m_visuals_anchor.activeSelf;
    }

    /// <summary>
    /// Clicking the node that is already selected does nothing, so no sound plays and the panel is
    /// not rebuilt.
    /// </summary>
    public void on_node_click(UI_Story_Map_Node node)
    {
        if(m_selected_node != node)
        {
            N_game.Sound_Manager.GS().play_UI_SFX_clip(m_soundFX_node_select);
            set_selection(node);
        }
    }

    /// <summary>
    /// Acts on the selected node, recording its id as the STORY_MAP_LEAVING_FOR detail and
    /// notifying the social hub UI before the event fires.
    /// </summary>
    public void on_dialogue_button_click()
    {
        string selected_id = m_selected_node.get_level_id();

        N_dialogue_resolution.dialogue_resolution_system.GS().get_detail_manager().set_detail(N_dialogue.C_Detail_Attribute.STORY_MAP_LEAVING_FOR, selected_id, "true");

        N_social_hub_ui.Social_Hub_UI.GS().on_story_button_pressed();
        // A social hub loads its own timeline. A combat path that is a direct destination of the
        // current node goes through SELECT_PATH with the social hub it leads to and its filter
        // string. Any other combat path loads its own timeline, and a level that is neither fires
        // no event.
        if (N_game.Game_Map.is_social_hub(selected_id))
        {
            N_game.Game_State_Machine.GS().fire_event(new N_game.game_state_machine_event(N_game.E_Game_State_Event_Type.LOAD_NEW_TIMELINE_SH), selected_id);
        }
        else if(N_game.Game_Map.is_combat_path(selected_id))
        {
            bool is_skip = false;
            foreach(UI_Story_Map_Connection connection in m_current_node.get_outgoing_connections())
            {
                if(selected_id.Equals(connection.get_destination().get_level_id()))
                {
                    is_skip = true;
                    break;
                }
            }
            if(is_skip)
            {
                selected_id = N_game.Game_Map.GS().get_combat_path_destination_social_hub_id(selected_id);
                UI_Story_Map_CP_Node cp_node = m_selected_node as UI_Story_Map_CP_Node;

                List<string> parameters = new List<string>(2);
                parameters.Add(selected_id);
                parameters.Add(cp_node.get_filter_string());
                
                N_game.Game_State_Machine.GS().fire_event(new N_game.game_state_machine_event(N_game.E_Game_State_Event_Type.SELECT_PATH), parameters);
            }
            else
            {
                N_game.Game_State_Machine.GS().fire_event(new N_game.game_state_machine_event(N_game.E_Game_State_Event_Type.LOAD_NEW_TIMELINE_CP), selected_id);
            }
        }
    }

    /// <summary>
    /// Requires a non-null node. The old selection is cleared and the objectives panel hidden
    /// first; node types other than the two handled only get the selected flag.
    /// </summary>
    private void set_selection(UI_Story_Map_Node node)
    {
        if(m_selected_node != null)
        {
            m_objectives.set_visible(false);
            m_selected_node.set_selected(false);
        }

        m_selected_node = node;
        m_selected_node.set_selected(true);

        if(m_selected_node is UI_Story_Map_SH_Node)
        {
            string description = N_player_progress_data.Player_Progress_Data.get_active().get_narrative_map_description(m_selected_node.get_level_id());
            if(description == null)
            {
                description = "What were we doing there again...?";
            }
            m_dialogue.set_speaker("Diona", UI_Story_Map_Dialogue.E_Story_Map_Dialogue_Type.ESMDT_Social_Hub);
            m_dialogue.set_text(description, UI_Story_Map_Dialogue.E_Story_Map_Dialogue_Type.ESMDT_Social_Hub);
            // There is no button for the node the player is already at. The special level's button
            // needs at least two acquired allies: a count of 1 hides it, and 2 shows it.
            if(m_selected_node == m_current_node)
            {
                m_dialogue.set_button_enabled(false, string.Empty, UI_Story_Map_Dialogue.E_Story_Map_Dialogue_Type.ESMDT_Social_Hub);
            }
            else if(m_selected_node.get_level_id().Equals(N_player_progress_data.Player_Progress_Data.C_STONE_OF_LETHE_LEVEL_ID))
            {
                if(N_player_progress_data.Player_Progress_Data.get_active().get_acquired_ally_count() > 1)
                {
                    m_dialogue.set_button_enabled(true, N_application.String_Table.look_up(N_game.String_Table_Constants.get_table_id(N_game.E_String_Table.EST_UI), C_FACE_GAIA_STRING_ID), UI_Story_Map_Dialogue.E_Story_Map_Dialogue_Type.ESMDT_Social_Hub);
                }
                else
                {
                    m_dialogue.set_button_enabled(false, string.Empty, UI_Story_Map_Dialogue.E_Story_Map_Dialogue_Type.ESMDT_Social_Hub);
                }
            }
            else
            {
                m_dialogue.set_button_enabled(true, N_application.String_Table.look_up(N_game.String_Table_Constants.get_table_id(N_game.E_String_Table.EST_UI), C_PREVIOUS_NODE_STRING_ID), UI_Story_Map_Dialogue.E_Story_Map_Dialogue_Type.ESMDT_Social_Hub);
            }
            m_dialogue.set_dialogue_type(UI_Story_Map_Dialogue.E_Story_Map_Dialogue_Type.ESMDT_Social_Hub);
        }
        else if(m_selected_node is UI_Story_Map_CP_Node)
        {
            // Objectives appear only for visited paths. On the very first selection there is no
            // previous selection, so nothing hides them beforehand.
            if((m_selected_node as UI_Story_Map_CP_Node).get_is_visited())
            {
                m_objectives.initialize(m_selected_node.get_level_id());
                m_objectives.set_visible(true);
            }

            string button_text = N_application.String_Table.look_up(N_game.String_Table_Constants.get_table_id(N_game.E_String_Table.EST_UI), C_PREVIOUS_NODE_STRING_ID);
            // Same direct-destination test that on_dialogue_button_click uses to choose
            // SELECT_PATH.
            foreach(UI_Story_Map_Connection connection in m_current_node.get_outgoing_connections())
            {
                if(connection.get_destination() == node)
                {
                    button_text = N_application.String_Table.look_up(N_game.String_Table_Constants.get_table_id(N_game.E_String_Table.EST_UI), C_NEXT_ENCOUNTER_STRING_ID);
                    break;
                }
            }

            string speaker_string = "Diona";
            string depart_string = null;
            // Both are out parameters, so player data always overwrites the starting values.
            N_player_progress_data.Player_Progress_Data.get_active().get_depart_description_details(m_selected_node.get_level_id(), out speaker_string, out depart_string);

            m_dialogue.set_speaker(speaker_string, UI_Story_Map_Dialogue.E_Story_Map_Dialogue_Type.ESMDT_Combat_Path);
            m_dialogue.set_text(depart_string, UI_Story_Map_Dialogue.E_Story_Map_Dialogue_Type.ESMDT_Combat_Path);
            m_dialogue.set_button_enabled(true, button_text, UI_Story_Map_Dialogue.E_Story_Map_Dialogue_Type.ESMDT_Combat_Path);
            m_dialogue.set_dialogue_type(UI_Story_Map_Dialogue.E_Story_Map_Dialogue_Type.ESMDT_Combat_Path);
        }
    }
}
