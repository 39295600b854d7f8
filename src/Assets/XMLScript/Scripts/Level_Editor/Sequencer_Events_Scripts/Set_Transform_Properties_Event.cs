/*
 * Sequencer event that sets the affected object's local position and local Euler rotation to
 * stored values, each behind its own flag; it also fires on skip and has no undo.
 */
using UnityEngine;
using WellFired;

[USequencerEvent("Transform/Set Transform Properties")]
[USequencerFriendlyName("Set Transform Properties")]
[USequencerEventHideDuration]
public class Set_Transform_Properties_Event : USEventBase
{
	[SerializeField] private Vector3 m_position;
	[SerializeField] private Vector3 m_euler_angles;
	[SerializeField] private bool m_set_position = true;
	[SerializeField] private bool m_set_rotation = true;

	public Set_Transform_Properties_Event( )
	{
		FireOnSkip               = true;
	}
	
	public override void FireEvent( )
	{
		if( AffectedObject != null )
		{
			// Local values are used, so the result is relative to the object's parent.
			Transform transform = AffectedObject.transform;
			
			if( m_set_position )
			{
				transform.localPosition = m_position;
			}
			
			if( m_set_rotation )
			{
				transform.localRotation = Quaternion.Euler( m_euler_angles );
			}
		}
	}
	
	public override void ProcessEvent( float time_since_fire_event )
	{
	}
}
