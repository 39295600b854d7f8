/*
 * Loads one-row levels with gaps where platform slots sit, then drives Platform_Controller through
 * a Move_Platforms_Event: FireEvent starts the move, ProcessEvent advances it to a given time
 * within Duration and UndoEvent reverses it. The tests check which slot holds the platform, where
 * its rider stands and faces, and which tiles Base_Level counts as valid before and after.
 */
using System.Collections.Generic;
using N_combat_path;
using UnityEngine;
using Xunit;
using static Test_Board;

public class Platform_Controller_Tests {

	[Fact]
	public void a_moving_platform_carries_its_inhabitant_into_the_next_slot_turning_it_and_undo_brings_both_back() {
		// Columns of -1 get no blocks, so (1,0,0) and (2,0,0) are gaps that only a platform can
		// make valid.
		Combat_Path_Data data = create(new[] { new[] { 0, -1, -1, 0 } });
		data.platform_slots.Add(slot("a", at(1, 0, 0), E_Direction.Up, platform_prefab(0)));
		// The translate effect sits on the destination slot b and names the source a, pulling a's
		// platform into b.
		data.platform_slots.Add(slot("b", at(2, 0, 0), E_Direction.Right, null,
			new Platform_Slot_Effect { type = E_Platform_Slot_Effect_Type.EPSET_Translate, slot_id = "a" }));
		load(data);
		Actor rider = add_actor(at(1, 0, 0), E_team.player, E_Direction.Up);
		Assert.True(Base_Level.GS().is_valid_position(at(1, 0, 0)));
		Assert.False(Base_Level.GS().is_valid_position(at(2, 0, 0)));

		Move_Platforms_Event move = new GameObject("move_platforms").AddComponent<Move_Platforms_Event>();
		move.FireEvent();
		move.ProcessEvent(move.Duration);

		// After the full duration the platform belongs to b, the rider stands on it there, takes
		// b's Right direction and is its inhabitant, and the emptied a is no longer valid.
		Platform platform = Platform_Controller.GS().get_platform_slot("b").get_platform();
		Assert.Null(Platform_Controller.GS().get_platform_slot("a").get_platform());
		Assert.Equal(Base_Level.GS().get_world_position(at(2, 0, 0)), platform.transform.position);
		Assert.Equal(at(2, 0, 0), rider.get_position());
		Assert.Equal(E_Direction.Right, rider.get_facing());
		Assert.Equal(rider, Base_Level.GS().get_inhabitant(at(2, 0, 0)));
		Assert.False(Base_Level.GS().is_valid_position(at(1, 0, 0)));

		// Undo restores which slot owns the platform, the rider's position and the Up facing.
		move.UndoEvent();
		Assert.Equal(platform, Platform_Controller.GS().get_platform_slot("a").get_platform());
		Assert.Null(Platform_Controller.GS().get_platform_slot("b").get_platform());
		Assert.Equal(at(1, 0, 0), rider.get_position());
		Assert.Equal(E_Direction.Up, rider.get_facing());
	}

	[Fact]
	public void a_multi_step_move_passes_the_slots_between_and_sets_the_rider_on_the_platform_top() {
		Combat_Path_Data data = create(new[] { new[] { 0, -1, -1, -1, 0 } });
		// Platform height 1 puts the rider at y = 1, one above the slot.
		data.platform_slots.Add(slot("a", at(1, 0, 0), E_Direction.Up, platform_prefab(1)));
		data.platform_slots.Add(slot("middle", at(2, 0, 0), E_Direction.Up, null));
		// The steps list the slots back from b: the platform leaves a, passes middle and ends in
		// b.
		Platform_Slot_Effect route = new Platform_Slot_Effect { type = E_Platform_Slot_Effect_Type.EPSET_Translate_Multi, translate_multi_steps = new List<Platform_Slot_Effect.Step> {
			new Platform_Slot_Effect.Step { slot_id = "middle" }, new Platform_Slot_Effect.Step { slot_id = "a" } } };
		data.platform_slots.Add(slot("b", at(3, 0, 0), E_Direction.Up, null, route));
		load(data);
		Actor rider = add_actor(at(1, 1, 0), E_team.player);

		Actor_Position_Sequence sequence = new Actor_Position_Sequence();
		Timeline_Dependency_List dependencies = new Timeline_Dependency_List();
		// Before anything moves, the controller builds the timeline and fills the position
		// sequence, which already puts the rider at (3,1,0) at its end.
		N_application.Timeline timeline = Platform_Controller.GS().get_effect_timeline(ref sequence, ref dependencies);
		Assert.Equal(at(3, 1, 0), sequence.get_actor_position_at_time(rider, timeline.get_duration()));

		Move_Platforms_Event move = new GameObject("move_platforms").AddComponent<Move_Platforms_Event>();
		move.FireEvent();
		// Halfway through, the model stands 1 above middle's world position, so the platform is
		// passing middle with the rider on its top.
		move.ProcessEvent(move.Duration / 2);
		Assert.Equal(Base_Level.GS().get_world_position(at(2, 0, 0)), rider.get_model().get_position() - new Vector3(0, 1, 0));
		move.ProcessEvent(move.Duration);

		Assert.Equal(at(3, 1, 0), rider.get_position());
		Assert.Equal(rider, Base_Level.GS().get_inhabitant(at(3, 1, 0)));
		Assert.True(Base_Level.GS().is_valid_position(at(3, 1, 0)));
		Assert.False(Base_Level.GS().is_valid_position(at(1, 1, 0)));
	}
}
