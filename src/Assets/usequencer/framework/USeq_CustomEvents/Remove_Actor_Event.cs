/*
 * When fired in play mode, removes one actor from the combat path. The actor is chosen by
 * m_actor_name when that is non-empty, and otherwise is whichever actor inhabits
 * m_inhabitant_position.
 */
using UnityEngine;
using WellFired;
using N_combat_path;

[USequencerEventHideDuration]
[USequencerEvent("Hellenica/Actors/Remove Actor")]
[USequencerFriendlyName("Remove Actor")]
public class Remove_Actor_Event : USEventBase
{
    [SerializeField] private string m_actor_name;
    [SerializeField] private Game_Position m_inhabitant_position;

    public Remove_Actor_Event()
    {
        this.FireOnSkip = true;
    }

    public override void FireEvent()
    {       	
        if(Application.isPlaying)
        {
            // The name takes precedence; the position is used only when the name is null or empty,
            // and nothing happens if the position is INVALID or no actor is there.
            if(!string.IsNullOrEmpty(m_actor_name))
            {
                Combat_Path.GS().remove_actor(m_actor_name);
            }
            else if(m_inhabitant_position != Game_Position.INVALID)
            {
                Actor v_actor = Base_Level.GS().get_inhabitant(m_inhabitant_position);
                if(v_actor != null)
                {
                    Combat_Path.GS().remove_actor(v_actor);
                }
            }
        }
    }

    public override void ProcessEvent(float time_since_fire_event)
    {

    }
}
