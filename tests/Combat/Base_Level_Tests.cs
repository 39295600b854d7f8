/*
 * Tests Base_Level's direction arithmetic, line and ray tracing over board columns, fall damage,
 * standable-position queries and world-to-grid conversion. Boards are built with Test_Board's
 * create and load. Each inner array is a row of x columns holding heights, and the outer array
 * indexes z. Base_Level.GS() is read after load, so it reflects the board just loaded.
 */
using N_combat_path;
using UnityEngine;
using Xunit;
using static Test_Board;

public class Base_Level_Tests {

	[Fact]
	public void directions_point_along_the_larger_delta_and_turn_clockwise_up_right_down_left() {
		// z growing is Up and x growing is Right. Height never counts: at(0,2,1) is Left because
		// only x drops by 1.
		Assert.Equal(E_Direction.Up, Base_Level.get_direction_to_position(at(1, 0, 1), at(1, 0, 3)));
		Assert.Equal(E_Direction.Right, Base_Level.get_direction_to_position(at(1, 0, 1), at(3, 0, 2)));
		Assert.Equal(E_Direction.Left, Base_Level.get_direction_to_position(at(1, 0, 1), at(0, 2, 1)));
		// dx=1 and dz=-1 tie here, and the result is Down.
		Assert.Equal(E_Direction.Down, Base_Level.get_direction_to_position(at(1, 0, 1), at(2, 0, 0)));
		// Only the height differs, so there is no direction.
		Assert.Equal(E_Direction.INVALID, Base_Level.get_direction_to_position(at(1, 0, 1), at(1, 4, 1)));

		Assert.Equal(E_Direction.Down, Base_Level.get_reverse_direction(E_Direction.Up));
		Assert.Equal(E_Direction.Right, Base_Level.get_reverse_direction(E_Direction.Left));
		Assert.Equal(E_Direction.Right, Base_Level.get_next_direction_CW(E_Direction.Up));
		Assert.Equal(E_Direction.Up, Base_Level.get_next_direction_CW(E_Direction.Left));
		// Up to Left takes three clockwise turns (Right, Down, Left). Left to Up takes one.
		Assert.Equal(3, Base_Level.get_CW_rotations_between(E_Direction.Up, E_Direction.Left));
		Assert.Equal(1, Base_Level.get_CW_rotations_between(E_Direction.Left, E_Direction.Up));
		Assert.Equal(0, Base_Level.get_CW_rotations_between(E_Direction.Down, E_Direction.Down));

		Path path = new Path(at(0, 0, 0));
		path.add_position(at(1, 0, 0));
		path.add_position(at(1, 1, 0));
		// The first step changes x and gives Right. The second step changes only height, which has
		// no direction, so the facing stays Right.
		Assert.Equal(E_Direction.Right, Base_Level.compute_expected_facing(path, E_Direction.Down));
		// A path with a single position has no step, so the given facing Down comes back.
		Assert.Equal(E_Direction.Down, Base_Level.compute_expected_facing(new Path(at(0, 0, 0)), E_Direction.Down));
		Assert.Equal(new Vector2(0.5f, 1.0f), Base_Level.get_sub_tile_position_for_direction(E_Direction.Up));
	}

	[Fact]
	public void lines_cover_each_column_between_their_ends_and_rays_run_on_to_the_edge() {
		load(create(new[] { new[] { 0, 0, 0, 0, 0 }, new[] { 0, 0, 0, 0, 0 }, new[] { 0, 0, 0, 0, 0 } }));
		Base_Level level = Base_Level.GS();

		// There is one cell per x from 0 to 4. z runs 0, 0.5, 1, 1.5, 2 along the line, and the
		// expected cells are z 0, 1, 1, 2, 2. The end height 3 is ignored.
		Assert.Equal(new[] { new XZ_Position(0, 0), new XZ_Position(1, 1), new XZ_Position(2, 1), new XZ_Position(3, 2), new XZ_Position(4, 2) },
			level.get_discrete_line_positions(at(0, 0, 0), at(4, 3, 2)));
		Assert.Equal(new[] { new XZ_Position(2, 1) }, level.get_discrete_line_positions(at(2, 0, 1), at(2, 5, 1)));
		// The ray starts at its origin and keeps the diagonal step past (2,1). It ends at z=2, the
		// last of the three rows.
		Assert.Equal(new[] { new XZ_Position(1, 0), new XZ_Position(2, 1), new XZ_Position(3, 2) },
			level.get_discrete_ray_positions(at(1, 0, 0), at(2, 0, 1)));
		// Going left, the ray includes its start (3,1) and runs on to x=0, the board edge.
		Assert.Equal(new[] { new XZ_Position(3, 1), new XZ_Position(2, 1), new XZ_Position(1, 1), new XZ_Position(0, 1) },
			level.get_discrete_ray_positions(at(3, 0, 1), at(1, 0, 1)));
	}

	[Fact]
	public void falls_deal_the_damage_for_each_level_dropped_and_nothing_when_climbing() {
		load(create(new[] { new[] { 0 } }));
		Base_Level level = Base_Level.GS();

		// A drop from height 3 to 1 is two levels at 10 each, which gives 20.
		Assert.Equal(20, level.calculate_fall_damage(10, at(0, 3, 0), at(1, 1, 0)));
		Assert.Equal(0, level.calculate_fall_damage(10, at(0, 1, 0), at(1, 3, 0)));
		Assert.Equal(0, level.calculate_fall_damage(10, at(0, 1, 0), at(1, 1, 0)));
		// With no height change, the extra argument 3 alone gives 30, that is three levels at 10.
		Assert.Equal(30, level.calculate_fall_damage(10, at(0, 1, 0), at(0, 1, 0), 3));
	}

	[Fact]
	public void standable_positions_come_from_the_blocks_with_room_above_and_map_to_and_from_the_world() {
		// a bridge over the middle column: blocks at heights 0 and 5 there
		Combat_Path_Data data = create(new[] { new[] { 0, 0, 3 } }, new Vector3(1, 5, 0));
		// Column 1 holds standable blocks at both heights 0 and 5, so it yields two positions.
		// Column 2 yields only its top at height 3.
		load(data);
		Base_Level level = Base_Level.GS();

		Assert.Equal(new[] { at(0, 0, 0), at(1, 0, 0), at(1, 5, 0), at(2, 3, 0) }, level.get_static_game_positions());
		Assert.False(level.is_valid_position(at(2, 2, 0)));
		Assert.Equal(new[] { at(1, 0, 0), at(1, 5, 0) }, level.get_valid_positions_in_column(new XZ_Position(1, 0)));
		Assert.Equal(at(1, 5, 0), level.get_highest_game_position(new XZ_Position(1, 0)));
		// From height 3, the limit 4 excludes the block at height 5 and returns the ground at 0.
		// The limit 5 admits the higher block.
		Assert.Equal(at(1, 0, 0), level.get_highest_valid_adjacent_position(at(2, 3, 0), E_Direction.Left, 4));
		Assert.Equal(at(1, 5, 0), level.get_highest_valid_adjacent_position(at(2, 3, 0), E_Direction.Left, 5));
		// x=3 is off this three-column board.
		Assert.Equal(Game_Position.INVALID, level.get_highest_valid_adjacent_position(at(2, 3, 0), E_Direction.Right, 9));
		// Height 5 is 2 away from 3, and height 0 is 3 away, so the higher block is closer.
		Assert.Equal(at(1, 5, 0), level.get_closest_valid_adjacent_position(at(2, 3, 0), E_Direction.Left));

		// The world y is the height plus 0.5, so height 3 gives 3.5. The Right sub-tile offset
		// moves x by 0.5 here.
		Assert.Equal(new Vector3(2.0f, 3.5f, 0.0f), level.get_world_position(at(2, 3, 0)));
		Assert.Equal(new Vector3(2.5f, 3.5f, 0.0f), level.get_world_position(at(2, 3, 0), Base_Level.get_sub_tile_position_for_direction(E_Direction.Right)));
		Assert.Equal(at(2, 3, 0), Base_Level.get_game_position(new Vector3(2.0f, 3.5f, 0.0f)));
		Assert.Equal(at(1, 5, 0), Base_Level.get_game_position(level.get_world_position(at(1, 5, 0))));
		// Column 1 has nothing standable at height 2, so the conversion fails.
		Assert.Equal(Game_Position.INVALID, Base_Level.get_game_position(new Vector3(1.0f, 2.5f, 0.0f)));
	}

	[Fact]
	public void the_closest_empty_position_skips_inhabited_and_uninhabitable_tiles() {
		Combat_Path_Data data = create(new[] { new[] { 0, 0, 3 } });
		data.block_inhabit_positions.Add(at(0, 0, 0));
		load(data);
		Actor actor = add_actor(at(1, 0, 0), E_team.player);

		Assert.Equal(actor, Base_Level.GS().get_inhabitant(at(1, 0, 0)));
		// (0,0,0) is blocked from being inhabited and (1,0,0) holds the actor, so the search lands
		// on (2,3,0).
		Assert.Equal(at(2, 3, 0), Base_Level.GS().get_closest_empty_position(at(1, 0, 0)));
		actor.set_position(at(2, 3, 0));
		// Once the start tile is empty, it is itself the answer.
		Assert.Equal(at(1, 0, 0), Base_Level.GS().get_closest_empty_position(at(1, 0, 0)));
	}
}
