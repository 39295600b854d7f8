/*
 * Sequencer event that sets the enabled state of the affected object's sprite renderer,
 * remembering the prior state so stop and undo can restore it.
 */
using UnityEngine;
using WellFired;

[USequencerEvent("Render/Toggle Sprite Renderer Enabled")]
[USequencerFriendlyName("Toggle Sprite Renderer")]
[USequencerEventHideDuration]
public class Set_Sprite_Renderer_Enabled_Event : USEventBase
{
	[SerializeField] private bool m_enable_state;

    private bool m_previous_state;

	public Set_Sprite_Renderer_Enabled_Event( )
	{
	}

	public override void FireEvent( )
	{
		if( AffectedObject != null )
		{
			SpriteRenderer sprite_renderer = AffectedObject.GetComponent<SpriteRenderer>( );

			if( sprite_renderer != null )
			{
                // Recorded before the change so UndoEvent can write it back; it stays false if the
                // event never fired.
                m_previous_state     = sprite_renderer.enabled;
				sprite_renderer.enabled  = m_enable_state;
			}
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
		// The renderer is looked up again rather than cached, so an object without one is simply
		// skipped.
		if( AffectedObject != null )
		{
			SpriteRenderer sprite_renderer = AffectedObject.GetComponent<SpriteRenderer>( );

			if( sprite_renderer != null )
			{
				sprite_renderer.enabled  = m_previous_state;
			}
		}
	}
}
