/*
 * Plays back a combat timeline in milliseconds and paces it with a list of direction hints, each
 * of which reframes the combat camera. initialize sets the clock to zero, stores the timeline and
 * hints, and applies the first hint. process is then called every frame. Applying a hint pauses
 * playback and sets up the camera. process resumes only after the camera finishes the transitions
 * that hint asked it to wait on. It then advances the clock by frame time but never past the
 * current hint's end_time, so each hint's span is fully played before the next hint is applied.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using N_application;

namespace N_combat_path
{
  /// <summary>
  /// One camera-direction span of the timeline: its kind, the actors involved and its window in
  /// milliseconds; Combat_Director moves to the next hint once its clock reaches end_time.
  /// </summary>
  public struct Direction_Hint
  {
    public enum E_Type
    {
      ET_Movement = 0,
      ET_Ability,
      ET_Environment,
      ET_Turn_Intro,
      ET_End_Turn_Gadgets,
      ET_End_Turn_Buffs,
    };

    public E_Type type;
    public List<Actor> actors;
    public int start_time;
    public int end_time;

    public Direction_Hint(E_Type type, List<Actor> actors, int start_time, int end_time)
    {
      this.type = type;
      this.actors = actors;
      this.start_time = start_time;
      this.end_time = end_time;
    }

    public override string ToString()
    {
      string retVal = String.Empty;
      retVal += type + " ";
      retVal += start_time + " ";
      retVal += end_time;
      return(retVal);
    }
  };

  public class Combat_Director
  {
    public enum State
    {
      Stopped = 0,
      Playing,
      Paused
    };
    /// <summary>
    /// Paused while the camera settles after a hint is applied, Playing while the clock advances.
    /// </summary>
    private State m_state;

    /// <summary>
    /// Playback clock in milliseconds; after each step it is set one past the last processed time,
    /// so consecutive timeline.process calls cover ranges that do not overlap.
    /// </summary>
    private int m_current_playback_time;
    /// <summary>
    /// Near zoom is used by ability and end-turn hints, far zoom by movement and environment hints.
    /// </summary>
    private static float C_NEAR_ZOOM = 4.5f;
    private static float C_FAR_ZOOM = 7.5f;

    private Timeline m_current_timeline;
    private List<Direction_Hint> m_direction_hints;
    private int m_current_hint_index;

    /// <summary>
    /// Which camera transitions must finish before a paused director resumes;
    /// process_direction_hint sets them per hint type and process reads them.
    /// </summary>
    private bool wait_on_translation;
    private bool wait_on_rotation;
    private bool wait_on_zoom;

    //
    // Mutators
    //
    public bool is_playback_in_progress()
    {
      // Because the clock is left one past the last processed time, this turns false after the
      // final step: with duration 5000, the last step clamps to 5000 and the clock becomes 5001.
      return(m_current_timeline != null && m_current_playback_time < m_current_timeline.get_duration());
    }

    public void initialize(Timeline execution_timeline, List<Direction_Hint> direction_hints)
    {
      // Starting Paused makes the first process call wait for the camera to settle on hint 0; the
      // hint list must be non-null because Count is read here and in process.
      m_current_playback_time = 0;

      m_state = State.Paused;
      m_current_timeline = execution_timeline;
      m_direction_hints = direction_hints;

      m_current_hint_index = 0;
      if(m_direction_hints.Count > 0) {
        process_direction_hint(0);
      }
    }

    public void process()
    {
      //
      // Get the direction hint.  If appropriate, increment current direction hint index.
      //
      bool hint_advanced = false;
      // When the clock reaches the current hint's end_time, the next hint is applied and pauses
      // playback. Past the last hint the index equals Count and no further hints are applied.
      if(m_current_hint_index < m_direction_hints.Count) {
        if(m_current_playback_time >= m_direction_hints[m_current_hint_index].end_time) {
          m_current_hint_index++;
          if(m_current_hint_index < m_direction_hints.Count) {
            process_direction_hint(m_current_hint_index);
          }
          hint_advanced = true;
        }
      }

      // hint_advanced keeps the frame that applied a new hint from resuming before the camera has
      // started the transition that hint asked for.
      if(hint_advanced == false && m_state == State.Paused) {
        Combat_Camera combat_camera = Combat_Path.GS().get_combat_camera();
        if(combat_camera.is_transitioning(wait_on_translation, wait_on_rotation, wait_on_zoom) == false) {
          m_state = State.Playing;
        }
      }
      
      if(m_state == State.Playing) {
        //
        // Adjust the combat clock to match the client clock.
        //
        int adjusted_playback_time = m_current_playback_time + (int)(1000.0f * Time.deltaTime * Combat_Path.GS().DEBUG_combat_playback_speed_modifier);
        if(m_current_hint_index < m_direction_hints.Count) {
          // Stopping exactly at the hint's end leaves the clock at end_time + 1, so the next
          // process call sees it has passed end_time and advances the hint.
          adjusted_playback_time = Mathf.Min(adjusted_playback_time, m_direction_hints[m_current_hint_index].end_time);
        }

        int timeline_duration = m_current_timeline.get_duration();

        adjusted_playback_time = Mathf.Clamp(adjusted_playback_time, 0, timeline_duration);

        if(m_current_playback_time != adjusted_playback_time) {
          // Process timeline.
          m_current_timeline.process(m_current_playback_time, adjusted_playback_time);

          // Increment current_time pointer.
          m_current_playback_time = adjusted_playback_time + 1;
        }
      }
    }

    //
    // Helpers
    //
    private void process_direction_hint(int index)
    {
      m_state = State.Paused;

      Combat_Camera combat_camera = Combat_Path.GS().get_combat_camera();
      combat_camera.clear_dynamic_focus_objects();
      combat_camera.set_allow_dynamic_focus(false);
      combat_camera.set_spin(false);

      // ET_Turn_Intro has no branch below, so such a hint only pauses playback, clears focus and
      // spin, and keeps the wait flags left by the previous hint.
      Direction_Hint hint = m_direction_hints[index];
      // Movement waits on translation and zoom but not rotation, with dynamic focus on at far
      // zoom.
      if(hint.type == Direction_Hint.E_Type.ET_Movement) {
        combat_camera.set_mode(Combat_Camera.E_Camera_Mode.ECM_Execution_Move_Phase);
        combat_camera.set_zoom(C_FAR_ZOOM);
        combat_camera.set_allow_dynamic_focus(true);

        wait_on_translation = true;
        wait_on_rotation = false;
        wait_on_zoom = true;
      }
      else if(hint.type == Direction_Hint.E_Type.ET_Ability) {
        combat_camera.set_mode(Combat_Camera.E_Camera_Mode.ECM_Execution_Ability_Phase);
        combat_camera.set_zoom(C_NEAR_ZOOM);
        // Focuses on the first actor's model, so an ability hint needs at least one actor in
        // hint.actors.
        combat_camera.set_focus_on_position(hint.actors[0].get_model().get_position(), true, true);
        combat_camera.set_allow_dynamic_focus(true);

        wait_on_translation = true;
        wait_on_rotation = true;
        wait_on_zoom = true;
      }
      else if(hint.type == Direction_Hint.E_Type.ET_Environment) {
        combat_camera.set_mode(Combat_Camera.E_Camera_Mode.ECM_Execution_Environment_Phase);
        combat_camera.set_zoom(C_FAR_ZOOM);
        combat_camera.set_allow_dynamic_focus(true);

        wait_on_translation = true;
        wait_on_rotation = true;
        wait_on_zoom = true;
      }
      else if(hint.type == Direction_Hint.E_Type.ET_End_Turn_Gadgets) {
        combat_camera.set_mode(Combat_Camera.E_Camera_Mode.ECM_Execution_End_Turn_Gadgets);
        combat_camera.set_zoom(C_NEAR_ZOOM);
        combat_camera.set_allow_dynamic_focus(true);

        wait_on_translation = true;
        wait_on_rotation = true;
        wait_on_zoom = true;
      }
      else if(hint.type == Direction_Hint.E_Type.ET_End_Turn_Buffs) {
        combat_camera.set_mode(Combat_Camera.E_Camera_Mode.ECM_Execution_End_Turn_Gadgets);
        combat_camera.set_zoom(C_NEAR_ZOOM);
        combat_camera.set_allow_dynamic_focus(true);

        wait_on_translation = true;
        wait_on_rotation = true;
        wait_on_zoom = true;
      }
    }
  };
};
