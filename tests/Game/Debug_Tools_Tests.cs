using System.Collections.Generic;
using System.IO;
using System.Linq;
using N_game;
using UnityEngine;
using Xunit;

// The debug build's tools in the title scene the host builds: the level chooser (IMGUI) and, through it, the console.
public class Debug_Tools_Tests {

	[Fact]
	public void the_title_screen_chooser_offers_the_game_map_paths_and_its_clear_save_wipes_the_combat_state() {
		Combat_Scene_Tests.boot();
		string save = Path.Combine(Test_Setup.ensure(), "persist", "profile" + Profile.GS().get_active_profile_name() + "_combat_state.txt");
		Directory.CreateDirectory(Path.GetDirectoryName(save));
		File.WriteAllText(save, "saved");
		// The chooser's buttons are "clear save" and then every combat path id, in the map's
		// order.
		Assert.Equal(new[] { "clear save" }.Concat(Game_Map.GS().get_combat_path_ids()), GUI.drawn.Where(d => d.button).Select(d => d.text));
		Assert.True(File.Exists(save));

		GUI.press("clear save");
		// The press takes effect during the next frame.
		Player_Loop.run_frame(0.1f);
		Assert.False(File.Exists(save));
	}
}
