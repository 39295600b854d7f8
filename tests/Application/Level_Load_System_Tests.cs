/*
 * Loads a social hub through Level_Load_System with a scene builder that records each scene asked
 * for and places a Social_Hub object. It then checks which frame gives the hub its id, and that
 * its conversations become resolvable.
 */
using System.Collections.Generic;
using N_dialogue_resolution;
using N_game;
using N_social_hub;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class Level_Load_System_Tests {

	[Fact]
	public void a_social_hub_gets_its_id_once_the_scene_game_map_names_is_built() {
		Test_Setup.ensure();
		Player_Loop.reset();
		Game_State_Machine.GS();
		List<string> built = new List<string>();
		SceneManager.set_scene_builder(scene => {
			built.Add(scene);
			new GameObject("social_hub").AddComponent<Social_Hub>();
		});

		Level_Load_System.GS().load_social_hub("sh1_athens_agora");
		// The first frame builds the scene under the asset name Game_Map gives for the hub, but
		// the hub has no id yet.
		Player_Loop.run_frame(0.1f);
		Assert.Equal(new[] { Game_Map.GS().get_social_hub_asset_name("sh1_athens_agora") }, built);
		Assert.Null(Social_Hub.GS().get_id());

		// The next frame gives it the id.
		Player_Loop.run_frame(0.1f);
		Assert.Equal("sh1_athens_agora", Social_Hub.GS().get_id());
		// its own conversations and the universal ones are loaded
		foreach (string situation in new[] { "start_trigger", "leaving_social_hub" }) {
			dialogue_resolution_system.GS().get_detail_manager().set_detail("situation", situation, "true");
			Assert.NotNull(dialogue_resolution_system.GS().resolve_dialogue());
		}
	}
}
