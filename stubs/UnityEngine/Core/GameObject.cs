// Stand-in for Unity's UnityEngine.GameObject: its components, activation (with the life-cycle messages), lookups and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> m_components = new List<Component>();
		Transform m_transform;
		internal bool m_active_self = true;
		internal bool m_dont_destroy, m_is_asset, m_dying;

		public GameObject() : this("New Game Object") {}
		public GameObject(string name) : this(name, false) {}
		internal GameObject(string name, bool rect) {
			this.name = name;
			m_transform = rect ? new RectTransform() : new Transform();
			attach(m_transform);
			Player_Loop.s_roots.Add(m_transform);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws for a tag that is not defined
		/// in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for
		/// other values.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf { get { return m_active_self; } }
		public bool activeInHierarchy {
			get {
				if (!m_active_self) return false;
				Transform p = m_transform.m_parent;
				return (object)p == null ? !m_is_asset : p.gameObject.activeInHierarchy;
			}
		}
		public void SetActive(bool value) {
			if (m_active_self == value) return;
			m_active_self = value;
			sync_tree();
		}
		// Brings every component of the tree in line with its active/enabled state (Awake, OnEnable, OnDisable).
		internal void sync_tree() {
			if (m_destroyed || m_dying) return;
			foreach (Component c in m_components.ToArray()) c.sync();
			foreach (Transform t in m_transform.m_children.ToArray()) t.gameObject.sync_tree();
		}

		internal void attach(Component c) {
			c.m_game_object = this;
			m_components.Add(c);
			Player_Loop.s_components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) {
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract) {
				Debug.LogError("AddComponent: '" + componentType + "' is not a concrete Component type");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType)) {
				if (componentType == typeof(RectTransform) && !(m_transform is RectTransform)) {
					// Unity swaps the Transform for a RectTransform, keeping its place, children and local state.
					RectTransform rt = new RectTransform();
					rt.m_game_object = this;
					rt.take_place_of(m_transform);
					m_components[0] = rt;
					Player_Loop.s_components[Player_Loop.s_components.IndexOf(m_transform)] = rt;
					m_transform.m_destroyed = true;
					m_transform = rt;
				}
				return componentType.IsInstanceOfType(m_transform) ? m_transform : null;
			}
			// RequireComponent attributes are ignored here, while Unity's AddComponent first adds
			// the components the type requires.
			Component c = (Component)Activator.CreateInstance(componentType, true);
			attach(c);
			c.sync();
			return c;
		}

		public Component GetComponent(Type type) {
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) { return collect<Component>(type, false, true, false); }
		public T[] GetComponents<T>() { return collect<T>(typeof(T), false, true, false); }

		public Component GetComponentInChildren(Type type, bool includeInactive = false) {
			Component[] found = collect<Component>(type, true, includeInactive, true);
			return found.Length > 0 ? found[0] : null;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return collect<Component>(type, true, includeInactive, false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return collect<T>(typeof(T), true, includeInactive, false); }

		// Self first, then up the parents; only active objects, as in Unity.
		public Component GetComponentInParent(Type type) {
			for (Transform t = m_transform; (object)t != null; t = t.m_parent) {
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if ((object)c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		T[] collect<T>(Type type, bool children, bool include_inactive, bool first_only) {
			List<T> found = new List<T>();
			collect_into(type, children, include_inactive, first_only, found);
			return found.ToArray();
		}
		void collect_into<T>(Type type, bool children, bool include_inactive, bool first_only, List<T> found) {
			if (!include_inactive && !activeInHierarchy) return;
			foreach (Component c in m_components) {
				if (!type.IsInstanceOfType(c)) continue;
				found.Add((T)(object)c);
				if (first_only) return;
			}
			if (!children) return;
			foreach (Transform t in m_transform.m_children) {
				t.gameObject.collect_into(type, true, include_inactive, first_only, found);
				if (first_only && found.Count > 0) return;
			}
		}

		// Finds an active object by name, or by path "a/b/c" (a leading '/' anchors the path at a root object).
		public static GameObject Find(string name) {
			bool anchored = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (Transform root in Player_Loop.s_roots.ToArray()) {
				GameObject found = find_path(root, parts, anchored);
				if ((object)found != null) return found;
			}
			return null;
		}
		static GameObject find_path(Transform t, string[] parts, bool here_only) {
			if (!t.gameObject.activeInHierarchy || t.m_destroyed) return null;
			if (t.name == parts[0]) {
				Transform at = t;
				for (int i = 1; (object)at != null && i < parts.Length; i++) {
					Transform next = null;
					foreach (Transform c in at.m_children)
						if (c.name == parts[i] && c.gameObject.activeInHierarchy) { next = c; break; }
					at = next;
				}
				if ((object)at != null) return at.gameObject;
			}
			if (here_only) return null;
			foreach (Transform c in t.m_children) {
				GameObject found = find_path(c, parts, false);
				if ((object)found != null) return found;
			}
			return null;
		}

		// Destroys the whole tree: OnDisable on everything enabled, then OnDestroy on everything that woke up.
		internal override void destroy_now() {
			if (m_destroyed || m_dying) return;
			List<GameObject> tree = new List<GameObject>();
			add_tree(tree);
			foreach (GameObject g in tree) g.m_dying = true;
			foreach (GameObject g in tree)
				foreach (Component c in g.m_components.ToArray()) c.turn_off();
			foreach (GameObject g in tree)
				foreach (Component c in g.m_components.ToArray()) c.finish();
			foreach (GameObject g in tree) g.m_destroyed = true;
			m_transform.detach();
		}
		void add_tree(List<GameObject> tree) {
			tree.Add(this);
			foreach (Transform t in m_transform.m_children) t.gameObject.add_tree(tree);
		}
	}
}
