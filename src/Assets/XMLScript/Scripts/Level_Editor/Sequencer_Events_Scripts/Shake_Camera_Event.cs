/*
 * Sequencer event that drives a camera shaker from two curves sampled over time. Firing finds the
 * shaker, from the camera controller's object at play time or otherwise from an object named
 * cameras, and sets the event's duration from the last curve key. Each process step writes the
 * sampled magnitude and damping into the shaker, and end, stop or undo zero the magnitude and drop
 * the reference.
 */
using UnityEngine;
using WellFired;

[USequencerEvent("Hellenica/Camera/Shake Camera")]
[USequencerFriendlyName("Shake Camera")]
[USequencerEventHideDuration]
public class Shake_Camera_Event : USEventBase
{
    /// <summary>
    /// The default curve rises to full magnitude over the first second, holds until three seconds
    /// and falls back to zero at four.
    /// </summary>
    [SerializeField] private AnimationCurve m_shake_magnitude = new AnimationCurve( new Keyframe( 0, 0.0f ), new Keyframe( 1, 1.0f ), new Keyframe( 3, 1.0f ), new Keyframe( 4, 0.0f ) );
    [SerializeField] private AnimationCurve m_damping         = new AnimationCurve( new Keyframe( 0, 0.0f ), new Keyframe( 1, 0.0f ) );
    [SerializeField] private bool m_constrain_x;
    [SerializeField] private bool m_constrain_y;

    private Camera_Shaker m_shaker;
	
    public Shake_Camera_Event( )
    {
    }

    public override void FireEvent( )
    {
        if( Camera_Controller.GS( ) != null )
        {
            m_shaker = Camera_Controller.GS( ).gameObject.GetComponent<Camera_Shaker>( );
        }
        else
        {
            GameObject cameras_root = GameObject.Find( "cameras" );

            if( cameras_root != null )
            {
                m_shaker = cameras_root.GetComponent<Camera_Shaker>( );
            }
        }    

        // Duration is the latest key time across both curves; with the defaults that is max(4, 1)
        // = 4 seconds.
        float duration = 0;

        foreach( Keyframe key in m_shake_magnitude.keys )
        {
            if( key.time > duration) duration = key.time;
        }

        foreach( Keyframe key in m_damping.keys )
        {
            if( key.time > duration) duration = key.time;
        }

        Duration = duration;
    }
	
    public override void ProcessEvent( float time_since_fire_event )
    {
        if( m_shaker != null )
        {
            m_shaker.m_constrain_x   = m_constrain_x;
            m_shaker.m_constrain_y   = m_constrain_y;
            m_shaker.m_magnitude     = m_shake_magnitude.Evaluate( time_since_fire_event );
            m_shaker.m_damping       = m_damping.Evaluate( time_since_fire_event );
        }
    }

    public override void EndEvent( )
    {
        UndoEvent( );
    }

    public override void StopEvent( )
    {
        UndoEvent( );
    }

    public override void UndoEvent( )
    {
        if( m_shaker != null )
        {
            m_shaker.m_magnitude = 0;
            m_shaker             = null;
        }
    }
}
