/*
 * Plays the social hub scene the way a player does. enter() boots the title and loads a hub as a
 * victory would. talk_through() clicks through every dialogue panel and tutorial slide. Each test
 * then clicks hotspots, the story map, the settings or the skill menu, and checks what is on
 * screen, the saved progress and the scenes built. Singletons and the s_built list are static and
 * outlive a test, so enter() forgets or clears them before each test. Animated_Portrait_Tests, at
 * the end, checks a portrait animation on its own.
 */
using System.Collections.Generic;
using System.IO;
using N_application;
using N_criteria_shared;
using N_dialogue_loader;
using N_dialogue_resolution;
using N_game;
using N_player_progress_data;
using N_social_hub;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Combat_Scene_Tests;

/// <summary> The host's social hub scene, entered as a combat path's victory enters it, played as a player clicks it. </summary>
public class Hub_Tests : Scene_Tests {

	/// <summary>
	/// Root of the conversation UI clone; the panel, speaker, portrait and skip names are looked up
	/// under it.
	/// </summary>
	private const string C_CONVERSATION = "social_hub/conversation/conversation_ui(Clone)/";

	// The title with no saved settings, then the hub loaded as the victory of the path before it loads it.
	private static void enter(string hub) {
		// Without the settings file, boot cannot overwrite the text speed set below.
		File.Delete(Path.Combine(Path.Combine(Test_Setup.ensure(), "persist"), "settings.txt"));
		Game_Storage.erase_profile_data("0");
		// Forgetting these two singletons makes boot build new ones instead of keeping a previous
		// test's dialogue.
		Test_Setup.forget(typeof(Prototype_GUI), typeof(dialogue_resolution_system));
		UI_Dialogue_Panel.set_text_speed(2);
		boot();
		// Cleared after boot so s_built lists only the scenes that the hub load builds.
		s_built.Clear();
		Profile.GS().set_active_profile_name("0");
		Game_State_Machine.GS().load_level(hub, E_Load_Type.ELT_NORMAL_PROGRESS_LOAD);
		frames(10);
	}

	// The line on screen (the text of the dialogue panel shown, revealed or not).
	private static string line() {
		// Returns the first side whose text object exists, left before right, or null if neither
		// panel is up.
		foreach (string side in new[] { "left", "right" }) {
			GameObject panel = GameObject.Find(C_CONVERSATION + side + "/dialogue_panel(Clone)/panel/slide/text");
			if (panel != null) return panel.GetComponent<Text>().text;
		}
		return null;
	}

	// Clicks each panel's frame (which ends the reveal, then moves the dialogue on) and closes the tutorial slides, until both are done.
	private static void talk_through() {
		// Capped at 20 rounds so a dialogue that never ends fails the test instead of hanging it.
		for (int turn = 0; turn < 20 && (Prototype_GUI.GS().is_dialogue_active() || Tutorial_System.GS().has_tutorials_to_process()); turn++) {
			foreach (string path in new[] { "tutorial_slide(Clone)/slide/close", C_CONVERSATION + "left/dialogue_panel(Clone)/panel/slide/frame", C_CONVERSATION + "right/dialogue_panel(Clone)/panel/slide/frame" }) {
				// Only objects that exist are clicked, and the tutorial close comes first in each
				// round.
				if (GameObject.Find(path) != null) click(path);
			}
		}
	}

	[Fact]
	public void a_hotspot_turns_the_cursor_and_plays_its_conversation_whose_line_unlocks_an_exit() {
		enter("sh1_athens_agora");
		Assert.Equal(new[] { "sh_hub" }, s_built);
		Assert.Equal("DIONA", text(C_CONVERSATION + "right/dialogue_panel(Clone)/panel/slide/speaker"));
		talk_through();
		// A GameObject converts to a bool that is false when the object is missing, so this checks
		// that the story highlight is not shown yet.
		Assert.False(GameObject.Find("social_hub/menu/story/highlight"));

		EventSystem.hover(GameObject.Find("hotspots/elder"), true);
		Assert.NotNull(Cursor.texture);
		click("hotspots/elder");
		Assert.Equal("SOCRATES", text(C_CONVERSATION + "left/dialogue_panel(Clone)/panel/slide/speaker"));
		// The exit is already unlocked right after the click, before the elder's lines are read
		// through.
		Assert.True(Player_Progress_Data.get_active().is_social_hub_exit_unlocked("sh1_athens_agora", "cp_1_2_sparta", "sh2_sparta"));
		Assert.True(GameObject.Find("social_hub/menu/story/highlight"));
		// The unlock is saved at once, so profile 0's playthrough file can already be loaded.
		Assert.NotNull(Game_Storage.load_playthrough_details("0"));
		talk_through();
		// Once its lines have been read, the elder's hotspot is switched off.
		Assert.False(GameObject.Find("hotspots/elder").GetComponent<EventTrigger>().enabled);
	}

	[Fact]
	public void the_story_map_describes_the_unlocked_path_and_departs_on_it_and_the_pause_menu_travels_back() {
		enter("sh1_athens_agora");
		Player_Progress_Data.get_active().add_combat_ability_points(1000); // the first fight's, won before this hub
		talk_through();
		click("hotspots/elder");
		talk_through();
		click("menu/story");
		Assert.Equal("Where it all began: the Agora of Athens.", text("story_map/visuals/dialogue/sh/text"));
		// Asserting null on a message makes a failure say what went wrong: Corinth's unvisited
		// node must stay hidden.
		Assert.Null(Scenes.find("cp_1_2_corinth/unvisited").GetComponent<Image>().enabled ? "corinth is shown" : null);

		click("cp_1_2_sparta/unvisited");
		Assert.Equal("South to Sparta, where the soldiers train.", text("story_map/visuals/dialogue/cp/text"));
		click("dialogue/cp/button");
		// The reveal wraps the hidden letters in a transparent color tag, so stripping the tags
		// compares the whole line.
		Assert.Equal("Go well, Diona. I will watch the road.", line().Replace("<color=#00000000>", "").Replace("</color>", ""));
		talk_through();
		frames(10);
		// The last scene built is the Sparta path's level asset, and the path is added to the
		// current path.
		Assert.Equal(Game_Map.GS().get_combat_path_asset_name("cp_1_2_sparta"), s_built[s_built.Count - 1]);
		Assert.Contains("cp_1_2_sparta", Player_Progress_Data.get_active().get_current_path());

		frames(60);
		start_battle();
		click("top_left/pause");
		frames(20);
		// On a path entered from a hub, button_1 of the pause menu reads travel back and returns
		// to that hub.
		Assert.Equal("travel back", text("battle_menu/buttons/button_1/label"));
		click("battle_menu/buttons/button_1");
		frames(10);
		Assert.Equal("sh1_athens_agora", Social_Hub.GS().get_id());
	}

	[Fact]
	public void the_story_map_takes_the_party_back_to_an_earlier_hub() {
		enter("sh1_athens_agora");
		talk_through();
		// Loading Sparta as a normal progress load adds it to the current path, giving the story
		// map an earlier hub to return to.
		Game_State_Machine.GS().load_level("sh2_sparta", E_Load_Type.ELT_NORMAL_PROGRESS_LOAD);
		frames(10);
		talk_through();
		click("menu/story");
		click("sh1_athens_agora/active");
		Assert.Equal("Go back here", text("story_map/visuals/dialogue/sh/button/label"));
		click("dialogue/sh/button");
		Assert.Contains("turns the days back.", line());
		talk_through();
		frames(10);
		Assert.Equal("sh1_athens_agora", Social_Hub.GS().get_id());
		// Going back cuts the current path to what it held at the Agora: the intro path and the
		// hub.
		Assert.Equal(new List<string> { "cp_0_intro", "sh1_athens_agora" }, Player_Progress_Data.get_active().get_current_path());
		Assert.True(Player_Progress_Data.get_active().get_has_used_narrative_map_time_travel());
	}

	// From sh6_thebes the party wins cp_6_7_hades (the ford, Diona set on the road) into sh7_hades; with two allies the story map's Stone of Lethe
	// node offers Face Gaia, which takes the party back to its level.
	[Fact]
	public void the_stone_of_lethes_node_faces_gaia_once_its_hub_is_reached_and_plays_its_level() {
		enter("sh6_thebes");
		talk_through();
		click("hotspots/elder");
		talk_through();
		click("menu/story");
		click("cp_6_7_hades/unvisited");
		click("dialogue/cp/button");
		talk_through();
		frames(60);
		Actor diona = actor("Diona");
		diona.set_position(new N_combat_path.Game_Position(6, 0, 4));
		// The change is committed so it holds when the battle starts.
		diona.commit_position_change(true);
		start_battle();
		confirm_plan();
		// 150 frames let the planned turn end the fight. button_3 and the click on the left
		// panel's frame then carry the victory into the hub.
		frames(150);
		click("battle_menu/buttons/button_3");
		frames(90);
		click("left/dialogue_panel(Clone)/panel/slide/frame");
		frames(150);
		Assert.Equal("sh7_hades", Social_Hub.GS().get_id());

		talk_through();
		// Added after the hub's lines, so the story map opened next reads them.
		Player_Progress_Data.get_active().add_ally(Player_Progress_Data.E_Ally.EA_Agesilaus);
		Player_Progress_Data.get_active().add_ally(Player_Progress_Data.E_Ally.EA_Xenophon);
		click("menu/story");
		click("cp_6_7_artemis_dialogue/visited");
		Assert.Equal("Face Gaia", text("story_map/visuals/dialogue/sh/button/label"));
		Assert.Equal("Our allies stand with us. We may yet win.", text("story_map/visuals/dialogue/sh/text"));
		click("dialogue/sh/button");
		talk_through();
		frames(60);
		Assert.Equal("cp_6_7_artemis_dialogue", Combat_Path.GS().get_id());
	}

	[Fact]
	public void a_line_is_revealed_letter_by_letter_with_portraits_a_glossary_word_and_a_skip_that_still_sets_the_details() {
		enter("sh1_athens_agora");
		string revealing = line();
		frames(5);
		// Five frames later, the first hidden-letter tag sits further along, so more of the line
		// is shown.
		Assert.True(line().IndexOf("<color=#00000000>") > revealing.IndexOf("<color=#00000000>"));
		Assert.True(GameObject.Find(C_CONVERSATION + "tint"));
		Assert.Contains(GameObject.Find(C_CONVERSATION + "portraits").GetComponentsInChildren<Image>(), image => image.enabled && image.sprite.name == "diona");

		// The first frame click ends the reveal, and the glossary word is then clicked in the full
		// text.
		click(C_CONVERSATION + "right/dialogue_panel(Clone)/panel/slide/frame");
		// The quoted word after the text object's path names the glossary link that is clicked.
		click(C_CONVERSATION + "right/dialogue_panel(Clone)/panel/slide/text \"Athens\"");
		Assert.Equal("A city of Greece, home of the Agora.", text(C_CONVERSATION + "right/dialogue_panel(Clone)/panel/glossary/definition"));

		// Skip is held for 20 frames and then released. The dialogue ends, yet the details its
		// lines set, such as Nephele joining, are still set.
		EventSystem.press(GameObject.Find(C_CONVERSATION + "skip"));
		frames(20);
		EventSystem.release();
		Assert.False(Prototype_GUI.GS().is_dialogue_active());
		Assert.True(dialogue_resolution_system.GS().get_detail_manager().is_Nephele_in_party());
	}

	/// <summary>
	/// Counts dialogue-played events so the test can check that the hub's lines fire exactly one.
	/// </summary>
	private class Dialogue_Listener : Event_Listener {
		public int m_events;
		public override void notify_dialogue_played(ref event_dialogue_played e) { m_events++; }
	}

	[Fact]
	public void the_shipped_lines_carry_every_detail_command_and_the_first_hubs_lines_run_theirs() {
		// Gathers every detail attribute from the departure lines and from the line file of each
		// path's destination hub.
		HashSet<string> carried = new HashSet<string>();
		List<string> files = new List<string> { "artemis_departure_lines" };
		foreach (string combat_path_id in Game_Map.GS().get_combat_path_ids()) files.Add(Game_Map.GS().get_combat_path_destination_social_hub_id(combat_path_id));
		foreach (string file in files) {
			bool thoth;
			foreach (String_Dialogue_Chunk chunk in Dialogue_Loader.load_dialogue_chunks(out thoth, Directories.social_hubs_path + file))
				foreach (String_Detail detail in chunk.m_details) carried.Add(detail.m_attribute);
		}
		// Each command the lines can run must appear somewhere in the shipped files.
		foreach (string command in new[] { "unlock_path", "lock_path", "activate_object", "deactivate_object", "activate_speaker", "deactivate_speaker", "fade_to_color",
		  "fade_from_color", "fire_event", "hide_portrait", "force_character", "show_tutorial", "add_party_member", "add_ally", "used_time_travel", "play_epilogues",
		  "queue_jump_to_athens_agora", "queue_jump_to_title_screen", "force_select_labyrinth_sh2", "force_select_labyrinth_sh5", "use_epilogue_textboxes",
		  "use_default_textboxes", "unlock_achievement", "hide_skip_button" })
			Assert.True(carried.Contains(command), command);

		// The console is captured to check what the commands print.
		StringWriter log = new StringWriter();
		TextWriter console = System.Console.Out;
		System.Console.SetOut(log);
		try {
			enter("sh1_athens_agora");
			Dialogue_Listener listener = new GameObject("listener").AddComponent<Dialogue_Listener>();
			Event_System.GS().register_listener(listener);
			talk_through();
			click("hotspots/elder");
			// The elder's lines fade the hub to full black, and it is clear again once they have
			// been read through.
			Assert.Equal(1f, GameObject.Find("social_hub/fade").GetComponent<Image>().color.a);
			talk_through();
			Assert.Equal(0f, GameObject.Find("social_hub/fade").GetComponent<Image>().color.a);
			// The elder's hotspot goes off after its lines, and the stranger's lines turn it back
			// on.
			Assert.False(GameObject.Find("hotspots/elder").GetComponent<EventTrigger>().enabled);
			click("hotspots/stranger");
			Assert.Equal("PLATO", text(C_CONVERSATION + "right/dialogue_panel(Clone)/panel/slide/speaker"));
			talk_through();
			Assert.True(GameObject.Find("hotspots/elder").GetComponent<EventTrigger>().enabled);
			// One dialogue-played event comes from the lines read after the listener was
			// registered.
			Assert.Equal(1, listener.m_events);
			Assert.True(Player_Progress_Data.get_active().is_xenophon_acquired());
		}
		finally { System.Console.SetOut(console); }
		// The log must hold the achievement unlock and the notes printed by the commands that only
		// log, including the object activate and deactivate warnings.
		Assert.Contains("Achievement event: SOCRATES_LETTERS", log.ToString());
		Assert.Contains("TODO(robin): disabled this for now", log.ToString());
		Assert.Contains("Warning: TODO(alex): Activate SH object", log.ToString());
		Assert.Contains("Warning: TODO(alex): Deactivate SH object", log.ToString());
	}

	[Fact]
	public void lines_force_a_departure_jump_back_to_the_agora_and_end_the_game_in_epilogue_panels() {
		enter("sh1_athens_agora");
		talk_through();
		Game_State_Machine.GS().load_level("sh2_sparta", E_Load_Type.ELT_NORMAL_PROGRESS_LOAD);
		frames(10);
		talk_through();
		// In Sparta, the elder's lines force the departure onto the Isle of Circe path.
		click("hotspots/elder");
		talk_through();
		frames(10);
		Assert.Equal(Game_Map.GS().get_combat_path_asset_name("cp_2_3_isle_of_circe"), s_built[s_built.Count - 1]);
		Assert.Contains("cp_2_3_isle_of_circe", Player_Progress_Data.get_active().get_current_path());

		Game_State_Machine.GS().load_level("sh8_rhodes", E_Load_Type.ELT_NORMAL_PROGRESS_LOAD);
		frames(10);
		talk_through();
		// In Rhodes, the stranger's lines jump the party back to the Agora.
		click("hotspots/stranger");
		talk_through();
		frames(10);
		Assert.Equal("sh1_athens_agora", Social_Hub.GS().get_id());

		Game_State_Machine.GS().load_level("sh9_airship", E_Load_Type.ELT_NORMAL_PROGRESS_LOAD);
		frames(10);
		Assert.Equal("NYX", text(C_CONVERSATION + "left/epilogue_panel(Clone)/panel/slide/speaker"));
		// The epilogue lines come with no skip button.
		Assert.Null(GameObject.Find(C_CONVERSATION + "skip"));
		for (int turn = 0; turn < 4; turn++) click(C_CONVERSATION + "left/epilogue_panel(Clone)/panel/slide/frame"); // each line revealed at once, then the next
		Assert.Equal("Farewell.", text(C_CONVERSATION + "left/dialogue_panel(Clone)/panel/slide/text"));
		// After the last line, 90 frames bring the title scene, intro, back.
		frames(90);
		Assert.Contains("intro", s_built);
	}

	[Fact]
	public void the_settings_menu_sets_the_volumes_text_speed_and_resolution_saved_for_the_next_start_and_quits_to_the_title() {
		enter("sh1_athens_agora");
		talk_through();
		Settings.GS().set_screen_settings(Settings.E_Resolution.ER_1280x720, Settings.E_Window_Mode.EWM_Windowed); // the first of the display's modes
		click("menu/settings");
		Assert.Equal("1280 x 720", text("settings_menu/resolutions/label"));
		click("settings_menu/apply");
		// The first apply sets the resolution chosen above, 1280 wide.
		Assert.Equal(1280, Screen.width);

		GameObject.Find("settings_menu/master_volume").GetComponent<Slider>().value = 0.5f;
		GameObject.Find("settings_menu/text_speed").GetComponent<Slider>().value = 4f;
		// Index 2 of the resolution list applies as 1920 wide, and a 0.5 master volume shows as
		// 50.
		GameObject.Find("settings_menu/resolutions").GetComponent<Dropdown>().value = 2;
		Assert.Equal("50", text("settings_menu/master_volume/label"));
		click("settings_menu/apply");
		Assert.Equal(1920, Screen.width);
		// After the second settings click, the menu is no longer found.
		click("menu/settings");
		Assert.Null(GameObject.Find("settings_menu"));
		// The live values are changed first, so the load below can only restore them from the
		// saved file.
		UI_Dialogue_Panel.set_text_speed(2);
		Sound_Manager.GS().set_volume(E_Volume_Type.EVT_Master, 1f);
		Game_Storage.load_settings().push_data(); // as the next start does
		Assert.Equal(4, UI_Dialogue_Panel.get_text_speed());
		Assert.Equal(0.5f, Sound_Manager.GS().get_volume(E_Volume_Type.EVT_Master), 2);

		click("menu/settings");
		click("settings_menu/quit");
		frames(90);
		Assert.Contains("intro", s_built);
	}

	[Fact]
	public void an_ability_unlocked_with_points_and_equipped_in_the_skill_menu_joins_dionas_abilities() {
		enter("sh1_athens_agora");
		talk_through();
		Player_Progress_Data.get_active().add_combat_ability_points(1000); // a victory's points, up to the first unlock
		click("menu/party");
		frames(50);
		// The 1000 points show as one unlock available.
		Assert.Equal("1", text("skill_menu/party/points"));
		click("slots/slot_0");
		click("coins/coin_0");
		Assert.Equal("Shot", text("skill_menu/coins/name"));
		click("unlock/unlock");
		click("equip/equip");
		Player_Progress_Data progress = Player_Progress_Data.get_active();
		Assert.True(progress.is_ability_unlocked("Diona", "shot") && progress.is_ability_active("Diona", "shot"));
		// Unlocking shot spends that single unlock, leaving none.
		Assert.Equal(0u, progress.get_combat_ability_unlocks_available());
		Assert.Equal("shot", progress.get_optional_ability("Diona", 0));
		// Equipping also adds shot to Diona's character definition asset, not only to her
		// progress.
		Assert.Contains(Resources.Load<N_combat_path.Character_Definition>("Party/Diona").get_primary_ability_set(), ability => ability != null && ability.get_id() == "shot");
		click("party/close");
		frames(20);
		// Closing the party panel removes the blocker and slides the panel away after 20 frames.
		Assert.False(GameObject.Find("social_hub/blocker"));
		Assert.False(GameObject.Find("skill_menu/party").GetComponent<UI_Slide_Panel>().is_revealed());
	}

	[Fact]
	public void a_tutorial_slide_waits_for_the_conversation_and_for_the_slide_before_it_and_shows_once() {
		enter("sh1_athens_agora");
		Assert.Equal("Talk to the people here, then pick a path to leave.", text("tutorial_slide(Clone)/slide/text"));
		click(C_CONVERSATION + "right/dialogue_panel(Clone)/panel/slide/frame");
		click(C_CONVERSATION + "right/dialogue_panel(Clone)/panel/slide/frame");
		click("tutorial_slide(Clone)/slide/close"); // Nephele's slide is queued while she talks
		frames(10);
		// With the first slide closed and Nephele still talking, no slide is open.
		Assert.Null(GameObject.Find("tutorial_slide(Clone)/slide"));
		click(C_CONVERSATION + "left/dialogue_panel(Clone)/panel/slide/frame");
		click(C_CONVERSATION + "left/dialogue_panel(Clone)/panel/slide/frame");
		Assert.Equal("A new companion joined the party.", text("tutorial_slide(Clone)/slide/text"));
		talk_through();

		click("hotspots/elder");
		Assert.Equal("A new path is open on the story map.", text("tutorial_slide(Clone)/slide/text"));
		talk_through();
		// Playing path unlocked again opens no slide, since each tutorial shows only once.
		Tutorial_System.GS().play_tutorial("path unlocked");
		Assert.False(Tutorial_System.GS().is_slide_open());
	}
}

/// <summary>
/// Checks a portrait animation on a bare view: its starting scale first, then its exact target
/// keyframe once real time has passed.
/// </summary>
public class Animated_Portrait_Tests {

	[Fact]
	public void a_portrait_animates_from_its_start_and_ends_on_its_target() {
		Player_Loop.reset();
		UI_Character_Portrait view = new GameObject("portrait").AddComponent<UI_Character_Portrait>();
		// The view's image field is filled by reflection, since this view is built without one.
		Test_Board.set(view, "m_image", view.gameObject.AddComponent<Image>());
		Animated_Portrait portrait = new Animated_Portrait(view);
		// The target is Diona's keyframe for the left primary slot.
		Animated_Portrait.Portrait_Keyframe target = Animated_Portrait_Helper.get_target_scale_and_position("diona", E_Portrait_Slots.EPS_LEFT_PRIMARY);
		portrait.setup_animation(target);
		portrait.update();
		Assert.True(view.transform.localScale.y > 0.5f, "starts at its scale");
		System.Threading.Thread.Sleep(700); // the animation runs on real time
		portrait.update();
		Assert.Equal(target.position, view.transform.localPosition);
		Assert.Equal(target.scale, view.transform.localScale);
	}
}
