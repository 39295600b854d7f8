// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvents with runtime listeners and host-added persistent listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events {
	/// <summary>
	/// Events call their persistent listeners, found by reflection from the host API, before their
	/// runtime ones; an exception from either kind ends that invoke and skips the listeners after
	/// it.
	/// </summary>
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

	// Listeners set up in the inspector (persistent) run first, in the order added, then the runtime ones.
	[Serializable]
	public abstract class UnityEventBase {
		[Serializable]
		class Persistent_Call {
			public Object target;
			public MethodInfo method;
			public object[] arguments;
			public UnityEventCallState state = UnityEventCallState.RuntimeOnly;
		}

		readonly List<Persistent_Call> m_persistent = new List<Persistent_Call>();
		readonly Type[] m_argument_types;

		internal UnityEventBase(params Type[] argument_types) { m_argument_types = argument_types; }

		public int GetPersistentEventCount() { return m_persistent.Count; }

		public void SetPersistentListenerState(int index, UnityEventCallState state) { m_persistent[index].state = state; }

		// Host API: what a scene would have serialized. With no arguments the method gets the event's own arguments
		// (or none if it takes none); with arguments it is called with those fixed values.
		public void add_persistent_listener(Object target, string method_name, params object[] arguments) {
			// Any number of fixed arguments is accepted here, while a persistent call serialized
			// in a Unity scene holds at most one.
			if ((object)target == null) throw new ArgumentNullException("target");
			Type[] types = new Type[arguments.Length];
			for (int i = 0; i < arguments.Length; i++) types[i] = arguments[i] == null ? null : arguments[i].GetType();
			MethodInfo method = arguments.Length > 0 ? find_method(target.GetType(), method_name, types)
				: (find_method(target.GetType(), method_name, m_argument_types) ?? find_method(target.GetType(), method_name, new Type[0]));
			if (method == null) throw new ArgumentException("No method " + method_name + " fitting the arguments on " + target.GetType().Name);
			m_persistent.Add(new Persistent_Call { target = target, method = method, arguments = arguments.Length > 0 ? arguments : null });
		}

		static MethodInfo find_method(Type type, string name, Type[] types) {
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(flags)) {
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length != types.Length) continue;
					bool fits = true;
					for (int i = 0; i < ps.Length; i++) {
						Type p = ps[i].ParameterType;
						if (types[i] == null ? p.IsValueType : !p.IsAssignableFrom(types[i])) fits = false;
					}
					if (fits) return m;
				}
			}
			return null;
		}

		internal void invoke_persistent(object[] event_arguments) {
			Persistent_Call[] calls = m_persistent.ToArray();
			foreach (Persistent_Call call in calls) {
				if (call.state == UnityEventCallState.Off || call.target == null) continue;
				object[] args = call.arguments;
				if (args == null) args = call.method.GetParameters().Length == 0 ? new object[0] : event_arguments;
				try {
					call.method.Invoke(call.method.IsStatic ? null : call.target, args);
				} catch (TargetInvocationException e) {
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase {
		readonly List<UnityAction> m_calls = new List<UnityAction>();

		public UnityEvent() : base() { }

		public void AddListener(UnityAction call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction call) { m_calls.RemoveAll(c => c.Equals(call)); }

		public void Invoke() {
			invoke_persistent(new object[0]);
			foreach (UnityAction call in m_calls.ToArray()) call();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase {
		readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();

		protected UnityEvent() : base(typeof(T0)) { }

		public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_calls.RemoveAll(c => c.Equals(call)); }

		public void Invoke(T0 arg0) {
			invoke_persistent(new object[] { arg0 });
			foreach (UnityAction<T0> call in m_calls.ToArray()) call(arg0);
		}
	}
}
