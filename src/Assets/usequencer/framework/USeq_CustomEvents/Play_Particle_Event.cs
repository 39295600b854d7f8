/*
 * When fired in play mode, spawns one particle effect of m_particle_type at m_position through the
 * particle controller; outside play mode nothing is spawned.
 */
using UnityEngine;
using WellFired;
using N_combat_path;

[USequencerEventHideDuration]
[USequencerEvent("Hellenica/Particles/Play particle effect")]
[USequencerFriendlyName("Play particle effect")]
public class Play_Particle_Event : USEventBase
{
    [SerializeField] private E_Particle_Type m_particle_type;
    [SerializeField] private Game_Position m_position;

    public override void FireEvent()
    {       	
        if(Application.isPlaying)
        {
            Particle_Controller.GS().spawn(m_particle_type, m_position);
        }
    }

    public override void ProcessEvent(float time_since_fire_event)
    {

    }
}
