// Stand-in for Unity's asset serialization: ScriptableObjects and prefabs read from `<path>.json` under Resources (the format is in README.md) and filled field by field as Unity's serializer fills them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;

namespace UnityEngine {
	internal sealed class Json_Assets {
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		static readonly string[] s_node_keys = { "$name", "$active", "$position", "$rotation", "$scale", "$components", "$children" };
		readonly string m_path, m_name;
		GameObject m_root;
		readonly List<KeyValuePair<Component, JToken>> m_components = new List<KeyValuePair<Component, JToken>>();

		Json_Assets(string path, string name) { m_path = path; m_name = name; }

		// Reads the asset at <path>.json, registered under the path before its fields are filled (so cycles meet the same object); null if there is none.
		internal static Object load(string path) {
			string file = Resources.find_file(path, ".json");
			if (file == null) return null;
			Json_Assets reader = new Json_Assets(path, Path.GetFileNameWithoutExtension(file));
			try {
				JObject json = JToken.Parse(File.ReadAllText(file)) as JObject;
				if (json == null) return null;
				if (json["$class"] != null) reader.scriptable(json, typeof(ScriptableObject), path);
				else reader.prefab(json);
				Debug.Log("Resources: loaded " + path);
			} catch (Exception e) {
				reader.error(e.Message);
			}
			Object asset;
			Resources.s_assets.TryGetValue(path, out asset);
			return asset;
		}

		void error(string message) { Debug.LogError("Resources: " + m_path + ": " + message); }
		void warn(string key, Type type) { Debug.LogWarning("Resources: " + m_path + ": " + type.Name + " has no serialized field '" + key + "'"); }

		// A ScriptableObject gets its fields, then OnAfterDeserialize, Awake and OnEnable; an inline one (not registered) is named by its class.
		ScriptableObject scriptable(JObject json, Type want, string register_as) {
			Type type = find_type((string)json["$class"], want);
			if (type == null) return null;
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = register_as != null ? m_name : type.Name;
			if (register_as != null) Resources.add(register_as, so);
			fill(so, json, 0);
			so.on_created();
			return so;
		}

		// The tree is built first (the root registered, so out of the scene and never awake), then the components are filled.
		void prefab(JObject json) {
			m_root = node(json, null);
			foreach (KeyValuePair<Component, JToken> c in m_components) {
				fill(c.Key, c.Value, 0);
				if (c.Value["m_Enabled"] != null && c.Key is Behaviour) ((Behaviour)c.Key).enabled = (bool)c.Value["m_Enabled"];
			}
		}
		GameObject node(JObject json, Transform parent) {
			foreach (JProperty p in json.Properties())
				if (Array.IndexOf(s_node_keys, p.Name) < 0) warn(p.Name, typeof(GameObject));
			JToken[] components = (json["$components"] ?? new JArray()).ToArray();
			GameObject go = new GameObject((string)json["$name"] ?? m_name, components.Any(c => (string)c["$class"] == "RectTransform"));
			Transform t = go.transform;
			if ((object)parent == null) Resources.add(m_path, go); else t.attach_to(parent, -1);
			JToken v;
			if ((v = json["$position"]) != null) t.localPosition = (Vector3)read(v, typeof(Vector3), 0);
			if ((v = json["$rotation"]) != null) t.localRotation = Quaternion.Euler((Vector3)read(v, typeof(Vector3), 0));
			if ((v = json["$scale"]) != null) t.localScale = (Vector3)read(v, typeof(Vector3), 0);
			if ((v = json["$active"]) != null) go.SetActive((bool)v);
			foreach (JToken c in components) {
				Type type = find_type((string)c["$class"], typeof(Component));
				if (type != null) m_components.Add(new KeyValuePair<Component, JToken>(go.AddComponent(type), c));
			}
			foreach (JToken c in json["$children"] ?? new JArray()) node((JObject)c, t);
			return go;
		}

		// A class by simple name or full name, among the Object classes of the loaded assemblies.
		Type find_type(string name, Type want) {
			Type t;
			if (!s_types.TryGetValue(name ?? "", out t)) {
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)) {
					Type[] types;
					try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type x in types)
						if (x != null && typeof(Object).IsAssignableFrom(x)) {
							s_types[x.FullName] = x;
							s_types[x.Name] = s_types.ContainsKey(x.Name) && s_types[x.Name] != x ? null : x;
						}
				}
				s_types.TryGetValue(name ?? "", out t);
			}
			if (t != null && want.IsAssignableFrom(t) && !t.IsAbstract) return t;
			error("no " + want.Name + " class '" + name + "'" + (s_types.ContainsKey(name ?? "") && t == null ? " (ambiguous: give the full name)" : ""));
			return null;
		}

		// Fields as Unity serializes them: public or [SerializeField], not static, readonly, const or [NonSerialized]; bases first.
		static FieldInfo[] fields(Type type) {
			FieldInfo[] result;
			if (s_fields.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
				list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))));
			return s_fields[type] = list.ToArray();
		}

		// From an object of fields by name, or an array of them in declaration order; then Unity's defaults for what is still null, and OnAfterDeserialize.
		void fill(object target, JToken json, int depth) {
			FieldInfo[] fs = fields(target.GetType());
			JArray array = json as JArray;
			if (array != null) {
				for (int i = 0; i < array.Count && i < fs.Length; i++) set(target, fs[i], array[i], depth);
				if (array.Count > fs.Length) warn("[" + fs.Length + "]", target.GetType());
			} else foreach (JProperty p in ((JObject)json).Properties()) {
				if (p.Name == "$class" || p.Name == "m_Enabled" && target is Behaviour) continue;
				FieldInfo f = fs.FirstOrDefault(x => x.Name == p.Name);
				if (f == null) warn(p.Name, target.GetType()); else set(target, f, p.Value, depth);
			}
			foreach (FieldInfo f in fs)
				if (f.GetValue(target) == null) f.SetValue(target, blank(f.FieldType, depth));
			ISerializationCallbackReceiver receiver = target as ISerializationCallbackReceiver;
			if (receiver != null) receiver.OnAfterDeserialize();
		}
		void set(object target, FieldInfo f, JToken v, int depth) {
			try {
				f.SetValue(target, read(v, f.FieldType, depth + 1));
			} catch (Exception e) {
				error(target.GetType().Name + "." + f.Name + ": " + (e.InnerException ?? e).Message);
			}
		}

		// Unity never leaves these null: "", empty arrays and lists, a new [Serializable] class instance (to Unity's depth limit).
		object blank(Type t, int depth) {
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (is_list(t)) return Activator.CreateInstance(t);
			if (!t.IsClass || !t.IsSerializable || t.IsAbstract || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || (t.Namespace ?? "").StartsWith("System") || depth >= 10) return null;
			object o = create(t);
			fill(o, new JObject(), depth + 1);
			return o;
		}
		static bool is_list(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		static object create(Type t) {
			bool has_ctor = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
			return has_ctor ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
		}

		object read(JToken v, Type t, int depth) {
			if (v.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (typeof(Object).IsAssignableFrom(t)) return reference(v, t);
			if (t == typeof(AnimationCurve)) return new AnimationCurve((Keyframe[])read(v, typeof(Keyframe[]), depth));
			if (t.IsArray || is_list(t)) {
				Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				JArray a = (JArray)v;
				IList list = t.IsArray ? Array.CreateInstance(e, a.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < a.Count; i++)
					if (t.IsArray) list[i] = read(a[i], e, depth); else list.Add(read(a[i], e, depth));
				return list;
			}
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return v.ToObject(t);
			// Vector2/3, Quaternion, Color, Rect, Keyframe, ... as an array of floats given to their constructor.
			ConstructorInfo ctor = v is JArray && t.IsValueType && t.Namespace == "UnityEngine" ? t.GetConstructor(Enumerable.Repeat(typeof(float), v.Count()).ToArray()) : null;
			if (ctor != null) return ctor.Invoke(v.Select(x => (object)(float)x).ToArray());
			object o = create(t);
			fill(o, v, depth);
			return o;
		}

		// A Resources path, "." or "./child/path" inside this prefab, or an inline sub-asset ScriptableObject.
		Object reference(JToken v, Type t) {
			if (v is JObject) return scriptable((JObject)v, t, null);
			string s = (string)v;
			if (s != "." && !s.StartsWith("./")) return Resources.Load(s, t);
			if ((object)m_root == null) throw new ArgumentException("'" + s + "' outside a prefab");
			Transform at = s == "." ? m_root.transform : m_root.transform.Find(s.Substring(2));
			if ((object)at == null) throw new ArgumentException("no object at '" + s + "'");
			return t.IsAssignableFrom(typeof(GameObject)) ? (Object)at.gameObject : at.GetComponent(t);
		}
	}
}
