/*
 * Draws the combat fate preview in the scene: actor tints and outlines, tile highlights,
 * interactive tiles and reposition path visualizers. Outside code supplies the fate with set_fate
 * and marks the view stale through set_dirty or set_is_enabled. Update then rebuilds the whole
 * preview once and clears the flag. Each rebuild first resets every pooled visualizer and actor
 * outline, then either restores neutral tints when disabled, or tints actors by their fate step
 * and shows the secondary and selected actors' reach, targets and reposition paths when enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using N_extensions;

namespace N_combat_path {
	/// <summary>
	/// One straight or curved leg of a reposition path; fate steps produce lists of these, and each
	/// non-empty list is handed to one visualizer.
	/// </summary>
	public struct Reposition_Path_Segment {
		public E_Type type;
		public Game_Position source;
		public Game_Position destination;

		public enum E_Type {
			ET_INVALID = -1,
			ET_Straight = 0,
			ET_Curve = 1,

			ET_COUNT
		}

		public override string ToString() {
			return string.Empty + type + " " + source + " -> " + destination;
		}
	}

	public class Combat_Fate_View : MonoBehaviour {
		private Combat_Fate m_fate;

		[SerializeField] private Reposition_Path_Visualizer m_reposition_path_visualizer_prefab;
		[SerializeField] private Transform m_reposition_path_visualizer_anchor;
		/// <summary>
		/// Pool of spawned visualizers, grown by get_inactive_path_visualizer and reset at the
		/// start of every rebuild; entries are never removed.
		/// </summary>
		private List<Reposition_Path_Visualizer> m_reposition_path_visualizers;

		private bool m_is_enabled;
		/// <summary>
		/// Update rebuilds only while this is set and clears it once the rebuild finishes.
		/// </summary>
		private bool m_dirty;

		[SerializeField] private float m_tint_value = 0.5f;

		//-------------------------------------
		// MonoBehaviour
		//-------------------------------------
		private void Awake() {
			// Created in Awake because every rebuild in Update iterates this list.
			m_reposition_path_visualizers = new List<Reposition_Path_Visualizer>();
		}

		//-------------------------------------
		// Public
		//-------------------------------------
		public void set_fate(Combat_Fate fate) {
			m_fate = fate;
		}

		public void set_dirty() {
			m_dirty = true;
		}

		public void set_is_enabled(bool value) {
			// Only a real change marks the view dirty, so setting the same value again causes no
			// rebuild.
			m_dirty |= (m_is_enabled != value);
			m_is_enabled = value;
		}

		//-------------------------------------
		// Visualize
		//-------------------------------------
		private void Update() {
			// The preview is recomputed only after something marks it dirty, not every frame.
			if (m_dirty) {
				foreach (Reposition_Path_Visualizer visualizer in m_reposition_path_visualizers) {
					visualizer.reset();
				}

				// Snaps each living actor's model back to its grid position and drops both outline
				// types, so nothing from the previous preview survives.
				foreach (Actor actor in Combat_Path.GS().get_actor_list()) {
					if(actor.is_alive()) {
						actor.get_model().set_position(Base_Level.GS().get_world_position(actor.get_position()));
						actor.get_model().set_outline(Actor_Model.E_Outline_Type.EOT_Default, false);
						actor.get_model().set_outline(Actor_Model.E_Outline_Type.EOT_Targeted, false);
					}
				}

				// When disabled, highlights are cleared and the level returns to full brightness
				// with no actor tints; interactive tiles are not cleared on this branch.
				if (!m_is_enabled) {
					Tile_Cap_Controller.GS().clear_highlights();

					Base_Level.GS().set_level_tint(1.0f);
					foreach (Actor actor in Combat_Path.GS().get_actor_list()) {
						actor.get_model().set_tint(Actor_Model.E_Tint.None);
					}
				} else {
					Actor selected_actor = Combat_Path.GS().get_selected_actor();
					Actor selected_secondary_actor = Combat_Path.GS().get_selected_secondary_actor();
					bool is_selected_actor = selected_actor != null;

					Tile_Cap_Controller.GS().clear_highlights();

					Tile_Cap_Controller.GS().clear_interactive_tiles();

					Base_Level.GS().force_visibility_test();

					// With no selected actor the level stays at full brightness; an actor gets the
					// Future tint only when its fate step is valid and modified, otherwise None.
					if (!is_selected_actor) {
						Base_Level.GS().set_level_tint(1.0f);
						foreach (Actor actor in Combat_Path.GS().get_actor_list()) {
							if (actor.is_alive()) {
								 Combat_Fate.fate_step step = m_fate.get_step_for_actor(actor);
								Actor_Model.E_Tint tint;
								if (step.is_invalid()) {
									tint = Actor_Model.E_Tint.None;
								}
								else if (!step.is_modified()) {
									tint = Actor_Model.E_Tint.None;
								} else {
									tint = Actor_Model.E_Tint.Future;
								}
								actor.get_model().set_tint(tint);
								actor.get_model().set_outline(Actor_Model.E_Outline_Type.EOT_Default, true);
							}
						}
					} else {
						// With a selection the level is dimmed to m_tint_value (0.5 by default);
						// the selected actor gets the Dark variants and the others the light ones,
						// and an invalid step gives Dark_None to any actor.
						Base_Level.GS().set_level_tint(m_tint_value);
						foreach (Actor actor in Combat_Path.GS().get_actor_list()) {
							if (actor.is_alive()) {
								bool is_controlled_actor = actor == selected_actor;
								Actor_Model.E_Tint tint;
								Combat_Fate.fate_step step = m_fate.get_step_for_actor(actor);
								if (step.is_invalid()) {
									tint = Actor_Model.E_Tint.Dark_None;
								}
								else if (!step.is_modified()) {
									tint = is_controlled_actor ? Actor_Model.E_Tint.Dark_None : Actor_Model.E_Tint.None;
								}
								else {
									tint = is_controlled_actor ? Actor_Model.E_Tint.Dark_Future : Actor_Model.E_Tint.Future;
								}
								actor.get_model().set_tint(tint);
								actor.get_model().set_outline(Actor_Model.E_Outline_Type.EOT_Default, true);
							}
						}
					}

					// For the secondary actor, the movement range is found from its current
					// position; then, from each reachable position, the reach of the ability at
					// index 1 is highlighted as Enemy_Attack, and finally the movement tiles are
					// painted as Enemy_Movement.
					if (selected_secondary_actor != null) {
						Game_Position curr_pos = selected_secondary_actor.get_position();

						Ability_Info move_info = selected_secondary_actor.get_movement_ability_info();

						Pathfind_Query query = new Pathfind_Query(selected_secondary_actor, move_info.get_ability(selected_secondary_actor).get_targeting_params());
						Pathfind.GS().recalculate_paths(curr_pos, query);

						List<Game_Position> position_list = Pathfind.GS().get_visitable_positions();

						foreach (Game_Position position in position_list) {
							query = new Pathfind_Query(selected_secondary_actor, selected_secondary_actor.get_abilities()[1].get_ability(selected_secondary_actor).get_targeting_params());
							Pathfind.GS().recalculate_paths(position, query);

							Tile_Cap_Controller.GS().highlight_currently_visitable_tiles(E_Highlight_Type.Enemy_Attack);
						}

						foreach (Game_Position position in position_list) {
							Tile_Cap_Controller.GS().highlight_tile(position, E_Highlight_Type.Enemy_Movement);
						}
					}

					if (selected_actor != null && selected_actor.get_requires_fate_step()) {
						Combat_Fate.fate_step step = m_fate.get_step_for_actor(selected_actor);

						// An invalid step is filled with the actor, its current position and its
						// movement ability, so the move range can still be computed below.
						if (step.is_invalid()) {
							step.actor = selected_actor;
							step.source_position = selected_actor.get_position();
							step.move_ability_info = selected_actor.get_movement_ability_info();
						}

						Pathfind_Query query;
						List<Game_Position> interactive_tiles = null;

						query = new Pathfind_Query(step.actor, step.move_ability_info.get_ability(step.actor).get_targeting_params());
						// The move range becomes the first part of interactive_tiles; the ability
						// range is merged in below without duplicates.
						Pathfind.GS().recalculate_paths(step.get_move_source_position(), query);
						interactive_tiles = Pathfind.GS().get_visitable_positions();

						Tile_Cap_Controller.GS().highlight_currently_visitable_tiles(E_Highlight_Type.Movement);

						if (step.ability_info != null && step.ability_info.get_ability(step.actor) != null) {
							query = new Pathfind_Query(step.actor, step.ability_info.get_ability(step.actor).get_targeting_params());
							Pathfind.GS().recalculate_paths(step.get_ability_source_position(), query);
							interactive_tiles.MergeWithoutDuplicates(Pathfind.GS().get_visitable_positions());

							Tile_Cap_Controller.GS().highlight_currently_visitable_tiles(E_Highlight_Type.Attack);

							// Effect tiles, targeted outlines and reposition paths appear only
							// once the step has an ability target position.
							if (step.get_ability_target_position() != Game_Position.INVALID) {
								List<Game_Position> targets = step.ability_info.get_ability(step.actor).get_potential_effect_tiles(step.actor, step.get_ability_source_position(), step.get_ability_target_position());
								if (targets != null) {
									foreach (Game_Position target in targets) {
										Tile_Cap_Controller.GS().highlight_tile(target, E_Highlight_Type.Target);
									}
								}

								List<Actor> affected_actors = step.get_affected_actors();
								foreach (Actor actor in affected_actors) {
									// The acting actor is never given the Targeted outline, even
									// when it is among the affected actors.
									if (actor != step.actor) {
										actor.get_model().set_outline(Actor_Model.E_Outline_Type.EOT_Targeted, true);
									}
								}

								List<List<Reposition_Path_Segment>> segment_list = step.get_reposition_path_segments();
								foreach (List<Reposition_Path_Segment> segments in segment_list) {
									// Empty segment lists are skipped, so they take no visualizer
									// from the pool.
									if (segments.Count > 0) {
										Reposition_Path_Visualizer visualizer = get_inactive_path_visualizer();
										visualizer.initialize(segments);
									}
								}
							}
						}

						// The selected actor's interactive tiles are the union of its move range
						// and, when it has an ability, that ability's range.
						Tile_Cap_Controller.GS().set_interactive_tiles(interactive_tiles);
					}
				}

				m_dirty = false;
			}
		}

		/// <summary>
		/// Returns the first inactive pooled visualizer; otherwise it instantiates the prefab,
		/// parents it under the anchor keeping the prefab's local transform, and adds it to the
		/// pool.
		/// </summary>
		private Reposition_Path_Visualizer get_inactive_path_visualizer() {
			foreach (Reposition_Path_Visualizer visualizer in m_reposition_path_visualizers) {
				if (!visualizer.is_active()) {
					return visualizer;
				}
			}

			Reposition_Path_Visualizer new_visualizer = Object.Instantiate(m_reposition_path_visualizer_prefab);
			new_visualizer.transform.SetParent(m_reposition_path_visualizer_anchor, false);
			m_reposition_path_visualizers.Add(new_visualizer);

			return new_visualizer;
		}
	}
}
