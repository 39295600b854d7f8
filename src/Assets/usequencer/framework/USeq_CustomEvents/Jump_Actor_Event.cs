/*
 * Plays a jump of the affected object's Actor from m_start_position to m_end_position as an event
 * that can be scrubbed along the timeline. FireEvent builds a Jump_Actor_Model_Clip and takes its
 * length in milliseconds as the event Duration in seconds. ProcessEvent turns the elapsed time
 * into a 0–1 fraction and has the clip play the span between the previous fraction and the current
 * one. EndEvent sets the actor's game position to the end, while UndoEvent restores the start on
 * both the model and the actor.
 */
using UnityEngine;
using WellFired;
using N_combat_path;

[USequencerEvent("Hellenica/Actors/Jump Actor")]
[USequencerFriendlyName("Jump Actor")]
[USequencerEventHideDuration]
public class Jump_Actor_Event : USEventBase
{
    [SerializeField] private Game_Position m_start_position;
    [SerializeField] private Game_Position m_end_position;
    [SerializeField] private float m_horizontal_speed;
    [SerializeField] private float m_height_ratio;
    
    private Jump_Actor_Model_Clip m_jump_actor_model_clip;
    /// <summary>
    /// The last fraction sent to the clip, kept between 0 and 1 while a clip exists, and reset to 0
    /// on each fire.
    /// </summary>
    private float m_current_playback_time;

    public Jump_Actor_Event()
    {
        this.FireOnSkip = true;
    }

    public override void FireEvent()
    {
        Actor v_actor = this.AffectedObject.GetComponent<Actor>();
        if(v_actor != null)
        {
            m_jump_actor_model_clip = new Jump_Actor_Model_Clip(v_actor, m_start_position, m_end_position, Jump_Actor_Model_Clip.E_Jump_Type.EJT_Normal, m_horizontal_speed, m_height_ratio);
            this.Duration = m_jump_actor_model_clip.get_duration() / 1000.0f;
        }
        m_current_playback_time = 0.0f;
    }

    public override void ProcessEvent(float time_since_fire_event)
    {
        float v_normalized_playback_time = time_since_fire_event;
        if(m_jump_actor_model_clip != null)
        {
            float v_duration = m_jump_actor_model_clip.get_duration() / 1000.0f;
            // For example, a 1500 ms clip lasts 1.5 s, so at 0.75 s elapsed the fraction is 0.5,
            // and any time past 1.5 s clamps to 1.
            v_normalized_playback_time = Mathf.Clamp(time_since_fire_event / v_duration, 0.0f, 1.0f);

            float v_start_time = 0.0f;
            float v_end_time = 0.0f;
            // The span is ordered low to high, so moving from 0.6 back to 0.4 processes 0.4 to
            // 0.6.
            if(v_normalized_playback_time < m_current_playback_time)
            {
                v_start_time = v_normalized_playback_time;
                v_end_time = m_current_playback_time;
            }
            else
            {
                v_start_time = m_current_playback_time;
                v_end_time = v_normalized_playback_time;
            }

            m_jump_actor_model_clip.process(v_start_time, v_end_time);
        }
        // This is stored even when no clip exists, in which case it holds raw seconds rather than
        // a fraction.
        m_current_playback_time = v_normalized_playback_time;
    }

    public override void EndEvent()
    {
        Actor v_actor = this.AffectedObject.GetComponent<Actor>();
        if(v_actor != null)
        {
            v_actor.set_position(m_end_position);
        }
    }

    public override void StopEvent()
    {
        UndoEvent();
    }
   
    public override void UndoEvent()
    {
        Actor v_actor = this.AffectedObject.GetComponent<Actor>();
        if(v_actor != null)
        {
            Actor_Model v_model = v_actor.get_model();
            if(v_model != null)
            {
                // Both the visible model, moved to the world position of the start cell, and the
                // actor's game position are reset to the start.
                v_model.set_position(Base_Level.GS().get_world_position(m_start_position));
            }
            v_actor.set_position(m_start_position);
        }

        // With the clip dropped, later ProcessEvent calls do nothing until FireEvent builds a new
        // one.
        m_jump_actor_model_clip = null;
    }
}
