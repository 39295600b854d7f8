/*
 * Sequencer event that, during play only, tells the particle controller to stop the instances of
 * the stored particle type; it does nothing in edit mode.
 */
using UnityEngine;
using N_combat_path;
using WellFired;

[USequencerEvent("Hellenica/Particles/Stop particle effect")]
[USequencerFriendlyName("Stop particle effect")]
[USequencerEventHideDuration]
public class Stop_Particle_Event : USEventBase
{
    [SerializeField] private E_Particle_Type m_particle_type;
	
    public Stop_Particle_Event( )
    {
    }
	
    public override void FireEvent( )
    {
        if( Application.isPlaying )
        {
            Particle_Controller.GS( ).stop_instances_of( m_particle_type );
        }
    }
	
    public override void ProcessEvent( float time_since_fire_event )
    {
    }
}
