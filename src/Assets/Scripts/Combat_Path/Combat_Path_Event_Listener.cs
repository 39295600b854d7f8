/*
 * Keeps this combat's own copies of the level's trigger sets, each with a name, an enabled flag
 * and its triggers. After load_trigger_sets every set starts disabled, because is_enabled is never
 * set there, so a set gets no events until it is enabled by name. Every overridden notify method
 * hands its event to deliver. deliver passes the event to each trigger of each enabled set, in
 * load order. Set names are compared with ==, so with duplicate names the lookups only ever reach
 * the first set loaded.
 */
using System.Collections.Generic;
using N_game;

namespace N_combat_path
{
	/// <summary> Holds the level's trigger sets and hands the events it receives to the triggers of the enabled sets. </summary>
	public class Combat_Path_Event_Listener : Event_Listener
	{
		private class Trigger_Set_Instance
		{
			public string name;
			public bool is_enabled;
			public List<Combat_Path_Trigger> triggers;
		}

		private List<Trigger_Set_Instance> m_trigger_sets = new List<Trigger_Set_Instance>();

		// each trigger is copied so that its triggered state stays with this combat, not with the level data
		public void load_trigger_sets(List<Combat_Path_Trigger_Set> trigger_sets)
		{
			// Clearing first makes a second load replace the sets instead of adding to them.
			m_trigger_sets.Clear();
			foreach (Combat_Path_Trigger_Set trigger_set in trigger_sets)
			{
				Trigger_Set_Instance instance = new Trigger_Set_Instance();
				instance.name = trigger_set.name;
				instance.triggers = new List<Combat_Path_Trigger>();
				foreach (Combat_Path_Trigger trigger in trigger_set.triggers)
				{
					instance.triggers.Add(Instantiate(trigger));
				}
				m_trigger_sets.Add(instance);
			}
		}

		public void enable_trigger_set(string trigger_set_name)
		{
			set_enabled(trigger_set_name, true);
		}

		public void disable_trigger_set(string trigger_set_name)
		{
			set_enabled(trigger_set_name, false);
		}

		public bool is_trigger_set_enabled(string trigger_set_name)
		{
			Trigger_Set_Instance trigger_set = find(trigger_set_name);
			// An unknown name reads as disabled instead of failing.
			return trigger_set != null && trigger_set.is_enabled;
		}

		public List<string> get_trigger_set_names()
		{
			return m_trigger_sets.ConvertAll(trigger_set => trigger_set.name);
		}

		public List<Combat_Path_Trigger> get_triggers_in_set(string trigger_set_name)
		{
			// Returns the stored list itself, not a copy; the name must belong to a loaded set,
			// since find gives null otherwise.
			return find(trigger_set_name).triggers;
		}

		public override void notify_actor_died(ref event_actor_died e) { deliver(ref e); }
		public override void notify_actor_position_modified(ref event_actor_position_modified e) { deliver(ref e); }
		public override void notify_actor_removed(ref event_actor_removed e) { deliver(ref e); }
		public override void notify_actor_spawned(ref event_actor_spawned e) { deliver(ref e); }
		public override void notify_begin_turn(ref event_begin_turn e) { deliver(ref e); }
		public override void notify_end_turn(ref event_end_turn e) { deliver(ref e); }
		public override void notify_buff_applied(ref event_buff_applied e) { deliver(ref e); }
		public override void notify_buff_removed(ref event_buff_removed e) { deliver(ref e); }
		public override void notify_checkpoint_reached(ref event_checkpoint_reached e) { deliver(ref e); }
		public override void notify_combat_won(ref event_combat_won e) { deliver(ref e); }
		public override void notify_damage_dealt(ref event_damage_dealt e) { deliver(ref e); }
		public override void notify_dialogue_played(ref event_dialogue_played e) { deliver(ref e); }
		public override void notify_healing_dealt(ref event_healing_dealt e) { deliver(ref e); }
		public override void notify_resource_updated(ref event_resource_updated e) { deliver(ref e); }
		public override void notify_start_combat_path(ref event_start_combat_path e) { deliver(ref e); }

		/// <summary>
		/// Generic, so one loop serves every event type; the event travels by ref, so anything a
		/// trigger writes through it is seen by the triggers after it and by the caller.
		/// </summary>
		private void deliver<T>(ref T e)
		{
			foreach (Trigger_Set_Instance trigger_set in m_trigger_sets)
			{
				if (trigger_set.is_enabled)
				{
					foreach (Combat_Path_Trigger trigger in trigger_set.triggers)
					{
						trigger.notify_event(ref e);
					}
				}
			}
		}

		private void set_enabled(string trigger_set_name, bool value)
		{
			// An unknown name is ignored and nothing changes.
			Trigger_Set_Instance trigger_set = find(trigger_set_name);
			if (trigger_set != null)
			{
				trigger_set.is_enabled = value;
			}
		}

		private Trigger_Set_Instance find(string trigger_set_name)
		{
			// Returns the first set whose name is equal, or null when none matches.
			return m_trigger_sets.Find(trigger_set => trigger_set.name == trigger_set_name);
		}
	}
}
