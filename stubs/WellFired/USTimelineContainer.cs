// Stand-in for the WellFired uSequencer USTimelineContainer: groups the events of a sequence under the object they act on.
// A sequence kept as a prefab names that object by its path in the scene (affectedObjectPath), found when first asked for.
using UnityEngine;

namespace WellFired {
	public class USTimelineContainer : MonoBehaviour {
		[SerializeField] Transform affectedObject;
		[SerializeField] string affectedObjectPath;

		public Transform AffectedObject {
			get {
				if (affectedObject == null && !string.IsNullOrEmpty(affectedObjectPath)) {
					GameObject found = GameObject.Find(affectedObjectPath);
					if (found != null) affectedObject = found.transform;
				}
				return affectedObject;
			}
			set { affectedObject = value; }
		}
	}
}
