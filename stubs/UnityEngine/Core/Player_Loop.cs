// Stand-in for Unity's player loop and UnityEngine.Time: the host runs frames (Start, Update, coroutines, Invoke, LateUpdate, OnGUI, end-of-frame destroys and scene loads).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine {
	public static class Time {
		static readonly Stopwatch s_clock = Stopwatch.StartNew();
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }
	}

	public static class Player_Loop {
		internal static readonly List<Transform> s_roots = new List<Transform>();
		internal static readonly List<Transform> s_asset_roots = new List<Transform>();
		internal static readonly List<Component> s_components = new List<Component>();
		internal static readonly List<ScriptableObject> s_scriptables = new List<ScriptableObject>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<Pending_Invoke> s_invokes = new List<Pending_Invoke>();
		static readonly List<Object> s_destroy_queue = new List<Object>();

		internal sealed class Pending_Invoke {
			public MonoBehaviour owner;
			public string method;
			public float due;
			public int frame;
		}

		// One frame of game time: delta_time seconds, scaled by Time.timeScale.
		public static void run_frame(float delta_time) {
			Time.frameCount++;
			Time.deltaTime = delta_time * Time.timeScale;
			Time.time += Time.deltaTime;
			s_components.RemoveAll(c => c.m_destroyed);

			// Start, before the first Update of each enabled behaviour (also for ones enabled by another's Start).
			for (int pass = 0; pass < 100; pass++) {
				bool any = false;
				foreach (Component c in s_components.ToArray()) {
					if (c.m_destroyed || !c.m_on || c.m_started) continue;
					c.m_started = true;
					any = true;
					c.send("Start");
				}
				if (!any) break;
			}

			Component[] live = s_components.ToArray();
			foreach (Component c in live)
				if (!c.m_destroyed && c.m_on && c.m_started) c.send("Update");

			// Repeated so that a coroutine waiting for one that just finished resumes in the same frame.
			for (bool stepped = true; stepped; ) {
				stepped = false;
				foreach (Coroutine co in s_coroutines.ToArray()) {
					if (co.m_done) continue;
					if (co.m_owner.m_destroyed || !co.m_owner.gameObject.activeInHierarchy) { co.m_done = true; continue; }
					if (co.ready()) { co.step(); stepped = true; }
				}
			}
			s_coroutines.RemoveAll(co => co.m_done);

			foreach (Pending_Invoke i in s_invokes.ToArray()) {
				if (i.owner.m_destroyed) { s_invokes.Remove(i); continue; }
				if (Time.frameCount <= i.frame || Time.time < i.due || !s_invokes.Contains(i)) continue;
				s_invokes.Remove(i);
				MethodInfo m = Object.find_method(i.owner.GetType(), i.method);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else i.owner.invoke(m, null);
			}

			foreach (Component c in live)
				if (!c.m_destroyed && c.m_on && c.m_started) c.send("LateUpdate");
			GUI.run_pass(live);

			flush_destroys();
			SceneManagement.SceneManager.run_pending_loads();
			flush_destroys();
		}

		// Destroys every object, clears the queues and registries and resets Time, Input and the other kept state (for tests).
		public static void reset() {
			s_destroy_queue.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			foreach (Transform t in s_roots.ToArray()) Object.DestroyImmediate(t.gameObject);
			foreach (Transform t in s_asset_roots.ToArray()) Object.DestroyImmediate(t.gameObject);
			foreach (ScriptableObject s in s_scriptables.ToArray()) Object.DestroyImmediate(s);
			s_roots.Clear();
			s_asset_roots.Clear();
			s_components.Clear();
			s_scriptables.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroy_queue.Clear();
			Resources.s_assets.Clear();
			SceneManagement.SceneManager.reset();
			Time.deltaTime = 0f;
			Time.time = 0f;
			Time.timeScale = 1f;
			Time.frameCount = 0;
			Input.reset();
			Application.quit_requested = false;
			Screen.reset();
			Cursor.reset();
			GUILayout.reset();
			GUI.reset();
			GUIUtility.reset();
		}

		internal static void queue_destroy(Object obj) {
			if (!s_destroy_queue.Contains(obj)) s_destroy_queue.Add(obj);
		}
		static void flush_destroys() {
			while (s_destroy_queue.Count > 0) {
				Object[] batch = s_destroy_queue.ToArray();
				s_destroy_queue.Clear();
				foreach (Object o in batch) Object.DestroyImmediate(o);
			}
		}

		// Stops the owner's coroutines (only the one begun with `routine` if given).
		internal static void stop_coroutines(MonoBehaviour owner, System.Collections.IEnumerator routine) {
			foreach (Coroutine co in s_coroutines)
				if (ReferenceEquals(co.m_owner, owner) && (routine == null || ReferenceEquals(co.m_routine, routine))) co.m_done = true;
		}
	}
}
