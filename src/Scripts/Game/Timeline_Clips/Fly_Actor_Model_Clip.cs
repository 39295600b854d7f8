/*
 * Moves an actor's model along a three-leg flight: straight up from the source to a cruise height,
 * level across at that height, then straight down onto the destination. The constructor sets the
 * cruise height two units above the highest ground on the line between the tiles, and converts
 * each leg's length into milliseconds at the given speed. process maps the clip's normalized time
 * onto the matching leg. on_enter and on_exit switch between run and idle animations and add and
 * remove the actor from camera focus.
 */
using System.Collections.Generic;
using UnityEngine;

using N_application;
using N_extensions;

namespace N_combat_path
{
  public class Fly_Actor_Model_Clip : Timeline_Clip
  {
    private Actor m_actor;

    private Vector3 m_source_position;
    private Vector3 m_destination_position;
    private Vector3 m_highest_world_position;

    private int m_ascent_time;
    private int m_travel_time;
    private int m_descent_time;

    public Fly_Actor_Model_Clip(Actor actor, Game_Position source, Game_Position destination, float speed)
    {
      m_actor = actor;
      
      m_source_position = Base_Level.GS().get_world_position(source);
      m_destination_position = Base_Level.GS().get_world_position(destination);

      Game_Position look_position = Game_Position.INVALID;
      // Keeps the highest ground position found in any column along the discrete line from source
      // to destination.
      List<XZ_Position> discrete_line_positions = Base_Level.GS().get_discrete_line_positions(source, destination);
      foreach(XZ_Position _position in discrete_line_positions) {
        Game_Position highest_position = Base_Level.GS().get_highest_game_position(_position);
        if(highest_position.y > look_position.y) {
          look_position = highest_position;
        }
      }
      // Only the y of this position is used later; its x and z come from whichever column was
      // highest.
      look_position.y += 2;
      m_highest_world_position = Base_Level.GS().get_world_position(look_position);

      // Each leg's time is 1000 × length / speed. A 3-unit climb at speed 6 takes 500 ms. The
      // level leg's time uses the full distance between the endpoints, including any height
      // difference.
      m_ascent_time = (int)(1000.0f * (m_highest_world_position.y - m_source_position.y) / speed);
      m_travel_time = (int)(1000.0f * (m_destination_position - m_source_position).magnitude / speed);
      m_descent_time = (int)(1000.0f * (m_highest_world_position.y - m_destination_position.y) / speed);
    }

    public override E_Type get_type()
    {
      return(E_Type.Duration);
    }

    public override int get_duration()
    {
      return(m_ascent_time + m_travel_time + m_descent_time);
    }

    public override void on_enter()
    {
      if(m_actor.get_model().has_movement_animations() == true) {
        m_actor.get_model().queue_animation(Actor_Model.E_Animation_Type.EAT_run);
      }

      Combat_Camera combat_camera = Combat_Path.GS().get_combat_camera();
      combat_camera.set_dynamic_focus_object(m_actor.gameObject, Combat_Camera.E_Camera_Priority.ECP_Actor_Voluntary_Movement);
    }

    public override void on_exit()
    {
      if(m_actor.get_model().has_movement_animations() == true) {
        m_actor.get_model().queue_animation(Actor_Model.E_Animation_Type.EAT_idle);
      }
      Combat_Path.GS().get_combat_camera().remove_dynamic_focus_object(m_actor.gameObject);
    }

    public override void process(float t_start, float t_end)
    {
      Vector3 world_position = m_source_position;
      // Leg boundaries are expressed as fractions of the total duration. Legs of 500, 1000 and 500
      // ms give boundaries of 0.25 and 0.75, and t_end 0.5 falls halfway through the level leg:
      // (0.5 − 0.25) / 0.5.
      float ascent_threshold = (float)(m_ascent_time) / (1.0f * get_duration());
      float travel_threshold = ascent_threshold + (float)(m_travel_time) / (1.0f * get_duration());
      if(t_end < ascent_threshold) {
        world_position = Vector3.Lerp(m_source_position, new Vector3(m_source_position.x, m_highest_world_position.y, m_source_position.z), t_end / ascent_threshold);
      }
      else if(t_end < travel_threshold) {
        world_position = Vector3.Lerp(new Vector3(m_source_position.x, m_highest_world_position.y, m_source_position.z), new Vector3(m_destination_position.x, m_highest_world_position.y, m_destination_position.z), (t_end - ascent_threshold) / ((float)(m_travel_time) / ((float)(1.0f * get_duration()))));
      }
      else {
        // Final leg: drops from the cruise height above the destination down to the destination
        // itself.
        world_position = Vector3.Lerp(new Vector3(m_destination_position.x, m_highest_world_position.y, m_destination_position.z), m_destination_position, (t_end - travel_threshold) / ((float)(m_descent_time) / ((float)(1.0f * get_duration()))));
      }

      // The position is recomputed from t_end alone on every call, so skipped or uneven steps do
      // not accumulate error.
      m_actor.get_model().set_position(world_position);
    }

    public override string ToString()
    {
      return("Fly Actor Model Clip for " + m_actor.get_name());
    }
  };
};
