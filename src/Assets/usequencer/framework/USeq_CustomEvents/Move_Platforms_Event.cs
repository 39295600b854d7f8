/*
 * Replays the platform controller's platform movements on the sequence timeline, optionally
 * stretched to a chosen length. FireEvent gets a Timeline of clips from Platform_Controller,
 * derives the event Duration from it and applies a time scale to each platform clip. Whenever the
 * time changes, ProcessEvent walks every clip, firing instantaneous clips whose start is crossed
 * and giving duration clips a normalized sub-range. EndEvent and UndoEvent invalidate the
 * pathfinding data, and UndoEvent first undoes the platform clips in reverse order.
 * m_current_playback_time carries the previous time from one ProcessEvent call to the next.
 */
using UnityEngine;
using System.Collections.Generic;
using WellFired;
using N_application;
using N_combat_path;

[USequencerEvent("Hellenica/Platforms/Move Platforms")]
[USequencerFriendlyName("Move Platforms")]
public class Move_Platforms_Event : USEventBase
{
    /// <summary>
    /// The length in seconds to stretch the timeline to; any value of zero or less keeps the
    /// timeline's own length.
    /// </summary>
    [SerializeField] private float m_desired_duration = -1.0f;
    
    private float m_current_playback_time;
    private Timeline m_timeline;
    /// <summary>
    /// The ratio of the desired duration to the natural duration, where 1 means unscaled.
    /// </summary>
    private float m_time_scale = 1.0f;

    public Move_Platforms_Event()
    {
        this.FireOnSkip = true;
    }

    public override void FireEvent()
    {
        Actor_Position_Sequence v_actor_position_sequence = new Actor_Position_Sequence();
        Timeline_Dependency_List v_timeline_dependencies = new Timeline_Dependency_List();
        m_timeline = Platform_Controller.GS().get_effect_timeline(ref v_actor_position_sequence, ref v_timeline_dependencies);

        // For example, a timeline of 3001 ms gives 3.0 seconds.
        float v_event_duration = (m_timeline.get_duration() - 1) / 1000.0f;

        m_time_scale = 1.0f;
        if(m_desired_duration > 0.0f)
        {
            // For example, a natural 3 s with m_desired_duration of 6 gives a scale of 2 and a
            // Duration of 6.
            m_time_scale = m_desired_duration / v_event_duration;
            v_event_duration = m_desired_duration;
        }

        // Only Move_Platform_Clip and Move_Platform_Multi_Clip receive the scale; other clip types
        // keep their own timing.
        foreach(Timeline.Clip_Wrapper v_clip_wrapper in m_timeline.get_clips())
        {
            Timeline_Clip v_clip = v_clip_wrapper.get_clip();
            if(v_clip is Move_Platform_Clip)
            {
                (v_clip as Move_Platform_Clip).apply_cinematic_time_scale(m_time_scale);
            }
            else if(v_clip is Move_Platform_Multi_Clip)
            {
                (v_clip as Move_Platform_Multi_Clip).apply_cinematic_time_scale(m_time_scale);
            }
        }

        this.Duration = v_event_duration;
        m_current_playback_time = 0.0f;
    }

    public override void ProcessEvent(float time_since_fire_event)
    {
        // All clip work is skipped when the time has not changed, so repeated calls at the same
        // time do not process clips again.
        if(m_timeline != null && Mathf.Abs(m_current_playback_time - time_since_fire_event) > Mathf.Epsilon)
        {
            float v_current_time = m_current_playback_time;
            float v_next_time = time_since_fire_event;

            foreach(Timeline.Clip_Wrapper v_clip_wrapper in m_timeline.get_clips())
            {
                Timeline_Clip v_clip = v_clip_wrapper.get_clip();

                float v_clip_start_time = v_clip_wrapper.get_start_time() / 1000.0f;
                float v_clip_end_time = v_clip_wrapper.get_end_time() / 1000.0f;

                if(v_clip.get_type() == Timeline_Clip.E_Type.Instantaneous)
                {
                    // An instantaneous clip fires, processed from 0 to 1, when this step starts at
                    // or before the clip's start and ends at or after it.
                    if(v_current_time <= v_clip_start_time && v_next_time >= v_clip_start_time)
                    {
                        if(v_current_time <= v_next_time)
                        {
                            v_clip.process(0.0f, 1.0f);
                        }
                        else
                        {
                            v_clip.process(1.0f, 0.0f);
                        }
                    }
                }
                else if(v_clip.get_type() == Timeline_Clip.E_Type.Duration && Timeline.range_intersects(v_current_time, v_next_time, v_clip_start_time, v_clip_end_time))
                {
                    // For example, a clip that starts at 1 s and lasts 2 s, with the step going
                    // from 1.5 to 2.5 s, is processed from 0.25 to 0.75.
                    float v_clip_real_duration = v_clip.get_duration() / 1000.0f;
                    float v_normalized_start_time = Mathf.Clamp((v_current_time - v_clip_start_time) / v_clip_real_duration, 0.0f, 1.0f);
                    float v_normalized_end_time = Mathf.Clamp((v_next_time - v_clip_start_time) / v_clip_real_duration, 0.0f, 1.0f);

                    // on_enter runs only when the step begins at or before the clip start, and
                    // on_exit only when the step reaches or passes the clip end, so a step that
                    // starts inside a clip skips on_enter.
                    if(v_current_time <= v_clip_start_time)
                    {
                        v_clip.on_enter();
                    }

                    v_clip.process(v_normalized_start_time, v_normalized_end_time);

                    if(v_next_time >= v_clip_end_time)
                    {
                        v_clip.on_exit();
                    }
                }
            }
        }

        // The time is recorded even when no clip was processed, so the next call steps on from
        // here.
        m_current_playback_time = time_since_fire_event;
    }

    public override void EndEvent()
    {
        // The platforms have moved, so the cached pathfinding data is invalidated.
        Pathfind.GS().invalidate_pathfinding_data();
    }

    public override void StopEvent()
    {
        UndoEvent();
    }
   
    public override void UndoEvent()
    {
        if(m_timeline != null)
        {
            List<Timeline.Clip_Wrapper> v_clips = m_timeline.get_clips();
            // Clips are undone from last to first, so later moves are reversed before earlier
            // ones.
            for(int v_i = v_clips.Count - 1; v_i >= 0; --v_i)
            {
                Timeline_Clip v_clip = v_clips[v_i].get_clip();
                if(v_clip is Move_Platform_Clip)
                {
                    (v_clip as Move_Platform_Clip).on_undo();
                }
                else if(v_clip is Move_Platform_Multi_Clip)
                {
                    (v_clip as Move_Platform_Multi_Clip).on_undo();
                }
            }
            Pathfind.GS().invalidate_pathfinding_data();
        }
    }
}
