/*
 * Plays fights, title choices and menus in the host's scenes and writes saves through
 * Game_Storage, mostly under profile 0. Each test then changes the live state and reads the files
 * back to check that every saved value returns. The profile-load test pins the order in which
 * saves are read: the combat state, then the current retry, then the first retry. Helpers such as
 * boot, first_fight and frames come from Combat_Scene_Tests, and the save folder comes from
 * Test_Setup.
 */
using System.Collections.Generic;
using Path = System.IO.Path;
using File = System.IO.File;
using N_application;
using N_combat_path;
using N_dialogue_internal;
using N_dialogue_resolution;
using N_game;
using N_player_progress_data;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Combat_Scene_Tests;

/// <summary> The saves the game writes as it plays in the host's scenes, and what it reads back: after a restart of the program, a retry or a restart. </summary>
public class Save_Tests : Scene_Tests {

	[Fact]
	public void a_combat_left_on_the_player_turn_goes_on_after_a_restart_from_that_turn_with_its_hit_points_and_places_after_its_load_sequence() {
		first_fight();
		start_battle();
		confirm_plan();
		// 250 frames let the confirmed plan play out before continue_game starts the program again
		// from what was saved.
		frames(250);
		continue_game();
		Assert.Equal("cp_0_start_1_athens_agora", Combat_Path.GS().get_id());
		Assert.Equal("combat_path", Sound_Manager.GS().GetComponents<AudioSource>()[0].clip.name); // its music, from the load sequence
		// Three turns means the restart carries on from the saved turn instead of the first one.
		Assert.Equal(3, Combat_Path.GS().get_turn_count());
		Assert.Equal(8, actor("Diona").get_health());
		Assert.Equal(new Game_Position(1, 0, 2), actor("Soldier").get_position());
		Assert.Equal(E_Direction.Down, actor("Soldier").get_facing());
		Assert.True(Game_State_Machine.GS().is_in_combat_planning());
	}

	[Fact]
	public void a_path_chosen_on_the_title_plays_and_saves_under_the_uninitialised_profile() {
		string saves = Path.Combine(Test_Setup.ensure(), "persist");
		// Clears anything left under this profile so the files checked below can only come from
		// this run.
		Game_Storage.erase_profile_data("UNINITIALIZED");
		boot();
		GUI.press("cp_0_start_1_athens_agora");
		frames(90);
		Assert.Equal("cp_level", SceneManager.GetActiveScene().name);
		Assert.True(File.Exists(Path.Combine(saves, "profileUNINITIALIZED_playthrough.txt")));
		Assert.True(File.Exists(Path.Combine(saves, "profileUNINITIALIZED_retry_combat_state.txt")));
	}

	[Fact]
	public void the_saved_volumes_are_set_again_when_the_program_starts() {
		boot();
		Sound_Manager.GS().set_volume(E_Volume_Type.EVT_Music, 0.1f);
		UI_Dialogue_Panel.set_text_speed(2);
		Assert.True(Game_Storage.save_settings());
		Sound_Manager.GS().set_volume(E_Volume_Type.EVT_Music, 1f);
		UI_Dialogue_Panel.set_text_speed(0);
		boot();
		// The second boot has already read the settings, so removing the file here only keeps them
		// from reaching later tests.
		Persistent_Storage.erase("settings.txt");
		float music_db;
		Scenes.s_master_mixer.GetFloat("MUSIC_VOLUME", out music_db);
		// 0.1 on the slider becomes -20 dB in the mixer, as 20 × log10(0.1) = -20.
		Assert.Equal(-20f, music_db, 3);
		Assert.Equal(2, UI_Dialogue_Panel.get_text_speed());
	}

	[Fact]
	public void a_saved_combat_pushed_back_restores_places_hit_points_and_fractional_resources_and_the_fallen_stay_down() {
		new_game();
		// A hard objective that fails when Diona's actions cause a death, put on the level asset
		// before the path is chosen so the loaded level carries it.
		Win_Without_Objective_Data no_kills_by_diona = ScriptableObject.CreateInstance<Win_Without_Objective_Data>();
		Win_Without_Objective_Data.Restricted_Event kill = new Win_Without_Objective_Data.Restricted_Event { type = Win_Without_Objective_Data.Restricted_Event.E_Type.ET_Actor_Died };
		kill.restricted_sources = new List<Character_Definition> { Resources.Load<Character_Definition>("Party/Diona") };
		Test_Board.set(no_kills_by_diona, "m_restricted_events", new[] { kill });
		Test_Board.set(no_kills_by_diona, "m_description_string_id", "");
		Resources.Load<Combat_Path_Data>("Combat_Path/Levels/cp_level").hard_objective = no_kills_by_diona;
		GUI.press("cp_0_start_1_athens_agora");
		frames(90);
		Actor diona = actor("Diona"), soldier = actor("Soldier");
		Combat_Resource action = diona.get_combat_resource_package().get_resource("action");
		// Marked to persist so the save keeps its amount; 0.5 checks that a fractional value
		// survives the round trip.
		action.m_persist_across_CP_boundary = true;
		action.m_amount = 0.5f;
		soldier.set_health(0);
		// Saves through the console's command processor, the same route the console command takes.
		N_application.Console.get_command_processor().process_command("save_combat_state");

		// Every value below changes after the save, so push_data must put each of them back.
		diona.set_position(new Game_Position(2, 0, 1));
		diona.set_health(3);
		action.m_amount = 1f;
		soldier.set_health(10);
		Game_Storage.load_combat_state("0").push_data();
		Assert.Equal(new Game_Position(1, 0, 1), diona.get_position());
		Assert.Equal(20, diona.get_health());
		Assert.Equal(0.5f, action.m_amount);
		// The soldier had 0 hit points when the state was saved, so setting 10 afterwards does not
		// bring him back.
		Assert.False(soldier.is_alive());
	}

	[Fact]
	public void a_profile_load_takes_the_combat_state_then_the_current_retry_then_the_first_retry() {
		first_fight();
		Actor diona = actor("Diona");
		diona.set_position(new Game_Position(2, 0, 1));
		// The retry holds (2,0,1) and the combat state holds (3,0,1), so each load below shows
		// which file it read.
		Game_Storage.save_retry_current_combat_state("0");
		diona.set_position(new Game_Position(3, 0, 1));
		Game_Storage.save_combat_state("0");
		Game_State_Machine.GS().load_level("cp_0_start_1_athens_agora", E_Load_Type.ELT_LOAD_FROM_PROFILE);
		frames(90);
		Assert.Equal(new Game_Position(3, 0, 1), actor("Diona").get_position());

		// button_2 of the pause menu retries, and the retry reads the current retry save instead
		// of the combat state.
		click("top_left/pause");
		frames(20);
		click("battle_menu/buttons/button_2");
		frames(90);
		Assert.Equal(new Game_Position(2, 0, 1), actor("Diona").get_position());

		// With the current retry cleared, the profile load falls back to the first retry, the
		// place where Diona started.
		Game_Storage.clear_retry_current_combat_state("0");
		Game_State_Machine.GS().load_level("cp_0_start_1_athens_agora", E_Load_Type.ELT_LOAD_FROM_PROFILE);
		frames(90);
		Assert.Equal(new Game_Position(1, 0, 1), actor("Diona").get_position());
	}

	[Fact]
	public void the_whole_playthrough_is_read_back_in_its_order_unlocks_loadout_flags_and_the_last_victory_objectives() {
		first_fight();
		Player_Progress_Data progress = Player_Progress_Data.get_active();
		progress.add_to_current_path("sh1_athens_agora");
		progress.unlock_social_hub("sh1_athens_agora");
		progress.set_social_hub_exit_unlocked("sh1_athens_agora", "cp_1_2_sparta", "sh2_sparta");
		progress.set_ability_active_state("Diona", "strike", true);
		progress.set_optional_ability("Diona", 2, "strike");
		progress.set_has_seen_epilogues();
		// A 1 in the first objective buffer tells the saved buffer apart from a fresh one after
		// the reload.
		Objective_Controller.GS().get_objective_instance_buffers()[0].ints[0] = 1;
		progress.save_temporary_objective_buffers();
		Assert.True(Game_Storage.save_playthrough_details("0"));

		// Progress starts anew here, so every value checked below has to come from the file.
		Player_Progress_Data.init();
		Game_Storage.load_playthrough_details("0").push_data();
		progress = Player_Progress_Data.get_active();
		Assert.True(progress.is_social_hub_exit_unlocked("sh1_athens_agora", "cp_1_2_sparta", "sh2_sparta"));
		Assert.True(progress.is_combat_path_unlocked("cp_1_2_sparta"));
		Assert.True(progress.is_ability_active("Diona", "strike"));
		Assert.Equal("strike", progress.get_optional_ability("Diona", 2));
		Assert.True(progress.get_has_seen_epilogues());
		Assert.Equal(1, progress.get_last_victory_objective_buffers()[0].ints[0]);
	}

	[Fact]
	public void the_dialogue_details_and_the_line_left_playing_are_read_back() {
		Test_Setup.ensure();
		dialogue_resolution_system dialogue = dialogue_resolution_system.GS();
		dialogue.get_detail_manager().set_detail("saved_test_detail", "yes", "false");
		// The text holds a \r\n line break, checking that it survives the save unchanged.
		dialogue_chunk line = dialogue_chunk.generate_dialogue_chunk("Artemis", "first\r\nsecond");
		line.m_details_to_set.set_detail("line_test_detail", "set", "true");
		Assert.True(Game_Storage.save_dialogue_details("0", line));

		// A fresh detail manager, so the detail checked below can only come from the loaded file.
		dialogue.set_detail_manager(new N_detail_manager.detail_manager());
		Dialogue_Details_Persistent_Storage_Container loaded = Game_Storage.load_dialogue_details("0");
		loaded.push_data();
		Assert.True(dialogue_resolution_system.GS().get_detail_manager().is_detail_set("saved_test_detail", "yes"));
		Assert.Equal("first\r\nsecond", loaded.m_active_chunk.m_dialogue);
		Assert.True(loaded.m_active_chunk.m_details_to_set.is_detail_set("line_test_detail", "set"));
		dialogue.reset();
	}
}
