using System.Collections.Generic;
using N_combat_path;
using UnityEngine;
using Xunit;

public class Game_Position_Tests {

	[Fact]
	public void positions_are_equal_by_their_three_coordinates_in_lists_and_dictionaries() {
		Game_Position position = new Game_Position(2, 1, 3);
		Assert.True(position == new Game_Position(2, 1, 3));
		Assert.True(position != new Game_Position(2, 0, 3));
		Assert.True(position != new Game_Position(3, 1, 2));
		Assert.False(position.Equals(null));

		List<Game_Position> path = new List<Game_Position> { new Game_Position(0, 0, 0), new Game_Position(2, 1, 3) };
		Assert.Equal(1, path.IndexOf(position));

		Dictionary<Game_Position, string> inhabitants = new Dictionary<Game_Position, string>();
		inhabitants[new Game_Position(2, 1, 3)] = "actor";
		inhabitants[new Game_Position(3, 1, 2)] = "gadget";
		Assert.Equal("actor", inhabitants[position]);
	}

	[Fact]
	public void invalid_lies_outside_the_level_and_differs_from_a_fresh_position() {
		Assert.True(Game_Position.INVALID == new Game_Position(-1, -1, -1));
		Assert.True(Game_Position.INVALID != new Game_Position());
	}

	[Fact]
	public void rectilinear_distance_counts_ground_steps_and_delta_keeps_the_height() {
		Game_Position source = new Game_Position(1, 0, 1);
		Assert.Equal(5, Game_Position.RectilinearDistance(source, new Game_Position(-1, 4, 4)));
		Assert.Equal(0, Game_Position.RectilinearDistance(source, new Game_Position(1, 3, 1)));

		Assert.Equal(new Vector3(-2, 4, 3), Game_Position.Delta(source, new Game_Position(-1, 4, 4)));
		Assert.Equal(new Vector3(1, 0, 1), (Vector3)source);
		Assert.True(Game_Position.unsafe_add(source, new Vector3(-1, 0, 2)) == new Game_Position(0, 0, 3));
	}
}
