/*
 * One shared dispatcher for game events. Listeners are kept in a SafeModificationList, each with
 * an optional label. Each notify_ method passes its event struct by reference through deliver to
 * each listener the list yields, one after another. Because the struct travels by ref, a change
 * one listener makes to it is seen by the listeners after it and by the caller once the notify_
 * call returns. The list is walked with iteration_start, iteration_has_next, iteration_next and
 * iteration_end rather than by foreach.
 */
namespace N_game
{
	public class Event_System
	{
		/// <summary>
		/// Unregistering builds a new entry from the listener and label it is given, so the label
		/// must be the one used when registering. The overloads without a label pass null on both
		/// sides.
		/// </summary>
		private struct Registration
		{
			public Event_Listener listener;
			public string label;
		}

		/// <summary>
		/// Action cannot take a ref parameter, so this delegate lets deliver hand the event by
		/// reference to a lambda that calls the matching listener method.
		/// </summary>
		private delegate void Delivery<T>(Event_Listener listener, ref T e);

		private static Event_System m_self_reference;

		private SafeModificationList<Registration> m_registrations;

		private Event_System()
		{
			m_registrations = new SafeModificationList<Registration>();
		}

		/// <summary>
		/// Creates the instance on the first call and returns that same one afterwards; the private
		/// constructor leaves GS as the only way to get one.
		/// </summary>
		public static Event_System GS()
		{
			if (m_self_reference == null)
			{
				m_self_reference = new Event_System();
			}
			return m_self_reference;
		}

		public void register_listener(Event_Listener listener)
		{
			register_listener(listener, null);
		}

		public void register_listener(Event_Listener listener, string label)
		{
			m_registrations.Add(new Registration { listener = listener, label = label });
		}

		public void unregister_listener(Event_Listener listener)
		{
			unregister_listener(listener, null);
		}

		public void unregister_listener(Event_Listener listener, string label)
		{
			m_registrations.Remove(new Registration { listener = listener, label = label });
		}

		private void deliver<T>(ref T e, Delivery<T> delivery)
		{
			m_registrations.iteration_start();
			while (m_registrations.iteration_has_next())
			{
				delivery(m_registrations.iteration_next().listener, ref e);
			}
			m_registrations.iteration_end();
		}

		/// <summary>
		/// A lambda with a ref parameter must spell out its parameter types, hence the long form.
		/// Each notify_ method differs only in its event type and the listener method its lambda
		/// calls.
		/// </summary>
		public void notify_actor_died(ref Event_Listener.event_actor_died e) { deliver(ref e, (Event_Listener l, ref Event_Listener.event_actor_died x) => l.notify_actor_died(ref x)); }
		public void notify_actor_position_modified(ref Event_Listener.event_actor_position_modified e) { deliver(ref e, (Event_Listener l, ref Event_Listener.event_actor_position_modified x) => l.notify_actor_position_modified(ref x)); }
		public void notify_actor_removed(ref Event_Listener.event_actor_removed e) { deliver(ref e, (Event_Listener l, ref Event_Listener.event_actor_removed x) => l.notify_actor_removed(ref x)); }
		public void notify_actor_spawned(ref Event_Listener.event_actor_spawned e) { deliver(ref e, (Event_Listener l, ref Event_Listener.event_actor_spawned x) => l.notify_actor_spawned(ref x)); }
		public void notify_begin_turn(ref Event_Listener.event_begin_turn e) { deliver(ref e, (Event_Listener l, ref Event_Listener.event_begin_turn x) => l.notify_begin_turn(ref x)); }
		public void notify_end_turn(ref Event_Listener.event_end_turn e) { deliver(ref e, (Event_Listener l, ref Event_Listener.event_end_turn x) => l.notify_end_turn(ref x)); }
		public void notify_buff_applied(ref Event_Listener.event_buff_applied e) { deliver(ref e, (Event_Listener l, ref Event_Listener.event_buff_applied x) => l.notify_buff_applied(ref x)); }
		public void notify_buff_removed(ref Event_Listener.event_buff_removed e) { deliver(ref e, (Event_Listener l, ref Event_Listener.event_buff_removed x) => l.notify_buff_removed(ref x)); }
		public void notify_checkpoint_reached(ref Event_Listener.event_checkpoint_reached e) { deliver(ref e, (Event_Listener l, ref Event_Listener.event_checkpoint_reached x) => l.notify_checkpoint_reached(ref x)); }
		public void notify_combat_won(ref Event_Listener.event_combat_won e) { deliver(ref e, (Event_Listener l, ref Event_Listener.event_combat_won x) => l.notify_combat_won(ref x)); }
		public void notify_damage_dealt(ref Event_Listener.event_damage_dealt e) { deliver(ref e, (Event_Listener l, ref Event_Listener.event_damage_dealt x) => l.notify_damage_dealt(ref x)); }
		public void notify_dialogue_played(ref Event_Listener.event_dialogue_played e) { deliver(ref e, (Event_Listener l, ref Event_Listener.event_dialogue_played x) => l.notify_dialogue_played(ref x)); }
		public void notify_healing_dealt(ref Event_Listener.event_healing_dealt e) { deliver(ref e, (Event_Listener l, ref Event_Listener.event_healing_dealt x) => l.notify_healing_dealt(ref x)); }
		public void notify_resource_updated(ref Event_Listener.event_resource_updated e) { deliver(ref e, (Event_Listener l, ref Event_Listener.event_resource_updated x) => l.notify_resource_updated(ref x)); }
		public void notify_start_combat_path(ref Event_Listener.event_start_combat_path e) { deliver(ref e, (Event_Listener l, ref Event_Listener.event_start_combat_path x) => l.notify_start_combat_path(ref x)); }
	}
}
