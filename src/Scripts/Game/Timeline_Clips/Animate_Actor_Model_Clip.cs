/*
 * A timeline clip that plays one animation on an actor's model, either with root motion or steered
 * toward a target tile. Its length is the animation's length in milliseconds, fixed when the clip
 * is built, unless ignore_duration makes it report zero.
 */
using UnityEngine;

using N_application;

namespace N_combat_path
{
  public class Animate_Actor_Model_Clip : Timeline_Clip
  {
    private Actor m_source_actor;
    private Game_Position m_target_position;
    private Actor_Model.E_Animation_Type m_animation_type;
    private bool m_ignore_duration;
    private Actor_Model.E_Animation_Event m_animation_event;

    private int m_playback_duration;

    public Animate_Actor_Model_Clip(Actor source_actor, 
                                    Game_Position target_position, 
                                    Actor_Model.E_Animation_Type animation_type, 
                                    bool ignore_duration,
                                    Actor_Model.E_Animation_Event animation_event)
    {
      m_source_actor = source_actor;
      m_target_position = target_position;
      m_animation_type = animation_type;
      m_ignore_duration = ignore_duration;
      m_animation_event = animation_event;

      // Seconds become whole milliseconds once, at construction (1.25 s gives 1250), so the actor
      // must already have a model here.
      m_playback_duration = (int)(1000.0f * m_source_actor.get_model().get_animation_duration(m_animation_type, m_animation_event));
    }

    public Actor get_actor()
    {
      return(m_source_actor);
    }

    public override E_Type get_type()
    {
      return(E_Type.Duration);
    }

    public override int get_duration()
    {
      // A zero duration lets the clip take no timeline time while its queued animation keeps
      // playing.
      if(m_ignore_duration == true) {
        return(0);
      }
      return(m_playback_duration);
    }

    public override void on_enter()
    {
      // With a valid target, root motion is turned off and the model is moved from the actor's
      // current tile to the target; otherwise the animation's own root motion moves it.
      if(m_target_position != Game_Position.INVALID) {
        m_source_actor.get_model().set_root_motion_enabled(false);
        m_source_actor.get_model().set_animation_target(m_source_actor.get_position(), m_target_position);
      }
      else {
        m_source_actor.get_model().set_root_motion_enabled(true);
      }
      m_source_actor.get_model().queue_animation(m_animation_type);
    }
    
    /// <summary>
    /// All work happens in on_enter; nothing changes per step.
    /// </summary>
    public override void process(float t_start, float t_end)
    {}

    public override string ToString()
    {
      return("Animate Actor Model Clip (" + m_source_actor.get_name() + ")");
    }
  };
};
