/*
 * Sequencer event that, during play, reports the stored cinematic event to the achievement system;
 * it also fires on skip, so skipping the cinematic still reports it.
 */
using UnityEngine;
using N_game;
using WellFired;

[USequencerEvent("Hellenica/Achievements/Unlock Achievement")]
[USequencerFriendlyName("Unlock Achievement")]
[USequencerEventHideDuration]
public class Unlock_Achievement_Event : USEventBase
{
	[SerializeField] private Game_Achievements.E_Cinematic_Event m_cinematic_event;
	
	public Unlock_Achievement_Event( )
	{
		FireOnSkip = true;
	}

	public override void FireEvent( )
	{
		if( Application.isPlaying )
		{
			Game_Achievements.on_cinematic_event( m_cinematic_event );
		}
	}
	
	public override void ProcessEvent( float time_since_fire_event )
	{
	}
}
