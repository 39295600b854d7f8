// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour: life-cycle state, lookups, coroutines, Invoke and SendMessage.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject m_game_object;
		internal bool m_awoken, m_on, m_started;

		public GameObject gameObject { get { return m_game_object; } }
		public Transform transform { get { return (object)m_game_object == null ? null : m_game_object.transform; } }
		public string tag { get { return m_game_object.tag; } set { m_game_object.tag = value; } }
		internal override string read_name() { return (object)m_game_object == null ? base.read_name() : m_game_object.name; }
		internal override void write_name(string value) { if ((object)m_game_object == null) base.write_name(value); else m_game_object.name = value; }

		public Component GetComponent(Type type) { return m_game_object.GetComponent(type); }
		public T GetComponent<T>() { return m_game_object.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return m_game_object.GetComponents(type); }
		public T[] GetComponents<T>() { return m_game_object.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return m_game_object.GetComponentInChildren(type, includeInactive); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_game_object.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_game_object.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_game_object.GetComponentsInChildren<T>(includeInactive); }
		public Component GetComponentInParent(Type type) { return m_game_object.GetComponentInParent(type); }
		public T GetComponentInParent<T>() { return m_game_object.GetComponentInParent<T>(); }

		// Calls the named method (any access, no parameter or one) on every MonoBehaviour of the GameObject.
		public void SendMessage(string methodName) { send_message(methodName, null, false); }
		public void SendMessage(string methodName, object value) { send_message(methodName, value, true); }
		void send_message(string method_name, object value, bool with_value) {
			bool received = false;
			foreach (Component c in m_game_object.m_components.ToArray()) {
				if (!(c is MonoBehaviour) || c.m_destroyed) continue;
				for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
					MethodInfo m = null;
					foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (candidate.Name != method_name) continue;
						ParameterInfo[] ps = candidate.GetParameters();
						if (ps.Length == 0 || (ps.Length == 1 && with_value && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))) { m = candidate; break; }
					}
					if (m == null) continue;
					c.invoke(m, m.GetParameters().Length == 0 ? null : new object[] { value });
					received = true;
					break;
				}
			}
			if (!received) Debug.LogError("SendMessage " + method_name + " has no receiver!");
		}

		internal virtual bool enabled_self() { return true; }

		// Awake once the object is first active, then OnEnable/OnDisable as "active and enabled" changes.
		internal void sync() {
			if (m_destroyed || m_game_object.m_dying) return;
			bool active = m_game_object.activeInHierarchy;
			if (active && !m_awoken) {
				m_awoken = true;
				send("Awake");
				if (m_destroyed || m_game_object.m_dying) return;
				active = m_game_object.activeInHierarchy;
			}
			if (!active && this is MonoBehaviour) Player_Loop.stop_coroutines((MonoBehaviour)this, null);
			bool on = active && enabled_self();
			if (on == m_on) return;
			m_on = on;
			send(on ? "OnEnable" : "OnDisable");
		}

		internal void turn_off() {
			if (m_on) {
				m_on = false;
				send("OnDisable");
			}
			MonoBehaviour mb = this as MonoBehaviour;
			if ((object)mb != null) {
				Player_Loop.stop_coroutines(mb, null);
				mb.CancelInvoke();
			}
		}
		internal void finish() {
			if (m_destroyed) return;
			if (m_awoken) send("OnDestroy");
			m_destroyed = true;
		}

		internal override void destroy_now() {
			if (m_destroyed) return;
			if (this is Transform) {
				Debug.LogError("Can't destroy Transform component of '" + name + "'. Destroy the GameObject instead.");
				return;
			}
			turn_off();
			finish();
			m_game_object.m_components.Remove(this);
		}
	}

	public class Behaviour : Component {
		internal bool m_enabled = true;
		public bool enabled {
			get { return m_enabled; }
			set {
				if (m_enabled == value) return;
				m_enabled = value;
				sync();
			}
		}
		public bool isActiveAndEnabled { get { return m_on; } }
		internal override bool enabled_self() { return m_enabled; }
	}

	public class MonoBehaviour : Behaviour {
		// Runs the routine to its first yield now; Player_Loop resumes it each frame after Update.
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) throw new ArgumentNullException("routine");
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			Player_Loop.s_coroutines.Add(c);
			c.step();
			return c;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_owner == this) routine.m_done = true; }
		public void StopCoroutine(IEnumerator routine) { Player_Loop.stop_coroutines(this, routine); }
		public void StopAllCoroutines() { Player_Loop.stop_coroutines(this, null); }

		// Calls the named method (any access, no parameters) after `time` seconds of game time, at the earliest next frame.
		public void Invoke(string methodName, float time) {
			Player_Loop.s_invokes.Add(new Player_Loop.Pending_Invoke { owner = this, method = methodName, due = Time.time + time, frame = Time.frameCount });
		}
		public void CancelInvoke() { Player_Loop.s_invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { Player_Loop.s_invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
	}

	public class YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	// A running coroutine: a stack of iterators (nested IEnumerators run first) and what it waits for.
	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		readonly System.Collections.Generic.Stack<IEnumerator> m_stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal bool m_done;
		int m_frame = -1;
		float m_wait_until = -1f;
		Coroutine m_wait_for;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			m_owner = owner;
			m_routine = routine;
			m_stack.Push(routine);
		}

		internal bool ready() {
			if (m_done || m_frame >= Time.frameCount) return false;
			if (m_wait_for != null) return m_wait_for.m_done;
			return m_wait_until < 0f || Time.time >= m_wait_until;
		}

		internal void step() {
			m_frame = Time.frameCount;
			m_wait_until = -1f;
			m_wait_for = null;
			while (!m_done) {
				IEnumerator top = m_stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Debug.LogError(e.ToString());
					m_done = true;
					return;
				}
				if (m_done) return;
				if (!more) {
					m_stack.Pop();
					if (m_stack.Count == 0) m_done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { m_stack.Push((IEnumerator)y); continue; }
				WaitForSeconds w = y as WaitForSeconds;
				if (w != null) { m_wait_until = Time.time + w.m_seconds; return; }
				Coroutine other = y as Coroutine;
				if (other != null) {
					if (other.m_done) continue;
					m_wait_for = other;
				}
				return;
			}
		}
	}
}
