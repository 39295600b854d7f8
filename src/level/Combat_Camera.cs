/*
 * Drives the isometric combat camera by wrapping Isometric_Camera. Callers choose a mode, which
 * sets easing and follow speed, then move focus, facing and zoom either eased (set_*) or instantly
 * (snap_*). Gameplay code registers dynamic focus objects with priorities. While dynamic focus is
 * allowed, Update averages the highest-priority objects and glides the camera toward that point
 * each frame. Screen and world helpers raycast against physics layers 10, 11 and 9 to pick actors,
 * picked positions and occlusion. Awake builds both lookup maps, so set_mode, Update and the
 * dynamic-focus methods depend on it having run.
 */
using UnityEngine;
using System.Collections.Generic;
using N_combat_path;

public class Combat_Camera : MonoBehaviour
{
    /// <summary>
    /// ECM_FIRST aliases ECM_Planning, and ECM_COUNT follows the last real mode, so the pair bounds
    /// the usable values. A mode only has an effect in set_mode if it appears in
    /// m_camera_mode_definitions.
    /// </summary>
    public enum E_Camera_Mode
    {
        ECM_FIRST = 0,
        ECM_Planning = ECM_FIRST,
        ECM_Execution_Move_Phase,
        ECM_Execution_Ability_Phase,
        ECM_Cinematic,
        ECM_Display_Objectives,
        ECM_Execution_Environment_Phase,
        ECM_View_Map,
        ECM_Execution_End_Turn_Gadgets,
        ECM_Execution_End_Turn_Buffs,
        ECM_COUNT,
    }

    /// <summary>
    /// A larger number wins in Update: only focus objects sharing the greatest priority are
    /// followed. An existing entry is overwritten only by an equal or higher priority.
    /// ECP_Projectile_Movement also forces a fast follow speed when it is the sole winner.
    /// </summary>
    public enum E_Camera_Priority
    {
        ECP_Actor_Animation = 0,
        ECP_Effect_Target_Highlighting = 500,
        ECP_Actor_Voluntary_Movement = 1000,
        ECP_Projectile_Movement = 2000,
        ECP_Actor_Involuntary_Movement = 3000,
        ECP_MAX = 3001,
    }

    [System.Serializable]
    public class Config
    {
        public Game_Position focal_position;
        public E_Direction facing;
        public float zoom_factor = 12f;
        public float offset = -20f;
    }

    /// <summary>
    /// One tracked focus target. A zoom_factor of -1 means leave the zoom unchanged. When the
    /// object carries an Actor, Update follows that actor's model instead of the object itself.
    /// </summary>
    private class Dynamic_Focus_Object
    {
        public GameObject game_object;
        public float zoom_factor;
        public E_Camera_Priority priority;
        public Actor focus_actor;

        public Dynamic_Focus_Object(GameObject game_object, float zoom_factor, E_Camera_Priority priority)
        {
            this.game_object = game_object;
            this.zoom_factor = zoom_factor;
            this.priority = priority;
            focus_actor = game_object.GetComponent<Actor>();
        }
    }

    [System.Serializable]
    private struct Camera_Mode_Definition
    {
        public E_Camera_Mode mode;
        public Isometric_Camera.Easing_Parameters easing_parameters;
        public float follow_speed;
    }

    [SerializeField]
    private Isometric_Camera m_iso_camera;

    [SerializeField]
    private float m_min_zoom_factor;

    [SerializeField]
    private float m_default_zoom_factor;

    [SerializeField]
    private float m_max_zoom_factor;

    [SerializeField]
    private Camera_Mode_Definition[] m_camera_mode_definitions;

    /// <summary>
    /// Built in Awake from the inspector array. If two definitions share a mode, the later one
    /// overwrites the earlier.
    /// </summary>
    private Dictionary<E_Camera_Mode, Camera_Mode_Definition> m_camera_mode_map;

    /// <summary>
    /// Until a set_mode call succeeds, this is the default struct. Its follow_speed of 0 gives
    /// zero-length steps in Update.
    /// </summary>
    private Camera_Mode_Definition m_current_mode;

    private Dictionary<GameObject, Dynamic_Focus_Object> m_dynamic_focus_map;

    /// <summary>
    /// False by default. Objects can still be registered while it is off; Update ignores them, but
    /// is_transitioning still counts them.
    /// </summary>
    private bool m_allow_dynamic_focus;

    private bool m_is_spinning;

    [SerializeField]
    private Vector3 _trailer_offset = Vector3.zero;

    public void Awake()
    {
        if (m_camera_mode_map == null)
        {
            m_camera_mode_map = new Dictionary<E_Camera_Mode, Camera_Mode_Definition>();
            for (int i = 0; i < m_camera_mode_definitions.Length; ++i)
            {
                m_camera_mode_map[m_camera_mode_definitions[i].mode] = m_camera_mode_definitions[i];
            }
        }

        if (m_dynamic_focus_map == null)
        {
            m_dynamic_focus_map = new Dictionary<GameObject, Dynamic_Focus_Object>();
        }
    }

    public void Update()
    {
        // Queues another 90° yaw turn each time the previous one finishes, so spinning runs
        // continuously in quarter turns until set_spin(false).
        if (m_is_spinning && !m_iso_camera.is_rotating())
        {
            m_iso_camera.rotate(new Vector3(0f, 90f, 0f));
        }

        if (m_allow_dynamic_focus && m_dynamic_focus_map.Count > 0)
        {
            // Keep only the focus objects with the highest priority
            List<Dynamic_Focus_Object> focus_objects = new List<Dynamic_Focus_Object>();
            // An equal priority is appended and a strictly higher one clears the list first. For
            // example, priorities 1000, 2000, 2000 leave the two 2000 entries, whatever order the
            // dictionary yields them in.
            foreach (var focus_object in m_dynamic_focus_map.Values)
            {
                if (focus_objects.Count == 0)
                {
                    focus_objects.Add(focus_object);
                }
                else if (focus_objects[0].priority <= focus_object.priority)
                {
                    if (focus_objects[0].priority < focus_object.priority)
                    {
                        focus_objects.Clear();
                    }
                    focus_objects.Add(focus_object);
                }
            }

            float follow_speed = m_current_mode.follow_speed;
            // Zoom and speed overrides apply only when there is exactly one winner. Ties keep the
            // mode's follow speed and the current zoom.
            if (focus_objects.Count == 1)
            {
                // -1 is the "no zoom" marker. set_zoom also ignores values outside the min/max
                // range.
                if (focus_objects[0].zoom_factor != -1f)
                {
                    set_zoom(focus_objects[0].zoom_factor);
                }

                if (focus_objects[0].priority == E_Camera_Priority.ECP_Projectile_Movement)
                {
                    follow_speed = 100f;
                }
            }

            Vector3 focus_position = Vector3.zero;
            // Averages the winners' positions. For actors it uses the model's transform, which can
            // differ from the root object's.
            foreach (var focus_object in focus_objects)
            {
                GameObject target = focus_object.game_object;
                if (focus_object.focus_actor != null)
                {
                    target = focus_object.focus_actor.get_model().gameObject;
                }
                Vector3 target_position = target.transform.position;
                focus_position += target_position;
            }
            focus_position /= focus_objects.Count;
            focus_position += _trailer_offset;

            Vector3 current_position = m_iso_camera.get_current_position();
            Vector3 delta = focus_position - current_position;
            float distance = delta.magnitude;
            // Speed grows with distance once the distance exceeds 1. Example: with follow_speed 5
            // and distance 4, Max(5, 20) = 20 units per second, so at deltaTime 0.02 the step is
            // 0.4. At distance 0.5 the step falls back to the base 5 per second, which is 0.1.
            float step = Time.deltaTime * Mathf.Max(follow_speed, distance * follow_speed);
            // Clamping to the remaining distance stops the step from overshooting the focus point.
            // At distance 0, normalized gives a zero vector, so the camera stays put.
            step = Mathf.Clamp(step, 0f, distance);
            Vector3 new_position = current_position + step * delta.normalized;
            // Snaps rather than eases, because this method already does its own smoothing. The
            // target already includes _trailer_offset.
            snap_focus_on_position(new_position, false, false);
        }
    }

    public void set_config(Config config)
    {
        // Snaps position, facing and zoom so a new configuration shows at once, then sets the
        // camera offset.
        snap_focus_on_position(Base_Level.GS().get_world_position(config.focal_position), true, false);
        snap_facing(config.facing);
        snap_zoom(config.zoom_factor);
        m_iso_camera.set_offset(config.offset);
    }

    public void set_mode(E_Camera_Mode new_mode)
    {
        // Modes missing from the map are ignored, and the previous mode and easing stay in force.
        if (m_camera_mode_map.ContainsKey(new_mode))
        {
            m_current_mode = m_camera_mode_map[new_mode];
            m_iso_camera.set_easing_parameters(m_current_mode.easing_parameters);
        }
    }

    public void set_spin(bool should_spin)
    {
        // Acts only on a change. Starting issues the first turn immediately. Stopping lets any
        // turn in progress finish.
        if (should_spin != m_is_spinning)
        {
            m_is_spinning = should_spin;
            if (should_spin)
            {
                m_iso_camera.rotate(new Vector3(0f, 90f, 0f));
            }
        }
    }

    public bool is_transitioning(bool translation, bool rotation, bool zoom)
    {
        bool transitioning = false;
        // Any registered dynamic focus object counts as translating, whether or not dynamic focus
        // is allowed. Callers waiting for this to turn false need the objects removed or cleared.
        transitioning |= translation && (m_iso_camera.is_translating() || m_dynamic_focus_map.Count > 0);
        transitioning |= rotation && m_iso_camera.is_rotating();
        transitioning |= zoom && m_iso_camera.is_zooming();
        return transitioning;
    }

    public void set_focus_on_actor(Actor actor, bool rotate_to_nearest_facing = false)
    {
        Vector3 actor_position = actor.get_model().transform.position;
        // Eased move toward the actor model's position, with no ground snapping. With
        // rotate_to_nearest_facing, get_facing reads the current yaw and set_facing eases to that
        // quadrant's centre; for example, yaw 100 gives Right, so the camera turns to 135.
        m_iso_camera.set_target_position(actor_position + _trailer_offset, false);
        if (rotate_to_nearest_facing)
        {
            set_facing(get_facing());
        }
    }

    public void set_focus_on_position(Vector3 position, bool snap_to_ground, bool rotate_to_nearest_facing = false)
    {
        m_iso_camera.set_target_position(position + _trailer_offset, snap_to_ground);
        if (rotate_to_nearest_facing)
        {
            set_facing(get_facing());
        }
    }

    public void snap_focus_on_position(Vector3 position, bool snap_to_ground, bool rotate_to_nearest_facing = false)
    {
        // Instant move without _trailer_offset. Update passes in positions that already include
        // it.
        m_iso_camera.snap_target_position(position, snap_to_ground);
        if (rotate_to_nearest_facing)
        {
            snap_facing(get_facing());
        }
    }

    public Vector3 get_focal_position()
    {
        return m_iso_camera.get_current_position();
    }

    public Actor get_actor_at_screen_position(Vector2 screen_position)
    {
        // Casts through the screen point from camera depth -100 to +100, hitting only layer 10.
        // GetComponentInParent resolves a hit on a child collider to its owning Actor, and returns
        // null when none is found.
        Vector3 ray_start = m_iso_camera.get_unity_camera().ScreenToWorldPoint(new Vector3(screen_position.x, screen_position.y, -100f));
        Vector3 ray_end = m_iso_camera.get_unity_camera().ScreenToWorldPoint(new Vector3(screen_position.x, screen_position.y, 100f));
        Vector3 ray_direction = ray_end - ray_start;
        RaycastHit hit_info;
        if (Physics.Raycast(ray_start, ray_direction, out hit_info, float.PositiveInfinity, 1 << 10))
        {
            Actor actor = hit_info.collider.gameObject.GetComponentInParent<Actor>();
            return actor;
        }
        return null;
    }

    public bool screen_to_world_position(Vector2 screen_position, out Vector3 collision_position)
    {
        Vector3 ray_start = m_iso_camera.get_unity_camera().ScreenToWorldPoint(new Vector3(screen_position.x, screen_position.y, -100f));
        Vector3 ray_end = m_iso_camera.get_unity_camera().ScreenToWorldPoint(new Vector3(screen_position.x, screen_position.y, 100f));
        Vector3 ray_direction = ray_end - ray_start;
        RaycastHit hit_info;
        if (Physics.Raycast(ray_start, ray_direction, out hit_info, float.PositiveInfinity, 1 << 11))
        {
            // Uses the hit collider's transform position, not the exact hit point, so the result
            // is that object's pivot. Only layer 11 is tested.
            collision_position = hit_info.collider.transform.position;
            return true;
        }
        collision_position = Vector3.zero;
        return false;
    }

    public bool is_world_point_obscured(Vector3 world_position)
    {
        // Reports true when any layer-9 collider lies on the ray from the camera toward the point.
        Vector3 ray_start = m_iso_camera.get_unity_camera().transform.position;
        Vector3 ray_end = world_position;
        Vector3 ray_direction = ray_end - ray_start;
        RaycastHit hit_info;
        if (Physics.Raycast(ray_start, ray_direction, out hit_info, float.PositiveInfinity, 1 << 9))
        {
            return true;
        }
        return false;
    }

    public float get_distance_to(Vector3 world_position)
    {
        Vector3 camera_position = m_iso_camera.get_unity_camera().transform.position;
        return (world_position - camera_position).magnitude;
    }

    public void pan(E_Direction dir)
    {
        // Maps screen directions to world axes: Up is +Z and Right is +X. Any other direction
        // value does nothing.
        switch (dir)
        {
            case E_Direction.Up:
                m_iso_camera.pan(new Vector3(0f, 0f, 1f));
                break;
            case E_Direction.Left:
                m_iso_camera.pan(new Vector3(-1f, 0f, 0f));
                break;
            case E_Direction.Down:
                m_iso_camera.pan(new Vector3(0f, 0f, -1f));
                break;
            case E_Direction.Right:
                m_iso_camera.pan(new Vector3(1f, 0f, 0f));
                break;
        }
    }

    public void rotate(E_Direction dir)
    {
        // Ignored while a turn is in progress, so yaw stays on 90° steps. Left adds 90° and Right
        // subtracts 90°.
        if (!m_iso_camera.is_rotating())
        {
            switch (dir)
            {
                case E_Direction.Left:
                    m_iso_camera.rotate(new Vector3(0f, 90f, 0f));
                    break;
                case E_Direction.Right:
                    m_iso_camera.rotate(new Vector3(0f, -90f, 0f));
                    break;
            }
        }
    }

    public void set_facing(E_Direction dir)
    {
        // Pitch is fixed at 30°, and each facing uses the yaw at the centre of its quadrant (45 +
        // 90k). get_facing maps the quadrants back, so set_facing(get_facing()) settles on the
        // nearest centre.
        switch (dir)
        {
            case E_Direction.Up:
                m_iso_camera.set_rotation(new Vector3(30f, 45f, 0f));
                break;
            case E_Direction.Right:
                m_iso_camera.set_rotation(new Vector3(30f, 135f, 0f));
                break;
            case E_Direction.Down:
                m_iso_camera.set_rotation(new Vector3(30f, 225f, 0f));
                break;
            case E_Direction.Left:
                m_iso_camera.set_rotation(new Vector3(30f, 315f, 0f));
                break;
        }
    }

    /// <summary>
    /// Same yaw table as set_facing, but applied instantly.
    /// </summary>
    public void snap_facing(E_Direction dir)
    {
        switch (dir)
        {
            case E_Direction.Up:
                m_iso_camera.snap_rotation(new Vector3(30f, 45f, 0f));
                break;
            case E_Direction.Right:
                m_iso_camera.snap_rotation(new Vector3(30f, 135f, 0f));
                break;
            case E_Direction.Down:
                m_iso_camera.snap_rotation(new Vector3(30f, 225f, 0f));
                break;
            case E_Direction.Left:
                m_iso_camera.snap_rotation(new Vector3(30f, 315f, 0f));
                break;
        }
    }

    public E_Direction get_facing()
    {
        // Quadrants run 0–90 Up, 90–180 Right and 180–270 Down. Every other yaw, including
        // 270–360, falls through to Left.
        Vector3 rotation = m_iso_camera.get_current_rotation();
        if (rotation.y >= 0f && rotation.y < 90f)
        {
            return E_Direction.Up;
        }
        if (rotation.y >= 90f && rotation.y < 180f)
        {
            return E_Direction.Right;
        }
        if (rotation.y >= 180f && rotation.y < 270f)
        {
            return E_Direction.Down;
        }
        return E_Direction.Left;
    }

    public void zoom(float factor)
    {
        // Checks the relative step against the desired zoom minus factor, using strict bounds. For
        // example, with desired 12, min 5 and factor 7, the result 5 is not above 5, so the step
        // is refused. set_zoom, by contrast, accepts the bounds themselves.
        float target_zoom_factor = m_iso_camera.get_current_desired_zoom_factor() - factor;
        if (target_zoom_factor > m_min_zoom_factor && target_zoom_factor < m_max_zoom_factor)
        {
            m_iso_camera.zoom(factor);
        }
    }

    public void set_zoom(float factor)
    {
        // Out-of-range values are silently dropped. The default-zoom methods below skip this
        // check.
        if (factor >= m_min_zoom_factor && factor <= m_max_zoom_factor)
        {
            m_iso_camera.set_zoom(factor);
        }
    }

    public void set_default_zoom()
    {
        m_iso_camera.set_zoom(m_default_zoom_factor);
    }

    public void snap_zoom(float factor)
    {
        if (factor >= m_min_zoom_factor && factor <= m_max_zoom_factor)
        {
            m_iso_camera.snap_zoom(factor);
        }
    }

    public void snap_default_zoom()
    {
        m_iso_camera.snap_zoom(m_default_zoom_factor);
    }

    public void try_screen_drag(Vector2 screen_space_delta)
    {
        // Negated so the view follows the drag, with the camera moving opposite to the pointer.
        // Both screen points convert at the same depth, so their world difference is the pan,
        // which is applied without easing.
        screen_space_delta *= -1f;
        Vector3 origin = m_iso_camera.get_unity_camera().ScreenToWorldPoint(new Vector3(0f, 0f, 0f));
        Vector3 dragged = m_iso_camera.get_unity_camera().ScreenToWorldPoint(new Vector3(screen_space_delta.x, screen_space_delta.y, 0f));
        Vector3 translation = dragged - origin;
        m_iso_camera.immediate_pan(translation);
    }

    public void set_allow_dynamic_focus(bool value)
    {
        m_allow_dynamic_focus = value;
    }

    public void set_dynamic_focus_object(GameObject focus_object, E_Camera_Priority priority)
    {
        set_dynamic_focus_object(focus_object, -1f, priority);
    }

    public void set_dynamic_focus_object(GameObject focus_object, float zoom_factor, E_Camera_Priority priority)
    {
        // An existing entry is updated only when the new priority is equal or higher; lower
        // requests are ignored entirely, including their zoom. New objects are always added.
        if (m_dynamic_focus_map.ContainsKey(focus_object))
        {
            if (m_dynamic_focus_map[focus_object].priority <= priority)
            {
                m_dynamic_focus_map[focus_object].zoom_factor = zoom_factor;
                m_dynamic_focus_map[focus_object].priority = priority;
            }
        }
        else
        {
            m_dynamic_focus_map[focus_object] = new Dynamic_Focus_Object(focus_object, zoom_factor, priority);
        }
    }

    public void remove_dynamic_focus_object(GameObject focus_object)
    {
        // Removing an object that is not registered does nothing.
        m_dynamic_focus_map.Remove(focus_object);
    }

    public void clear_dynamic_focus_objects()
    {
        m_dynamic_focus_map.Clear();
    }
}
