/*
 * Sequencer event that, during play only, asks the combat path to spawn the actor group with the
 * stored id; it also fires on skip.
 */
using UnityEngine;
using N_combat_path;
using WellFired;

[USequencerEvent("Hellenica/Actors/Spawn Actor Group")]
[USequencerFriendlyName("Spawn Actor Group")]
public class Spawn_Actor_Group_Event : USEventBase
{
    /// <summary>
    /// Passed unchanged to the combat path, which resolves what the group contains.
    /// </summary>
    [SerializeField] private string m_actor_group_id;
    
    public Spawn_Actor_Group_Event( )
    {
        FireOnSkip = true;
    }
    
    public override void FireEvent( )
    {
        if( Application.isPlaying )
        {
            Combat_Path.GS( ).spawn_actor_group( m_actor_group_id );
        }
    }
    
    public override void ProcessEvent( float time_since_fire_event )
    {
    }
    
    public override void StopEvent( )
    {
        UndoEvent( );
    }
    
    public override void UndoEvent( )
    {
        if( Application.isPlaying )
        {
        }
    }
}
