/*
 * Draws an on-screen debug panel that runs one query at a time. OnGUI shows a menu that creates a
 * Range_Query or a Camera_Query. While a query exists, OnGUI draws that query's own GUI, outside
 * callers forward screen picks to it through send_pick_position, and Update drops it once
 * is_complete turns true, which brings the menu back. Range_Query steps from actor to ability to a
 * picked tile and highlights the tiles that ability can reach. Camera_Query cycles camera modes
 * and pulls the camera focus onto picked points through a temporary object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using N_extensions;
using UnityEngine;
using UnityEngine.UI;

public class Debug_Menu : MonoBehaviour
{
    public Debug_Menu()
    {
        m_current_query = null;
    }

    #region Defines

    /// <summary>
    /// Panel size in pixels, shared by the OnGUI area and the Range_Query scroll views.
    /// </summary>
    private readonly static int C_DEFAULT_WIDTH = 150;
    private readonly static int C_DEFAULT_HEIGHT = 600;
    /// <summary>
    /// Contract for every query: render_gui draws inside the panel on each OnGUI pass,
    /// send_pick_position receives screen clicks, and is_complete tells Update when to discard the
    /// query.
    /// </summary>
    private interface Query
    {
        void render_gui();
        void send_pick_position(Vector2 screen_position);
        bool is_complete();
    }

    /// <summary>
    /// A three-stage picker: character definition, then ability, then source tile. The current
    /// stage is chosen by which selections are still null, and BACK clears the latest one.
    /// </summary>
    private class Range_Query : Query
    {

        private readonly int C_SCROLL_WIDTH = C_DEFAULT_WIDTH;
        /// <summary>
        /// The scroll list is kept 30 pixels shorter than the panel, leaving room for the button
        /// row and label drawn above it.
        /// </summary>
        private readonly int C_SCROLL_HEIGHT = C_DEFAULT_HEIGHT - 30;

        public Range_Query()
        {
            // See if we have a combat path to use!
            N_combat_path.Combat_Path_Data path_data = null;

            if (path_data != null)
            {
                m_character_definitions = new List<N_combat_path.Character_Definition>();
                foreach (N_combat_path.Combat_Path_Data.Actor_Group group in path_data.actor_groups)
                {
                    foreach (N_combat_path.Combat_Path_Data.Actor_Data actor_data in group.actors)
                    {
                        m_character_definitions.Add(actor_data.character_definition);
                    }
                }
            }
        }

        public void render_gui()
        {
            // Render normal interface
            GUILayout.BeginHorizontal();
            // BACK steps back one stage: it clears the ability if one is set, otherwise the
            // character, and ends the query only from the first stage.
            if (GUILayout.Button("BACK"))
            {
                if (m_selected_ability != null)
                {
                    m_selected_ability = null;
                }
                else if (m_selected_character_definition != null)
                {
                    m_selected_character_definition = null;
                }
                else
                {
                    m_is_complete = true;
                }
            }
            else if (GUILayout.Button("DONE"))
            {
                m_is_complete = true;
            }
            GUILayout.EndHorizontal();

            if (m_selected_character_definition == null)
            {
                // Character selection dialog
                GUILayout.Label("Pick an actor from the list or by using debug picking");
                if (m_character_definitions != null)
                {
                    m_scroll_position = GUILayout.BeginScrollView(m_scroll_position, GUILayout.Width(C_SCROLL_WIDTH), GUILayout.Height(C_SCROLL_HEIGHT));
                    foreach (N_combat_path.Character_Definition character_def in m_character_definitions)
                    {
                        // Picking from the list also searches the spawned actors for one with the
                        // same definition; m_selected_actor is assigned only when a match is
                        // found.
                        if (GUILayout.Button(character_def.get_name()))
                        {
                            m_selected_character_definition = character_def;

                            // Find the associated actor
                            foreach (Actor actor in Combat_Path.GS().get_actor_list())
                            {
                                if (m_selected_character_definition == actor.get_character_definition())
                                {
                                    m_selected_actor = actor;
                                    break;
                                }
                            }

                            // Regenerate ability list since we chose a new actor
                            m_abilities = null;
                        }
                    }
                    GUILayout.EndScrollView();
                }

            }
            else if (m_selected_ability == null)
            {
                GUILayout.Label("Actor: " + m_selected_character_definition.get_name());

                // Ability selection 
                GUILayout.Label("Pick an ability:");

                // The ability list is built once for each chosen character: the primary set first,
                // then the secondary entries that are not already present.
                if (m_abilities == null)
                {
                    // If we've chosen an actor, generate a list of abilities
                    m_abilities = new List<N_combat_path.Ability_Info>();
                    m_abilities.AddRange(m_selected_character_definition.get_primary_ability_set(false));
                    m_abilities.MergeWithoutDuplicates(new List<N_combat_path.Ability_Info>(m_selected_character_definition.get_secondary_ability_set(false)));
                }

                // This reuses the same m_scroll_position as the character list, so the ability
                // list opens at the scroll offset the character list was left at.
                m_scroll_position = GUILayout.BeginScrollView(m_scroll_position, GUILayout.Width(C_SCROLL_WIDTH), GUILayout.Height(C_SCROLL_HEIGHT));
                foreach (var ability in m_abilities)
                {
                    if (ability != null)
                    {
                        // The selected actor passed here can be null when no spawned actor matched
                        // the definition.
                        string ability_title = ability.get_ability_title(m_selected_actor);
                        if (String.IsNullOrEmpty(ability_title))
                        {
                            ability_title = ability.get_id(); // Fallback to ID if ability names aren't implemented on debug mode actors
                        }
                        if (GUILayout.Button(ability_title))
                        {
                            // Choosing an ability moves to the last stage, where each pick sets
                            // the source tile.
                            m_selected_ability = ability;
                        }
                    }
                }
                GUILayout.EndScrollView();
            }
            else
            {
                GUILayout.Label("Choose source location for ability use!");
            }
        }
        /// <summary>
        /// Picks act by stage: in the first stage a click selects the actor under the cursor if its
        /// definition is in the list; in the ability stage clicks are ignored; in the last stage
        /// each click sets the source tile and redraws the range.
        /// </summary>
        public void send_pick_position(Vector2 screen_position)
        {
            if (m_selected_character_definition == null)
            {
                // Pick actor
                Actor actor = get_actor_at_screen_position(screen_position);
                if (actor != null && m_character_definitions != null)
                {
                    foreach (N_combat_path.Character_Definition character_def in m_character_definitions)
                    {
                        if (character_def == actor.get_character_definition())
                        {
                            m_selected_character_definition = character_def;
                            m_selected_actor = actor;
                            break;
                        }
                    }
                }
            }
            else if (m_selected_ability != null)
            {
                // Show range display
                Tile_Cap_Controller.GS().start_enable_all_tile_collisions();
                // The screen-to-world conversion runs between the start and stop calls that enable
                // all tile collisions, the same bracket Camera_Query uses around its own
                // conversion.
                Vector3 world_position = screen_to_world_position(screen_position);
                Tile_Cap_Controller.GS().stop_enable_all_tile_collisions();

                N_combat_path.Game_Position game_position = N_combat_path.Base_Level.get_game_position(world_position);
                // A click that maps to no game position changes nothing.
                if (game_position != N_combat_path.Game_Position.INVALID)
                {
                    if (m_selected_actor != null)
                    {
                        // Builds a path query from the selected actor and the chosen ability's
                        // targeting params, recalculates paths from the clicked position, then
                        // reads back the visitable positions.
                        N_combat_path.Pathfind_Query path_query = new N_combat_path.Pathfind_Query(m_selected_actor, m_selected_ability.get_ability(m_selected_actor).get_targeting_params());
                        N_combat_path.Pathfind.GS().recalculate_paths(game_position, path_query);
                        List<N_combat_path.Game_Position> range = N_combat_path.Pathfind.GS().get_visitable_positions();

                        // Old highlights are cleared first, so each click replaces the previous
                        // display: the clicked tile is marked Target and each visitable tile is
                        // marked DEBUG.
                        Tile_Cap_Controller.GS().clear_highlights();
                        Tile_Cap_Controller.GS().highlight_tile(game_position, E_Highlight_Type.Target);
                        foreach (N_combat_path.Game_Position position in range)
                        {
                            Tile_Cap_Controller.GS().highlight_tile(position, E_Highlight_Type.DEBUG);
                        }
                    }
                    else
                    {
                        // Coming from a save file? Either way, let's not crash!
                        UnityEngine.Debug.LogError("Unable to find actor in world. Debug menu needs a spawned actor to complete this query. Try setting the required actor group to spawn immediately first!");
                    }
                }
            }
        }
        public bool is_complete()
        {
            return m_is_complete;
        }

        // Character and ability
        N_combat_path.Character_Definition m_selected_character_definition = null;
        private Actor m_selected_actor = null;
        private N_combat_path.Ability_Info m_selected_ability = null;

        // Availability
        private List<N_combat_path.Character_Definition> m_character_definitions = null;
        private List<N_combat_path.Ability_Info> m_abilities = null;
        private Vector2 m_scroll_position = Vector2.zero;

        // Complete
        private bool m_is_complete = false;
    }
    /// <summary>
    /// Cycles combat camera modes and moves the camera focus to clicked points through a temporary
    /// GameObject, which render_gui removes once the camera stops transitioning.
    /// </summary>
    private class Camera_Query : Query
    {

        /// <summary>
        /// Starting this query resets the camera to the first mode.
        /// </summary>
        public Camera_Query()
        {
            m_current_mode = Combat_Camera.E_Camera_Mode.ECM_FIRST;
            Combat_Path.GS().get_combat_camera().set_mode(m_current_mode);
        }

        public void render_gui()
        {
            if (GUILayout.Button("DONE"))
            {
                m_is_complete = true;
            }
            else if (GUILayout.Button(m_current_mode.ToString()))
            {
                // Cycle current mode
                m_current_mode++;
                // ECM_COUNT marks the end of the mode list, so the button cycles from ECM_FIRST up
                // to the mode just before ECM_COUNT and then wraps back.
                if (m_current_mode >= Combat_Camera.E_Camera_Mode.ECM_COUNT)
                {
                    m_current_mode = Combat_Camera.E_Camera_Mode.ECM_FIRST;
                }

                // Set it
                Combat_Path.GS().get_combat_camera().set_mode(m_current_mode);
            }

            // Take over dynamic focus until dummy has been removed and paning is complete
            if (m_dummy_go != null && !Combat_Path.GS().get_combat_camera().is_transitioning(true, false, false))
            {
                // Once the camera is no longer transitioning, the dummy is unregistered, dynamic
                // focus is switched off and the dummy is destroyed; m_dummy_go is cleared so the
                // next pick creates a fresh one.
                Combat_Path.GS().get_combat_camera().remove_dynamic_focus_object(m_dummy_go);
                Combat_Path.GS().get_combat_camera().set_allow_dynamic_focus(false);
                GameObject.DestroyImmediate(m_dummy_go);
                m_dummy_go = null;
            }
        }
        /// <summary>
        /// Each pick creates or reuses the dummy, moves it to the world point under the cursor,
        /// switches dynamic focus on and makes the dummy the focus object at ECP_MAX priority.
        /// </summary>
        public void send_pick_position(Vector2 screen_position)
        {
            if (m_dummy_go == null)
            {
                // Create a dummy game object stand-in
                m_dummy_go = new GameObject("CameraQueryDummy");
            }

            // Calculate position under cursor
            Vector3 camera_test_position = Vector3.zero;
            Tile_Cap_Controller.GS().start_enable_all_tile_collisions();
            camera_test_position = screen_to_world_position(screen_position);
            Tile_Cap_Controller.GS().stop_enable_all_tile_collisions();

            // Apply position to stand-in
            m_dummy_go.transform.position = camera_test_position;

            // Temporarily set the camera's focus to this position
            Combat_Path.GS().get_combat_camera().set_allow_dynamic_focus(true);
            Combat_Path.GS().get_combat_camera().set_dynamic_focus_object(m_dummy_go, Combat_Camera.E_Camera_Priority.ECP_MAX);
        }
        public bool is_complete()
        {
            return m_is_complete;
        }

        // Mode
        private Combat_Camera.E_Camera_Mode m_current_mode;

        // Dummy, which handles temporarily dragging the camera
        private GameObject m_dummy_go = null;

        // Complete
        private bool m_is_complete = false;
    }

    #endregion

    #region Static

    /// <summary>
    /// Assigned in Awake, so GS returns null until then.
    /// </summary>
    private static Debug_Menu m_instance = null;
    public static Debug_Menu GS()
    {
        return m_instance;
    }

    #endregion

    #region MonoBehaviour
    private void Awake()
    {
        // If we don't destroy with immediate, we only queue a destroy
        // and live to see the effects of Awake/Start being called on other objects!
        DestroyImmediate(this);
        m_instance = this;
    }
    #endregion

    #region Functions
    /// <summary>
    /// A disabled component gets no OnGUI or Update calls, so the panel hides; m_current_query is
    /// left untouched and resumes when the panel is shown again.
    /// </summary>
    public void toggle_visibility()
    {
        this.enabled = !this.enabled;
    }
    /// <summary>
    /// Entry point for screen picks; a pick is ignored when no query is running.
    /// </summary>
    public void send_pick_position(Vector2 screen_position)
    {
        // Send picked info to the current query!
        if (m_current_query != null)
        {
            m_current_query.send_pick_position(screen_position);
        }
    }
    #endregion

    #region Rendering
    [Conditional("UNITY_EDITOR")]
    private void OnGUI()
    {
        // Standard gui dimensions and positions... hacky, but boy does it work!
        GUILayout.BeginArea(new Rect(30, 200, C_DEFAULT_WIDTH, C_DEFAULT_HEIGHT));
        GUILayout.BeginVertical();

        // The panel sits at a fixed 30,200 pixel origin. It draws either the running query or the
        // two menu buttons, and a clicked button replaces m_current_query, so its GUI appears on
        // the next pass.
        if (m_current_query != null)
        {
            m_current_query.render_gui();
        }
        else
        {
            GUILayout.Label("DEBUG QUERY OPTIONS");

            // Range testing
            if (GUILayout.Button("Range query"))
            {
                m_current_query = new Range_Query();
            }
            // Camera testing
            else if (GUILayout.Button("Camera query"))
            {
                m_current_query = new Camera_Query();
            }
        }

        GUILayout.EndVertical();
        GUILayout.EndArea();
    }
    #endregion

    #region MonoBehaviours
    /// <summary>
    /// A finished query is cleared here rather than in OnGUI, and the menu returns on the next GUI
    /// pass.
    /// </summary>
    private void Update()
    {
        if (m_current_query != null &&
            m_current_query.is_complete())
        {
            m_current_query = null;
        }
    }
    #endregion


    #region Members

    private Query m_current_query = null;
    #endregion



    #region Utility
    /// <summary>
    /// Both helpers go through the combat camera held by Combat_Path, so they need the Combat_Path
    /// singleton to exist whenever a query is active.
    /// </summary>
    private static Actor get_actor_at_screen_position(Vector2 screen_position)
    {
        Combat_Camera combat_camera = Combat_Path.GS().get_combat_camera();
        return combat_camera.get_actor_at_screen_position(screen_position);
    }
    private static Vector3 screen_to_world_position(Vector2 screen_position)
    {
        Combat_Camera combat_camera = Combat_Path.GS().get_combat_camera();
        Vector3 world_position;
        combat_camera.screen_to_world_position(screen_position, out world_position);
        return world_position;
    }
    #endregion

}
