/*
 * When fired, starts an animation of the affected object's Actor toward m_target_position and sets
 * the event Duration from the clip's length in milliseconds, so 800 ms becomes 0.8 s.
 */
using UnityEngine;
using WellFired;
using N_combat_path;

[USequencerFriendlyName("Play Animation")]
[USequencerEvent("Hellenica/Actors/Play Animation")]
public class Play_Animation_Event : USEventBase
{
    [SerializeField] private Game_Position m_target_position;
    [SerializeField] private Actor_Model.E_Animation_Type m_animation_type;

    private Animate_Actor_Model_Clip m_animate_actor_model_clip;    

    public override void FireEvent()
    {
        // The clip is cleared first, so an object without an Actor keeps no clip from an earlier
        // fire.
        m_animate_actor_model_clip = null;

        Actor v_actor = this.AffectedObject.GetComponent<Actor>();
        if(v_actor != null)
        {
            m_animate_actor_model_clip = new Animate_Actor_Model_Clip(v_actor, m_target_position, m_animation_type, false, Actor_Model.E_Animation_Event.EAE_none);
            this.Duration = m_animate_actor_model_clip.get_duration() / 1000.0f;
            m_animate_actor_model_clip.on_enter();
        }
    }

    /// <summary>
    /// The clip is only entered in FireEvent; it is never processed per frame here.
    /// </summary>
    public override void ProcessEvent(float time_since_fire_event)
    {

    }
}
