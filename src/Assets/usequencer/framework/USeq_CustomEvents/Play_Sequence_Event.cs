/*
 * When fired in play mode with a sequence controller present, starts another sequence from
 * m_sequence_prefab. In every case it sets its own Duration to that prefab's Duration, so the
 * event spans the nested sequence.
 */
using UnityEngine;
using WellFired;

[USequencerEventHideDuration]
[USequencerEvent("Hellenica/Sequence/Play sequence")]
[USequencerFriendlyName("Play sequence")]
public class Play_Sequence_Event : USEventBase
{
    [SerializeField] private USSequencer m_sequence_prefab;

    public Play_Sequence_Event()
    {
        this.FireOnSkip = true;
    }

    public override void FireEvent()
    {       	
        if(Application.isPlaying && Sequence_Controller.GS() != null)
        {
            Sequence_Controller.GS().play_sequence(m_sequence_prefab);
        }
        this.Duration = m_sequence_prefab.Duration;
    }

    public override void ProcessEvent(float time_since_fire_event)
    {

    }
}
