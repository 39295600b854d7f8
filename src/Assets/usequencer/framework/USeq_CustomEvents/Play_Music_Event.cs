/*
 * When fired in play mode, picks one music action in order of priority. It plays the combat music
 * outro if m_play_end_cp_music is set, otherwise the default combat music if m_play_cp_music is
 * set, otherwise m_cinematic_music_clip.
 */
using UnityEngine;
using WellFired;


namespace N_game
{
	[USequencerEvent("Hellenica/Music/Play music")]
	[USequencerEventHideDuration]
	[USequencerFriendlyName("Play music")]
	public class Play_Music_Event : USEventBase
	{
		[SerializeField] private bool m_play_end_cp_music;
		[SerializeField] private bool m_play_cp_music;
		[SerializeField] private AudioClip m_cinematic_music_clip;

		public override void FireEvent()
		{       	
			if(Application.isPlaying)
			{
				if(m_play_end_cp_music)
				{
					Sound_Manager.GS().play_combat_music_outro_clip();
				}
				else if(m_play_cp_music)
				{
					Sound_Manager.GS().play_default_combat_music();
				}
				else
				{
					Sound_Manager.GS().play_music_clip(m_cinematic_music_clip);
				}
			}
		}

		public override void ProcessEvent(float time_since_fire_event)
		{

		}
	}
}
