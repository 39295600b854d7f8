/*
 * Shows or hides the model of the affected object's Actor. FireEvent applies m_is_visible and
 * UndoEvent applies its opposite, both through set_visibility, which does nothing if the Actor or
 * its model is missing.
 */
using UnityEngine;
using WellFired;
using N_combat_path;

[USequencerEvent("Hellenica/Actors/Set Actor Model Visibility")]
[USequencerEventHideDuration]
[USequencerFriendlyName("Set Actor Model Visibility")]
public class Set_Actor_Model_Visibility_Event : USEventBase
{
    [SerializeField] bool m_is_visible = false;

    public Set_Actor_Model_Visibility_Event()
    {
    }

    public override void FireEvent()
    {
        set_visibility(m_is_visible);
    }

    public override void ProcessEvent(float time_since_fire_event)
    {

    }

    public override void UndoEvent()
    {
        // Undo sets the opposite of m_is_visible rather than any remembered earlier state.
        set_visibility(!m_is_visible);
    }

    private void set_visibility(bool value)
    {
        Actor v_actor = this.AffectedObject.GetComponent<Actor>();
        if(v_actor != null)
        {
            Actor_Model v_model = v_actor.get_model();
            if(v_model != null)
            {
                v_model.set_visible(value);
            }
        }
    }
}
