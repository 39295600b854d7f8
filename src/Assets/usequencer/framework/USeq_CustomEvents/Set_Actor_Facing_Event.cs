/*
 * When the event fires, turns the affected object's Actor to face m_facing. Objects without an
 * Actor are ignored, and the event does nothing more during playback.
 */
using UnityEngine;
using WellFired;
using N_combat_path;

[USequencerFriendlyName("Set Actor Facing")]
[USequencerEvent("Hellenica/Actors/Set Facing")]
[USequencerEventHideDuration]
public class Set_Actor_Facing_Event : USEventBase
{
    [SerializeField] private E_Direction m_facing;

    public Set_Actor_Facing_Event()
    {
        this.FireOnSkip = true;
    }

    public override void FireEvent()
    {
        Actor v_actor = this.AffectedObject.GetComponent<Actor>();
        if(v_actor != null)
        {
            v_actor.set_facing(m_facing);
        }
    }

    public override void ProcessEvent(float time_since_fire_event)
    {

    }
}
