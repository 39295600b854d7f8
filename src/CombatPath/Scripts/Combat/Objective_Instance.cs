/*
 * Tracks one objective's progress during combat by forwarding each listened event to its
 * Objective_Data, which updates the per-instance buffer. The instance owns the buffer, and the
 * data decides how events change it. After each event the instance compares the buffer's satisfied
 * flag before and after, and runs every registered callback with itself only when the flag turns
 * from false to true. initialize must run before events, descriptions or set_buffer, because it
 * creates the buffer, stores the data and lets the data seed the buffer.
 */
using N_game;
using System.Collections.Generic;

#region Objective_Instance

namespace N_combat_path
{
	public class Objective_Instance : Event_Listener
	{
		#region Member_Fields

		[UnityEngine.SerializeField]
		private Objective_Data m_data;
		[UnityEngine.SerializeField]
		private Objective_Instance_Buffer m_buffer;

		/// <summary>
		/// Created on the first registration, so an instance with no listeners keeps it null and
		/// on_satisfied skips the loop.
		/// </summary>
		private List<On_Satisfied_Callback> m_satisfied_callbacks;

		#endregion // Member_Fields

		#region Member_Data

		public delegate void On_Satisfied_Callback(Objective_Instance instance);
		#endregion // Member_Data

		#region Public_Methods

		public void initialize(Objective_Data data)
		{
			m_buffer = new Objective_Instance_Buffer();
			m_buffer.initialize();
			m_data = data;
			// The data fills the fresh buffer after its own initialize, so data-specific starting
			// values replace the defaults.
			m_data.initialize_buffer(ref m_buffer);
		}

		public bool is_satisfied()
		{
			return m_buffer.is_satisfied;
		}

		/// <summary>
		/// Callbacks are only added, never removed, and the same delegate added twice runs twice.
		/// </summary>
		public void add_satisfaction_callback(On_Satisfied_Callback callback)
		{
			if (m_satisfied_callbacks == null)
			{
				m_satisfied_callbacks = new List<On_Satisfied_Callback>();
			}

			m_satisfied_callbacks.Add(callback);
		}

		public string get_description()
		{
			return m_data.get_description(ref m_buffer);
		}

		public Objective_Instance_Buffer get_buffer()
		{
			return m_buffer;
		}

		/// <summary>
		/// Copies the counters and the satisfied flag into the existing buffer without firing
		/// callbacks, even if the copied flag is true.
		/// </summary>
		public void set_buffer(Objective_Instance_Buffer buffer)
		{
			m_buffer.ints = buffer.ints;
			m_buffer.is_satisfied = buffer.is_satisfied;
		}

		#endregion // Public_Methods

		#region Private_Methods

		/// <summary>
		/// Runs the callbacks in registration order, passing this instance so a shared callback can
		/// tell which objective finished.
		/// </summary>
		private void on_satisfied()
		{
			if (m_satisfied_callbacks != null)
			{
				foreach (On_Satisfied_Callback callback in m_satisfied_callbacks)
				{
					callback(this);
				}
			}
		}

		#endregion // Private_Methods

		#region Event_Listener

		public override void notify_actor_died(ref event_actor_died e)
		{
			bool was_satisfied = m_buffer.is_satisfied;
			m_data.notify_actor_died(ref m_buffer, ref e);
			// Fires only on the false-to-true change: true to true or true to false fires nothing,
			// and a later return to true fires again.
			if (m_buffer.is_satisfied && was_satisfied != m_buffer.is_satisfied)
			{
				on_satisfied();
			}
		}

		public override void notify_checkpoint_reached(ref Event_Listener.event_checkpoint_reached e)
		{
			bool was_satisfied = m_buffer.is_satisfied;
			m_data.notify_checkpoint_reached(ref m_buffer, ref e);
			if (m_buffer.is_satisfied && was_satisfied != m_buffer.is_satisfied)
			{
				on_satisfied();
			}
		}

		public override void notify_healing_dealt(ref event_healing_dealt e)
		{
			bool was_satisfied = m_buffer.is_satisfied;
			m_data.notify_healing_dealt(ref m_buffer, ref e);
			if (m_buffer.is_satisfied && was_satisfied != m_buffer.is_satisfied)
			{
				on_satisfied();
			}
		}

		public override void notify_damage_dealt(ref event_damage_dealt e)
		{
			bool was_satisfied = m_buffer.is_satisfied;
			m_data.notify_damage_dealt(ref m_buffer, ref e);
			if (m_buffer.is_satisfied && was_satisfied != m_buffer.is_satisfied)
			{
				on_satisfied();
			}
		}

		public override void notify_buff_applied(ref event_buff_applied e)
		{
			bool was_satisfied = m_buffer.is_satisfied;
			m_data.notify_buff_applied(ref m_buffer, ref e);
			if (m_buffer.is_satisfied && was_satisfied != m_buffer.is_satisfied)
			{
				on_satisfied();
			}
		}

		public override void notify_end_turn(ref event_end_turn e)
		{
			bool was_satisfied = m_buffer.is_satisfied;
			m_data.notify_end_turn(ref m_buffer, ref e);
			if (m_buffer.is_satisfied && was_satisfied != m_buffer.is_satisfied)
			{
				on_satisfied();
			}
		}

		public override void notify_combat_won(ref event_combat_won e)
		{
			bool was_satisfied = m_buffer.is_satisfied;
			m_data.notify_combat_won(ref m_buffer, ref e);
			if (m_buffer.is_satisfied && was_satisfied != m_buffer.is_satisfied)
			{
				on_satisfied();
			}
		}
		#endregion // Event_Listener

	} // Objective_Instance
}
#endregion // Objective_Instance
