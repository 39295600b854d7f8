// Stand-in for Unity's UnityEngine.Transform, RectTransform and RectTransformUtility: parent/children, sibling order, local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		Vector3 m_local_position = Vector3.zero;
		Quaternion m_local_rotation = Quaternion.identity;
		Vector3 m_local_scale = Vector3.one;

		internal Transform() {}

		public Vector3 localPosition { get { return m_local_position; } set { m_local_position = value; } }
		public Quaternion localRotation { get { return m_local_rotation; } set { m_local_rotation = value; } }
		public Vector3 localScale { get { return m_local_scale; } set { m_local_scale = value; } }
		public Vector3 localEulerAngles { get { return m_local_rotation.eulerAngles; } set { m_local_rotation = Quaternion.Euler(value); } }

		public Vector3 position {
			get { return (object)m_parent == null ? m_local_position : m_parent.TransformPoint(m_local_position); }
			set { m_local_position = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return (object)m_parent == null ? m_local_rotation : m_parent.rotation * m_local_rotation; }
			set { m_local_rotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		// Product of the scales up the chain (like Unity, exact only without rotated, non-uniformly scaled parents).
		public Vector3 lossyScale {
			get { return (object)m_parent == null ? m_local_scale : Vector3.Scale(m_parent.lossyScale, m_local_scale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		/// <summary>
		/// Read-only here, whereas Unity's right and up can also be set to turn the transform so
		/// that axis points along the given vector.
		/// </summary>
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public void Rotate(Vector3 eulers) { m_local_rotation = m_local_rotation * Quaternion.Euler(eulers); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public Vector3 TransformPoint(Vector3 p) {
			for (Transform t = this; (object)t != null; t = t.m_parent) p = t.m_local_position + t.m_local_rotation * Vector3.Scale(t.m_local_scale, p);
			return p;
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if ((object)m_parent != null) p = m_parent.InverseTransformPoint(p);
			return divide(Quaternion.Inverse(m_local_rotation) * (p - m_local_position), m_local_scale);
		}
		public Vector3 TransformVector(Vector3 v) {
			for (Transform t = this; (object)t != null; t = t.m_parent) v = t.m_local_rotation * Vector3.Scale(t.m_local_scale, v);
			return v;
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		static Vector3 divide(Vector3 v, Vector3 s) {
			return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
		}

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == null) p = null;
			if (ReferenceEquals(p, m_parent)) return;
			for (Transform t = p; (object)t != null; t = t.m_parent)
				if (ReferenceEquals(t, this)) {
					Debug.LogError("Cannot make '" + name + "' a child of its own descendant '" + p.name + "'");
					return;
				}
			bool was_active = gameObject.activeInHierarchy;
			Vector3 pos = position, lossy = lossyScale;
			Quaternion rot = rotation;
			attach_to(p, -1);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				m_local_scale = (object)p == null ? lossy : divide(lossy, p.lossyScale);
			}
			if (gameObject.activeInHierarchy != was_active) gameObject.sync_tree();
		}

		// The list this transform is kept in: its parent's children, or the scene's (or the prefab assets') roots.
		List<Transform> siblings() {
			if ((object)m_parent != null) return m_parent.m_children;
			return gameObject.m_is_asset ? Player_Loop.s_asset_roots : Player_Loop.s_roots;
		}
		internal void detach() {
			siblings().Remove(this);
			m_parent = null;
		}
		internal void attach_to(Transform p, int index) {
			detach();
			m_parent = p;
			if ((object)p != null) gameObject.m_is_asset = false;
			List<Transform> list = siblings();
			if (index < 0 || index > list.Count) list.Add(this); else list.Insert(index, this);
		}
		internal void take_place_of(Transform old) {
			List<Transform> list = old.siblings();
			list[list.IndexOf(old)] = this;
			m_parent = old.m_parent;
			foreach (Transform c in old.m_children) { c.m_parent = this; m_children.Add(c); }
			old.m_children.Clear();
			copy_local(old);
		}
		internal virtual void copy_local(Transform src) {
			m_local_position = src.m_local_position;
			m_local_rotation = src.m_local_rotation;
			m_local_scale = src.m_local_scale;
		}

		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		/// <summary>
		/// Enumerates a copy of the children taken at the call, so reparenting children inside a
		/// foreach skips none of them; Unity's enumerator instead reads the live children by index.
		/// </summary>
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		// Child by name, or by relative path "a/b"; inactive children are found too.
		public Transform Find(string n) {
			Transform at = this;
			foreach (string part in n.Split('/')) {
				Transform next = null;
				foreach (Transform c in at.m_children)
					if (c.name == part) { next = c; break; }
				if ((object)next == null) return null;
				at = next;
			}
			return at;
		}

		public int GetSiblingIndex() { return siblings().IndexOf(this); }
		public void SetSiblingIndex(int index) {
			List<Transform> list = siblings();
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
	}

	// A Transform with a size and pivot; anchoredPosition is the local position's x and y (anchors are taken as meeting at one point).
	public sealed class RectTransform : Transform {
		public enum Axis { Horizontal = 0, Vertical = 1 }

		[SerializeField] Vector2 m_size_delta = new Vector2(100f, 100f);
		[SerializeField] Vector2 m_pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition {
			get { Vector3 p = localPosition; return new Vector2(p.x, p.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Vector2 sizeDelta { get { return m_size_delta; } set { m_size_delta = value; } }
		public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }
		public Rect rect { get { return new Rect(-m_pivot.x * m_size_delta.x, -m_pivot.y * m_size_delta.y, m_size_delta.x, m_size_delta.y); } }

		// Bottom-left, top-left, top-right, bottom-right, in local space.
		public void GetLocalCorners(Vector3[] fourCornersArray) {
			Rect r = rect;
			float x0 = r.x, y0 = r.y, x1 = r.x + r.width, y1 = r.y + r.height;
			fourCornersArray[0] = new Vector3(x0, y0, 0f);
			fourCornersArray[1] = new Vector3(x0, y1, 0f);
			fourCornersArray[2] = new Vector3(x1, y1, 0f);
			fourCornersArray[3] = new Vector3(x1, y0, 0f);
		}
		public void SetSizeWithCurrentAnchors(Axis axis, float size) {
			if (axis == Axis.Horizontal) m_size_delta.x = size; else m_size_delta.y = size;
		}

		internal override void copy_local(Transform src) {
			base.copy_local(src);
			RectTransform r = src as RectTransform;
			if ((object)r != null) { m_size_delta = r.m_size_delta; m_pivot = r.m_pivot; }
		}
	}

	public static class RectTransformUtility {
		// The screen point in the rect's local space (screen space taken as world space; the camera is not used).
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
			Vector3 p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
			localPoint = new Vector2(p.x, p.y);
			// Always true here, whereas Unity returns false when the screen point's ray does not
			// meet the rect's plane.
			return true;
		}
	}
}
