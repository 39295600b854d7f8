using System.Collections.Generic;
using N_combat_path;
using N_game;
using UnityEngine;
using WellFired;
using Xunit;
using static Test_Board;

/// <summary> The rules the levels' volume triggers, gadgets and platforms rest on, on a small board. </summary>
public class Level_Rules_Tests {

	/// <summary>
	/// Builds a trigger whose only action tracks a checkpoint named like the trigger. With no names
	/// given, as for "camp", any actor is accepted.
	/// </summary>
	private static Combat_Path_Data.Volume_Trigger_Data volume(string checkpoint, bool is_one_shot, Vector3 min, Vector3 max, params string[] names) {
		Track_Checkpoint_Action action = ScriptableObject.CreateInstance<Track_Checkpoint_Action>();
		set(action, "m_checkpoint", checkpoint);
		return new Combat_Path_Data.Volume_Trigger_Data { name = checkpoint, is_one_shot = is_one_shot, min = min, max = max,
			actor_names_to_accept = new List<string>(names), actions = new Combat_Path_Action[] { action } };
	}

	/// <summary>
	/// Volumes fire only once the move is committed.
	/// </summary>
	private static void move(Actor actor, Game_Position position) {
		actor.set_position(position);
		actor.commit_position_change(true);
	}

	[Fact]
	public void a_volume_fires_on_a_committed_move_into_it_by_the_actors_it_accepts_once_if_one_shot_and_not_while_a_sequence_plays() {
		Combat_Path combat_path = load(create(new[] { new[] { 0, 0, 0, 0 } }));
		combat_path.set_active_checkpoints(new List<string>());
		set(combat_path, "m_volume_triggers", new List<Combat_Path_Data.Volume_Trigger_Data> {
			volume("gate", true, new Vector3(1, 0, 0), new Vector3(2, 0, 0), "Diona"), volume("camp", false, new Vector3(3, 0, 0), new Vector3(3, 0, 0)) });
		Actor diona = add_actor(at(0, 0, 0), E_team.player), soldier = add_actor(at(0, 0, 0), E_team.enemy_npc);
		diona.set_name("Diona");
		soldier.set_name("Soldier");

		// The soldier is not accepted by "gate". Diona's first move into it fires, and her second
		// is ignored because "gate" is one-shot. "camp" fires once for each actor, giving gate,
		// camp, camp.
		move(soldier, at(2, 0, 0));
		move(diona, at(1, 0, 0));
		move(diona, at(2, 0, 0));
		move(diona, at(3, 0, 0));
		move(soldier, at(3, 0, 0));
		Assert.Equal(new[] { "gate", "camp", "camp" }, combat_path.get_active_checkpoints());

		// While a sequence plays, a move into "camp" must add nothing, so the count stays at 3.
		USSequencer sequence = new GameObject("sequence").AddComponent<USSequencer>();
		new GameObject("sequence_controller").AddComponent<Sequence_Controller>().play_sequence(sequence);
		move(diona, at(3, 0, 0));
		Assert.Equal(3, combat_path.get_active_checkpoints().Count);
	}

	[Fact]
	public void the_steam_vent_fires_at_the_end_of_every_third_turn_from_the_second_and_runs_dry_after_eight() {
		// Forgotten before load so a fresh Event_System carries the vent's end-turn handling.
		Test_Setup.forget(typeof(Event_System));
		Combat_Path_Data data = create(new[] { new[] { 0, 0 } });
		data.gadgets.Add(new Combat_Path_Data.Gadget_Data(Resources.Load<Gadget_Info>("Gadgets/steam_vent"), at(1, 0, 0)));
		Combat_Path combat_path = load(data);
		Gadget_Controller gadgets = combat_path.get_gadget_controller();
		List<int> firing_turns = new List<int>();
		for (int turn = 1; turn <= 8; turn++) {
			// Checked before on_end_turn, so each turn records whether the vent was due to fire at
			// that turn's end.
			if (gadgets.get_triggered_on_turn_end_gadgets().Count > 0) firing_turns.Add(turn);
			gadgets.on_end_turn();
			Event_Listener.event_end_turn end = new Event_Listener.event_end_turn(E_team.player, turn);
			Event_System.GS().notify_end_turn(ref end);
			Player_Loop.run_frame(1f / 30f);
		}
		// Turns 2, 5 and 8: every third turn starting from the second. After the eighth, the vent
		// is gone from its tile.
		Assert.Equal(new[] { 2, 5, 8 }, firing_turns);
		Assert.Empty(gadgets.get_gadgets_for_position(at(1, 0, 0)));
	}

	[Fact]
	public void a_raft_turning_clockwise_on_a_route_of_several_slots_turns_steadily_along_the_whole_route() {
		Combat_Path_Data data = create(new[] { new[] { -1, -1, -1 } });
		data.platform_slots.Add(slot("south", at(0, 0, 0), E_Direction.Up, platform_prefab(0)));
		data.platform_slots.Add(slot("middle", at(1, 0, 0), E_Direction.Up, null));
		data.platform_slots.Add(slot("north", at(2, 0, 0), E_Direction.Right, null, new Platform_Slot_Effect { type = E_Platform_Slot_Effect_Type.EPSET_Translate_Multi,
			translate_multi_steps = new List<Platform_Slot_Effect.Step> { new Platform_Slot_Effect.Step { slot_id = "middle" }, new Platform_Slot_Effect.Step { slot_id = "south" } } }));
		load(data);
		Platform raft = Platform_Controller.GS().get_platform_slot("south").get_platform();

		Move_Platforms_Event move = new GameObject("move_platforms").AddComponent<Move_Platforms_Event>();
		move.FireEvent();
		// Steps 1 to 3 set the time to 1/4, 2/4 and 3/4 of Duration. If a 90° turn is spread
		// evenly over the whole route, 3/4 of it is 67.5°, which falls inside 66–69.
		for (int step = 1; step <= 3; step++) move.ProcessEvent(move.Duration * step / 4);
		Assert.InRange(raft.transform.localRotation.eulerAngles.y, 66f, 69f);
	}
}
