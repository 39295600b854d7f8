// Stand-in for the WellFired uSequencer USEventBase: one timed event of a USSequencer, which calls FireEvent at FireTime,
// ProcessEvent while it runs, EndEvent at its end, StopEvent when the sequence is stopped.
using UnityEngine;

namespace WellFired {
	public abstract class USEventBase : MonoBehaviour {
		GameObject m_affected_object;
		// Serialized, as in uSequencer.
		[SerializeField] float firetime;
		[SerializeField] float duration;
		USSequencer m_sequence;

		// Seconds into the sequence at which the event fires.
		public float FireTime { get { return firetime; } set { firetime = value; } }
		// Seconds the event runs after firing; 0 or less: it only fires. Events may set it in FireEvent.
		public float Duration { get { return duration; } set { duration = value; } }
		// Whether USSequencer.Skip fires the event if it has not fired yet. False unless the event sets it (the game's events
		// that must happen on a skip set it to true in their constructor).
		public bool FireOnSkip { get; set; }

		// The object the event acts on: as set, else that of the USTimelineContainer above it, else the parent of the event's
		// GameObject, else that GameObject at the root.
		public GameObject AffectedObject {
			get {
				if (m_affected_object != null) return m_affected_object;
				USTimelineContainer container = GetComponentInParent<USTimelineContainer>();
				if (container != null && container.AffectedObject != null) return container.AffectedObject.gameObject;
				Transform parent = transform.parent;
				return parent != null ? parent.gameObject : gameObject;
			}
			set { m_affected_object = value; }
		}

		// The sequence the event belongs to: the one that found it, else the nearest USSequencer above it.
		public USSequencer Sequence {
			get { if (m_sequence == null) m_sequence = GetComponentInParent<USSequencer>(); return m_sequence; }
			internal set { m_sequence = value; }
		}

		public abstract void FireEvent();
		// runningTime: seconds since the event fired.
		public abstract void ProcessEvent(float runningTime);
		public virtual void EndEvent() {}
		public virtual void StopEvent() {}
		public virtual void UndoEvent() {}
	}
}
