/*
 * Sequencer event that, during play, clears a named platform slot and then loads the stored
 * platform prefab into it; it also fires on skip.
 */
using UnityEngine;
using N_combat_path;
using WellFired;

[USequencerEvent("Hellenica/Platforms/Spawn Platform")]
[USequencerFriendlyName("Spawn Platform")]
[USequencerEventHideDuration]
public class Spawn_Platform_Event : USEventBase
{
    /**************************************************** Prefab-backed instantiation ******************************/
    [SerializeField] private string      m_platform_slot_id;
    [SerializeField] private Platform m_platform_prefab;
    /***************************************************************************************************************/

    public Spawn_Platform_Event( )
    {
        FireOnSkip = true;
    }
    
    public override void FireEvent( )
    {
        if( Application.isPlaying )
        {
            // Removal runs before loading, so the slot's old platform is gone before the prefab
            // goes in.
            Platform_Controller.GS( ).remove_platform_in_slot( m_platform_slot_id );
            Platform_Controller.GS( ).load_platform_in_slot( m_platform_prefab, m_platform_slot_id );
        }
    }

    public override void ProcessEvent( float time_since_fire_event )
    {
    }
}
