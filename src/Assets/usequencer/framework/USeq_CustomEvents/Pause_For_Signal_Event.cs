/*
 * When fired in play mode, asks the sequence controller to pause the active sequences with an
 * argument of true; the event does no work per frame.
 */
using UnityEngine;
using WellFired;

[USequencerEvent("Hellenica/Pause")]
[USequencerFriendlyName("Pause for Signal")]
[USequencerEventHideDuration]
public class Pause_For_Signal_Event : USEventBase
{
    public override void FireEvent()
    {       	
        if(Application.isPlaying)
        {
            Sequence_Controller.GS().pause_active_sequences(true);
        }
    }

    public override void ProcessEvent(float time_since_fire_event)
    {

    }
}
