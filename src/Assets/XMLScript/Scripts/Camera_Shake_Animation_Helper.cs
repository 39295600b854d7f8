/*
 * Each frame, in edit mode too, this pushes the serialized shake settings to the active camera
 * shaker while the shaking flag is set.
 */
using UnityEngine;

namespace N_combat_path
{
	[ExecuteInEditMode]
	public class Camera_Shake_Animation_Helper : MonoBehaviour
	{
		[SerializeField] private bool  m_is_shaking;
		[SerializeField] private float m_magnitude;
		[SerializeField] private float m_damping;
		[SerializeField] private bool  m_constrain_x;
		[SerializeField] private bool  m_constrain_y;

		private void Update( )
		{
			// Skipped whenever no camera controller is available.
			if( m_is_shaking && Camera_Controller.GS( ) != null )
			{
				Camera_Shaker camera_shaker = Camera_Controller.GS( ).get_active_camera_shaker( );

				camera_shaker.set_shake_params( m_magnitude, m_damping, m_constrain_x, m_constrain_y );
			}
		}
	}
}
