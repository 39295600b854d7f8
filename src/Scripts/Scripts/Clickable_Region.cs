/*
 * Makes a UI object clickable only while the dialogue resolution system yields a line for it.
 * force_recalculate_associate_line sets the interacting situation detail, adds the region's
 * attribute-value pairs as details, resolves a line and stores it, enabling or disabling the
 * button and event trigger when the line appears or disappears. A click plays the stored line
 * unless dialogue is already active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using N_dialogue_internal;
using N_dialogue_resolution;

/// <summary>
/// Attribute and value pair that the region adds as a dialogue detail; the NAME attribute also
/// supplies the region's name.
/// </summary>
[Serializable]
public class Generic_Property
{
    public string m_attribute;
    public string m_string_value;
}

[Serializable]
public class Clickable_Region : MonoBehaviour
{
    public Generic_Property[]           m_properties;
    /// <summary>
    /// Line resolved on the last recalculation; while it is null the region is inactive and clicks
    /// do nothing.
    /// </summary>
    private dialogue_chunk              m_dialogue_chunk_locked_to_play;

    private Button_State_Machine        m_button_state_machine;
    private UnityEngine.EventSystems.EventTrigger m_event_trigger;
    private Cursor_Controller           m_cursor_controller;
    private Text                        m_text;

    private Vector3                     m_home_position;
	
    private void Awake( )
    {
        m_dialogue_chunk_locked_to_play = null;
		
        m_button_state_machine = gameObject.GetComponent<Button_State_Machine>( );

        // The region starts disabled; activate turns the button and trigger on once a line
        // resolves.
        if( m_button_state_machine != null ) m_button_state_machine.disable_button( );
		
        m_event_trigger = gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>( );
        m_event_trigger.enabled = false;

        m_cursor_controller = gameObject.GetComponent<Cursor_Controller>( );
		
        m_text = gameObject.GetComponentInChildren<Text>( );

        // Saved so unhide can return the region after hide moves it far along x.
        m_home_position = transform.localPosition;
    }

    public void on_click( )
    {
        if( Prototype_GUI.GS( ).is_dialogue_active( ) )
        {
            return;
        }

        if( m_dialogue_chunk_locked_to_play != null )
        {
            dialogue_resolution_system.GS( ).play_dialogue_line( m_dialogue_chunk_locked_to_play, false );
        }
    }
	
    public void hide( )
    {
        transform.localPosition = new Vector3( 99999.0f, 0.0f, 0.0f );
    }
	
    public void unhide( )
    {
        transform.localPosition = m_home_position;
    }

    public void activate( )
    {
        if( m_button_state_machine != null ) m_button_state_machine.enable_button( );
        m_event_trigger.enabled = true;
    }

    public void deactivate( )
    {
        if( m_button_state_machine != null ) m_button_state_machine.disable_button( );
        m_event_trigger.enabled = false;
        m_cursor_controller.make_cursor_default( );
        m_text.enabled = false;
    }

    public void force_recalculate_associate_line( )
    {
      dialogue_resolution_system.GS( ).

        get_detail_manager( ).set_detail( N_dialogue.C_Detail_Attribute.SITUATION, N_dialogue.C_Detail_Value.INTERACTING_WITH_OBJECT, "true" );

        // first attach any properties of interest to the resolution system
        resolve_properties( );

        dialogue_chunk line_to_play = dialogue_resolution_system.GS( ).wipe_replies_and_resolve_dialogue( );
		
        // Only transitions toggle state: a line appearing enables the region and a line vanishing
        // disables it, while a changed but still present line leaves it as it is.
        if( line_to_play != null && m_dialogue_chunk_locked_to_play == null )
        {
            activate( );
        }
        else if ( line_to_play == null && m_dialogue_chunk_locked_to_play != null )
        {
            deactivate( );
        }
		
        m_dialogue_chunk_locked_to_play = line_to_play;
    }

    private void resolve_properties( )
    {
        foreach( Generic_Property gp in m_properties )
        {
            N_criteria_shared.String_Detail detail_to_add = new N_criteria_shared.String_Detail( gp.m_attribute, gp.m_string_value, "true" );

            dialogue_resolution_system.GS( ).get_detail_manager( ).set_detail( detail_to_add.m_attribute, detail_to_add.m_value, detail_to_add.m_temporary );
        }
    }

    /// <summary>
    /// Returns the value of the first property whose attribute is NAME, or null if none has it.
    /// </summary>
    public string get_name( )
    {
        foreach( Generic_Property gp in m_properties )
        {
            if( gp.m_attribute == N_dialogue.C_Detail_Attribute.NAME )
            {
                return gp.m_string_value;
            }
        }

        return null;
    }
}
