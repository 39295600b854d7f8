/*
 * Sequencer event that, during play only, shows or hides the models of every gadget that the
 * gadget controller matches to a serialized gadget info. It does nothing in edit mode and has no
 * undo, so the visibility stays as set.
 */
using UnityEngine;
using System.Collections.Generic;
using WellFired;

[USequencerEvent("Hellenica/Gadgets/Set Gadget Visibility")]
[USequencerFriendlyName("Set Gadget Visibility")]
[USequencerEventHideDurationAttribute]
public class Set_Gadget_Visibility_Event : USEventBase
{
    [SerializeField] private N_combat_path.Gadget_Info m_gadget_info;
    [SerializeField] private bool m_model_should_be_visible;
	
    public Set_Gadget_Visibility_Event( )
    {
    }
	
    public override void FireEvent( )
    {
        if( Application.isPlaying )
        {
            // Both the combat path and its gadget controller are checked, as either may be absent.
            if( Combat_Path.GS( ) != null && Combat_Path.GS( ).get_gadget_controller( ) != null )
            {
                List<N_combat_path.Gadget> gadgets_of_interest = Combat_Path.GS( ).get_gadget_controller( ).get_gadgets_for_gadget_info( m_gadget_info );

                foreach( N_combat_path.Gadget gadget in gadgets_of_interest )
                {
                    gadget.set_model_visibility( m_model_should_be_visible );
                }
            }
        }
    }
	
    public override void ProcessEvent( float time_since_fire_event )
    {
    }
}
