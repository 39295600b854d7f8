/*
 * When the event fires in play mode, tells the sound manager to fade the music to m_volume over
 * m_fade_time; the event does no further work while the timeline plays on.
 */
using UnityEngine;
using WellFired;

namespace N_game
{
	[USequencerEvent("Hellenica/Music/Fade music")]
	[USequencerFriendlyName("Fade music")]
	[USequencerEventHideDuration]
	public class Fade_Music_Event : USEventBase
	{
		[SerializeField] private float m_volume;
		[SerializeField] private float m_fade_time;

		public override void FireEvent()
		{       	
			if(Application.isPlaying)
			{
				Sound_Manager.GS().set_fade_music(m_fade_time, m_volume);
			}
		}

		public override void ProcessEvent(float time_since_fire_event)
		{

		}
	}
}
