using System.Reflection;
using UnityEngine;

namespace N_combat_path
{
	/// <summary>
	/// A level's conditional logic: subclasses declare public bool methods taking one event by ref (any name), which
	/// return whether they fired; they call trigger_actions() to play this trigger's actions.
	/// </summary>
	public class Combat_Path_Trigger : ScriptableObject
	{
		[SerializeField]
		private Combat_Path_Action[] m_actions;

		// like a one-shot volume: once triggered, it fires no more this combat
		[SerializeField]
		private bool m_is_one_shot = true;

		[System.NonSerialized]
		public bool m_triggered;

		public void notify_event<T>(ref T e)
		{
			if (m_triggered && m_is_one_shot)
			{
				return;
			}

			// Every public method taking a single by-ref T runs, inherited ones included, in no
			// guaranteed order.
			foreach (MethodInfo method in GetType().GetMethods())
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 1 && parameters[0].ParameterType == typeof(T).MakeByRefType())
				{
					object[] arguments = { e };
					method.Invoke(this, arguments);
					// Invoke writes by-ref results into the array, so this copy passes changes
					// back to the caller.
					e = (T)arguments[0];
				}
			}
		}

		protected void trigger_actions()
		{
			// Set before the actions play, so events they raise see a one-shot trigger as already
			// fired.
			m_triggered = true;
			foreach (Combat_Path_Action action in m_actions)
			{
				action.play_on_target(null);
			}
		}
	}
}
