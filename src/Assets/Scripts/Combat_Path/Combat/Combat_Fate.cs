/*
 * Plans a combat turn by keeping one fate_step per active actor, holding its chosen move target
 * and ability target. It replays those plans onto the live actors in the order of the active actor
 * list, so each plan sees the board left by the ones before it. initialize records every actor's
 * starting position and facing, and undo_fate_changes puts the board back to that record. The
 * submit methods that change a plan undo, replay the earlier actors, check the new choice with a
 * fresh pathfinding pass, store the step and reset every later actor's step. Because fate_step is
 * a struct, each edited copy is written back into m_actor_step_map.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace N_combat_path {
	public class Combat_Fate : MonoBehaviour {
		/// <summary>
		/// Taken from the same GameObject in Awake; set_dirty is called on it after plan or board
		/// changes so it redraws.
		/// </summary>
		private Combat_Fate_View m_view;

		/// <summary>
		/// Holds steps only for actors that were active at initialize or were passed to
		/// load_step_list. Values read from it are copies, so any edit must be stored back under
		/// the actor.
		/// </summary>
		private Dictionary<Actor, fate_step> m_actor_step_map;
		/// <summary>
		/// Board position of each actor before any plan is replayed, including temporary spawned
		/// actors; undo_fate_changes restores actors to these.
		/// </summary>
		private Dictionary<Actor, Game_Position> m_actor_source_map;
		/// <summary>
		/// Starting facing per actor; it is restored by undo and also used by
		/// apply_fate_step_movement when an actor does not move.
		/// </summary>
		private Dictionary<Actor, E_Direction> m_actor_facing_map;

		//-------------------------------------
		// Public
		//-------------------------------------
		public fate_step get_step_for_actor(Actor actor) {
			// Actors with no step get fate_step.INVALID, whose actor is null; callers test this
			// with is_invalid.
			if (m_actor_step_map.ContainsKey(actor)) {
				return m_actor_step_map[actor];
			}
			else {
				return fate_step.INVALID;
			}
		}

		public Game_Position get_source_for_actor(Actor actor) {
			if (m_actor_source_map.ContainsKey(actor)) {
				return m_actor_source_map[actor];
			}
			else {
				return Game_Position.INVALID;
			}
		}

		/// <summary>
		/// Any step without a move or ability target makes this false; with no steps it returns
		/// true.
		/// </summary>
		public bool is_modified() {
			foreach (fate_step step in m_actor_step_map.Values) {
				if (!step.is_modified()) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Follows active actor order; an active actor with no step adds an INVALID entry.
		/// </summary>
		public List<fate_step> get_step_list() {
			List<Actor> actors = Combat_Path.GS().get_active_actor_list();
			List<fate_step> steps = new List<fate_step>();
			foreach (Actor actor in actors) {
				fate_step value = get_step_for_actor(actor);
				steps.Add(value);
			}

			return steps;
		}

		/// <summary>
		/// Overwrites by each step's actor and keeps steps for actors not in the list; source and
		/// facing records are left unchanged.
		/// </summary>
		public void load_step_list(List<fate_step> fate_steps) {
			for (int i = 0; i < fate_steps.Count; i++) {
				m_actor_step_map[fate_steps[i].actor] = fate_steps[i];
			}
		}

		public void set_is_view_enabled(bool value) {
			m_view.set_is_enabled(value);
		}

		//-------------------------------------
		// MonoBehaviour
		//-------------------------------------
		void Awake() {
			GameObject obj = gameObject;

			// Step root objects are created as children of this object, so they end up under
			// Combat_Path's transform too.
			obj.transform.parent = Combat_Path.GS().transform;
			m_view = obj.GetComponent<Combat_Fate_View>();

			m_view.set_fate(this);

			m_actor_step_map = new Dictionary<Actor, fate_step>();
			m_actor_source_map = new Dictionary<Actor, Game_Position>();
			m_actor_facing_map = new Dictionary<Actor, E_Direction>();
		}

		void OnDestroy() {
			m_actor_step_map = null;
			m_actor_source_map = null;
			m_actor_facing_map = null;
		}

		//-------------------------------------
		// Private
		//-------------------------------------
		private void initialize_new_actor(Actor actor) {
			// During initialize this captures the board before any replay; when called through
			// add_new_actor during a replay, it captures the spawned actor's current spot.
			m_actor_source_map[actor] = actor.get_position();
			m_actor_facing_map[actor] = actor.get_facing();
		}

		/// <summary>
		/// Only the source and facing records are dropped; temporary actors never receive steps.
		/// </summary>
		private void remove_actor(Actor actor) {
			m_actor_source_map.Remove(actor);
			m_actor_facing_map.Remove(actor);
		}

		/// <summary>
		/// Clears the targets of every active actor's step but does not move anyone;
		/// submit_complete_reset calls undo_fate_changes afterwards for that.
		/// </summary>
		private void reset() {
			foreach (Actor actor in Combat_Path.GS().get_active_actor_list()) {
				fate_step step = get_step_for_actor(actor);
				step.reset();
				m_actor_step_map[actor] = step;
			}
		}

		/// <summary>
		/// Only actors strictly after latest_actor are reset. Example: order A, B, C with latest B
		/// resets C alone. If latest_actor is not in the list, nothing is reset.
		/// </summary>
		private void reset_steps_after_actor(Actor latest_actor) {
			bool found_latest = false;
			foreach (Actor actor in Combat_Path.GS().get_active_actor_list()) {
				if (actor == latest_actor) {
					found_latest = true;
				}
				else if (found_latest) {
					fate_step step = get_step_for_actor(actor);
					step.reset();
					m_actor_step_map[actor] = step;
				}
			}
		}

		//-------------------------------------
		// Fate Step
		//-------------------------------------
		public void initialize() {
			// Source and facing are recorded for all actors, but steps are created only for active
			// ones.
			List<Actor> all_actors = Combat_Path.GS().get_actor_list();
			foreach (Actor actor in all_actors) {
				initialize_new_actor(actor);
			}

			List<Actor> active_actors = Combat_Path.GS().get_active_actor_list();
			foreach (Actor actor in active_actors) {
				// Each new step creates a child GameObject named after the actor plus "_fate"
				// under this object.
				fate_step step = new fate_step(actor, this.gameObject.transform);
				m_actor_step_map[actor] = step;
			}
		}

		/// <summary>
		/// One actor's plan. Game_Position.INVALID marks an unset target, and the affected actors,
		/// modifiers and reposition segments are cached when an ability target is set.
		/// </summary>
		public struct fate_step {
			public Transform root;
			public Actor actor;
			/// <summary>
			/// Where this actor's move starts; an earlier actor's ability that pushes this actor
			/// rewrites it.
			/// </summary>
			public Game_Position source_position;
			public E_Direction source_facing;

			public Ability_Info move_ability_info;
			public Game_Position target_move_position;

			public Ability_Info ability_info;
			private Game_Position target_ability_position;

			private List<Actor> affected_actors;
			private List<Effect_Output_Modifier> modifiers;
			private List<List<Reposition_Path_Segment>> reposition_segments;

			public fate_step(Actor actor, Transform root) {
				this.actor = actor;
				this.source_position = actor.get_position();
				this.source_facing = actor.get_facing();

				GameObject new_root = new GameObject(actor.name + "_fate");
				new_root.transform.parent = root;
				this.root = new_root.transform;

				move_ability_info = actor.get_movement_ability_info();
				target_move_position = Game_Position.INVALID;

				ability_info = null;
				target_ability_position = Game_Position.INVALID;

				affected_actors = null;
				modifiers = null;
				reposition_segments = null;
			}

			/// <summary>
			/// Builds a new default step each time, with a null actor and every position INVALID.
			/// </summary>
			public static fate_step INVALID {
				get {
					fate_step step = new fate_step();
					step.source_position = Game_Position.INVALID;
					step.target_move_position = Game_Position.INVALID;
					step.target_ability_position = Game_Position.INVALID;
					return step;
				}
			}

			public bool is_invalid() {
				return actor == null;
			}

			/// <summary>
			/// Counts as modified once either a move target or an ability target is chosen.
			/// </summary>
			public bool is_modified() {
				return target_move_position != Game_Position.INVALID || target_ability_position != Game_Position.INVALID;
			}

			/// <summary>
			/// Only an ability target finalizes a step; a move alone does not.
			/// </summary>
			public bool is_finalized() {
				return target_ability_position != Game_Position.INVALID;
			}

			/// <summary>
			/// Clears both targets and the ability along with the cached lists, but keeps
			/// source_position and move_ability_info.
			/// </summary>
			public void reset() {
				target_move_position = Game_Position.INVALID;
				set_target_ability_position(Game_Position.INVALID);
				set_ability(null);
			}

			public void update_move_source_position(Game_Position new_source_position) {
				source_position = new_source_position;
			}

			public Game_Position get_move_source_position() {
				return source_position;
			}

			public Game_Position get_move_target_position() {
				// With no move chosen, the target falls back to the source. Example: source (3,4)
				// with target INVALID gives (3,4), so the actor stays put.
				return target_move_position != Game_Position.INVALID ? target_move_position : source_position;
			}

			/// <summary>
			/// Abilities are cast from where the planned move ends.
			/// </summary>
			public Game_Position get_ability_source_position() {
				return get_move_target_position();
			}

			public Game_Position get_ability_target_position() {
				return target_ability_position != Game_Position.INVALID ? target_ability_position : Game_Position.INVALID;
			}
			
			public Ability_Info get_ability() {
				return ability_info;
			}

			public List<Actor> get_affected_actors() {
				// When nothing is cached, these getters return a new empty list, so callers can
				// iterate without null checks; changing that list does not touch the step.
				return affected_actors != null ? affected_actors : new List<Actor>();
			}

			public List<Effect_Output_Modifier> get_effect_modifiers() {
				return modifiers != null ? modifiers : new List<Effect_Output_Modifier>();
			}

			public List<List<Reposition_Path_Segment>> get_reposition_path_segments() {
				return reposition_segments != null ? reposition_segments : new List<List<Reposition_Path_Segment>>();
			}

			/// <summary>
			/// Replacing an ability that is already set first clears the target and cached lists,
			/// because those were computed for the old ability. Setting one when none is set keeps
			/// any target.
			/// </summary>
			public void set_ability(Ability_Info ability_info) {
				if (this.ability_info != null) {
					set_target_ability_position(Game_Position.INVALID);
				}

				this.ability_info = ability_info;
			}

			/// <summary>
			/// The lists are recomputed only when the position actually changes; a valid position
			/// needs ability_info to be set.
			/// </summary>
			public void set_target_ability_position(Game_Position position) {
				if (position != target_ability_position) {
					if (position == Game_Position.INVALID) {
						affected_actors = null;
						modifiers = null;
						reposition_segments = null;
					} else {
						affected_actors = ability_info.get_ability(actor).get_all_affected_actors(actor, position);
						modifiers = ability_info.get_ability(actor).get_ability_output_modifiers(actor, position);
						// Ordered with compare_modifiers: higher result first, then lower type.
						modifiers.Sort(compare_modifiers);
						reposition_segments = ability_info.get_ability(actor).get_reposition_path_segments(actor, position);
					}
				}

				target_ability_position = position;
			}

			public override string ToString() {
				return "step (" + actor.get_name() + ")";
			}
		}

		/// <summary>
		/// Compares the enum values as ints. Example: results 2 and 1 give 1 - 2 = -1, so the
		/// result-2 modifier sorts first. With equal results, types 3 and 5 give -2, so type 3
		/// comes first.
		/// </summary>
		private static int compare_modifiers(Effect_Output_Modifier left, Effect_Output_Modifier right) {
			if (left.result != right.result) {
				return (int)right.result - (int)left.result;
			} else {
				return (int)left.type - (int)right.type;
			}
		}

		//-------------------------------------
		// Interaction
		//-------------------------------------
		public void add_new_actor(Actor actor) {
			// Records only a starting position and facing; a new actor gets no step.
			initialize_new_actor(actor);
		}

		public void submit_actor_selected(Actor selected_actor) {
			m_view.set_dirty();
		}

		public void submit_secondary_actor_selected(Actor selected_secondary_actor) {
			m_view.set_dirty();
		}

		/// <summary>
		/// Re-selecting the current ability returns false and changes nothing. Otherwise the
		/// ability is swapped with no target, the board is rebuilt through this actor's move, and
		/// every later step is reset.
		/// </summary>
		public bool submit_ability_selected(Ability_Info selected_ability) {
			Actor selected_actor = Combat_Path.GS().get_selected_actor();
			fate_step step = get_step_for_actor(selected_actor);

			//Ability was selected on second click
			if (selected_ability == step.ability_info) {
				return false;
			}

			step.set_ability(null);
			step.set_target_ability_position(Game_Position.INVALID);

			undo_fate_changes();
			apply_fate_prior_to_actor(selected_actor);
			// Re-read from the map because undo and the replay of earlier steps update the stored
			// copy's source, for example when an earlier ability pushes this actor, while the
			// local copy still holds the old value.
			step.update_move_source_position(get_step_for_actor(selected_actor).get_move_source_position());

			step.set_ability(selected_ability);

			//Update Existing Step to Contain New Position
			m_actor_step_map[selected_actor] = step;

			// The ability target is INVALID here, so only the movement part changes the board.
			apply_fate_step(step);
			reset_steps_after_actor(selected_actor);

			m_view.set_dirty();

			return true;
		}

		/// <summary>
		/// Choosing the current move target again returns true with no changes; INVALID clears the
		/// move and is always accepted.
		/// </summary>
		public bool submit_move_target(Game_Position selected_position) {
			bool is_valid = false;

			Actor selected_actor = Combat_Path.GS().get_selected_actor();
			fate_step step = get_step_for_actor(selected_actor);

			if (step.target_move_position == selected_position) {
				return true;
			}

			Effect_Control_Wrapper move_ability = step.move_ability_info.get_ability(selected_actor);

			undo_fate_changes();
			apply_fate_prior_to_actor(selected_actor);
			step.update_move_source_position(get_step_for_actor(selected_actor).get_move_source_position());

			//Check Validity
			if (selected_position == Game_Position.INVALID) {
				is_valid = true;
			} else {
				Pathfind_Query query = new Pathfind_Query(step.actor, move_ability.get_targeting_params());
				// Paths are recalculated from the move source with the move ability's targeting
				// parameters before is_target_valid is asked about the chosen cell.
				Pathfind.GS().recalculate_paths(step.get_move_source_position(), query);

				if (move_ability.is_target_valid(step.actor, step.get_move_source_position(), selected_position)) {
					is_valid = true;
				}
			}

			if (is_valid) {
				step.target_move_position = selected_position;
				// A new move drops the ability target, since it was picked from the old position;
				// the ability itself is kept only if the actor still owns it.
				step.set_target_ability_position(Game_Position.INVALID);

				apply_fate_step_movement(step);

				//If existing target is not a member of player's current ability set, clear it
				if (step.ability_info != null) {
					bool found_existing_ability = false;

					Ability_Info[] abilities = step.actor.get_abilities();
					for (int i = 0; i < abilities.Length; i++) {
						Ability_Info local_ability = abilities[i];
						if (local_ability != null && local_ability == step.ability_info) {
							found_existing_ability = true;
							break;
						}
					}

					if (!found_existing_ability) {
						Ability_Info local_ability = step.actor.get_local_ability();
						if (local_ability != null && local_ability == step.ability_info) {
							found_existing_ability = true;
						}
					}
					
					if (!found_existing_ability) {
						step.set_ability(null);
					}
				}

				apply_fate_step_action(step);

				//Update Existing Step to Contain New Position
				m_actor_step_map[selected_actor] = step;

				reset_steps_after_actor(selected_actor);

				m_view.set_dirty();
			} else {
				// On a rejected target, the step's unchanged move and ability are replayed so the
				// board shows the earlier plan again, and false is returned.
				apply_fate_step(step);
			}

			return is_valid;
		}

		/// <summary>
		/// Returns false when no ability is chosen, and true with no changes when the same target
		/// is chosen again. The board is rebuilt through this actor's move because targeting is
		/// measured from where the move ends.
		/// </summary>
		public bool submit_ability_target(Game_Position selected_position) {
			bool is_valid = false;

			Actor selected_actor = Combat_Path.GS().get_selected_actor();
			fate_step step = get_step_for_actor(selected_actor);

			if (step.ability_info != null) {
				if (step.get_ability_target_position() == selected_position) {
					return true;
				}

				undo_fate_changes();
				apply_fate_prior_to_actor(selected_actor);
				step.update_move_source_position(get_step_for_actor(selected_actor).get_move_source_position());
				apply_fate_step_movement(step);

				//Check Validity
				if (selected_position == Game_Position.INVALID) {
					is_valid = true;
				} else {
					Effect_Control_Wrapper ctrl = step.ability_info.get_ability(step.actor);

					Pathfind_Query query = new Pathfind_Query(step.actor, ctrl.get_targeting_params());
					// Paths are recalculated from the ability source, the end of the move, before
					// the target is checked.
					Pathfind.GS().recalculate_paths(step.get_ability_source_position(), query);
					if (ctrl.is_target_valid(step.actor, selected_position)) {
						is_valid = true;
					}
				}

				if (is_valid) {
					step.set_target_ability_position(selected_position);
					apply_fate_step_action(step);

					//Update Existing Step to Contain New Position
					m_actor_step_map[selected_actor] = step;

					reset_steps_after_actor(selected_actor);

					m_view.set_dirty();
				} else {
					// A rejected target still reapplies the old ability target so the board
					// matches the stored plan.
					apply_fate_step_action(step);
				}
			} else {
				return false;
			}

			return is_valid;
		}

		public void submit_selected_step_reset() {
			Actor selected_actor = Combat_Path.GS().get_selected_actor();

			submit_specific_step_reset(selected_actor);
		}

		/// <summary>
		/// Clears this actor's step and every later one, then rebuilds the board through this
		/// actor; its now-empty step puts it back at its source with its recorded facing.
		/// </summary>
		public void submit_specific_step_reset(Actor actor) {
			fate_step step = get_step_for_actor(actor);

			step.reset();
			m_actor_step_map[actor] = step;

			reset_steps_after_actor(actor);

			undo_fate_changes();
			apply_fate_through_actor(actor);

			m_view.set_dirty();
		}

		/// <summary>
		/// Clears every plan and then restores all actors to their recorded start.
		/// </summary>
		public void submit_complete_reset() {
			reset();
			undo_fate_changes();

			m_view.set_dirty();
		}

		/// <summary>
		/// Only marks the view dirty; it changes no step.
		/// </summary>
		public void finalize_current_fate_step() {
			m_view.set_dirty();
		}

		public bool is_finalized_for_actor(Actor actor) {
			return get_step_for_actor(actor).is_finalized();
		}

		/// <summary>
		/// Every active actor needs an ability target; an empty active list returns true.
		/// </summary>
		public bool is_finalized() {
			foreach (Actor actor in Combat_Path.GS().get_active_actor_list()) {
				fate_step step = get_step_for_actor(actor);
				if (!step.is_finalized()) {
					return false;
				}
			}

			return true;
		}

		//-------------------------------------
		// Fate Calculation
		//-------------------------------------
		public void apply_fate_step(fate_step step) {
			apply_fate_step_movement(step);
			apply_fate_step_action(step);
		}

		/// <summary>
		/// Stops before selected_actor, so that actor's own step is not replayed; if the actor is
		/// not active, every step is replayed.
		/// </summary>
		private void apply_fate_prior_to_actor(Actor selected_actor) {
			foreach (Actor actor in Combat_Path.GS().get_active_actor_list()) {
				if (selected_actor == actor) {
					break;
				}

				fate_step step = get_step_for_actor(actor);
				apply_fate_step(step);
			}
		}

		private void apply_fate_through_actor(Actor selected_actor) {
			foreach (Actor actor in Combat_Path.GS().get_active_actor_list()) {
				fate_step step = get_step_for_actor(actor);
				apply_fate_step(step);

				//Inclusive, this is the last actor we care about
				if (selected_actor == actor) {
					break;
				}
			}
		}

		public void apply_fate_step_movement(fate_step step) {
			// A moving actor takes the facing the move ability gives; an actor that stays gets its
			// recorded start facing, so m_actor_facing_map must contain it.
			if (step.get_move_source_position() != step.get_move_target_position()) {
				Effect_Control_Wrapper move_ability = step.move_ability_info.get_ability(step.actor);
				step.actor.set_facing(move_ability.get_result_facing_for_actor(step.actor, step.actor, step.get_move_source_position(), step.get_move_target_position()));
			} else {
				step.actor.set_facing(m_actor_facing_map[step.actor]);
			}

			// The position is always set, to the source when no move was chosen.
			step.actor.set_position(step.get_move_target_position());
		}

		public void apply_fate_step_action(fate_step step) {
			if (step.ability_info != null && step.get_ability_target_position() != Game_Position.INVALID) {
				Effect_Control_Wrapper ability = step.ability_info.get_ability(step.actor);
				Game_Position target_position = step.get_ability_target_position();

				// Facings are changed before positions, so the facing results are computed with
				// actors still in place.
				if (ability.modifies_actor_facing(step.actor, target_position)) {
					List<Actor> actors = ability.get_facing_affected_actors(step.actor, target_position);

					foreach (Actor actor in actors) {
						E_Direction direction = ability.get_result_facing_for_actor(actor, step.actor, step.get_ability_source_position(), target_position);
						actor.set_facing(direction);
					}
				}
				
				if (ability.modifies_actor_position(step.actor, target_position)) {
					List<Actor> actors = ability.get_position_affected_actors(step.actor, target_position);
					// All result positions are computed before anyone moves, so each one sees the
					// board as it was before this ability's repositioning.
					List<Game_Position> positions = new List<Game_Position>();

					foreach (Actor actor in actors) {
						Game_Position direction = ability.get_result_position_for_actor(actor, step.actor, target_position);
						positions.Add(direction);
					}

					int index = 0;
					foreach (Actor actor in actors) {
						Game_Position new_position = positions[index];
						if (actor != step.actor) {
							fate_step other_step = get_step_for_actor(actor);
							if (!other_step.is_invalid()) {
								// If the pushed actor still stands on its planned move source, its
								// own plan has not moved it yet, so its source becomes the pushed
								// spot and its later move starts there. The copy is stored because
								// the step is a struct.
								if (actor.get_position() == other_step.get_move_source_position()) {
									other_step.update_move_source_position(new_position);
									m_actor_step_map[actor] = other_step;
								}
							}
						}
						actor.set_position(new_position);

						index++;
					}
				}

				if (ability.modifies_gadget_list(step.actor, target_position)) {
					List<Combat_Path_Data.Gadget_Data> gadgets_to_spawn = ability.get_spawned_gadgets(step.actor, target_position);
					foreach (Combat_Path_Data.Gadget_Data data in gadgets_to_spawn) {
						// These spawn as planning gadgets; undo_fate_changes removes them again
						// with clear_planning_gadgets.
						Combat_Path.GS().get_gadget_controller().spawn_planning_gadget(data.info, data.position, step.actor, true);
					}
				}

				if (ability.modifies_actor_list(step.actor, target_position)) {
					List<Combat_Path_Data.Actor_Data> actors_to_spawn = ability.get_spawned_actors(step.actor, target_position);
					foreach (Combat_Path_Data.Actor_Data data in actors_to_spawn) {
						// Spawned actors come from the temporary fate actor set, and their start
						// is recorded so undo can later forget them.
						Actor actor = Combat_Path.GS().get_temporary_fate_actor(data);
						add_new_actor(actor);
					}
				}
			}
		}

		/// <summary>
		/// Clears planning gadgets and temporary actors first, then moves each remaining actor back
		/// to its recorded start and facing and resets its step's move source to that start. Actors
		/// with no record get Game_Position.INVALID as their position.
		/// </summary>
		public void undo_fate_changes() {
			Combat_Path.GS().get_gadget_controller().clear_planning_gadgets();

			foreach (Actor actor in Combat_Path.GS().get_temporary_fate_actors()) {
				remove_actor(actor);
			}
			Combat_Path.GS().clear_temporary_fate_actors();

			foreach (Actor actor in Combat_Path.GS().get_actor_list()) {
				Game_Position source = get_source_for_actor(actor);
				fate_step step = get_step_for_actor(actor);
				if (!step.is_invalid()) {
					step.update_move_source_position(source);
					m_actor_step_map[actor] = step;
				}
				actor.set_position(source);
				actor.set_facing(m_actor_facing_map[actor]);
			}

			m_view.set_dirty();
		}
	}
}
