/*
 * Sequencer event that, when fired, writes a stored local position, Euler rotation and
 * orthographic size onto the cinematic camera, each gated by its own flag. At play time the camera
 * comes from the camera controller; otherwise it is looked up by object name in the scene.
 */
using UnityEngine;
using WellFired;

[USequencerEvent("Hellenica/Camera/Set Camera Properties")]
[USequencerFriendlyName("Set Camera Properties")]
[USequencerEventHideDuration]
public class Set_Camera_Properties_Event : USEventBase
{
	[SerializeField] private Vector3 m_position;
	[SerializeField] private Vector3 m_euler_angles;
	[SerializeField] private bool m_set_position = true;
	[SerializeField] private bool m_set_rotation = true;
	[SerializeField] private bool m_set_size = true;
	[SerializeField] private float m_size = 3.0f;

	public Set_Camera_Properties_Event( )
	{
		// Set so the event still fires when playback skips past it, leaving the camera in this
		// state.
		FireOnSkip               = true;
	}

	public override void FireEvent( )
	{
		/********************** Get reference to the object to be translated **************/
		Camera camera_of_interest = null;
		
		if( Camera_Controller.GS( ) != null )
		{
			camera_of_interest = Camera_Controller.GS( ).get_cinematic_camera( );
		}
		else // we are in edit mode
		{
			camera_of_interest = GameObject.Find( "cinematic_camera" ).GetComponent<Camera>( );
		}
		
		if( camera_of_interest != null )
		{
			if( m_set_position )
			{
				camera_of_interest.transform.localPosition = m_position;
			}
			
			if( m_set_rotation )
			{
				camera_of_interest.transform.localRotation = Quaternion.Euler( m_euler_angles );
			}

			// Only the orthographic size is written; nothing else about the projection is touched.
			if( m_set_size )
			{
				camera_of_interest.orthographicSize = m_size;
			}
		}
	}
	
	public override void ProcessEvent( float time_since_fire_event )
	{
	}
}
