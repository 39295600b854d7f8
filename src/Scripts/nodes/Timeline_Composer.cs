/*
 * Gathers each actor's planned movement and ability timelines, with their position sequences and
 * dependency lists. It also takes optional end-of-turn buff, platform and environment timelines
 * and merges everything into one Timeline for playback. Callers submit everything, then call
 * finalize_timeline, which also returns direction hints saying which actors act over which time
 * span. The playback mode picks how actors are merged: a dependency-driven overlap of all actors,
 * rounds of parallel movement followed by one-at-a-time abilities, or strictly one actor after
 * another. The logging helpers exist only in DEBUG builds.
 */
using N_combat_path;
using N_application;
using System;
using System.Collections.Generic;
using System.IO;

public class Timeline_Composer {
	#region Quasi-Constants
	/// <summary>
	/// The gap appended after each ability in the sequential-action mode, in the same units as
	/// Timeline durations.
	/// </summary>
	private static int C_PADDING_DURATION = 500;
	/// <summary>
	/// A relative path, resolved against the process's working directory.
	/// </summary>
	private static String C_LOG_FILE_PATH = "./log_timelines.txt";
	#endregion

	public enum E_Playback_Mode {
		EPM_All_Simultaneous,
		EPM_Simultaneous_Move_Sequential_Action,
		EPM_Actor_By_Actor
	}

	/// <summary>
	/// The per-actor bundle as submitted. Because it is a struct, List.Remove finds entries by
	/// field-wise equality: the same actor and the same timeline, sequence and dependency objects.
	/// </summary>
	private struct Actor_Timeline {
		public Actor actor;
		public Timeline movement_timeline;
		public Actor_Position_Sequence movement_position_sequence;
		public Timeline_Dependency_List movement_dependencies;
		public Timeline ability_timeline;
		public Actor_Position_Sequence ability_position_sequence;
		public Timeline_Dependency_List ability_dependencies;

		public Actor_Timeline (Actor actor,
			Timeline movement_timeline, Actor_Position_Sequence movement_position_sequence, Timeline_Dependency_List movement_dependencies,
			Timeline ability_timeline, Actor_Position_Sequence ability_position_sequence, Timeline_Dependency_List ability_dependencies) {
			this.actor = actor;
			this.movement_timeline = movement_timeline;
			this.movement_position_sequence = movement_position_sequence;
			this.movement_dependencies = movement_dependencies;
			this.ability_timeline = ability_timeline;
			this.ability_position_sequence = ability_position_sequence;
			this.ability_dependencies = ability_dependencies;
		}

		public override String ToString() {
			return actor.get_name() + "'s timeline";
		}
	}

	/// <summary>
	/// Kept in submission order, which is the order every mode considers actors in.
	/// </summary>
	private List<Actor_Timeline> m_actor_timelines;
	private Timeline m_end_of_turn_buffs_timeline;
	private Timeline m_end_of_turn_platforms_timeline;
	private Timeline m_end_of_turn_environment_timeline;

	public Timeline_Composer() {
		m_actor_timelines = new List<Actor_Timeline>();
	}

	public void submit_timelines_for_actor(Actor actor,
		Timeline movement_timeline, Actor_Position_Sequence movement_position_sequence, Timeline_Dependency_List movement_dependencies,
		Timeline ability_timeline, Actor_Position_Sequence ability_position_sequence, Timeline_Dependency_List ability_dependencies) {

		// Submitting twice for one actor adds a second entry; the first one is not replaced.
		m_actor_timelines.Add(new Actor_Timeline(actor, movement_timeline, movement_position_sequence, movement_dependencies, ability_timeline, ability_position_sequence, ability_dependencies));
	}

	public void submit_end_of_turn_buffs_timeline(Timeline timeline) {
		// Each end-of-turn submit overwrites the earlier one; a null timeline means that phase is
		// skipped.
		m_end_of_turn_buffs_timeline = timeline;
	}

	public void submit_end_of_turn_platforms_timeline(Timeline timeline) {
		m_end_of_turn_platforms_timeline = timeline;
	}

	public void submit_end_of_turn_environment_timeline(Timeline timeline) {
		m_end_of_turn_environment_timeline = timeline;
	}

	/// <summary>
	/// Builds a new Timeline and leaves the submitted lists unmodified. direction_hints is assigned
	/// on every path. Each hint ends at the last occupied time, duration minus 1, so a 600-long
	/// segment starting at 0 is hinted as 0..599.
	/// </summary>
	public Timeline finalize_timeline(out List<Direction_Hint> direction_hints, E_Playback_Mode mode = E_Playback_Mode.EPM_Simultaneous_Move_Sequential_Action) {
		Timeline final_timeline = new Timeline();
		// Tracks where every actor stands over time in the merged result. It is used only for
		// conflict checks and is not returned.
		Actor_Position_Sequence final_position_sequence = new Actor_Position_Sequence();

		direction_hints = new List<Direction_Hint>();

		// With no submitted actor timelines, this mode falls through to the actor-by-actor branch,
		// which then adds nothing.
		if (mode == E_Playback_Mode.EPM_All_Simultaneous && m_actor_timelines.Count > 0) {
			Timeline_Dependency_List final_dependencies = new Timeline_Dependency_List();
			// Seeds each living actor's current tile at time 0, so dependency checks also see
			// actors that do not move.
			foreach (var actor in Combat_Path.GS().get_actor_list()) {
				if (actor.is_alive()) {
					final_position_sequence.add_event(0, actor, Game_Position.INVALID, actor.get_position());
				}
			}

			// The first submitted actor is placed without any conflict search: its movement at 0
			// and its ability right after the movement.
			var first_actor_timeline = m_actor_timelines[0];

			int actor_ability_offset = 0;
			if (first_actor_timeline.movement_timeline != null) {
				actor_ability_offset = first_actor_timeline.movement_timeline.get_duration();
				final_timeline.add_timeline(0, first_actor_timeline.movement_timeline);
			}

			if (first_actor_timeline.ability_timeline != null) {
				final_timeline.add_timeline(actor_ability_offset, first_actor_timeline.ability_timeline);
			}

			// The dependency lists and position sequences are merged whether or not the matching
			// timeline is null, so they must be non-null.
			final_dependencies.add_dependency_list(0, first_actor_timeline.movement_dependencies);
			final_dependencies.add_dependency_list(actor_ability_offset, first_actor_timeline.ability_dependencies);
			final_position_sequence.add_sequence(0, first_actor_timeline.movement_position_sequence);
			final_position_sequence.add_sequence(actor_ability_offset, first_actor_timeline.ability_position_sequence);
			for (var actor_timeline_index = 1; actor_timeline_index < m_actor_timelines.Count; actor_timeline_index++) {
				var actor_timeline = m_actor_timelines[actor_timeline_index];
				// The duration of this actor's movement, used as the earliest offset for its
				// ability.
				actor_ability_offset = (actor_timeline.movement_timeline == null ? 0 : actor_timeline.movement_timeline.get_duration());

				int movement_start_time = 0;
				int next_potential_movement_conflict_time = 0;
				int num_iterations = 0;
				bool has_movement_conflict = false;
				// Finds the earliest start, at or after next_potential_movement_conflict_time, at
				// which the actor's movement dependencies hold against the merged positions. It
				// then tests whether placing the movement there breaks a dependency already in
				// final_dependencies. A conflict moves the next search past it by the reported
				// delay; start 300 with delay 200 resumes the search at 500. A success breaks out
				// before the count check, but once 10 tries fail the movement is placed at the
				// current end of the merged timeline.
				while (!has_movement_conflict) {
					++num_iterations;
					movement_start_time = actor_timeline.movement_dependencies.find_earliest_satisfaction_time(next_potential_movement_conflict_time, actor_timeline.actor, final_position_sequence);
					var position_sequence_so_far = new Actor_Position_Sequence();
					// A trial copy, so a rejected start leaves final_position_sequence untouched.
					position_sequence_so_far.add_sequence(0, final_position_sequence);
					position_sequence_so_far.add_sequence(movement_start_time, actor_timeline.movement_position_sequence);
					int movement_delay = 0;
					var movement_is_conflicting = final_dependencies.find_earliest_dependency_conflict(0, actor_timeline.actor, position_sequence_so_far, ref movement_delay);
					if (movement_is_conflicting) {
						next_potential_movement_conflict_time = movement_start_time + movement_delay;
					} else {
						break;
					}
					if (num_iterations >= 10) {
						// Fail!
						movement_start_time = final_timeline.get_duration();
						has_movement_conflict = true;
					}
				}
				if (actor_timeline.movement_timeline != null) {
					final_timeline.add_timeline(movement_start_time, actor_timeline.movement_timeline);
				}
				// Once placed, this actor's dependencies and positions join the merged state that
				// later actors are checked against.
				final_dependencies.add_dependency_list(movement_start_time, actor_timeline.movement_dependencies);
				final_position_sequence.add_sequence(movement_start_time, actor_timeline.movement_position_sequence);

				int ability_start_time = 0;
				// The ability search begins no earlier than the end of this actor's own movement
				// and uses the same bounded retry as movement.
				next_potential_movement_conflict_time = movement_start_time + actor_ability_offset;
				num_iterations = 0;
				has_movement_conflict = false;
				while (!has_movement_conflict) {
					++num_iterations;
					ability_start_time = actor_timeline.ability_dependencies.find_earliest_satisfaction_time(next_potential_movement_conflict_time, actor_timeline.actor, final_position_sequence);
					var position_sequence_so_far = new Actor_Position_Sequence();
					position_sequence_so_far.add_sequence(0, final_position_sequence);
					position_sequence_so_far.add_sequence(ability_start_time, actor_timeline.ability_position_sequence);
					int movement_delay = 0;
					var movement_is_conflicting = final_dependencies.find_earliest_dependency_conflict(0, actor_timeline.actor, position_sequence_so_far, ref movement_delay);
					if (movement_is_conflicting) {
						next_potential_movement_conflict_time = ability_start_time + movement_delay;
					} else {
						break;
					}
					if (num_iterations >= 10) {
						// Fail!
						ability_start_time = final_timeline.get_duration();
						has_movement_conflict = true;
					}
				}
				if (actor_timeline.ability_timeline != null) {
					final_timeline.add_timeline(ability_start_time, actor_timeline.ability_timeline);
				}
				final_dependencies.add_dependency_list(ability_start_time, actor_timeline.ability_dependencies);
				final_position_sequence.add_sequence(ability_start_time, actor_timeline.ability_position_sequence);
			}
		} else if (mode == E_Playback_Mode.EPM_Simultaneous_Move_Sequential_Action) {
			// Actors accepted in the current round.
			var playback_timelines = new List<Actor_Timeline>();
			var remaining_timelines = new List<Actor_Timeline>(m_actor_timelines);
			// A snapshot of remaining_timelines from the previous round; an equal count means that
			// round accepted nobody.
			var last_remaining_timelines = new List<Actor_Timeline>();
			foreach (var actor in Combat_Path.GS().get_actor_list()) {
				if (actor.is_alive()) {
					final_position_sequence.add_event(0, actor, Game_Position.INVALID, actor.get_position());
				}
			}

			// Actors that a held-back actor's ability depends on. A later actor whose ability
			// depends on one of them is held back too. Reset every round.
			var blocking_actors = new List<Actor>();

			while (remaining_timelines.Count > 0) {
				// A round that accepted no actor would repeat forever, so the whole merge is
				// redone from scratch in actor-by-actor mode and the partial result is discarded.
				// That call also adds the end-of-turn timelines and hints, so its result is
				// returned directly. The first round cannot reach this, because the snapshot
				// starts empty.
				if (last_remaining_timelines.Count == remaining_timelines.Count) {
					// Deadlock, hack...
					Timeline timeline = finalize_timeline(out direction_hints, E_Playback_Mode.EPM_Actor_By_Actor);
					return timeline;
				}

				last_remaining_timelines.Clear();
				last_remaining_timelines.AddRange(remaining_timelines);
				// All movements accepted in a round start together at the current end of the
				// merged timeline.
				var current_timeline_start = final_timeline.get_duration();
				// An actor is held back in any of four cases: its ability depends on a blocking
				// actor; its movement conflicts with the merged positions from the round start; an
				// actor already accepted this round has an ability depending on it; or someone
				// stands on its movement's end tile at the current end time.
				foreach (var actor_timeline in remaining_timelines) {
					var has_actor_ability_dependency = false;
					var ability_dependencies = actor_timeline.ability_dependencies.get_actor_dependencies();
					if (blocking_actors.Count > 0) {
						foreach (var blocking_actor in blocking_actors) {
							if (ability_dependencies.Contains(blocking_actor)) {
								has_actor_ability_dependency = true;
								break;
							}
						}
					}

					int movement_delay = 0;
					if (actor_timeline.movement_dependencies.find_earliest_dependency_conflict(current_timeline_start, actor_timeline.actor, final_position_sequence, ref movement_delay)) {
						has_actor_ability_dependency = true;
					}
					foreach (var playback_timeline in playback_timelines) {
						foreach (var ability_dependency_actor in playback_timeline.ability_dependencies.get_actor_dependencies()) {
							if (ability_dependency_actor == actor_timeline.actor) {
								has_actor_ability_dependency = true;
							}
						}
					}

					if (actor_timeline.movement_timeline != null) {
						// The end tile is read from the actor's own movement sequence at that
						// movement's duration.
						Game_Position movement_end_position = actor_timeline.movement_position_sequence.get_actor_position_at_time(actor_timeline.actor, actor_timeline.movement_timeline.get_duration());
						List<Actor> blocking_actors_at_position = final_position_sequence.get_actors_at_time_at_position(final_timeline.get_duration(), movement_end_position);
						if (blocking_actors_at_position.Count > 0) {
							has_actor_ability_dependency = true;
						}
					}

					// A held-back actor passes its ability dependencies on as blockers. The round
					// also stops scanning at it, so free actors after it wait for a later round.
					if (has_actor_ability_dependency) {
						foreach (var ability_dependency in ability_dependencies) {
							if (!blocking_actors.Contains(ability_dependency)) {
								blocking_actors.Add(ability_dependency);
							}
						}
					} else {
						playback_timelines.Add(actor_timeline);
						if (actor_timeline.movement_timeline != null) {
							log_blockers_and_dependencies(blocking_actors, ability_dependencies);

							// Movement is added at the round start rather than appended, so
							// accepted movements overlap.
							final_timeline.add_timeline(current_timeline_start, actor_timeline.movement_timeline);
							final_position_sequence.add_sequence(current_timeline_start, actor_timeline.movement_position_sequence);
						} else {
							log_blockers_and_dependencies(blocking_actors, ability_dependencies);
						}
					}

					if (has_actor_ability_dependency) {
						break;
					}
				}

				var moved_actors = new List<Actor>();
				foreach (var playback_timeline in playback_timelines) {
					moved_actors.Add(playback_timeline.actor);
				}
				// One movement hint per round names every actor accepted in it and runs from the
				// round start to the merged timeline's last time.
				if (moved_actors.Count > 0 && final_timeline.get_duration() > 1) {
					direction_hints.Add(new Direction_Hint(Direction_Hint.E_Type.ET_Movement, moved_actors, current_timeline_start, final_timeline.get_duration() - 1));
				}

				// Abilities then play one after another in acceptance order, each followed by
				// padding, and each ability hint covers its padding too. After movement ending at
				// 800, a 400-long and a 300-long ability give hints 800..1699 and 1700..2499.
				foreach (var next_priority_timeline in playback_timelines) {
					if (next_priority_timeline.ability_timeline != null) {
						int ability_start_time = final_timeline.get_duration();
						final_timeline.append_timeline(next_priority_timeline.ability_timeline);
						final_position_sequence.add_sequence(ability_start_time, next_priority_timeline.ability_position_sequence);
						final_timeline.append_clip(new Padding_Clip(C_PADDING_DURATION));

						var ability_actor = new List<Actor>();
						ability_actor.Add(next_priority_timeline.actor);
						direction_hints.Add(new Direction_Hint(Direction_Hint.E_Type.ET_Ability, ability_actor, ability_start_time, final_timeline.get_duration() - 1));
					}
				}

				// Accepted actors leave the pool and the blockers are cleared, so the next round
				// re-evaluates every remaining actor from scratch.
				for (var playback_timeline_index = playback_timelines.Count - 1; playback_timeline_index >= 0; playback_timeline_index--) {
					remaining_timelines.Remove(playback_timelines[playback_timeline_index]);
				}
				playback_timelines.Clear();
				blocking_actors.Clear();
			}
		} else {	// EPM_Actor_By_Actor
			// Each actor's movement, then its ability, is added at the current end, so nothing
			// overlaps and each segment gets its own hint. Position sequences and dependencies are
			// not consulted here.
			foreach (var actor_timeline in m_actor_timelines) {
				var current_actor_as_list = new List<Actor>();
				current_actor_as_list.Add(actor_timeline.actor);

				if (actor_timeline.movement_timeline != null) {
					int movement_start_time = final_timeline.get_duration();
					final_timeline.add_timeline(movement_start_time, actor_timeline.movement_timeline);
					direction_hints.Add(new Direction_Hint(Direction_Hint.E_Type.ET_Movement, current_actor_as_list, movement_start_time, final_timeline.get_duration() - 1));
				}

				if (actor_timeline.ability_timeline != null) {
					int ability_start_time = final_timeline.get_duration();
					final_timeline.add_timeline(ability_start_time, actor_timeline.ability_timeline);
					direction_hints.Add(new Direction_Hint(Direction_Hint.E_Type.ET_Ability, current_actor_as_list, ability_start_time, final_timeline.get_duration() - 1));
				}
			}
		}

		// The end-of-turn phases follow all actor segments in the order buffs, environment,
		// platforms, each with an actor-less hint. Buffs and platforms are hinted as
		// ET_Environment; the environment timeline is hinted as ET_End_Turn_Gadgets.
		if (m_end_of_turn_buffs_timeline != null) {
			int buff_start_time = final_timeline.get_duration();
			final_timeline.add_timeline(buff_start_time, m_end_of_turn_buffs_timeline);
			direction_hints.Add(new Direction_Hint(Direction_Hint.E_Type.ET_Environment, new List<Actor>(), buff_start_time, final_timeline.get_duration() - 1));
		}

		if (m_end_of_turn_environment_timeline != null) {
			int environmet_start_time = final_timeline.get_duration();
			final_timeline.append_timeline(m_end_of_turn_environment_timeline);
			direction_hints.Add(new Direction_Hint(Direction_Hint.E_Type.ET_End_Turn_Gadgets, new List<Actor>(), environmet_start_time, final_timeline.get_duration() - 1));
		}

		if (m_end_of_turn_platforms_timeline != null) {
			int platform_start_time = final_timeline.get_duration();
			final_timeline.append_timeline(m_end_of_turn_platforms_timeline);
			direction_hints.Add(new Direction_Hint(Direction_Hint.E_Type.ET_Environment, new List<Actor>(), platform_start_time, final_timeline.get_duration() - 1));
		}

		return final_timeline;
	}

	/// <summary>
	/// Calls to this method are dropped unless DEBUG is defined where they are compiled. It builds
	/// comma-prefixed name lists; actors A then B give ", A, B".
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	private void log_blockers_and_dependencies(List<Actor> blocking_actors, List<Actor> actor_dependencies) {
		String blocking_actors_name_list = string.Empty;
		String actor_dependencies_name_list = string.Empty;
		foreach (var blocking_actor in blocking_actors) {
			blocking_actors_name_list = blocking_actors_name_list + ", " + blocking_actor.get_name();
		}
		foreach (var actor_dependency in actor_dependencies) {
			actor_dependencies_name_list = actor_dependencies_name_list + ", " + actor_dependency.get_name();
		}
	}

	[System.Diagnostics.Conditional("DEBUG")]
	private void prepare_timeline_log_file() {
		Stream stream = null;
		try {
			stream = File.Open(C_LOG_FILE_PATH, FileMode.Create);
		} catch (Exception) {
			return;
		} finally {
			if (stream != null) {
				stream.Close();
			}
		}
	}

	[System.Diagnostics.Conditional("DEBUG")]
	private void log_individual_timelines() {
		Stream stream = null;
		StreamWriter writer = null;
		try {
			stream = File.Open(C_LOG_FILE_PATH, FileMode.Append);
			writer = new StreamWriter(stream);
			writer.Write("INDIVIDUAL TIMELINES\n");
			foreach (var actor_timeline in m_actor_timelines) {
				writer.Write(actor_timeline + "\n");
				writer.Write("MOVEMENT\n");
				writer.Write(actor_timeline.movement_timeline + "\n");
				writer.Write(actor_timeline.movement_position_sequence + "\n");
				writer.Write(actor_timeline.movement_dependencies + "\n");
				writer.Write("ABILITY\n");
				writer.Write(actor_timeline.ability_timeline + "\n");
				writer.Write(actor_timeline.ability_position_sequence + "\n");
				writer.Write(actor_timeline.ability_dependencies + "\n");
			}
			writer.Write("END OF TURN BUFFS TIMELINE");
			writer.Write(m_end_of_turn_buffs_timeline + "\n");
			writer.Write("END OF TURN PLATFORMS TIMELINE");
			writer.Write(m_end_of_turn_platforms_timeline + "\n");
			writer.Write("END OF TURN ENV TIMELINE");
			writer.Write(m_end_of_turn_environment_timeline + "\n");
		} catch (Exception) {
			return;
		} finally {
			if (writer != null) {
				writer.Close();
			}
			if (stream != null) {
				stream.Close();
			}
		}
	}

	[System.Diagnostics.Conditional("DEBUG")]
	private void log_final_timeline(Timeline final_timeline, Actor_Position_Sequence final_position_sequence) {
		Stream stream = null;
		StreamWriter writer = null;
		try {
			stream = File.Open(C_LOG_FILE_PATH, FileMode.Append);
			writer = new StreamWriter(stream);
			writer.Write("FINAL TIMELINE\n");
			writer.Write(final_timeline + "\n");
			writer.Write(final_position_sequence + "\n");
		} catch (Exception) {
			return;
		} finally {
			if (writer != null) {
				writer.Close();
			}
			if (stream != null) {
				stream.Close();
			}
		}
	}

	[System.Diagnostics.Conditional("DEBUG")]
	private void log_direction_hints(List<Direction_Hint> direction_hints) {
		Stream stream = null;
		StreamWriter writer = null;
		try {
			stream = File.Open(C_LOG_FILE_PATH, FileMode.Append);
			writer = new StreamWriter(stream);
			writer.Write("DIRECTION HINTS\n");
			foreach (var direction_hint in direction_hints) {
				writer.Write(direction_hint + "\n");
			}
		} catch (Exception) {
			return;
		} finally {
			if (writer != null) {
				writer.Close();
			}
			if (stream != null) {
				stream.Close();
			}
		}
	}
}
