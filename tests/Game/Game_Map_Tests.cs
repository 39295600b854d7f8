/*
 * Checks the map that joins combat paths to social hubs. The first test reads the shipped map for
 * asset names, destinations and hub exits, and checks that every path has a departure line. The
 * second loads a small map from a test asset into a separate instance to show how a later path in
 * a chain resolves to the start of that chain.
 */
using System;
using N_dialogue_resolution;
using N_game;
using UnityEngine;
using Xunit;

public class Game_Map_Tests {

	[Fact]
	public void the_shipped_map_joins_the_jumps_the_code_makes_and_each_path_has_a_departure_line() {
		Player_Loop.reset();
		Game_State_Machine.GS();
		Game_Map map = Game_Map.GS();
		Assert.Equal("cp_intro", map.get_combat_path_asset_name("cp_0_intro"));
		Assert.Equal("cp_0_start_1_athens_agora", map.get_combat_path_destination_id("cp_0_intro"));
		Assert.Equal("cp_6_7_artemis_dialogue", map.get_first_playable_combat_path_for_id("cp_6_7_artemis_dialogue"));
		// Each pair is a hub, then a hub that one of its paths must lead to.
		string[][] exits = { new[] { "sh2_sparta", "sh3_isle_of_circe" }, new[] { "sh5_athens_agora", "sh6_thebes" }, new[] { "sh8_rhodes", "sh9_airship" } };
		foreach (string[] exit in exits)
			Assert.Contains(exit[1], map.get_social_hub_combat_paths(exit[0]).ConvertAll(map.get_combat_path_destination_social_hub_id));

		// Every path's destination must be a hub asset that has a departure line from the Agora.
		foreach (string path in map.get_combat_path_ids()) {
			string hub = map.get_combat_path_destination_social_hub_id(path);
			Assert.StartsWith("sh", map.get_social_hub_asset_name(hub));
			Assert.NotNull(dialogue_resolution_system.GS().get_depart_description("sh1_athens_agora", hub, path));
		}
		// Resets the dialogue singleton so the next test starts with a fresh dialogue system.
		dialogue_resolution_system.GS().reset();
	}

	[Fact]
	public void a_path_later_in_a_chain_plays_from_the_chain_start_that_its_hub_links() {
		Player_Loop.reset();
		Resources.add("test/map", new TextAsset("sh\nsh1_a\nA\nsh_hub\n1\ncp_1_2_a\ncp\ncp_1_2_a\ntrue\ncp_level\nsh2_b\n1\ncp_1_2_b\n"
			+ "cp\ncp_1_2_b\nfalse\ncp_level\nsh2_b\n0\nsh\nsh2_b\nB\nsh_hub\n0\n"));
		// The map path is swapped only around load() and restored straight after, so a later GS()
		// map still reads the shipped asset.
		string shipped = Directories.game_map_path;
		Directories.game_map_path = "test/map";
		// Built through the non-public constructor, so this map stays separate from the GS()
		// singleton.
		Game_Map map = (Game_Map)Activator.CreateInstance(typeof(Game_Map), true);
		map.load();
		Directories.game_map_path = shipped;

		// cp_1_2_b is not linked from any hub, so it plays from cp_1_2_a, the chain start that
		// sh1_a links.
		Assert.Equal("cp_1_2_a", map.get_first_playable_combat_path_for_id("cp_1_2_b"));
		Assert.Equal("cp_1_2_b", map.get_combat_path_destination_id("cp_1_2_a"));
		Assert.Equal("sh2_b", map.get_combat_path_destination_id("cp_1_2_b"));
	}
}
