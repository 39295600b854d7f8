// Stand-in for Unity's UnityEngine.Object (names, Unity-style null for destroyed objects, Destroy, Find, Instantiate), HideFlags and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	[Flags]
	public enum HideFlags { None = 0 }

	public class Object {
		static int s_next_id;
		int m_id = ++s_next_id;
		string m_name = "";
		internal bool m_destroyed;

		public string name { get { return read_name(); } set { write_name(value); } }
		internal virtual string read_name() { return m_name; }
		internal virtual void write_name(string value) { m_name = value ?? ""; }

		public int GetInstanceID() { return m_id; }
		public override int GetHashCode() { return m_id; }
		public override bool Equals(object other) {
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool is_null(Object o) { return (object)o == null || o.m_destroyed; }
		public static bool operator ==(Object a, Object b) {
			if ((object)a == null || (object)b == null) return is_null(a) && is_null(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !is_null(o); }

		// Takes effect at the end of the current frame (Player_Loop.run_frame).
		public static void Destroy(Object obj) {
			if (!is_null(obj)) Player_Loop.queue_destroy(obj);
		}
		public static void DestroyImmediate(Object obj) {
			if (!is_null(obj)) obj.destroy_now();
		}
		internal virtual void destroy_now() { m_destroyed = true; }

		// Marks the root of the object's hierarchy to survive single-mode scene loads.
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			if (is_null(go)) return;
			Transform t = go.transform;
			while ((object)t.parent != null) t = t.parent;
			t.gameObject.m_dont_destroy = true;
		}

		public static Object FindObjectOfType(Type type) {
			Object[] all = find_all(type, false);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type) { return find_all(type, false); }

		// Live objects of the type; with include_all also inactive ones and prefab assets. The array's element type is `type`.
		internal static Object[] find_all(Type type, bool include_all) {
			List<Object> found = new List<Object>();
			foreach (Component c in Player_Loop.s_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c) && (include_all || c.gameObject.activeInHierarchy)) found.Add(c);
			if (type.IsAssignableFrom(typeof(GameObject)))
				foreach (Component c in Player_Loop.s_components)
					if (c is Transform && !c.m_destroyed && (include_all || c.gameObject.activeInHierarchy)) found.Add(c.gameObject);
			foreach (ScriptableObject s in Player_Loop.s_scriptables)
				if (!s.m_destroyed && type.IsInstanceOfType(s)) found.Add(s);
			if (include_all)
				foreach (Object o in Resources.s_assets.Values)
					if (!is_null(o) && type.IsInstanceOfType(o) && !found.Contains(o)) found.Add(o);
			Object[] result = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
			found.CopyTo(result);
			return result;
		}

		public static T Instantiate<T>(T original) where T : Object {
			if (is_null(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return (T)clone(original, false, Vector3.zero, Quaternion.identity);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			if (is_null(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return (T)clone(original, true, position, rotation);
		}

		// A GameObject (or a component's GameObject) is cloned with its whole tree, placed like the original unless a pose is given.
		static Object clone(Object original, bool posed, Vector3 position, Quaternion rotation) {
			Dictionary<object, object> map = new Dictionary<object, object>(Ref_Eq.instance);
			GameObject go = original as GameObject;
			if ((object)go == null && original is Component) go = ((Component)original).gameObject;
			if ((object)go == null) {
				// ScriptableObject, Material, ...: a field-by-field copy.
				Object copy = (Object)s_memberwise_clone.Invoke(original, null);
				map[original] = copy;
				copy.reset_identity();
				copy.name = original.name + "(Clone)";
				copy_fields(original, copy, map);
				ScriptableObject so = copy as ScriptableObject;
				if ((object)so != null) so.on_created();
				return copy;
			}
			GameObject root = clone_tree(go, map, true);
			root.name = go.name + "(Clone)";
			foreach (object key in new List<object>(map.Keys)) {
				Component src = key as Component;
				if ((object)src != null && !(src is Transform)) copy_fields(src, (Component)map[key], map);
			}
			Transform rt = root.transform, ot = go.transform;
			rt.localScale = ot.localScale;
			rt.position = posed ? position : ot.position;
			rt.rotation = posed ? rotation : ot.rotation;
			root.m_active_self = go.m_active_self;
			root.sync_tree();
			return (Object)map[original];
		}

		// Builds the copy of a GameObject tree, inactive until the caller turns the root on; components are created but not yet filled.
		static GameObject clone_tree(GameObject src, Dictionary<object, object> map, bool is_root) {
			GameObject copy = new GameObject(src.name, src.transform is RectTransform);
			copy.m_active_self = is_root ? false : src.m_active_self;
			copy.tag = src.tag;
			copy.layer = src.layer;
			map[src] = copy;
			map[src.transform] = copy.transform;
			copy.transform.copy_local(src.transform);
			foreach (Component c in src.m_components) {
				if (c is Transform) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.transform.m_children) {
				GameObject cc = clone_tree(child.gameObject, map, false);
				cc.transform.attach_to(copy.transform, -1);
			}
			return copy;
		}

		static readonly MethodInfo s_memberwise_clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		internal virtual void reset_identity() {
			m_id = ++s_next_id;
			m_destroyed = false;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		// Instance fields of `type` and its bases below the stand-in's core classes.
		static FieldInfo[] fields_of(Type type) {
			FieldInfo[] result;
			if (s_fields.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			result = list.ToArray();
			s_fields[type] = result;
			return result;
		}

		// All fields but delegates (which Unity cannot serialize: the copy keeps its own). As Unity's serialization round trip: OnBeforeSerialize on the original, the copy, OnAfterDeserialize on the copy.
		static void copy_fields(Object src, Object dst, Dictionary<object, object> map) {
			ISerializationCallbackReceiver receiver = src as ISerializationCallbackReceiver;
			if (receiver != null) receiver.OnBeforeSerialize();
			// Every instance field is copied here, private and unmarked ones too, whereas Unity's
			// Instantiate copies only serialized fields (public or marked SerializeField, of a
			// serializable type) and leaves the others at the values the new object's own
			// initializers give.
			foreach (FieldInfo f in fields_of(src.GetType()))
				if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(dst, copy_value(f.GetValue(src), map));
			Behaviour b = src as Behaviour;
			if ((object)b != null) ((Behaviour)dst).m_enabled = b.m_enabled;
			if (receiver != null) ((ISerializationCallbackReceiver)dst).OnAfterDeserialize();
		}

		static readonly Dictionary<Type, bool> s_deep = new Dictionary<Type, bool>();
		// Whether values of the type may hold something to copy or re-point.
		static bool needs_copy(Type t) {
			bool result;
			if (s_deep.TryGetValue(t, out result)) return result;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Delegate).IsAssignableFrom(t) || typeof(Type).IsAssignableFrom(t) || typeof(MemberInfo).IsAssignableFrom(t)) result = false;
			else if (!t.IsValueType) result = true;
			else {
				s_deep[t] = false;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (needs_copy(f.FieldType)) { result = true; break; }
			}
			s_deep[t] = result;
			return result;
		}

		// Arrays, lists and [Serializable] non-Object class instances are copied; Objects inside the cloned tree are re-pointed.
		static object copy_value(object v, Dictionary<object, object> map) {
			if (v == null) return null;
			Type t = v.GetType();
			if (!needs_copy(t)) return v;
			object done;
			if (map.TryGetValue(v, out done)) return done;
			if (v is Object) return v;
			if (t.IsValueType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(v, copy_value(f.GetValue(v), map));
				return v;
			}
			Array a = v as Array;
			if (a != null) {
				Array ac = (Array)a.Clone();
				map[v] = ac;
				if (needs_copy(t.GetElementType()) && a.Rank == 1)
					for (int i = 0; i < a.Length; i++) ac.SetValue(copy_value(a.GetValue(i), map), i);
				return ac;
			}
			// An instance of a class not marked Serializable is shared by reference with the copy,
			// whereas Unity does not serialize such a field at all, so the clone keeps its own
			// initial value.
			if (!t.IsSerializable) return v;
			object copy = s_memberwise_clone.Invoke(v, null);
			map[v] = copy;
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (needs_copy(f.FieldType) || f.FieldType == typeof(object)) f.SetValue(copy, copy_value(f.GetValue(v), map));
			return copy;
		}

		sealed class Ref_Eq : IEqualityComparer<object> {
			public static readonly Ref_Eq instance = new Ref_Eq();
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		// Life-cycle messages found by name (any access, declared on the class or a base), cached per type.
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		internal static MethodInfo find_method(Type type, string name) {
			Dictionary<string, MethodInfo> of_type;
			if (!s_messages.TryGetValue(type, out of_type)) s_messages[type] = of_type = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (of_type.TryGetValue(name, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			of_type[name] = m;
			return m;
		}

		// Calls a message if the object's class declares it; exceptions are logged like Unity does and swallowed.
		internal bool send(string message) {
			MethodInfo m = find_method(GetType(), message);
			if (m == null) return false;
			// The return value is dropped, so a message written as an IEnumerator, such as a
			// coroutine Start, never runs its body, unlike Unity, which runs such a Start as a
			// coroutine.
			invoke(m, null);
			return true;
		}
		internal object invoke(MethodInfo m, object[] args) {
			try {
				return m.Invoke(this, args);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException != null ? e.InnerException.ToString() : e.ToString());
			}
			return null;
		}
	}

	public class ScriptableObject : Object {
		public ScriptableObject() { Player_Loop.s_scriptables.Add(this); }

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type) {
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.on_created();
			return so;
		}

		internal void on_created() {
			if (!Player_Loop.s_scriptables.Contains(this)) Player_Loop.s_scriptables.Add(this);
			send("Awake");
			if (!m_destroyed) send("OnEnable");
		}

		internal override void destroy_now() {
			if (m_destroyed) return;
			m_destroyed = true;
			send("OnDisable");
			send("OnDestroy");
			Player_Loop.s_scriptables.Remove(this);
		}
	}
}
