/*
 * When fired in play mode, plays m_cinematic_music_clip through the sound manager, as an ambient
 * clip when m_looping is set and otherwise as a UI sound effect; the event does no work per frame.
 */
using UnityEngine;
using WellFired;

namespace N_game
{
	[USequencerEvent("Hellenica/Music/Play audio clip")]
	[USequencerFriendlyName("Play audio clip")]
	[USequencerEventHideDuration]
	public class Play_Audio_Clip : USEventBase
	{
		[SerializeField] private bool m_looping;
		[SerializeField] private AudioClip m_cinematic_music_clip;

		public override void FireEvent()
		{       	
			if(Application.isPlaying)
			{
				if(m_looping)
				{
					Sound_Manager.GS().play_ambient_clip(m_cinematic_music_clip);
				}
				else
				{
					Sound_Manager.GS().play_UI_SFX_clip(m_cinematic_music_clip);
				}
			}
		}

		public override void ProcessEvent(float time_since_fire_event)
		{

		}
	}
}
