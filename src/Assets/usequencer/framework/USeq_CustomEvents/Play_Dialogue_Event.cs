/*
 * When fired in play mode, pauses the active sequences with an argument of false and then starts
 * one dialogue. That is the combat path's start dialogue if its flag is set, otherwise its finish
 * dialogue, otherwise the cinematic dialogue named by m_cinematic_dialogue_id.
 */
using UnityEngine;
using WellFired;

[USequencerEvent("Hellenica/Dialogue/Play dialogue")]
[USequencerFriendlyName("Play dialogue")]
[USequencerEventHideDuration]
public class Play_Dialogue_Event : USEventBase
{
    [SerializeField] private bool m_play_start_combat_path_dialogue;
    [SerializeField] private bool m_play_end_combat_path_dialogue;
    [SerializeField] private string m_cinematic_dialogue_id;

    public Play_Dialogue_Event()
    {
        this.FireOnSkip = true;
    }

    public override void FireEvent()
    {       	
        if(Application.isPlaying)
        {
            Sequence_Controller.GS().pause_active_sequences(false);

            // The flags are checked in order, so if both are set only the start dialogue plays.
            if(m_play_start_combat_path_dialogue)
            {
                Dialogue_System.start_combat_path_dialogue(Combat_Path.GS().get_id());
            }
            else if(m_play_end_combat_path_dialogue)
            {
                Dialogue_System.finish_combat_path_dialogue(Combat_Path.GS().get_id());
            }
            else
            {
                Dialogue_System.combat_path_cinematic_dialogue(m_cinematic_dialogue_id);
            }
        }
    }

    public override void ProcessEvent(float time_since_fire_event)
    {

    }
}
