/*
 * Plays the game end to end. Player_Loop advances fixed 1/30 s frames, EventSystem sends simulated
 * clicks and hovers, and objects are found by their path. The helpers build on each other: boot
 * starts the program, continue_game picks slot 0, new_game erases that slot first and closes the
 * intro line, and first_fight goes on to another level. Each input is followed by a fixed number
 * of frames, so every assertion depends on how much game time has passed. Scene_Tests resets the
 * loop and drops the Event_System singleton after each test.
 */
using System.Collections.Generic;
using N_application;
using N_combat_path;
using N_game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary> A class of tests that play a combat or a hub: after each test the stand-in world goes, and so does the Event_System singleton,
/// with which the combat's listeners stay registered (the next test gets a new one). </summary>
public abstract class Scene_Tests : System.IDisposable {

	/// <summary>
	/// xUnit makes a new instance for each test and disposes it afterwards, so this cleanup runs
	/// once per test.
	/// </summary>
	public void Dispose() {
		Player_Loop.reset();
		Test_Setup.forget(typeof(Event_System));
	}
}

/// <summary> cp_0_intro played from a new game in the host's scenes, as a player clicks it. </summary>
public class Combat_Scene_Tests : Scene_Tests {

	// A new game in slot 0: the title, the profile menu, cp_0_intro's intro resumed (Diona's line read and closed), up to its pre-battle menu.
	internal static void new_game() {
		Test_Setup.ensure();
		// Slot 0 is emptied before booting, so choosing it in continue_game begins from an empty
		// profile.
		Game_Storage.erase_profile_data("0");
		continue_game();
		click("left/dialogue_panel(Clone)/panel/slide/frame");
		// 100 frames at 1/30 s is about 3.3 s of game time.
		frames(100);
	}

	// A new game in slot 0, then cp_0_start_1_athens_agora (cp_0_intro's ground) from the level chooser, up to its pre-battle menu.
	internal static void first_fight() {
		new_game();
		// The level is chosen by its id. The 90 frames give 3 s to reach its pre-battle menu.
		GUI.press("cp_0_start_1_athens_agora");
		frames(90);
	}

	// Slot 0 chosen on the title's profile menu of a program started again.
	internal static void continue_game() {
		boot();
		click("intro_ui/collider");
		click("intro_ui/title_menu/begin");
		click("intro_ui/profile_menu/slot_0/select");
		frames(60);
	}

	// The scenes built since the last boot, in order.
	internal static readonly List<string> s_built = new List<string>();

	// The program started again: its game state, events, achievements and profile anew, the title up.
	internal static void boot() {
		Test_Setup.ensure();
		Player_Loop.reset();
		// The forgotten singletons are built anew on their next access, which is what makes this a
		// fresh start.
		Test_Setup.forget(typeof(Game_State_Machine), typeof(Event_System), typeof(Achievement_Tracker), typeof(Profile), typeof(Prototype_GUI));
		s_built.Clear();
		// Each scene load records its name before Scenes.build makes it. The list was just
		// cleared, so it holds only this boot's scenes.
		SceneManager.set_scene_builder(scene => { s_built.Add(scene); Scenes.build(scene); });
		SceneManager.LoadScene("intro");
		// 240 frames is 8 s of game time for the intro scene to come up.
		frames(240);
	}

	internal static void frames(int count) {
		// Every frame advances a fixed 1/30 s, so frames(30) is one second whatever the real time.
		for (int frame = 0; frame < count; frame++) Player_Loop.run_frame(1f / 30f);
	}

	internal static void click(string name) {
		// The path is the assertion message, so a click that returns false names the object it
		// failed on. Ten frames follow every click.
		Assert.True(EventSystem.click(Scenes.find(name)), name);
		frames(10);
	}

	internal static string text(string path) {
		return GameObject.Find(path).GetComponent<Text>().text;
	}

	internal static Actor actor(string name) {
		return Combat_Path.GS().find_actor_by_name(name);
	}

	internal static void start_battle() {
		// On the pre-battle menu, button_1 is the one labelled "start".
		click("battle_menu/buttons/button_1");
		frames(30);
	}

	// Diona moves next to the soldier and strikes it; the plan is confirmed.
	internal static void plan_the_strike() {
		// The names give x and z: "actor 1 1" is Diona at (1,0,1), "tile 3 2" is the move to
		// (3,0,2), and "actor 3 3" is the soldier at (3,0,3).
		click("actor 1 1");
		click("tile 3 2");
		click("action_detail(Clone)/main/abilities/ability_0");
		click("actor 3 3");
		click("action_detail(Clone)/confirm/confirm");
	}

	// The confirm button shows when the pointer enters the planning status.
	internal static void confirm_plan() {
		// Hover is turned off and then on, so each call raises a new enter on the planning status.
		EventSystem.hover(GameObject.Find("planning_status"), false);
		EventSystem.hover(GameObject.Find("planning_status"), true);
		frames(10);
		click("planning_status/confirm/confirm_plan");
	}

	[Fact]
	public void cp_0_intro_loads_its_level_party_enemy_and_objectives_under_the_title() {
		new_game();
		Combat_Path combat_path = Combat_Path.GS();
		Assert.Equal("cp_0_intro", combat_path.get_id());
		Actor diona = actor("Diona"), soldier = actor("Soldier");
		Assert.Equal(new Game_Position(1, 0, 1), diona.get_position());
		Assert.Equal(20, diona.get_health());
		Assert.Equal("team_enemy", soldier.transform.parent.name);
		Assert.Equal(25, Object.FindObjectsOfType(typeof(Tile_Cap)).Length);
		Assert.Equal("Defeat all enemies", Objective_Controller.GS().get_main_objective_description());
		Assert.NotNull(GameObject.Find("intro_ui/title"));
	}

	[Fact]
	public void the_pre_battle_menu_starts_views_the_map_and_back_and_customises() {
		new_game();
		// On this menu, button_1 starts the battle, button_2 opens the skill menu and button_3
		// views the map.
		Assert.Equal("start", text("battle_menu/buttons/button_1/label"));
		Assert.Equal("Defeat all enemies", text("battle_menu/banner/main_objective/text"));
		click("battle_menu/buttons/button_3");
		frames(30);
		Assert.True(Game_State_Machine.GS().is_in_view_map());
		click("exit_view_map");
		frames(20);
		Assert.False(Game_State_Machine.GS().is_in_view_map());
		click("battle_menu/buttons/button_2");
		frames(30);
		Assert.True(GameObject.Find("skill_menu").GetComponent<UI_Skill_Menu>().is_visible());
		click("skill_menu/party/close");
		frames(30);
		Assert.False(GameObject.Find("skill_menu").GetComponent<UI_Skill_Menu>().is_visible());
		start_battle();
		Assert.True(Game_State_Machine.GS().is_in_combat_planning());
	}

	[Fact]
	public void the_player_turn_banner_begins_turn_one_and_an_empty_plan_hands_turn_two_to_the_enemy() {
		new_game();
		start_battle();
		Assert.Equal(1, Combat_Path.GS().get_turn_count());
		Assert.Equal(E_team.player, Combat_Path.GS().get_active_team());
		Assert.Equal("Diona", Combat_Path.GS().get_active_actor_list()[0].get_name());
		// An empty plan is confirmed, which ends the player turn.
		confirm_plan();
		frames(20);
		Assert.Equal(2, Combat_Path.GS().get_turn_count());
		Assert.Equal(E_team.enemy_npc, Combat_Path.GS().get_active_team());
		frames(20);
		// The soldier's planned step moves it to (1,0,2), beside Diona at (1,0,1), and targets
		// her.
		Combat_Fate.fate_step step = actor("Soldier").get_ai().get_fate_step();
		Assert.Equal(new Game_Position(1, 0, 2), step.target_move_position);
		Assert.Equal(new Game_Position(1, 0, 1), step.get_ability_target_position());
		frames(120);
		// Diona's health goes from 20 to 8, a hit of 12.
		Assert.Equal(8, actor("Diona").get_health());
		frames(60);
		Assert.Equal(3, Combat_Path.GS().get_turn_count());
		Assert.True(Game_State_Machine.GS().is_in_combat_planning());
	}

	[Fact]
	public void planning_selects_moves_targets_confirms_and_a_cancelled_plan_is_undone() {
		new_game();
		start_battle();
		plan_the_strike();
		Actor diona = actor("Diona");
		Combat_Fate.fate_step step = Combat_Path.GS().get_fate().get_step_for_actor(diona);
		Assert.True(Combat_Path.GS().get_fate().is_finalized_for_actor(diona));
		Assert.Equal(new Game_Position(3, 0, 2), step.get_move_target_position());
		Assert.Equal(new Game_Position(3, 0, 3), step.get_ability_target_position());
		Assert.Equal("strike", step.ability_info.get_id());

		// Hovering reveals the portrait's cancel button, and only then can it be clicked.
		EventSystem.hover(GameObject.Find("planned_bar/portrait0"), true);
		frames(10);
		click("planned_bar/portrait0/cancel/cancel");
		Assert.False(Combat_Path.GS().get_fate().is_finalized_for_actor(diona));
		Assert.False(Combat_Path.GS().get_fate().get_step_for_actor(diona).is_modified());
	}

	// The strike planned with the HUD showing hit points, ability, preview and the damage dealt; execution playing the move then the strike;
	// the console's gifts (points, an ally) and the win carried over a restart.
	[Fact]
	public void victory_shows_its_menu_with_the_points_won_then_its_outro_line_and_the_next_level_in_view() {
		new_game();
		N_application.Console.get_command_processor().process_command("add_ability_points 700");
		N_application.Console.get_command_processor().process_command("add_ally 1");
		start_battle();
		// The soldier has 10 hit points and the strike shows 12, so one hit fells it.
		Assert.Equal("10", text("team_enemy/Soldier/actor_model(Clone)/sprite/enemy_stand(Clone)/healthbar/hit_points"));
		click("actor 1 1");
		Assert.Equal("20", text("action_detail(Clone)/main/source/hit_points"));
		click("action_detail(Clone)/main/abilities/ability_0");
		Assert.Equal("Strike", text("action_detail(Clone)/main/ability/name"));
		Assert.Equal("12", text("action_detail(Clone)/main/ability/amount"));
		click("tile 3 2");
		click("actor 3 3");
		Assert.Equal("Soldier", text("action_detail(Clone)/target/name"));
		Assert.Equal("Physical vs Light", text("action_detail(Clone)/main/matchup/text"));
		click("action_detail(Clone)/confirm/confirm");
		confirm_plan();
		Actor diona = actor("Diona"), soldier = actor("Soldier");
		frames(40);
		Assert.Equal(Combat_Path.E_Combat_State.Execution, Combat_Path.GS().get_combat_state());
		Assert.True(soldier.is_alive());
		frames(60);
		Assert.Equal("-12", text("damage_stand(Clone)/callout(Clone)/value"));
		frames(40);
		Assert.Equal(new Game_Position(3, 0, 2), diona.get_position());
		Assert.Equal(E_Direction.Up, diona.get_facing());
		Assert.False(soldier.is_alive());
		Assert.Equal(Combat_Path.E_Combat_State.Resolution, Combat_Path.GS().get_combat_state());
		frames(30);
		Assert.Equal(E_team.player, Combat_Path.GS().get_winning_team());
		Assert.Equal("continue", text("battle_menu/buttons/button_3/label"));
		Assert.Equal(1600u, N_player_progress_data.Player_Progress_Data.get_active().get_combat_ability_points());
		click("battle_menu/buttons/button_3");
		frames(60);
		Assert.Equal("DIONA", text("left/dialogue_panel(Clone)/panel/slide/speaker"));
		click("left/dialogue_panel(Clone)/panel/slide/frame");
		frames(20);
		Assert.Equal("cp_level", SceneManager.GetActiveScene().name);
		Assert.Equal("cp_0_start_1_athens_agora", Combat_Path.GS().get_id());
		// An alpha of 0 means the load screen has faded out.
		Assert.Equal(0f, GameObject.Find("load_screen/image").GetComponent<Image>().color.a);

		// This reboots and picks slot 0 again, so the checks below read the progress that was
		// saved, not the running state.
		continue_game();
		N_player_progress_data.Player_Progress_Data progress = N_player_progress_data.Player_Progress_Data.get_active();
		Assert.Equal(1600u, progress.get_combat_ability_points());
		Assert.True(progress.is_jackal_acquired());
		Assert.True(progress.is_objective_complete("cp_0_intro", N_player_progress_data.Player_Progress_Data.E_Objective_Type.EOT_Main));
		Assert.Equal(new[] { "cp_0_intro", "cp_0_start_1_athens_agora" }, progress.get_current_path());
		// The ally added through the console shows up as the jackal acquisition and its tracked
		// achievement.
		Assert.Equal(1, Achievement_Tracker.GS().export_tracking_data()["RECRUIT_JACKAL"]);
	}

	[Fact]
	public void defeat_shows_its_menu_and_retry_plays_the_combat_path_again() {
		first_fight();
		start_battle();
		// Two empty plans, each followed by about 7 s of frames, let the enemy win this fight.
		confirm_plan();
		frames(200);
		confirm_plan();
		frames(220);
		Assert.Equal(E_team.enemy_npc, Combat_Path.GS().get_winning_team());
		Assert.Equal("retry", text("battle_menu/buttons/button_3/label")); // travel back has no hub to go to on the first combat path
		// The implicit bool of a Unity object is false when Find returns null, so button_2 is
		// absent here.
		Assert.False(GameObject.Find("battle_menu/buttons/button_2"));
		click("battle_menu/buttons/button_3");
		frames(30);
		// After the retry, Diona is back at her full 20 health and the pre-battle menu shows
		// again.
		Assert.Equal(20, actor("Diona").get_health());
		Assert.Equal("start", text("battle_menu/buttons/button_1/label"));
	}

	[Fact]
	public void the_camera_pans_with_d_and_turns_with_e_while_planning() {
		new_game();
		start_battle();
		Isometric_Camera camera = GameObject.Find("cameras/main_camera").GetComponent<Isometric_Camera>();
		Vector3 position = camera.get_current_position();
		Input.set_key(KeyCode.D, true);
		// D is held for 5 frames, which moves the camera.
		frames(5);
		Input.set_key(KeyCode.D, false);
		Assert.NotEqual(position, camera.get_current_position());
		float turn = camera.get_current_rotation().y;
		Input.set_key(KeyCode.E, true);
		frames(30);
		Input.set_key(KeyCode.E, false);
		// Holding E for 30 frames turns the yaw by -90°, wrapped into 0 to 360. For example, 45
		// becomes 315. The comparison uses 1 decimal place.
		Assert.Equal(Mathf.Repeat(turn - 90f, 360f), camera.get_current_rotation().y, 1);
	}

	[Fact]
	public void the_pause_menu_opens_from_planning_its_options_close_back_to_it_and_a_click_on_the_world_behind_resumes() {
		new_game();
		start_battle();
		click("top_left/pause");
		frames(20);
		// While paused, button_2 reads restart and button_1 reads options.
		Assert.Equal("restart", text("battle_menu/buttons/button_2/label"));
		Assert.Equal("options", text("battle_menu/buttons/button_1/label")); // no travel back before the first hub
		click("battle_menu/buttons/button_1");
		Assert.NotNull(GameObject.Find("combat_ui/settings_menu"));
		click("settings_menu/close");
		// Closing the settings leaves the pause buttons revealed, as the next assertion checks.
		Assert.Null(GameObject.Find("combat_ui/settings_menu"));
		Assert.True(GameObject.Find("battle_menu/buttons").GetComponent<UI_Slide_Panel>().is_revealed());
		click("actor 1 1"); // the blocker in front of her takes it
		frames(20);
		Assert.Null(Combat_Path.GS().get_selected_actor());
		Assert.False(GameObject.Find("battle_menu/banner").GetComponent<UI_Slide_Panel>().is_revealed());
		Assert.True(Game_State_Machine.GS().is_in_combat_planning());
	}

	[Fact]
	public void planning_takes_only_player_actors_offers_only_tiles_in_reach_and_its_cancel_undoes_the_partial_plan() {
		new_game();
		start_battle();
		// The soldier is an enemy, so clicking it selects nothing.
		click("actor 3 3");
		Assert.Null(Combat_Path.GS().get_selected_actor());
		click("actor 1 1");
		Actor diona = Combat_Path.GS().get_selected_actor();
		// (4,4) lies beyond Diona's reach, so no tile object exists for it. (1,4) is within reach.
		Assert.Null(Scenes.find("tile 4 4"));
		Assert.NotNull(Scenes.find("tile 1 4"));
		click("tile 3 2");
		Assert.Equal(new Game_Position(3, 0, 2), Combat_Path.GS().get_fate().get_step_for_actor(diona).get_move_target_position());
		// Cancelling undoes the move that was already planned, so the step is no longer modified.
		click("action_detail(Clone)/main/cancel");
		Assert.Null(Combat_Path.GS().get_selected_actor());
		Assert.False(Combat_Path.GS().get_fate().get_step_for_actor(diona).is_modified());
	}

	[Fact]
	public void the_end_conditions_hold_while_both_teams_live_and_a_defeat_checkpoint_loses() {
		new_game();
		start_battle();
		// Both teams still live, so the end conditions report false.
		Assert.False(Combat_Path.GS().process_end_conditions());
		// Tracking the "defeat" checkpoint ends the combat with the enemy as winner.
		Combat_Path.GS().track_checkpoint("defeat");
		Assert.True(Combat_Path.GS().process_end_conditions());
		Assert.Equal(E_team.enemy_npc, Combat_Path.GS().get_winning_team());
	}
}
