/*
 * Drives the title screen. One test opens the menu with a click, opens and closes the credits and
 * requests quit. The other saves a playthrough into slot 0 before boot and checks that its profile
 * slot offers Continue, which then builds the saved hub directly.
 */
using System.Collections.Generic;
using N_game;
using N_player_progress_data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Combat_Scene_Tests;

public class Title_Tests {

	[Fact]
	public void the_title_shows_its_menu_on_a_click_opens_and_closes_the_credits_and_quits() {
		boot();
		Assert.True(GameObject.Find("intro_ui/title").GetComponent<Image>().color.a > 0f);
		click("intro_ui/collider");
		// A click on the title's collider slides in the title menu.
		Assert.True(GameObject.Find("intro_ui/title_menu").GetComponent<UI_Slide_Panel>().is_revealed());

		click("intro_ui/title_menu/credits");
		GameObject credits = GameObject.Find("intro_ui/credits");
		Assert.True(credits.activeSelf);
		click("intro_ui/credits/back");
		Assert.False(credits.activeSelf);
		click("intro_ui/title_menu/quit");
		Assert.True(Application.quit_requested);
	}

	[Fact]
	public void a_slot_with_a_saved_playthrough_shows_it_and_its_select_continues_it() {
		Test_Setup.ensure();
		// Profile 1 is erased so its slot shows New Game, while slot 0 gets a playthrough that
		// ends at the Agora.
		Game_Storage.erase_profile_data("1");
		Game_State_Machine.GS();
		Player_Progress_Data.init();
		// A tutorial system is created here before the playthrough is saved.
		new GameObject("tutorial_system").AddComponent<Tutorial_System>();
		Player_Progress_Data.get_active().set_current_path(new List<string> { Player_Progress_Data.C_FIRST_FIGHT_LEVEL_ID, "sh1_athens_agora" });
		Assert.True(Game_Storage.save_playthrough_details("0"));
		boot();
		click("intro_ui/collider");
		click("intro_ui/title_menu/begin");
		Assert.Equal("Continue", GameObject.Find("intro_ui/profile_menu/slot_0/select/label").GetComponent<Text>().text);
		Assert.Equal("New Game", GameObject.Find("intro_ui/profile_menu/slot_1/label").GetComponent<Text>().text);

		click("intro_ui/profile_menu/slot_0/select");
		Assert.Equal("0", Profile.GS().get_active_profile_name());
		// Continuing skips the intro cinematic and builds the title, the intro path's level and
		// the Agora's hub asset, in that order.
		Assert.Null(GameObject.Find("intro_cinematic_helper"));
		Assert.Equal(new[] { "intro", "cp_intro", Game_Map.GS().get_social_hub_asset_name("sh1_athens_agora") }, s_built);
	}
}
