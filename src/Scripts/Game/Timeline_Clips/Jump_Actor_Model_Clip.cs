/*
 * Moves an actor's model between two tiles along a ballistic arc. The constructor turns the
 * straight-line distance and the speed into a travel time, then asks MathEx for the initial
 * vertical speed and acceleration that fit the height ratio over that time. process interpolates
 * the straight line at normalized time t_end and adds the projectile's vertical offset at the
 * matching elapsed seconds. A jump onto the same tile becomes a fixed 750 ms hop whose arc is
 * sized as though it covered two units. Bounce jumps play a push reaction on entry. On exit the
 * model returns to idle unless it is already idle or in a hit reaction.
 */
using UnityEngine;

using N_application;
using N_extensions;

namespace N_combat_path
{
  public class Jump_Actor_Model_Clip : Timeline_Clip
  {
    // Types
    public enum E_Jump_Type
    {
      EJT_Normal,
      EJT_Bounce
    };
    
    // Statics
    private const float C_MIN_TRAVEL_DISTANCE = 2.5f;

    // Instance Data
    private E_Jump_Type m_jump_type;

    private Actor m_actor;
    private Transform m_cached_model_transform;

    private Vector3 m_start_world_position;
    private Vector3 m_end_world_position;
    private float m_travel_distance;
    private float m_horizontal_speed;

    private int m_travel_time;
    private float m_travel_time_seconds;

    private float m_initial_vertical_speed;
    private float m_vertical_acceleration;

    public Jump_Actor_Model_Clip(Actor source_actor, Game_Position source, Game_Position destination, E_Jump_Type type, float horizontal_speed, float height_ratio)
    {
      m_actor = source_actor;

      m_start_world_position = Base_Level.GS().get_world_position(source);
      m_end_world_position = Base_Level.GS().get_world_position(destination);

      m_jump_type = type;

      m_horizontal_speed = horizontal_speed;
      m_travel_distance = Vector3.Distance(m_start_world_position, m_end_world_position);

      //
      // Special case for zero distance jumps (i.e.- short hop)
      //
      if(source == destination) {
        // Same-tile hop: distance is zero, so the time is fixed instead of computed, and 2.0
        // stands in for the distance when the arc is sized.
        m_travel_time = 750;
        m_travel_time_seconds = m_travel_time / 1000.0f;

        m_initial_vertical_speed = MathEx.get_projectile_initial_vertical_speed(height_ratio, 2.0f, m_travel_time_seconds);
        m_vertical_acceleration = MathEx.get_projectile_vertical_acceleration(height_ratio, 2.0f, m_travel_time_seconds);
      }
      else {
        // Jumps shorter than C_MIN_TRAVEL_DISTANCE halve the speed and so double the time: 2 units
        // at speed 8 take 500 ms instead of 250. The halving must come before get_travel_time
        // reads the speed.
        if(m_travel_distance < C_MIN_TRAVEL_DISTANCE) {
          m_horizontal_speed /= 2.0f;
        }

        m_travel_time = get_travel_time();
        m_travel_time_seconds = m_travel_time / 1000.0f;

        m_initial_vertical_speed = MathEx.get_projectile_initial_vertical_speed(height_ratio, m_travel_distance, m_travel_time_seconds);
        m_vertical_acceleration = MathEx.get_projectile_vertical_acceleration(height_ratio, m_travel_distance, m_travel_time_seconds);
      }
    }

    /// <summary>
    /// Offsets move only the interpolation endpoints; the travel time and arc computed in the
    /// constructor stay the same.
    /// </summary>
    public void set_source_height_offset(float offset)
    {
      m_start_world_position.y += offset;
    }

    public void set_destination_height_offset(float offset)
    {
      m_end_world_position.y += offset;
    }

    public override E_Type get_type()
    {
      return(E_Type.Duration);
    }

    public override int get_duration()
    {
      return(m_travel_time);
    }

    public override void on_enter()
    {
      if(m_actor.get_model().has_movement_animations() == true && m_jump_type == E_Jump_Type.EJT_Bounce) {
        m_actor.get_model().queue_animation(Actor_Model.E_Animation_Type.EAT_push_reaction);
      }
    }

    public override void on_exit()
    {
      if(m_actor.get_model().has_movement_animations() == true 
      && m_actor.get_model().is_animation_active(Actor_Model.E_Animation_Type.EAT_idle) == false
      && m_actor.get_model().is_animation_active(Actor_Model.E_Animation_Type.EAT_hit_reaction) == false) {
        m_actor.get_model().queue_animation(Actor_Model.E_Animation_Type.EAT_idle);
      }
    }

    public override void process(float t_start, float t_end)
    { 
      // The straight line carries both horizontal movement and any change in base height; the arc
      // is added on top of it.
      Vector3 target_world_position = Vector3.Lerp(m_start_world_position, m_end_world_position, t_end);
      float relative_travel_time = t_end * m_travel_time_seconds;

      // Calculate vertical offset
      float vertical_position_offset = MathEx.get_projectile_vertical_offset(relative_travel_time, m_initial_vertical_speed, m_vertical_acceleration);
      target_world_position.y += vertical_position_offset;

      // Set local position
      m_actor.get_model().transform.localPosition = target_world_position;

      // Update Camera
      if(Application.isPlaying == true) {
        // Camera focus is only touched while playing, and the actor is re-registered on every
        // step.
        Combat_Path.GS().get_combat_camera().set_dynamic_focus_object(
          m_actor.gameObject, 
          Combat_Camera.E_Camera_Priority.ECP_Actor_Voluntary_Movement);
      }
    }

    // Queries
    private int get_travel_time()
    {
      // Milliseconds from distance over speed, truncated: 5 units at 10 per second give 500.
      return((int)(1000.0f * m_travel_distance / m_horizontal_speed));
    }

    public override string ToString()
    {
      return("Jump Actor Model Clip for " + m_actor.get_name());
    }
  };
};
