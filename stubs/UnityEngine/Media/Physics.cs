// Stand-in for Unity's UnityEngine.Collider, RaycastHit and Physics. There is no physics scene in the stand-in:
// Physics.Raycast always returns false and leaves the hit at its default (no collider).
namespace UnityEngine {
	public class Collider : Behaviour {}

	public struct RaycastHit {
		Collider m_collider;
		public Collider collider { get { return m_collider; } }
	}

	public static class Physics {
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = default(RaycastHit);
			return false;
		}
	}
}
