/*
 * Points the attached object's forward along the horizontal part of the delta between two game
 * positions, so only its yaw changes.
 */
using UnityEngine;

namespace N_combat_path
{
	public class Animation_Rotation_Fixup_Helper : MonoBehaviour
	{
		public void fixup_rotation( Game_Position source_position, Game_Position target_position )
		{
			// With equal x and z, the delta has nothing left once y is dropped and cannot be
			// normalized, so the facing is kept.
			if( source_position.x != target_position.x || source_position.z != target_position.z )
			{
				Vector3 forward_direction = Game_Position.Delta( source_position, target_position );
				forward_direction.y = 0;
				forward_direction.Normalize( );
				
				transform.forward = forward_direction;
			}
		}
	}
}
