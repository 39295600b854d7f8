/*
 * Builds small block levels through Test_Board, places actors and asks the Pathfind singleton
 * which tiles a query can reach or target. recalculate_paths has to run before
 * get_visitable_positions, get_path_to_position or is_visitable, which read the result of the last
 * recalculation; a_star_search works from its own arguments. Positions are at(x, y, z), with y the
 * standing height, so the top of a column of value n is y = n.
 */
using System.Collections.Generic;
using N_combat_path;
using UnityEngine;
using Xunit;
using static Test_Board;

public class Pathfind_Tests {

	// A tower (3 high) and a step (1 high) in the middle row; an enemy, an ally and an uninhabitable tile around the west end.
	private static void load_walk_board() {
		// Rows are z and entries x: the tower top is at(1, 3, 1) and the step top at(2, 1, 1).
		Combat_Path_Data data = create(new[] {
			new[] { 0, 0, 0, 0, 0 },
			new[] { 0, 3, 1, 0, 0 },
			new[] { 0, 0, 0, 0, 0 } });
		data.block_inhabit_positions.Add(at(0, 0, 0));
		load(data);
		add_actor(at(1, 0, 0), E_team.enemy_npc);
		add_actor(at(1, 0, 2), E_team.player);
	}

	/// <summary>
	/// Neighbour moves of at most 1 up or down per step, with enemies blocking and only inhabitable
	/// tiles on the way.
	/// </summary>
	private static Movement_Package.Travel_Params walk(int move_speed) {
		return travel(E_Movement_Package_Type.EMPT_Neighbor, "m_move_speed", move_speed, "m_max_ascent_per_step", 1, "m_max_descent_per_step", 1,
			"m_max_ascent", 9, "m_max_descent", 9, "m_is_blocked_by_enemies", true, "m_requires_inhabitable_path", true);
	}

	/// <summary>
	/// Checks the count as well as each member, so extra tiles fail the test too.
	/// </summary>
	private static void assert_visitable(Game_Position[] expected) {
		List<Game_Position> visitable = Pathfind.GS().get_visitable_positions();
		Assert.Equal(expected.Length, visitable.Count);
		foreach (Game_Position position in expected) {
			Assert.Contains(position, visitable);
		}
	}

	[Fact]
	public void walking_goes_through_allies_but_not_enemies_uninhabitable_tiles_or_steps_too_high() {
		load_walk_board();
		Actor walker = add_actor(at(0, 0, 1), E_team.player);

		// With 3 moves from (0,0,1): (0,0,0) is uninhabitable, (1,0,0) holds the enemy and the
		// tower is 3 up, so the only way runs to (0,0,2), through the ally at (1,0,2), to (2,0,2);
		// (3,0,2) would take a fourth move.
		Pathfind.GS().recalculate_paths(walker.get_position(), new Pathfind_Query(walker, walk(3)));
		assert_visitable(new[] { at(0, 0, 2), at(2, 0, 2) });
		// The ally's tile lies on the path but is not visitable: it can be passed, not ended on.
		Assert.Equal(new[] { at(0, 0, 1), at(0, 0, 2), at(1, 0, 2), at(2, 0, 2) }, Pathfind.GS().get_path_to_position(at(2, 0, 2)).m_positions);
		Assert.False(Pathfind.GS().is_visitable(at(1, 0, 2)));
	}

	[Fact]
	public void a_step_up_costs_two_moves_and_steps_down_are_free() {
		load_walk_board();
		Actor walker = add_actor(at(3, 0, 1), E_team.player);

		// With 1 move the step at (2,1,1) is missing and with 2 it is reached directly, so a step
		// up costs 2.
		Pathfind.GS().recalculate_paths(walker.get_position(), new Pathfind_Query(walker, walk(1)));
		assert_visitable(new[] { at(4, 0, 1), at(3, 0, 0), at(3, 0, 2) });

		Pathfind.GS().recalculate_paths(walker.get_position(), new Pathfind_Query(walker, walk(2)));
		Assert.Equal(new[] { at(3, 0, 1), at(2, 1, 1) }, Pathfind.GS().get_path_to_position(at(2, 1, 1)).m_positions);

		walker.set_position(at(2, 1, 1));
		Pathfind.GS().recalculate_paths(walker.get_position(), new Pathfind_Query(walker, walk(1)));
		// From the step top, 1 move reaches (2,0,0), (2,0,2) and (3,0,1) for nothing and then one
		// flat tile beyond; (1,0,2) holds the ally and the tower top is 2 up.
		assert_visitable(new[] { at(2, 0, 0), at(2, 0, 2), at(3, 0, 1), at(4, 0, 1), at(3, 0, 0), at(3, 0, 2) });
	}

	[Fact]
	public void a_star_finds_the_cheapest_walk_from_any_start_however_far_and_null_when_there_is_none() {
		load_walk_board();
		Actor walker = add_actor(at(0, 0, 1), E_team.player);
		Pathfind_Query query = new Pathfind_Query(walker, walk(3));

		// Seven positions means six moves, more than move speed 3, so a_star_search is not bounded
		// by move speed; it still keeps off the enemy's tile.
		Path path = Pathfind.GS().a_star_search(at(0, 0, 1), at(4, 0, 1), query);
		Assert.Equal(7, path.m_positions.Count);
		Assert.Equal(at(4, 0, 1), path.get_last_position());
		Assert.DoesNotContain(at(1, 0, 0), path.m_positions);

		// Given two starts, the path begins at the nearer one, (4,0,2), two moves from the goal.
		Assert.Equal(new[] { at(4, 0, 2), at(4, 0, 1), at(4, 0, 0) },
			Pathfind.GS().a_star_search(new List<Game_Position> { at(0, 0, 1), at(4, 0, 2) }, at(4, 0, 0), query).m_positions);
		// The tower top is 3 above its neighbours, beyond the 1-per-step ascent, so no path exists
		// and null comes back.
		Assert.Null(Pathfind.GS().a_star_search(at(0, 0, 1), at(1, 3, 1), query));
	}

	[Fact]
	public void direct_shots_keep_to_their_range_and_lines_and_flat_ones_stop_at_higher_ground() {
		Combat_Path_Data data = create(new[] {
			new[] { 0, 0, 0, 0, 0 },
			new[] { 0, 0, 0, 0, 0 },
			new[] { 0, 0, 3, 0, 0 },
			new[] { 0, 0, 0, 0, 0 },
			new[] { 0, 0, 0, 0, 0 } });
		data.block_projectile_positions.Add(at(0, 0, 3));
		load(data);
		add_actor(at(0, 0, 0), E_team.enemy_npc);
		Actor archer = add_actor(at(0, 0, 2), E_team.player);
		// Name/value pairs for travel: range 4, nothing nearer than 2, straight lines only,
		// inhabitants ignored and a flight-passable path needed.
		object[] shot = { "m_move_speed", 4, "m_minimum_distance", 2, "m_max_ascent", 5, "m_max_descent", 5, "m_straight_line_only", true,
			"m_ignore_inhabitant", true, "m_requires_flight_passable_path", true, "m_is_flat_shot", true };
		Pathfind_Query query = new Pathfind_Query(archer, travel(E_Movement_Package_Type.EMPT_Direct, shot));

		Pathfind.GS().recalculate_paths(archer.get_position(), query);
		// From (0,0,2): (1,0,2) and (0,0,1) are nearer than 2, the flat shot stops at the tower
		// top (2,3,2) so (3,0,2) and (4,0,2) are out, and (0,0,4) lies behind the projectile block
		// at (0,0,3).
		assert_visitable(new[] { at(2, 3, 2), at(0, 0, 0) });

		// Clears the value of the last pair, m_is_flat_shot; query keeps its flat shot, since
		// travel read the array when it was built.
		shot[shot.Length - 1] = false;
		Pathfind.GS().recalculate_paths(archer.get_position(), new Pathfind_Query(archer, travel(E_Movement_Package_Type.EMPT_Direct, shot)));
		assert_visitable(new[] { at(2, 3, 2), at(3, 0, 2), at(4, 0, 2), at(0, 0, 0) });

		// The flat query again, now with inhabitants no longer ignored, so the enemy's tile drops
		// out.
		query.ignore_inhabitant = false;
		Pathfind.GS().recalculate_paths(archer.get_position(), query);
		assert_visitable(new[] { at(2, 3, 2) });
	}
}
