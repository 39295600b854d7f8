using UnityEngine;

/// <summary> A projectile model in flight: remembers which way it travels, for the sprites that face the camera. </summary>
public class Projectile : MonoBehaviour
{
	private Vector3 m_facing_direction;

	public void initialize(Vector3 start_position, Vector3 target_position)
	{
		Vector3 travel = target_position - start_position;
		travel.y = 0f;
		m_facing_direction = travel.normalized;
	}

	public Vector3 get_facing_direction()
	{
		return m_facing_direction;
	}
}
