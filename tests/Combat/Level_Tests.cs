/*
 * End-to-end level tests that boot the game, pick a level, advance frames, click UI objects by
 * hierarchy path and then check actors, objectives, scenes and scene objects. Driving helpers such
 * as boot, frames, click, text and actor come from the Scene_Tests base and the statically
 * imported Combat_Scene_Tests. The private ford and world helpers give the ford tests a shared
 * starting point and let them state expected positions as grid coordinates. Each test depends on
 * the order of its clicks and on the frames it waits, because each step needs the scene state that
 * earlier steps leave behind.
 */
using System.Collections.Generic;
using N_application;
using N_combat_path;
using N_game;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Combat_Scene_Tests;

/// <summary> The levels' content played in the host's scenes: cp_0_intro's cinematic and objectives, the ford (cp_ford) with its triggers,
/// gadgets, bow, raft, mesh and scene helpers, its victory leading to the next hub, and the unfinished level. </summary>
public class Level_Tests : Scene_Tests {

	// cp_1_2_sparta from the title's level chooser: the ford, up to its pre-battle menu.
	private static void ford() {
		// Selecting the level by its button name skips the campaign, and the wait gives the ford
		// scene time to reach its pre-battle menu before the caller asserts anything.
		boot();
		GUI.press("cp_1_2_sparta");
		frames(90);
	}

	private static Vector3 world(int x, int y, int z) {
		// Maps a grid cell to its world point through the active level, so expected positions stay
		// in tile units. Waypoint checks add 0.001 on y to this point.
		return Base_Level.GS().get_world_position(new Game_Position(x, y, z));
	}

	[Fact]
	public void cp_0_intros_cinematic_goes_on_from_the_new_game_signal_with_its_own_events() {
		Test_Setup.ensure();
		// Profile "0" is erased before continuing, so the game resumes with no saved progress and
		// the intro cinematic plays from its start.
		Game_Storage.erase_profile_data("0");
		continue_game();
		Transform cinematic_camera = Camera_Controller.GS().get_cinematic_camera().transform;
		Assert.False(cinematic_camera.Find("blocker").gameObject.activeSelf);
		Assert.True(cinematic_camera.Find("sky(Clone)").gameObject.activeSelf);
		Assert.Equal(0.8f, Base_Level.GS().get_scene_light().intensity);
		Assert.Equal("dawn_road", GameObject.Find("sound_manager").GetComponent<AudioSource>().clip.name);
		Assert.Equal("DIONA", text("left/dialogue_panel(Clone)/panel/slide/speaker"));
		Assert.Null(actor("Soldier"));

		click("left/dialogue_panel(Clone)/panel/slide/frame");
		frames(100);
		Assert.Equal(new Game_Position(3, 0, 3), actor("Soldier").get_position());
		Vector3 diona_draws = actor("Diona").get_model().transform.Find("rig").forward;
		// Only x is compared, to three decimals: (1,0,1) normalized gives x of about 0.707, which
		// means Diona's rig faces the diagonal.
		Assert.Equal(new Vector3(1f, 0f, 1f).normalized.x, diona_draws.x, 3);
		Assert.Equal("start", text("battle_menu/buttons/button_1/label"));
	}

	[Fact]
	public void cp_0_intros_bonus_and_hard_objectives_fail_when_the_soldier_strikes_first_and_only_the_main_reward_is_won() {
		new_game();
		Assert.Equal("Take no damage", text("battle_menu/banner/bonus_objective/text"));
		Assert.True(Objective_Controller.GS().is_hard_objective_locked());
		start_battle();
		confirm_plan();
		frames(200);
		// Select actor (1,1), take its first ability, aim it at actor (1,2) and confirm. The
		// objective asserts below then check the soldier-strikes-first outcome that the test name
		// describes.
		click("actor 1 1");
		click("action_detail(Clone)/main/abilities/ability_0");
		click("actor 1 2");
		click("action_detail(Clone)/confirm/confirm");
		confirm_plan();
		frames(170);
		Assert.Equal(E_team.player, Combat_Path.GS().get_winning_team());
		Assert.False(Objective_Controller.GS().is_bonus_objective_satisfied());
		Assert.False(Objective_Controller.GS().is_hard_objective_satisfied());
		Assert.Equal("Win within 1 turns", text("battle_menu/banner/hard_objective/text"));
		// With both extra objectives failed, 500 is the ability point total expected from the main
		// reward alone.
		Assert.Equal(500u, N_player_progress_data.Player_Progress_Data.get_active().get_combat_ability_points());
	}

	[Fact]
	public void the_fords_triggers_and_volumes_mark_the_way_reach_the_road_and_the_victory_leads_to_the_paths_hub() {
		ford();
		Assert.Equal(world(3, 0, 3) + new Vector3(0f, 0.001f, 0f), Combat_Path.GS().get_active_waypoint_position());
		Actor diona = actor("Diona");
		diona.set_position(new Game_Position(6, 0, 4));
		// Committing the move to (6,0,4) is what the alarm trigger set responds to, and no
		// checkpoint is active yet at this point.
		diona.commit_position_change(true);
		Assert.True(Combat_Path.GS().get_trigger_listener().is_trigger_set_enabled("alarm"));
		Assert.Empty(Combat_Path.GS().get_active_checkpoints());

		start_battle();
		confirm_plan();
		frames(150);
		// Once the battle runs, the road checkpoint becomes active and the waypoint moves to the
		// cell Diona was placed on.
		Assert.Equal(new[] { "road" }, Combat_Path.GS().get_active_checkpoints());
		Assert.True(Objective_Controller.GS().is_main_objective_satisfied());
		Assert.Equal(world(6, 0, 4) + new Vector3(0f, 0.001f, 0f), Combat_Path.GS().get_active_waypoint_position());
		Assert.Equal(E_team.player, Combat_Path.GS().get_winning_team());
		click("battle_menu/buttons/button_3");
		frames(90);
		// button_3 is pressed after the win, and the Captain must still be alive when the dialogue
		// that leads to the hub scene begins.
		Assert.True(actor("Captain").is_alive());
		click("left/dialogue_panel(Clone)/panel/slide/frame");
		frames(150);
		Assert.Equal("sh_hub", SceneManager.GetActiveScene().name);
		Assert.Equal("sh2_sparta", N_social_hub.Social_Hub.GS().get_id());
	}

	[Fact]
	public void the_unfinished_level_shows_its_message_and_plays_its_scripted_line_once() {
		boot();
		GUI.press("cp_3_4_delphi_road");
		frames(90);
		Assert.Equal("cp_unfinished", SceneManager.GetActiveScene().name);
		List<string> shown = new List<string>();
		// Up to eight passes are made. A pass with no dialogue text waits 30 frames and still
		// counts toward the eight.
		for (int turn = 0; turn < 8; turn++) {
			GameObject line = GameObject.Find("left/dialogue_panel(Clone)/panel/slide/text");
			if (line == null) { frames(30); continue; }
			string said = line.GetComponent<UnityEngine.UI.Text>().text;
			// Lines containing "<color" are skipped, and a line is added only when it differs from
			// the last one kept. If the panel shows A, A, B, A, the result is A, B, A, so repeats
			// are dropped only when they are adjacent.
			if (!said.Contains("<color") && (shown.Count == 0 || shown[shown.Count - 1] != said)) shown.Add(said);
			click("left/dialogue_panel(Clone)/panel/slide/frame");
		}
		Assert.Equal(new[] { "(Unimplemented cinematic/combat segment)", "The road to Delphi is washed out. We must find another way.",
		  "(Unimplemented cinematic/combat segment)" }, shown);
	}

	[Fact]
	public void the_raft_carries_diona_across_the_steam_vent_waits_its_turn_and_scalds_the_guard_and_the_bow_finishes_him() {
		ford();
		start_battle();
		click("actor 1 0");
		// Moves actor (1,0) to tile (3,0). The long wait covers the raft crossing and the vent's
		// turn before Diona's position, facing and the guard's health are read.
		click("tile 3 0");
		confirm_plan();
		frames(420);
		Actor diona = actor("Diona"), guard = actor("Guard");
		Assert.Equal(new Game_Position(3, 0, 3), diona.get_position());
		Assert.Equal(E_Direction.Down, diona.get_facing());
		Assert.NotNull(Platform_Controller.GS().get_platform_slot("north").get_platform());
		Assert.Equal(5, guard.get_health());
		// The steam-pipe achievement counter must read exactly 1, which confirms the vent hit the
		// guard once.
		Assert.Equal(1, Achievement_Tracker.GS().export_tracking_data()["DAMAGE_STEAM_PIPES"]);

		click("left/dialogue_panel(Clone)/panel/slide/frame");
		frames(100);
		click("actor 3 3");
		click("tile 4 3");
		// The slot's ability id is checked before the click, so a reordered ability bar fails here
		// and not at the kill assert.
		Assert.Equal("shot", GameObject.Find("action_detail(Clone)/main/abilities/ability_5").GetComponent<UI_Ability_Button>().get_ability_info().get_id());
		click("action_detail(Clone)/main/abilities/ability_5");
		click("actor 6 3");
		click("action_detail(Clone)/confirm/confirm");
		confirm_plan();
		frames(200);
		Assert.False(guard.is_alive());
	}

	[Fact]
	public void the_fords_mesh_leaves_the_river_to_the_raft_and_sets_its_doodads_one_facing_the_camera() {
		ford();
		Assert.DoesNotContain(new Game_Position(3, 0, 1), Base_Level.GS().get_static_game_positions());
		Assert.True(Base_Level.GS().is_valid_position(new Game_Position(3, 0, 0)));
		// (3,0,1) is the river cell left to the raft: it is missing from the static positions and
		// is not a valid position, while (3,0,0) beside it stays valid.
		Assert.False(Base_Level.GS().is_valid_position(new Game_Position(3, 0, 1)));
		Assert.True(GameObject.Find("combat_path/level_mesh/visgroup0").GetComponent<MeshFilter>().mesh.vertices.Length > 0);
		GameObject column = GameObject.Find("combat_path/doodads/column");
		Assert.Equal(new Vector3(5f, 0.5f, 1f), column.transform.localPosition);
		Assert.NotNull(column.GetComponent<Face_Camera_Component>());
		// Only the column gets the camera-facing component, and the reeds have none.
		Assert.Null(GameObject.Find("combat_path/doodads/reeds").GetComponent<Face_Camera_Component>());
	}

	[Fact]
	public void the_scene_helpers_run_on_the_background_the_vent_the_raft_and_the_waypoint() {
		ford();
		frames(120);
		GameObject statue = GameObject.Find("ruins(Clone)/statue");
		// Either statue state is accepted because the statue's animation may be in either state
		// after 120 frames.
		Assert.Contains(statue.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash,
			new[] { Animator.StringToHash("statue_activate"), Animator.StringToHash("statue_deactivate") });
		Assert.Equal(-2, statue.GetComponent<SpriteRenderer>().sortingOrder);
		Assert.Equal(-1, GameObject.Find("raft(Clone)/deck").GetComponent<SpriteRenderer>().sortingOrder);
		Assert.Equal(Animator.StringToHash("banner_wave"), GameObject.Find("ruins(Clone)/banner").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
		GameObject reflection = GameObject.Find("ruins(Clone)/reflection");
		Assert.Equal(statue.transform.position + new Vector3(-5f, -2f, -2f), reflection.transform.position);
		// After the statue's sprite is replaced, one frame must pass for the reflection to carry
		// the same sprite instance, at the fixed offset checked above.
		statue.GetComponent<SpriteRenderer>().sprite = new Sprite();
		frames(1);
		Assert.Same(statue.GetComponent<SpriteRenderer>().sprite, reflection.GetComponent<SpriteRenderer>().sprite);

		GameObject vent = GameObject.Find("combat_path/gadgets/vent(Clone)/vent_model(Clone)");
		Assert.True(vent.GetComponent<Animator>().is_trigger_set("hiss"));
		Assert.NotEqual(Quaternion.identity, vent.transform.Find("valve").localRotation);
		Assert.NotEqual(Vector3.zero, vent.transform.Find("lid").localPosition);
		// With the shaker's magnitude set to zero, one frame is enough for the lid to settle back
		// to the origin.
		vent.transform.Find("lid").GetComponent<Game_Object_Shaker>().m_magnitude = 0f;
		frames(1);
		Assert.Equal(Vector3.zero, vent.transform.Find("lid").localPosition);
		// Forcing the helper's private shaking flag makes the active camera shaker take a
		// magnitude of 0.1 on the next frame.
		Test_Board.set(vent.GetComponent<Camera_Shake_Animation_Helper>(), "m_is_shaking", true);
		frames(1);
		Assert.Equal(0.1f, Camera_Controller.GS().get_active_camera_shaker().m_magnitude);
		Assert.True(GameObject.Find("waypoint(Clone)/ring_1").activeSelf);
	}
}
