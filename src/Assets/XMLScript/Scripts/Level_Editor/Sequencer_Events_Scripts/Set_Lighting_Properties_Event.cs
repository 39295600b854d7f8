/*
 * Sequencer event that applies stored light data to the base level's scene light and restores the
 * earlier settings when stopped or undone. Firing snapshots the current light into
 * m_previous_light_data before applying the new data, and UndoEvent writes that snapshot back.
 */
using UnityEngine;
using WellFired;

[USequencerEvent("Hellenica/Lights/Set Lighting Properties")]
[USequencerFriendlyName("Set Lighting Properties")]
[USequencerEventHideDurationAttribute]
public class Set_Lighting_Properties_Event : USEventBase
{
    [SerializeField] N_combat_path.Base_Level.Light_Data m_light_data;
    /// <summary>
    /// Not serialized; stays null until the event fires, which is how UndoEvent knows there is
    /// nothing to restore.
    /// </summary>
    N_combat_path.Base_Level.Light_Data m_previous_light_data;
    
    public Set_Lighting_Properties_Event( )
    {
        FireOnSkip               = true;
    }

    public override void FireEvent( )
    {
        if( N_combat_path.Base_Level.GS( ) != null )
        {
            Light base_level_scene_light = N_combat_path.Base_Level.GS( ).get_scene_light( );
            
            m_previous_light_data                     = new N_combat_path.Base_Level.Light_Data( );
            m_previous_light_data.color               = base_level_scene_light.color;
            m_previous_light_data.intensity           = base_level_scene_light.intensity;
            m_previous_light_data.rotation            = base_level_scene_light.transform.localRotation.eulerAngles;
            // Only soft shadows count as on; a light with hard shadows is recorded as not using
            // shadows.
            m_previous_light_data.should_use_shadows  = ( base_level_scene_light.shadows == LightShadows.Soft ) ? true : false;
            m_previous_light_data.shadow_strength     = base_level_scene_light.shadowStrength;
            
            N_combat_path.Base_Level.GS( ).set_light_data( m_light_data );
        }
    }
    
    public override void ProcessEvent( float time_since_fire_event )
    {
    }

    public override void StopEvent( )
    {
        // Stopping the sequence puts the light back as it was before firing.
        UndoEvent( );
    }

    public override void UndoEvent( )
    {
        if( m_previous_light_data != null && N_combat_path.Base_Level.GS( ) != null )
        {
            N_combat_path.Base_Level.GS( ).set_light_data( m_previous_light_data );
        }
    }
}
