/*
 * Checks how Combat_Path_Event_Listener passes begin-turn and start-of-combat-path events to the
 * triggers of named trigger sets, and only to sets that are enabled. Triggers are
 * ScriptableObjects whose private fields are filled by name through Test_Board.set. Each trigger
 * runs one Counting_Action, whose count shows how often it fired. One test routes events through
 * the Event_System singleton. The others call the listener's notify methods directly.
 */
using System.Collections.Generic;
using N_combat_path;
using N_game;
using UnityEngine;
using Xunit;

public class Combat_Path_Trigger_Tests {

	/// <summary>
	/// m_play_count goes up once per play_on_target call, which is the only effect the assertions
	/// observe.
	/// </summary>
	private class Counting_Action : Combat_Path_Action {
		public int m_play_count;
		public override void play_on_target(Actor target) { m_play_count++; }
	}

	/// <summary>
	/// The private m_actions field is filled with a one-element array, so each firing plays this
	/// action once.
	/// </summary>
	private static T make_trigger<T>(string name, Counting_Action action) where T : Combat_Path_Trigger {
		T trigger = ScriptableObject.CreateInstance<T>();
		trigger.name = name;
		Test_Board.set(trigger, "m_actions", new Combat_Path_Action[] { action });
		return trigger;
	}

	private static Combat_Path_Trigger_Set make_set(string name, params Combat_Path_Trigger[] triggers) {
		Combat_Path_Trigger_Set trigger_set = new Combat_Path_Trigger_Set();
		trigger_set.name = name;
		trigger_set.triggers = new List<Combat_Path_Trigger>(triggers);
		return trigger_set;
	}

	/// <summary>
	/// Each call builds its own GameObject and listener, so sets enabled on one listener stay
	/// untouched on another.
	/// </summary>
	private static Combat_Path_Event_Listener make_listener(params Combat_Path_Trigger_Set[] trigger_sets) {
		Combat_Path_Event_Listener listener = new GameObject("cp_trigger_listener").AddComponent<Combat_Path_Event_Listener>();
		listener.load_trigger_sets(new List<Combat_Path_Trigger_Set>(trigger_sets));
		return listener;
	}

	/// <summary>
	/// The event is raised for the player team and given straight to the listener, not through the
	/// Event_System singleton.
	/// </summary>
	private static void begin_turn(Event_Listener listener, int turn_count) {
		Event_Listener.event_begin_turn e = new Event_Listener.event_begin_turn(E_team.player, turn_count);
		listener.notify_begin_turn(ref e);
	}

	[Fact]
	public void combat_path_hands_the_events_to_the_triggers_of_the_sets_it_enabled() {
		Player_Loop.reset();
		GameObject root = new GameObject("combat_path");
		// Components are added while root is inactive. m_buff_controller is filled before root is
		// activated at 235.
		root.SetActive(false);
		Combat_Path combat_path = root.AddComponent<Combat_Path>();
		GameObject listener_object = new GameObject("cp_trigger_listener");
		listener_object.transform.SetParent(root.transform, false);
		Combat_Path_Event_Listener listener = listener_object.AddComponent<Combat_Path_Event_Listener>();
		Test_Board.set(combat_path, "m_buff_controller", listener_object.AddComponent<Buff_Controller>());
		root.SetActive(true);

		Counting_Action on_start = ScriptableObject.CreateInstance<Counting_Action>();
		Counting_Action on_turn = ScriptableObject.CreateInstance<Counting_Action>();
		On_Turn_Count_Trigger turn_trigger = make_trigger<On_Turn_Count_Trigger>("turn_2", on_turn);
		Test_Board.set(turn_trigger, "m_turn_count", 2);
		Combat_Path.GS().get_trigger_listener().load_trigger_sets(new List<Combat_Path_Trigger_Set> {
			make_set("default", make_trigger<On_Start_Combat_Path_Trigger>("intro", on_start)),
			make_set("reinforcements", turn_trigger) });
		// Only "default" is enabled when initialize_combat_trigger_listener runs. The turn-2
		// trigger in "reinforcements" therefore ignores the first begin-turn event.
		Combat_Path.GS().set_trigger_set_enabled("default", true);
		Combat_Path.GS().initialize_combat_trigger_listener();
		try {
			Event_Listener.event_start_combat_path start = new Event_Listener.event_start_combat_path();
			Event_System.GS().notify_start_combat_path(ref start);
			Event_Listener.event_begin_turn turn = new Event_Listener.event_begin_turn(E_team.player, 2);
			Event_System.GS().notify_begin_turn(ref turn);
			// The start event plays the intro action once. The turn-2 event reaches no enabled
			// trigger.
			Assert.Equal(1, on_start.m_play_count);
			Assert.Equal(0, on_turn.m_play_count);

			// Enabling and disabling a set takes effect without reloading: the same turn-2 event
			// now fires on_turn.
			Combat_Path.GS().set_trigger_set_enabled("reinforcements", true);
			Combat_Path.GS().set_trigger_set_enabled("default", false);
			Event_System.GS().notify_begin_turn(ref turn);
			Assert.Equal(1, on_turn.m_play_count);
		} finally {
			// Both components are unregistered by their listener names, so the shared Event_System
			// stops sending them events after this test.
			Event_System.GS().unregister_listener(listener, "cp_trigger_listener");
			Event_System.GS().unregister_listener(combat_path.get_buff_controller(), "buff_controller");
		}
	}

	[Fact]
	public void a_one_shot_trigger_fires_once_and_not_at_all_once_restored_as_triggered() {
		Player_Loop.reset();
		Counting_Action action = ScriptableObject.CreateInstance<Counting_Action>();
		// m_is_one_shot is left as it is, so although the trigger repeats every turn, it fires on
		// turn 1 and not on turn 2.
		On_Turn_Count_Trigger every_turn = make_trigger<On_Turn_Count_Trigger>("every_turn", action);
		Test_Board.set(every_turn, "m_is_repeating_trigger", true);
		Test_Board.set(every_turn, "m_turns_per_repetition", 1);
		Combat_Path_Event_Listener listener = make_listener(make_set("default", every_turn));
		listener.enable_trigger_set("default");

		begin_turn(listener, 1);
		begin_turn(listener, 2);
		Assert.Equal(1, action.m_play_count);

		// The new listener loads the same trigger asset. Marking its copy as triggered, as a
		// restored save would, keeps turn 3 from firing.
		Combat_Path_Event_Listener reloaded = make_listener(make_set("default", every_turn));
		reloaded.enable_trigger_set("default");
		reloaded.get_triggers_in_set("default")[0].m_triggered = true;
		begin_turn(reloaded, 3);
		Assert.Equal(1, action.m_play_count);
	}

	[Fact]
	public void a_repeating_trigger_that_is_not_one_shot_fires_on_each_of_its_turns() {
		Player_Loop.reset();
		Counting_Action action = ScriptableObject.CreateInstance<Counting_Action>();
		On_Turn_Count_Trigger every_other_turn = make_trigger<On_Turn_Count_Trigger>("every_other_turn", action);
		// The trigger first fires on turn 2 and repeats every 2 turns, so turns 2, 4 and 6 out of
		// 1 to 6 give 3 plays.
		Test_Board.set(every_other_turn, "m_is_one_shot", false);
		Test_Board.set(every_other_turn, "m_turn_count", 2);
		Test_Board.set(every_other_turn, "m_is_repeating_trigger", true);
		Test_Board.set(every_other_turn, "m_turns_per_repetition", 2);
		Combat_Path_Event_Listener listener = make_listener(make_set("default", every_other_turn));
		listener.enable_trigger_set("default");

		for (int turn = 1; turn <= 6; turn++) {
			begin_turn(listener, turn);
		}
		Assert.Equal(3, action.m_play_count);
	}

	[Fact]
	public void each_load_starts_from_fresh_triggers_and_lists_the_sets_with_their_state_for_saving() {
		Player_Loop.reset();
		Counting_Action action = ScriptableObject.CreateInstance<Counting_Action>();
		Combat_Path_Trigger_Set data = make_set("default", make_trigger<On_Start_Combat_Path_Trigger>("intro", action));
		Combat_Path_Event_Listener first_try = make_listener(data, make_set("boss"));
		first_try.enable_trigger_set("default");
		Event_Listener.event_start_combat_path start = new Event_Listener.event_start_combat_path();
		first_try.notify_start_combat_path(ref start);
		Assert.True(first_try.get_triggers_in_set("default")[0].m_triggered);
		// The names come back in load order. Together with the enabled flags, they are what a save
		// would record.
		Assert.Equal(new[] { "default", "boss" }, first_try.get_trigger_set_names());
		Assert.True(first_try.is_trigger_set_enabled("default"));
		Assert.False(first_try.is_trigger_set_enabled("boss"));

		Combat_Path_Event_Listener retry = make_listener(data, make_set("boss"));
		// The trigger marked in first_try does not carry over. Neither the retry's copy nor the
		// set's own trigger is marked.
		Assert.False(retry.get_triggers_in_set("default")[0].m_triggered);
		Assert.False(data.triggers[0].m_triggered);
		// The retry's "default" set is not enabled yet, so the count stays at the 1 from
		// first_try. Enabling it lets the start event fire, which brings the count to 2.
		retry.notify_start_combat_path(ref start);
		Assert.Equal(1, action.m_play_count);
		retry.enable_trigger_set("default");
		retry.notify_start_combat_path(ref start);
		Assert.Equal(2, action.m_play_count);
	}
}
