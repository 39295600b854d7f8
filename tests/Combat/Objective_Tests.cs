/*
 * Each test loads shipped objectives from Resources, builds combat event structs by hand and
 * passes them by ref to one instance's notify methods, then checks is_satisfied. Each
 * Objective_Instance keeps its own progress, so one objective file is sometimes tracked twice to
 * compare two event histories side by side. Actors come from shipped character definitions, with
 * their team written straight into the private field. No combat scene is loaded here: the helpers
 * below are the only way events reach an instance.
 */
using N_combat_path;
using N_game;
using UnityEngine;
using Xunit;

/// <summary> The shipped objectives (Objectives/*) fed the combat events their instances listen to. </summary>
public class Objective_Tests {

	/// <summary>
	/// Each call makes a new GameObject and instance, so two calls with one name give two
	/// separately tracked instances, as the tests rely on.
	/// </summary>
	private static Objective_Instance track(string objective) {
		Objective_Instance instance = new GameObject(objective).AddComponent<Objective_Instance>();
		instance.initialize(Resources.Load<Objective_Data>("Objectives/" + objective));
		return instance;
	}

	/// <summary>
	/// The team is written through reflection after initialize, so the side the test asks for
	/// overrides whatever initialize set.
	/// </summary>
	private static Actor actor(string definition, E_team team) {
		Actor actor = new GameObject(definition).AddComponent<Actor>();
		actor.initialize(Resources.Load<Character_Definition>(definition), true);
		actor.set_name(definition);
		Test_Board.set(actor, "m_team", team);
		return actor;
	}

	/// <summary>
	/// Wraps the death in an event_actor_died and delivers it by ref to the one objective given;
	/// is_backstab defaults to false.
	/// </summary>
	private static void died(Objective_Instance objective, Actor source, Actor target, bool is_backstab = false) {
		Event_Listener.event_actor_died e = new Event_Listener.event_actor_died { source = source, target = target, is_backstab = is_backstab };
		objective.notify_actor_died(ref e);
	}

	/// <summary>
	/// Same for damage: a null effect stands for a hit not made through any effect, and is_backstab
	/// defaults to false.
	/// </summary>
	private static void hit(Objective_Instance objective, Actor source, Actor target, uint damage, Effect effect = null, bool is_backstab = false) {
		Event_Listener.event_damage_dealt e = new Event_Listener.event_damage_dealt { source = source, target = target, damage = damage, effect = effect, is_backstab = is_backstab };
		objective.notify_damage_dealt(ref e);
	}

	private static void end_turn(Objective_Instance objective, E_team team, int turn_count) {
		Event_Listener.event_end_turn e = new Event_Listener.event_end_turn(team, turn_count);
		objective.notify_end_turn(ref e);
	}

	private static void won(params Objective_Instance[] objectives) {
		// is_final_cp is set, so these tests only report the final win of a combat; the one event
		// goes to every listed objective in turn.
		Event_Listener.event_combat_won e = new Event_Listener.event_combat_won { is_final_cp = true };
		foreach (Objective_Instance objective in objectives) objective.notify_combat_won(ref e);
	}

	[Fact]
	public void win_objectives_are_met_only_by_a_final_win_clear_of_what_they_forbid() {
		Player_Loop.reset();
		Actor diona = actor("Party/Diona", E_team.player), soldier = actor("Generic/Soldier", E_team.enemy_npc);
		Objective_Instance unhurt = track("no_damage_taken"), unwounded = track("unwounded_by_soldiers"), no_losses = track("no_casualties");
		Objective_Instance quick = track("win_in_one_turn"), slow = track("win_in_one_turn");
		// A hit for 0 from the soldier must not spoil no_damage_taken, and 5 from no source must
		// not spoil unwounded_by_soldiers, while 12 from the soldier further down does.
		hit(unhurt, soldier, diona, 0);
		hit(unwounded, null, diona, 5);
		died(no_losses, diona, soldier);
		// quick ends player turn 1 and enemy turn 2, slow reaches player turn 3; only quick may
		// count as a win within one turn.
		end_turn(quick, E_team.player, 1);
		end_turn(quick, E_team.enemy_npc, 2);
		end_turn(slow, E_team.player, 1);
		end_turn(slow, E_team.player, 3);
		// Nothing is met before the win event, even with no damage counted against it.
		Assert.False(unhurt.is_satisfied());
		won(unhurt, unwounded, no_losses, quick, slow);
		Assert.True(unhurt.is_satisfied() && unwounded.is_satisfied() && no_losses.is_satisfied() && quick.is_satisfied());
		Assert.False(slow.is_satisfied());

		// Fresh instances of the same files, now fed what they forbid: unsourced damage, a
		// soldier's hit and a player death, so none may be met even after the win.
		Objective_Instance hurt = track("no_damage_taken"), wounded = track("unwounded_by_soldiers"), lost = track("no_casualties");
		hit(hurt, null, diona, 5);
		hit(wounded, soldier, diona, 12);
		died(lost, soldier, diona);
		won(hurt, wounded, lost);
		Assert.False(hurt.is_satisfied() || wounded.is_satisfied() || lost.is_satisfied());
	}

	[Fact]
	public void turn_objectives_count_within_one_turn_start_again_at_its_end_and_rounds_are_two_turns() {
		Player_Loop.reset();
		Actor diona = actor("Party/Diona", E_team.player), nephele = actor("Party/Nephele", E_team.player), soldier = actor("Generic/Soldier", E_team.enemy_npc);
		Objective_Instance burst = track("diona_challenge"), friendly_fire = track("kill_ally"), hits_and_heals = track("nephele_challenge"), hold_out = track("hold_out");
		// Diona's 12 before the end of turn 1 is dropped, so the next turn needs 12 + 8 + 1 = 21
		// to meet the challenge; 20 falls short.
		hit(burst, diona, soldier, 12);
		end_turn(burst, E_team.player, 1);
		hit(burst, diona, soldier, 12);
		hit(burst, diona, soldier, 8);
		Assert.False(burst.is_satisfied());
		hit(burst, diona, soldier, 1);
		Assert.True(burst.is_satisfied());

		// A death the enemy causes does not count; the same ally killed by a player actor does.
		died(friendly_fire, soldier, nephele);
		Assert.False(friendly_fire.is_satisfied());
		died(friendly_fire, diona, nephele);
		Assert.True(friendly_fire.is_satisfied());

		// Nephele's hit and heal in turn 1 are cleared at the end of turn; in the next turn one
		// hit and one heal fall short, and a second heal of 3 meets it.
		hit(hits_and_heals, nephele, soldier, 4);
		Event_Listener.event_healing_dealt heal = new Event_Listener.event_healing_dealt { source = nephele, target = diona, healing = 3 };
		hits_and_heals.notify_healing_dealt(ref heal);
		end_turn(hits_and_heals, E_team.player, 1);
		hit(hits_and_heals, nephele, soldier, 4);
		hits_and_heals.notify_healing_dealt(ref heal);
		Assert.False(hits_and_heals.is_satisfied());
		hits_and_heals.notify_healing_dealt(ref heal);
		Assert.True(hits_and_heals.is_satisfied());

		// An enemy end of turn 2 is not enough; the player's end of turn 3 is, two turns making a
		// round.
		end_turn(hold_out, E_team.enemy_npc, 2);
		Assert.False(hold_out.is_satisfied());
		end_turn(hold_out, E_team.player, 3);
		Assert.True(hold_out.is_satisfied());
	}

	[Fact]
	public void count_objectives_take_only_what_they_name_and_an_order_objective_only_its_place() {
		Player_Loop.reset();
		Actor diona = actor("Party/Diona", E_team.player), brasidas = actor("Party/Brasidas", E_team.player);
		Actor soldier = actor("Generic/Soldier", E_team.enemy_npc);
		Objective_Instance all = track("defeat_all_enemies"), third = track("bounce_chain"), steam = track("steam_damage");
		Objective_Instance tank = track("brasidas_challenge"), backstab = track("backstab"), road = track("reach_the_road");
		// A player's death at the enemy's hand does not count; the soldier's death by Diona meets
		// it.
		died(all, soldier, diona);
		Assert.False(all.is_satisfied());
		died(all, diona, soldier);
		Assert.True(all.is_satisfied());

		// The ally's death is skipped and the third enemy death meets it, though the same soldier
		// is reported each time, so deaths are counted per event.
		died(third, diona, brasidas);
		died(third, diona, soldier);
		died(third, diona, soldier);
		Assert.False(third.is_satisfied());
		died(third, diona, soldier);
		Assert.True(third.is_satisfied());

		Effect vent = Resources.Load<Effect>("Gadgets/Parts/steam");
		// Unsourced steam damage counts only on an enemy: a direct hit with no effect and steam on
		// Diona both leave it unmet.
		hit(steam, diona, soldier, 12);
		hit(steam, null, diona, 5, vent);
		Assert.False(steam.is_satisfied());
		hit(steam, null, soldier, 5, vent);
		Assert.True(steam.is_satisfied());

		// Only damage to Brasidas adds up: 40 to Diona adds nothing, 40 to Brasidas falls short
		// and 10 more, 50 in all, meets it.
		hit(tank, soldier, diona, 40);
		hit(tank, soldier, brasidas, 40);
		Assert.False(tank.is_satisfied());
		hit(tank, soldier, brasidas, 10);
		Assert.True(tank.is_satisfied());

		// The same hit counts only when flagged as a backstab.
		hit(backstab, diona, soldier, 12);
		Assert.False(backstab.is_satisfied());
		hit(backstab, diona, soldier, 12, null, true);
		Assert.True(backstab.is_satisfied());

		// One event struct is reused with its checkpoint changed; "gate" leaves reach_the_road
		// unmet and "road" meets it.
		Event_Listener.event_checkpoint_reached gate = new Event_Listener.event_checkpoint_reached { checkpoint = "gate" };
		road.notify_checkpoint_reached(ref gate);
		Assert.False(road.is_satisfied());
		gate.checkpoint = "road";
		road.notify_checkpoint_reached(ref gate);
		Assert.True(road.is_satisfied());
	}
}
