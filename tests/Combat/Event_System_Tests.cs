using System.Collections.Generic;
using N_combat_path;
using N_game;
using UnityEngine;
using Xunit;

/// <summary>
/// Event_System delivery rules: who receives each event, and what happens when listeners register,
/// unregister or notify while an event is being delivered.
/// </summary>
public class Event_System_Tests {

	/// <summary>
	/// Logs each notification as a string holding only the fields the asserts compare.
	/// m_on_end_turn lets a test act on the event system in the middle of an end_turn delivery.
	/// </summary>
	private class Recording_Listener : Event_Listener {
		public List<string> m_log = new List<string>();
		public System.Action m_on_end_turn;

		public override void notify_actor_died(ref event_actor_died e) { m_log.Add("actor_died"); }
		public override void notify_actor_position_modified(ref event_actor_position_modified e) { m_log.Add("actor_position_modified"); }
		public override void notify_actor_removed(ref event_actor_removed e) { m_log.Add("actor_removed"); }
		public override void notify_actor_spawned(ref event_actor_spawned e) { m_log.Add("actor_spawned"); }
		public override void notify_begin_turn(ref event_begin_turn e) { m_log.Add("begin_turn " + e.team + " " + e.turn_count); }
		public override void notify_buff_applied(ref event_buff_applied e) { m_log.Add("buff_applied"); }
		public override void notify_buff_removed(ref event_buff_removed e) { m_log.Add("buff_removed"); }
		public override void notify_checkpoint_reached(ref event_checkpoint_reached e) { m_log.Add("checkpoint_reached " + e.checkpoint); }
		public override void notify_combat_won(ref event_combat_won e) { m_log.Add("combat_won"); }
		public override void notify_damage_dealt(ref event_damage_dealt e) { m_log.Add("damage_dealt " + e.damage); }
		public override void notify_dialogue_played(ref event_dialogue_played e) { m_log.Add("dialogue_played " + e.detail_value); }
		public override void notify_healing_dealt(ref event_healing_dealt e) { m_log.Add("healing_dealt " + e.healing); }
		public override void notify_resource_updated(ref event_resource_updated e) { m_log.Add("resource_updated " + e.resource_name + " " + e.delta_value); }
		public override void notify_start_combat_path(ref event_start_combat_path e) { m_log.Add("start_combat_path"); }
		public override void notify_end_turn(ref event_end_turn e) {
			m_log.Add("end_turn " + e.team + " " + e.turn_count);
			// The hook runs after the log entry, so this listener's own end_turn is always logged
			// before anything the hook triggers; the nested-event test depends on that order.
			if (m_on_end_turn != null) {
				m_on_end_turn();
			}
		}
	}

	private static Recording_Listener[] create_listeners(int count) {
		Player_Loop.reset();
		Test_Setup.forget(typeof(Event_System)); // none left by a scene
		Recording_Listener[] listeners = new Recording_Listener[count];
		for (int i = 0; i < count; ++i) {
			listeners[i] = new GameObject("listener " + i).AddComponent<Recording_Listener>();
		}
		return listeners;
	}

	/// <summary>
	/// Sends each event exactly once, in the order C_EVERY_EVENT lists them, with the field values
	/// that list expects.
	/// </summary>
	private static void notify_every_event() {
		Event_System events = Event_System.GS();
		Event_Listener.event_actor_died died = new Event_Listener.event_actor_died();
		events.notify_actor_died(ref died);
		Event_Listener.event_actor_position_modified moved = new Event_Listener.event_actor_position_modified(null, N_combat_path.Game_Position.INVALID, true);
		events.notify_actor_position_modified(ref moved);
		Event_Listener.event_actor_removed removed = new Event_Listener.event_actor_removed(null);
		events.notify_actor_removed(ref removed);
		Event_Listener.event_actor_spawned spawned = new Event_Listener.event_actor_spawned();
		events.notify_actor_spawned(ref spawned);
		Event_Listener.event_begin_turn begin = new Event_Listener.event_begin_turn(E_team.enemy_npc, 3);
		events.notify_begin_turn(ref begin);
		Event_Listener.event_end_turn end = new Event_Listener.event_end_turn(E_team.player, 2);
		events.notify_end_turn(ref end);
		Event_Listener.event_buff_applied applied = new Event_Listener.event_buff_applied();
		events.notify_buff_applied(ref applied);
		Event_Listener.event_buff_removed buff_removed = new Event_Listener.event_buff_removed();
		events.notify_buff_removed(ref buff_removed);
		Event_Listener.event_checkpoint_reached checkpoint = new Event_Listener.event_checkpoint_reached();
		checkpoint.checkpoint = "gate";
		events.notify_checkpoint_reached(ref checkpoint);
		Event_Listener.event_combat_won won = new Event_Listener.event_combat_won();
		events.notify_combat_won(ref won);
		Event_Listener.event_damage_dealt damage = new Event_Listener.event_damage_dealt();
		damage.damage = 7;
		events.notify_damage_dealt(ref damage);
		Event_Listener.event_dialogue_played dialogue = new Event_Listener.event_dialogue_played();
		dialogue.detail_value = 4;
		events.notify_dialogue_played(ref dialogue);
		Event_Listener.event_healing_dealt healing = new Event_Listener.event_healing_dealt();
		healing.healing = 5;
		events.notify_healing_dealt(ref healing);
		// Only resource_name and delta_value are logged, so this gives "resource_updated rage -1";
		// the 3.0f argument never reaches the log.
		Event_Listener.event_resource_updated resource = new Event_Listener.event_resource_updated(null, "rage", 3.0f, -1.0f, true);
		events.notify_resource_updated(ref resource);
		Event_Listener.event_start_combat_path start = new Event_Listener.event_start_combat_path();
		events.notify_start_combat_path(ref start);
	}

	/// <summary>
	/// Assert.Equal compares in sequence, so this must keep the exact order used in
	/// notify_every_event.
	/// </summary>
	private static readonly string[] C_EVERY_EVENT = {
		"actor_died", "actor_position_modified", "actor_removed", "actor_spawned", "begin_turn enemy_npc 3", "end_turn player 2",
		"buff_applied", "buff_removed", "checkpoint_reached gate", "combat_won", "damage_dealt 7", "dialogue_played 4",
		"healing_dealt 5", "resource_updated rage -1", "start_combat_path"
	};

	[Fact]
	public void every_event_reaches_the_registered_listeners_and_not_the_unregistered_ones() {
		Recording_Listener[] listeners = create_listeners(3);
		Event_System.GS().register_listener(listeners[0]);
		// One listener registers without a label and one with "labelled", so both forms are
		// covered. listeners[2] is never registered and must stay empty.
		Event_System.GS().register_listener(listeners[1], "labelled");

		notify_every_event();
		Assert.Equal(C_EVERY_EVENT, listeners[0].m_log);
		Assert.Equal(C_EVERY_EVENT, listeners[1].m_log);
		Assert.Empty(listeners[2].m_log);

		// Each listener is unregistered the same way it was registered. The logs must still hold
		// exactly one round of events after the second notify.
		Event_System.GS().unregister_listener(listeners[0]);
		Event_System.GS().unregister_listener(listeners[1], "labelled");
		notify_every_event();
		Assert.Equal(C_EVERY_EVENT, listeners[0].m_log);
		Assert.Equal(C_EVERY_EVENT, listeners[1].m_log);
	}

	[Fact]
	public void an_objective_registered_as_the_objective_controller_does_is_satisfied_by_its_checkpoint() {
		Player_Loop.reset();
		Reach_Checkpoint_Objective_Data data = ScriptableObject.CreateInstance<Reach_Checkpoint_Objective_Data>();
		Test_Board.set(data, "m_checkpoint", "gate");
		Objective_Instance objective = new GameObject("objectives").AddComponent<Objective_Instance>();
		objective.initialize(data);
		Event_System.GS().register_listener(objective);

		Event_Listener.event_checkpoint_reached reached = new Event_Listener.event_checkpoint_reached();
		reached.checkpoint = "bridge";
		Event_System.GS().notify_checkpoint_reached(ref reached);
		Assert.False(objective.is_satisfied());
		reached.checkpoint = "gate";
		Event_System.GS().notify_checkpoint_reached(ref reached);
		Assert.True(objective.is_satisfied());

		Event_System.GS().unregister_listener(objective);
	}

	[Fact]
	public void a_listener_unregistering_itself_and_another_during_delivery_skips_only_the_other() {
		Recording_Listener[] listeners = create_listeners(4);
		foreach (Recording_Listener listener in listeners) {
			Event_System.GS().register_listener(listener);
		}
		// During delivery, listener 1 removes itself and listener 2. Listener 1 has already logged
		// the event, listener 2 must be skipped, and listener 3 must still receive it.
		listeners[1].m_on_end_turn = () => {
			Event_System.GS().unregister_listener(listeners[1]);
			Event_System.GS().unregister_listener(listeners[2]);
		};

		Event_Listener.event_end_turn end = new Event_Listener.event_end_turn(E_team.player, 1);
		Event_System.GS().notify_end_turn(ref end);
		Assert.Single(listeners[0].m_log);
		Assert.Single(listeners[1].m_log);
		Assert.Empty(listeners[2].m_log);
		Assert.Single(listeners[3].m_log);

		// Listeners 1 and 2 already removed themselves inside the hook, so only 0 and 3 are left
		// to unregister.
		Event_System.GS().unregister_listener(listeners[0]);
		Event_System.GS().unregister_listener(listeners[3]);
	}

	[Fact]
	public void a_listener_registered_during_delivery_hears_the_rest_of_it_and_later_events() {
		Recording_Listener[] listeners = create_listeners(2);
		Event_System.GS().register_listener(listeners[0]);
		// A listener added mid-delivery must receive the event being delivered. With the later
		// event that makes 2 entries each.
		listeners[0].m_on_end_turn = () => Event_System.GS().register_listener(listeners[1]);

		Event_Listener.event_end_turn end = new Event_Listener.event_end_turn(E_team.player, 1);
		Event_System.GS().notify_end_turn(ref end);
		// Cleared so the second notify doesn't register listener 1 a second time.
		listeners[0].m_on_end_turn = null;
		Event_System.GS().notify_end_turn(ref end);
		Assert.Equal(2, listeners[0].m_log.Count);
		Assert.Equal(2, listeners[1].m_log.Count);

		Event_System.GS().unregister_listener(listeners[0]);
		Event_System.GS().unregister_listener(listeners[1]);
	}

	[Fact]
	public void an_event_notified_during_delivery_reaches_everyone_before_the_first_one_goes_on() {
		Recording_Listener[] listeners = create_listeners(3);
		foreach (Recording_Listener listener in listeners) {
			Event_System.GS().register_listener(listener);
		}
		// A nested notify must finish reaching every listener before the outer end_turn continues.
		// Listeners 1 and 2 therefore log buff_applied first. Listener 0 unregisters only after
		// the nested notify, so it still receives buff_applied.
		listeners[0].m_on_end_turn = () => {
			Event_Listener.event_buff_applied applied = new Event_Listener.event_buff_applied();
			Event_System.GS().notify_buff_applied(ref applied);
			Event_System.GS().unregister_listener(listeners[0]);
		};

		Event_Listener.event_end_turn end = new Event_Listener.event_end_turn(E_team.enemy_npc, 4);
		Event_System.GS().notify_end_turn(ref end);
		Assert.Equal(new[] { "end_turn enemy_npc 4", "buff_applied" }, listeners[0].m_log);
		Assert.Equal(new[] { "buff_applied", "end_turn enemy_npc 4" }, listeners[1].m_log);
		Assert.Equal(new[] { "buff_applied", "end_turn enemy_npc 4" }, listeners[2].m_log);

		// Listener 0 removed itself inside the hook.
		Event_System.GS().unregister_listener(listeners[1]);
		Event_System.GS().unregister_listener(listeners[2]);
	}
}
