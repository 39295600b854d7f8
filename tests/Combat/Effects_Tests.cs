using System.Reflection;
using N_application;
using N_combat_path;
using N_game;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Combat_Scene_Tests;

/// <summary> The training level cp_training (cp_5_6_thebes), chosen from the title's level chooser of a new game: the party's abilities, the enemies' AI, buffs and particles. </summary>
public class Effects_Tests : Scene_Tests {

	// A new game in slot 0, then the training level from the level chooser, started.
	private static void training() {
		new_game();
		GUI.press("cp_5_6_thebes");
		frames(150);
		start_battle();
	}

	// The actor standing at x,z (moving first to the tile given) uses its ability of that button on the actor (or tile) at the target (none: on itself).
	private static void plan(string source, int ability, string target = null, string move = null) {
		click(source);
		// Order matters here: the move tile, then the ability button, then its target, then
		// confirm.
		if (move != null) click(move);
		click("action_detail(Clone)/main/abilities/ability_" + ability);
		if (target != null) click(target);
		click("action_detail(Clone)/confirm/confirm");
	}

	// Turn one: Brasidas rages, Diona tosses him onto the Sentry (he bounces off it), Nephele's volley hits the Crusader, Scylax gathers intensity.
	private static void first_turn() {
		training();
		first_turn_plan();
	}

	private static void first_turn_plan() {
		plan("actor 2 1", 3);
		plan("actor 1 1", 1, "actor 2 1");
		plan("actor 1 5", 0, "actor 2 3");
		plan("actor 0 3", 1);
		confirm_plan();
	}

	// Planning tints the other actors dark, shows a clicked barrel's reach and draws the column before the king see-through; the volley's
	// projectile and hit particles are pooled by type; Scylax's orb comes with his intensity.
	[Fact]
	public void the_party_s_first_turn_tosses_bounces_shoots_and_gathers() {
		training();
		click("actor 1 1");
		// Selecting Diona darkens every other actor to half grey.
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), actor("Crusader").get_model().get_sprite_renderer().color);
		Assert.Equal(3002, GameObject.Find("combat_path/level_mesh/visgroup1").GetComponent<MeshRenderer>().sharedMaterial.renderQueue);
		// Clicking the same actor again clears the selection, as does the second click on the
		// barrel below.
		click("actor 1 1");
		click("actor 3 1");
		Assert.Contains(Object.FindObjectsOfType(typeof(MeshRenderer)), cap => cap.name == "enemy_movement" && ((MeshRenderer)cap).enabled);
		click("actor 3 1");
		first_turn_plan();
		// 220 frames, about seven seconds, cover the whole first turn's execution.
		frames(220);
		Assert.Equal(new Game_Position(0, 0, 2), actor("Brasidas").get_position());
		Assert.Equal(2, actor("Sentry").get_health());
		Assert.Equal(9, actor("Crusader").get_health());
		Assert.Equal(2f, actor("Scylax").get_combat_resource_package().get_resource("intensity").m_amount);
		Assert.NotNull(GameObject.Find("combat_path/particles/EPT_Hop(Clone)"));
		Assert.NotNull(GameObject.Find("combat_path/particles/EPT_Hit_Armored(Clone)"));
		Assert.True(GameObject.Find("team_player/Scylax/scylax_model(Clone)/orbs").transform.GetChild(0).gameObject.activeSelf);
	}

	private static bool has_buff(Actor target, string buff) {
		// Buffs are compared with their loaded asset, so the name is a path under Resources/Buffs.
		return Combat_Path.GS().get_buff_controller().get_active_buff_entries().Exists(entry => entry.buff_actor == target && entry.instance.is_instance_of(Resources.Load<Buff>("Buffs/" + buff)));
	}

	// Two turns: Brasidas fells a barrel and Diona's dash hits its corpse (overkill), Nephele stands by Diona (together) and takes the altar,
	// Scylax gathers; the king relocates to his artubaks, spent by their blast, which enrages him into his second form, and orders his men
	// onto Brasidas. Then Scylax's gather counts his 2 intensity, he gathers past his orbs (outro) and converts intensity, Brasidas strikes
	// the Crusader and is weakened, Nephele cleanses him, Diona fells the cask (both barrels: the achievement); the ordered Crusader's blue fire flashes Brasidas blue (the magic
	// hit's clip) and the enraged king charges him and tosses him behind him.
	[Fact]
	public void two_turns_of_passives_relocation_cleansing_and_the_charge() {
		training();
		plan("actor 2 1", 0, "actor 3 1", "tile 3 2");
		plan("actor 1 5", 6, null, "tile 1 3");
		plan("actor 1 1", 2, "actor 4 1");
		plan("actor 0 3", 1);
		confirm_plan();
		frames(60);
		Assert.True(has_buff(actor("Nephele"), "empowered"));
		frames(210);
		Assert.True(has_buff(actor("Diona"), "empowered"));
		Assert.False(has_buff(actor("Nephele"), "empowered"));
		Assert.Equal(new[] { "altar" }, Combat_Path.GS().get_active_checkpoints());
		Assert.Null(actor("Nephele").get_local_ability());
		frames(400);
		Assert.Equal(new Game_Position(3, 0, 0), actor("Artaxerxes").get_position());
		Assert.True(has_buff(actor("Artaxerxes"), "second_form"));
		Assert.Empty(Combat_Path.GS().get_gadget_controller().get_gadgets_for_gadget_info(Resources.Load<Gadget_Info>("Gadgets/artubak")));
		// The second plan uses the positions left by the first two turns: Brasidas at 3 2, Nephele
		// at 1 3 and Diona at 3 1.
		click("actor 0 3");
		// The counter on Scylax's gather button shows his 2 intensity.
		Assert.Equal("2", text("action_detail(Clone)/main/abilities/ability_1/counter/text"));
		plan("actor 0 3", 1);
		plan("actor 3 2", 0, "actor 2 3", "tile 2 2");
		plan("actor 1 3", 5, "actor 2 2");
		plan("actor 3 1", 0, "actor 4 1");
		confirm_plan();
		frames(120);
		Assert.False(GameObject.Find("team_player/Scylax/scylax_model(Clone)/orbs").transform.GetChild(0).gameObject.activeSelf);
		frames(325);
		MaterialPropertyBlock flashed = new MaterialPropertyBlock();
		actor("Brasidas").get_model().get_sprite_renderer().GetPropertyBlock(flashed);
		// The magic hit's flash writes this blue into the sprite's _ReplaceColor property.
		Assert.Equal(new Color(0.3f, 0.5f, 1f, 1f), flashed.GetColor("_ReplaceColor"));
		frames(255);
		Assert.False(has_buff(actor("Brasidas"), "weakened"));
		Assert.Equal(1f, actor("Scylax").get_combat_resource_package().get_resource("intensity").m_amount);
		Assert.Equal(new Game_Position(2, 0, 1), actor("Brasidas").get_position());
		Assert.Equal(1, Achievement_Tracker.GS().export_tracking_data()["CHALLENGE_DESTROY_BARRELS"]);
	}

	// Brasidas bashes the barrel into the cask (both crash, the barrel stays), Diona strikes it from behind (a backstab), Scylax's apotheosis
	// gives him the orbs' might; by the next player turn his apotheosis has ended and the Immortal summoned for the barrel is still there.
	[Fact]
	public void a_bash_collides_a_backstab_and_an_apotheosis_end_and_the_summoned_immortal_stays() {
		training();
		plan("actor 2 1", 1, "actor 3 1");
		plan("actor 1 1", 0, "actor 3 1", "tile 3 2");
		plan("actor 0 3", 5);
		confirm_plan();
		// 700 frames, about 23 seconds, run through the execution and the enemy turn back to
		// planning.
		frames(700);
		Assert.Equal(3, actor("Cask").get_health());
		Assert.Equal(1, Achievement_Tracker.GS().export_tracking_data()["BACKSTAB"]);
		Assert.Equal(1, Achievement_Tracker.GS().export_tracking_data()["CHALLENGE_SCYLAX"]);
		Assert.False(has_buff(actor("Scylax"), "super_scylax"));
		Assert.NotNull(actor("Immortal_1"));
	}

	[Fact]
	public void the_enemy_turn_activates_the_sentry_and_the_king_spends_his_command() {
		first_turn();
		frames(700);
		// By then the Sentry's AI has switched to the greedy behaviour.
		Assert.IsType<Greedy_Behavior>(actor("Sentry").get_ai().get_behavior());
		Assert.Equal(0f, actor("Artaxerxes").get_combat_resource_package().get_resource("command").m_amount);
		Assert.True(Game_State_Machine.GS().is_in_combat_planning());
	}

	// Unique buffs are applied once; a buff of one turn ends with it and takes its change back; Nephele's blessing goes to her allies, not to her;
	// a temporary health buff reloads over its saved maximum (as the save loader reads it back).
	[Fact]
	public void buffs_stack_once_when_unique_end_with_their_turns_and_reload() {
		training();
		Buff_Controller buffs = Combat_Path.GS().get_buff_controller();
		Actor brasidas = actor("Brasidas"), nephele = actor("Nephele");
		Buff rage = Resources.Load<Buff>("Buffs/super_spartan");
		// Applying the unique buff twice must leave a single entry once the changes resolve.
		buffs.apply_buff(rage, brasidas, brasidas, 1);
		buffs.apply_buff(rage, brasidas, brasidas, 1);
		// Buff changes take effect only when resolved, so every check follows a resolve.
		buffs.resolve_buff_changes();
		Assert.Single(buffs.get_active_buff_entries().FindAll(entry => entry.instance.is_instance_of(rage)));
		Assert.Equal(E_Defense_Type.SuperSpartan, brasidas.m_defensive_types[0]);
		// Ending the turn expires the one-turn rage and gives Brasidas back his Armored defence.
		buffs.on_end_turn();
		buffs.resolve_buff_changes();
		Assert.False(buffs.actor_has_buff_category(brasidas, Buff.E_Buff_Category.EBC_Defense_Up));
		Assert.Equal(E_Defense_Type.Armored, brasidas.m_defensive_types[0]);
		// Nephele both casts and stands at the target, yet the blessing must reach only her
		// allies.
		Resources.Load<Ability_Info>("Abilities/blessing").get_ability(nephele).GetComponent<Apply_Buff_To_Others_Effect>().process(nephele, nephele.get_position(), nephele.get_position());
		buffs.resolve_buff_changes();
		Assert.True(has_buff(brasidas, "blessed"));
		Assert.False(has_buff(nephele, "blessed"));
		nephele.set_health(10);
		// She is blessed for two turns, then reloaded from saved data laid out as the save loader
		// reads it.
		Buff blessed = buffs.apply_buff(Resources.Load<Buff>("Buffs/blessed"), nephele, nephele, 2);
		Persistent_Storage.Generic_Data_Store saved = new Persistent_Storage.Generic_Data_Store();
		saved.add_entry("health", "10");
		saved.add_entry("max_health", "16");
		blessed.load_state_data(saved.get_iterator());
		// 21 is the saved maximum of 16 plus the 5 the blessing adds on top of it.
		Assert.Equal(21, nephele.get_max_hitpoints());
	}

	private static string clips(Timeline timeline) {
		string names = "";
		// This reads the private m_clip_wrappers and each wrapper's get_clip by reflection, so
		// renaming either breaks the helper. Names are joined with spaces, and Assert.Contains on
		// a string matches substrings.
		foreach (object wrapper in (System.Collections.IEnumerable)typeof(Timeline).GetField("m_clip_wrappers", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(timeline))
			names += wrapper.GetType().GetMethod("get_clip").Invoke(wrapper, null).GetType().Name + " ";
		return names;
	}

	// The clips the party's abilities build: Diona's toss of Brasidas onto the Sentry, Nephele's volley, Scylax's gathering, Brasidas's uppercut.
	[Fact]
	public void abilities_build_their_timelines_of_clips() {
		training();
		// The sequence and the dependency list are passed by ref and shared across the four
		// timelines built below.
		Actor_Position_Sequence sequence = new Actor_Position_Sequence();
		Timeline_Dependency_List dependencies = new Timeline_Dependency_List();
		string toss = clips(Resources.Load<Ability_Info>("Abilities/toss").get_ability(actor("Diona")).get_effect_timeline(actor("Diona"), new Game_Position(2, 0, 1), ref sequence, ref dependencies));
		foreach (string clip in new[] { "Set_Facing_Clip", "Prepare_Effects_Playback_Clip", "Animate_Actor_Model_Clip", "Jump_Actor_Model_Clip", "Set_Achievement_Clip", "Process_Damage_Override_Game_Logic_Clip", "Set_Position_Clip" })
			Assert.Contains(clip, toss);
		Assert.Contains("Move_Projectile_Model_Clip", clips(Resources.Load<Ability_Info>("Abilities/volley").get_ability(actor("Nephele")).get_effect_timeline(actor("Nephele"), new Game_Position(2, 0, 3), ref sequence, ref dependencies)));
		Assert.Contains("Modify_Resources_Clip", clips(Resources.Load<Ability_Info>("Abilities/gather").get_ability(actor("Scylax")).get_effect_timeline(actor("Scylax"), new Game_Position(0, 0, 3), ref sequence, ref dependencies)));
		Assert.Contains("Knock_Up_Actor_Model_Clip", clips(Resources.Load<Ability_Info>("Abilities/uppercut").get_ability(actor("Brasidas")).get_effect_timeline(actor("Brasidas"), new Game_Position(1, 0, 1), ref sequence, ref dependencies)));
	}

	// The planned bar nests each portrait under the one before it; the first actor planned takes the innermost, under the unplanned ones.
	[Fact]
	public void the_first_planned_portrait_under_the_unplanned_ones_takes_the_pointer_and_cancels_its_plan() {
		training();
		plan("actor 2 1", 3);
		// Brasidas, planned first, owns the innermost portrait3, and hover must report that it
		// took the pointer.
		Assert.True(EventSystem.hover(GameObject.Find("planned_bar/portrait0/portrait1/portrait2/portrait3"), true));
		frames(10);
		click("planned_bar/portrait0/portrait1/portrait2/portrait3/cancel/cancel");
		Assert.False(Combat_Path.GS().get_fate().get_step_for_actor(actor("Brasidas")).is_modified());
	}

	// Brasidas's uppercut drops the barrel (a collision): the normal hit follows it, and its texture swapper takes the barrel's facing.
	[Fact]
	public void the_hit_of_an_uppercut_s_fall_follows_the_barrel() {
		training();
		plan("actor 2 1", 2, "actor 3 1");
		confirm_plan();
		frames(100);
		// The hit particle's follow target must sit under the barrel's actor.
		Assert.Equal("Barrel", GameObject.Find("particles/EPT_Hit_Normal(Clone)").GetComponent<Particle>().get_follow_target().GetComponentInParent<Actor>().name);
	}
}

/// <summary> The rules the effects rest on: damage by defence type and by height, swaps of immovable actors, on a small test board. </summary>
public class Damage_Rules_Tests : Scene_Tests {

	private static uint damage(E_Damage_Type type, params E_Defense_Type[] defenses) {
		// The base is 10 with no source or target actors, so only the types change the result.
		Damage_Calculator.Damage_Calculation damage = new Damage_Calculator.Damage_Calculation(10, null, null);
		Damage_Calculator.adjust_damage_for_types(ref damage, new[] { type }, defenses);
		return damage.compute_final_damage();
	}

	[Fact]
	public void each_defence_type_adjusts_the_damage_whatever_comes_before_it() {
		Assert.NotEqual(damage(E_Damage_Type.Physical), damage(E_Damage_Type.Physical, E_Defense_Type.Armored));
		// A Normal defence listed first must not mask the Armored one after it.
		Assert.Equal(damage(E_Damage_Type.Physical, E_Defense_Type.Armored), damage(E_Damage_Type.Physical, E_Defense_Type.Normal, E_Defense_Type.Armored));
	}

	// A strike from two blocks above, then from two below, with the overrides of striking down (+0.5 a block) and up (-0.25 a block).
	[Fact]
	public void height_overrides_apply_to_their_own_direction() {
		Combat_Path path = Test_Board.load(Test_Board.create(new[] { new[] { 2, 0, 0 } }));
		Actor high = Test_Board.add_actor(new Game_Position(0, 2, 0), E_team.player, E_Direction.Right);
		Actor low = Test_Board.add_actor(new Game_Position(1, 0, 0), E_team.enemy_npc, E_Direction.Left);
		General_Damage_Effect strike = new GameObject("strike").AddComponent<General_Damage_Effect>();
		// Facing modifiers are off, so only height changes the damage.
		Test_Board.set(strike, "m_damage_info", new Damage_Info { damage_to_apply = 10, damage_types = new[] { E_Damage_Type.Physical },
			descending_height_damage_mod = 0.5f, ascending_height_damage_mod = -0.25f, should_ignore_facing_modifiers = true });
		// 100 hit points keep both actors alive through a hit.
		low.m_hitpoints = high.m_hitpoints = 100;
		strike.process(high, low.get_position(), low);
		strike.process(low, high.get_position(), high);
		// From two blocks above: 10 × (1 + 0.5 × 2) = 20, leaving 80.
		Assert.Equal(80, low.m_hitpoints);
		// From two blocks below: 10 × (1 − 0.25 × 2) = 5, leaving 95.
		Assert.Equal(95, high.m_hitpoints);
	}
}
