/*
 * Rotates the assigned transform every frame, in the editor as well, by m_angle_of_rotation Euler
 * degrees per second scaled by m_angular_velocity.
 */
using UnityEngine;

namespace N_combat_path {
	[ExecuteInEditMode]
	public class Gear_Motion : MonoBehaviour {

		[SerializeField]
		Transform m_transform_to_rotate;

		[SerializeField]
		Vector3 m_angle_of_rotation;

		[SerializeField]
		float m_angular_velocity = 1;


		void Update() {
			if ( m_transform_to_rotate != null ) {
				m_transform_to_rotate.Rotate( m_angular_velocity * m_angle_of_rotation * Time.deltaTime );
			}
		}
	}
}
