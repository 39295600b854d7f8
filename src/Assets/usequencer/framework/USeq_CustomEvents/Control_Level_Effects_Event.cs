/*
 * Drives scene light intensity and a replacement color for others through Effects_Controller over
 * sequencer time. FireEvent prepares playback and sets Duration to the latest keyframe time of the
 * enabled curves. ProcessEvent evaluates each enabled curve at the elapsed time, and StopEvent and
 * UndoEvent push a zero factor for each enabled effect. Controller calls are skipped whenever GS()
 * returns null.
 */
using UnityEngine;
using WellFired;
using N_combat_path;

[USequencerEvent("Hellenica/Effects/Control effects")]
[USequencerEventHideDuration]
[USequencerFriendlyName("Control Level Effects")]
public class Control_Level_Effects_Event : USEventBase
{
	[SerializeField] private bool m_control_light_intensity;
	/// <summary>
	/// With only this curve enabled, the last key at 2.0 makes Duration 2.
	/// </summary>
	[SerializeField] private AnimationCurve m_light_intensity = new AnimationCurve(new Keyframe[] { new Keyframe(0.0f, 1.0f), new Keyframe(1.0f, 0.0f), new Keyframe(2.0f, 1.0f) });
	[SerializeField] private float m_target_light_intensity;
	[SerializeField] private bool m_control_other_replace_color;
	[SerializeField] private AnimationCurve m_other_replace_factor = new AnimationCurve(new Keyframe[] { new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 1.0f) });
	[SerializeField] private Color m_other_replace_color;

	public override void FireEvent()
	{
		if(Effects_Controller.GS() != null)
		{
			Effects_Controller.GS().prepare_effects_playback(null, null);
		}

		// Starts at zero, so with both flags off Duration stays 0, and negative key times never
		// count.
		float duration = 0.0f;
		if(m_control_light_intensity)
		{
			foreach(Keyframe v_vert in m_light_intensity.keys)
			{
				if(v_vert.time > duration)
				{
					duration = v_vert.time;
				}
			}
		}

		if(m_control_other_replace_color)
		{
			foreach(Keyframe v_vert in m_other_replace_factor.keys)
			{
				if(v_vert.time > duration)
				{
					duration = v_vert.time;
				}
			}
		}

		this.Duration = duration;
	}
	

	public override void ProcessEvent(float time_since_fire_event)
	{
		if(Effects_Controller.GS() != null)
		{
			if(m_control_light_intensity)
			{
				// With the default curve, time 1.0 evaluates to 0 and time 2.0 to 1.
				Effects_Controller.GS().set_normalized_scene_light_intensity(m_light_intensity.Evaluate(time_since_fire_event), m_target_light_intensity);
			}
			if(m_control_other_replace_color)
			{
				Effects_Controller.GS().set_others_replacement_color(m_other_replace_factor.Evaluate(time_since_fire_event), m_other_replace_color);
			}
		}
	}

	public override void StopEvent()
	{
		UndoEvent();
	}
	
	public override void UndoEvent()
	{
		// Only the factor is reset to zero; the target intensity and color are passed unchanged.
		if(Effects_Controller.GS() != null)
		{
			if(m_control_light_intensity)
			{
				Effects_Controller.GS().set_normalized_scene_light_intensity(0.0f, m_target_light_intensity);
			}
			if(m_control_other_replace_color)
			{
				Effects_Controller.GS().set_others_replacement_color(0.0f, m_other_replace_color);
			}
		}
	}
}
