// Stand-in for Unity's UnityEngine.Resources, TextAsset and UnityEngine.SceneManagement: assets registered by the host or read from JSON (Json_Assets.cs), text files under Resources folders, blank art placeholders, scenes built by a host callback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
	public class TextAsset : Object {
		readonly byte[] m_bytes;
		public TextAsset() : this("") {}
		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
		public byte[] bytes { get { return (byte[])m_bytes.Clone(); } }
		public override string ToString() { return text; }
	}

	public static class Resources {
		internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly string[] s_text_extensions = { ".txt", ".json", ".xml", ".bytes", ".csv" };

		// Registers an asset (prefab, data asset, ...) under a Resources path (matched ignoring case). A GameObject becomes a prefab: out of the scene, never awake or updated.
		public static void add(string path, Object asset) {
			s_assets[path] = asset;
			GameObject go = asset as GameObject;
			if ((object)go == null && asset is Component) go = ((Component)asset).gameObject;
			if ((object)go == null || (object)go.transform.parent != null || go.m_is_asset) return;
			Player_Loop.s_roots.Remove(go.transform);
			Player_Loop.s_asset_roots.Add(go.transform);
			go.m_is_asset = true;
			go.sync_tree();
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance) {
			Type type = systemTypeInstance;
			Object asset;
			if (!(s_assets.TryGetValue(path, out asset) && asset) && type != typeof(TextAsset)) asset = Json_Assets.load(path);
			// A TextAsset request reads the file's text even when its asset was loaded.
			if (asset && (type != typeof(TextAsset) || asset is TextAsset)) {
				if (type.IsInstanceOfType(asset)) return asset;
				GameObject go = asset as GameObject;
				if ((object)go == null && asset is Component) go = ((Component)asset).gameObject;
				if ((object)go != null) {
					if (type == typeof(GameObject)) return go;
					if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
				}
				return null;
			}
			if (type.IsAssignableFrom(typeof(TextAsset))) {
				string file = find_file(path, s_text_extensions);
				if (file != null) {
					TextAsset ta = new TextAsset(File.ReadAllBytes(file));
					ta.name = Path.GetFileNameWithoutExtension(file);
					Debug.Log("Resources: loaded " + path);
					return ta;
				}
			}
			if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null
				&& !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && !typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(TextAsset) && type != typeof(Object)) {
				Object blank = (Object)Activator.CreateInstance(type);
				int slash = path.LastIndexOf('/');
				blank.name = slash < 0 ? path : path.Substring(slash + 1);
				return blank;
			}
			// The game's data that is not in this checkout: say so, as a player without it would show nothing.
			Debug.LogWarning("Resources: nothing at " + path + " (" + type.Name + ")");
			return null;
		}

		// <dataPath>/Resources/<path>.<extension>; folder and file names are matched ignoring case, as on the platforms Unity runs on.
		internal static string find_file(string path, params string[] extensions) {
			string dir = find_ci(Application.dataPath, "Resources");
			if (dir == null) return null;
			string[] parts = path.Replace('\\', '/').Split('/');
			for (int i = 0; dir != null && i < parts.Length - 1; i++) dir = find_ci(dir, parts[i]);
			if (dir == null) return null;
			foreach (string ext in extensions) {
				string file = find_ci(dir, parts[parts.Length - 1] + ext);
				if (file != null && File.Exists(file)) return file;
			}
			return null;
		}
		static string find_ci(string dir, string entry) {
			if (!Directory.Exists(dir)) return null;
			string exact = Path.Combine(dir, entry);
			if (File.Exists(exact) || Directory.Exists(exact)) return exact;
			foreach (string e in Directory.GetFileSystemEntries(dir))
				if (string.Equals(Path.GetFileName(e), entry, StringComparison.OrdinalIgnoreCase)) return e;
			return null;
		}

		// Registered assets stay registered; loaded text and blank placeholders are not cached, so there is nothing to free.
		public static void UnloadAsset(Object assetToUnload) {}

		// Every object of the type, active or not, prefab assets and registered assets included.
		public static T[] FindObjectsOfTypeAll<T>() where T : Object {
			Object[] all = Object.find_all(typeof(T), true);
			T[] result = new T[all.Length];
			Array.Copy(all, result, all.Length);
			return result;
		}
	}
}

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	// A loaded scene: its name, and a handle that a new load of the same scene changes.
	public struct Scene {
		internal Scene(string name, int handle) { this.name = name; this.handle = handle; }
		public string name { get; }
		public int handle { get; }
	}

	public static class SceneManager {
		static Action<string> s_builder;
		static Scene s_active = new Scene("", 0);
		static int s_last_handle;

		public static Scene GetActiveScene() { return s_active; }
		static readonly List<KeyValuePair<string, LoadSceneMode>> s_pending = new List<KeyValuePair<string, LoadSceneMode>>();

		// The host's scene builder: called with the scene name, it creates the scene's objects.
		public static void set_scene_builder(Action<string> builder) { s_builder = builder; }

		// Loads at the end of the current frame; a single load first destroys the root objects not marked DontDestroyOnLoad.
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) {
			s_pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
		}

		internal static void run_pending_loads() {
			while (s_pending.Count > 0) {
				KeyValuePair<string, LoadSceneMode> load = s_pending[0];
				s_pending.RemoveAt(0);
				if (s_builder == null) {
					Debug.LogError("Scene '" + load.Key + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
					continue;
				}
				if (load.Value == LoadSceneMode.Single)
					foreach (Transform root in Player_Loop.s_roots.ToArray())
						if (!root.gameObject.m_dont_destroy) Object.DestroyImmediate(root.gameObject);
				if (load.Value == LoadSceneMode.Single) s_active = new Scene(load.Key, ++s_last_handle);
				try {
					s_builder(load.Key);
				} catch (Exception e) {
					Debug.LogError(e.ToString());
				}
			}
		}
		internal static void reset() {
			s_builder = null;
			s_pending.Clear();
			s_active = new Scene("", 0);
		}
	}
}
