/*
 * Moves the actor on an effect cell in a straight line away from or toward a source cell. It
 * builds the jump animation timeline, the preview modifiers and path segments, and the predicted
 * end cell. Every query picks the source cell with get_source_position and the landing cell with
 * compute_toss_target_position, then makes the same choice. The actor lands plainly, with optional
 * fall damage and gadget triggers, when the landing cell is empty or holds the tossed actor, and,
 * if forced landing is set, the actor actually moved. Otherwise the configured bounce effect takes
 * over from the landing cell. Sub-effect timelines, position sequences and dependencies are
 * shifted by the jump duration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using N_combat_path;
using N_application;
using N_game;


namespace N_combat_path
{
	[AddComponentMenu("Game/Effects/Toss Effect")]
	public class Toss_Effect : Effect
	{
		public enum E_Toss_Direction
		{
			ETD_INVALID = -1,
			ETD_Backward,
			ETD_Forward,
			ETD_COUNT
		};
		public enum E_Toss_Source_Type
		{
			ETST_INVALID = -1,
			ETST_Ability_Source_Position,
			ETST_Ability_Target_Position,
			ETST_COUNT
		};

		// Data
		// ------------------------------
		[SerializeField] private Movement_Package m_toss_package = null;
		/// <summary>
		/// Name of a source-actor resource whose amount picks the toss distance from the table
		/// below. If empty, the movement package's distance is used.
		/// </summary>
		[SerializeField] private string m_resource_to_scale_push_distance = null;
		/// <summary>
		/// Distance per resource amount, indexed by amount minus one, so entry 0 is used at amount
		/// 1.
		/// </summary>
		[SerializeField] private int[] m_explicit_toss_distance_per_resource = null;
		[SerializeField] private E_Toss_Source_Type m_toss_source_type = E_Toss_Source_Type.ETST_Ability_Source_Position;
		[SerializeField] private E_Toss_Direction m_toss_direction = E_Toss_Direction.ETD_Backward;
		[SerializeField] private float m_horizontal_speed = 0.0f;
		/// <summary>
		/// Passed to the jump clip along with the horizontal speed to shape the arc.
		/// </summary>
		[SerializeField] private float m_height_ratio_to_travel_distance = 0.0f;
		[SerializeField] private General_Damage_Effect m_effect_on_fall = null;
		[SerializeField] private Bounce_Effect m_bounce_effect = null;
		[SerializeField] private bool m_check_diona_achievement = false;
		/// <summary>
		/// When set, a toss that leaves the actor on its starting cell skips the plain landing and
		/// goes to the bounce effect.
		/// </summary>
		[SerializeField] private bool m_force_land_in_new_position = false;


		// Queries
		// ------------------------------
		public override Timeline get_effect_timeline(Actor source_actor, Game_Position ability_target_position, Game_Position effect_position, ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies)
		{
			Timeline timeline = new Timeline();

			Game_Position source_position = get_source_position(source_actor, ability_target_position);
			Game_Position toss_target_position = compute_toss_target_position(source_actor, source_position, effect_position);
			Actor effect_actor = Base_Level.GS().get_inhabitant(effect_position);
			Actor target_actor = Base_Level.GS().get_inhabitant(toss_target_position);
			Actor source_position_actor = Base_Level.GS().get_inhabitant(source_position);
			if(source_position_actor != null)
			{
				dependencies.add_specific_actor_dependency(0, source_position_actor, source_position);
			}
			dependencies.add_specific_actor_dependency(0, effect_actor, effect_position);

			Jump_Actor_Model_Clip jump_clip = new Jump_Actor_Model_Clip(
				effect_actor,
				effect_actor.get_position(),
				toss_target_position,
				Jump_Actor_Model_Clip.E_Jump_Type.EJT_Normal,
				m_horizontal_speed,
				m_height_ratio_to_travel_distance
			);
			timeline.add_clip(0, jump_clip);

			// Everything that happens on landing is scheduled at the jump's duration.
			int landing_offset = jump_clip.get_duration();
			// This is the plain-landing test, and get_result_position_for_actor uses the same
			// test, so the predicted cell matches the animated one.
			if(!m_force_land_in_new_position || effect_position != toss_target_position)
			{
				if(target_actor == null || target_actor == effect_actor)
				{
				dependencies.add_empty_or_specific_actor_dependency(0, Base_Level.GS().get_inhabitant(effect_position), toss_target_position);

				// Set position
				timeline.add_clip(landing_offset, new Set_Position_Clip(effect_actor, toss_target_position, true));
				position_sequence.add_event(landing_offset, effect_actor, effect_position, toss_target_position);
				// The actor is placed on the landing cell while the fall damage and gadget
				// timelines are built, then moved back below.
				effect_actor.set_position(toss_target_position);

				// Apply fall damage
				if(m_effect_on_fall != null)
				{
					// Damage comes from the fall effect's base damage together with the source
					// cell and the landing cell. A result of zero or less adds nothing.
					int fall_damage = Base_Level.GS().calculate_fall_damage(m_effect_on_fall.get_effect_damage(source_actor), source_position, toss_target_position);
					if(fall_damage > 0)
					{
						timeline.add_timeline(landing_offset, m_effect_on_fall.get_damage_override_effect_timeline(source_actor, toss_target_position, (uint)fall_damage));
					}
				}

				// landed on gadget
				List<Gadget> gadgets = Combat_Path.GS().get_gadget_controller().get_gadgets_for_position(toss_target_position);
				if(gadgets != null && gadgets.Count > 0)
				{
					foreach(Gadget gadget in gadgets)
					{
						// Only gadgets that trigger on entry add their timelines, all at landing
						// time.
						if(gadget.is_triggered_on_entry())
						{
							timeline.add_timeline(landing_offset, gadget.get_effect_timeline());
						}
					}
				}

				effect_actor.set_position(effect_position); // Second set position to allow the next effect to see it in this position

				return timeline;
				}
			}

			// In the blocked or forced case, the actor on the landing cell becomes a dependency at
			// landing time.
			dependencies.add_specific_actor_dependency(landing_offset, target_actor, toss_target_position);
			position_sequence.add_event(landing_offset, effect_actor, effect_position, toss_target_position);

			// Check for Achievement
			if(m_check_diona_achievement)
			{
				Character_Definition definition = effect_actor.get_character_definition();
				if(definition != null)
				{
					string name = definition.get_name();
					// The achievement clip is added only when the tossed character's lowercased
					// name matches the fixed name and the landing cell holds an enemy NPC.
					if(!string.IsNullOrEmpty(name) && name.ToLower().Equals("brasidas") && target_actor != null && target_actor.get_team() == E_team.enemy_npc)
					{
						timeline.add_clip(landing_offset, new Set_Achievement_Clip(Game_Achievements.E_Combat_Event.ECE_Challenge_Diona));
					}
				}
			}

			E_Direction direction = get_toss_direction(source_position, effect_position);
			Actor_Position_Sequence bounce_position_sequence = new Actor_Position_Sequence();
			Timeline_Dependency_List bounce_dependencies = new Timeline_Dependency_List();
			// The bounce effect fills its own sequence and dependency list. These are then merged
			// here, shifted by the landing time, so they line up with this timeline.
			timeline.add_timeline(landing_offset, m_bounce_effect.get_bounce_timeline(toss_target_position, effect_actor, direction, ref bounce_position_sequence, ref bounce_dependencies));
			position_sequence.add_sequence(landing_offset, bounce_position_sequence);
			dependencies.add_dependency_list(landing_offset, bounce_dependencies);

			return timeline;
		}
		public override bool modifies_actor_position(Actor source_actor, Game_Position effect_position)
		{
			// Returns true even when the toss ends up at zero distance.
			return true;
		}
		public override List<Actor> get_affected_actors(Actor source_actor, Game_Position target_position, Game_Position effect_position)
		{
			List<Actor> affected_actors = new List<Actor>();
			// Only the actor on the effect cell is affected, so an empty cell gives an empty list.
			Actor effect_actor = Base_Level.GS().get_inhabitant(effect_position);
			if(effect_actor != null)
			{
				affected_actors.Add(effect_actor);
			}

			return affected_actors;
		}
		public override Game_Position get_result_position_for_actor(Actor actor, Actor source_actor, Game_Position ability_target_position)
		{
			Game_Position source_position = get_source_position(source_actor, ability_target_position);
			Game_Position toss_target_position = compute_toss_target_position(source_actor, source_position, actor.get_position());
			Actor target_actor = Base_Level.GS().get_inhabitant(toss_target_position);

			if(!m_force_land_in_new_position || actor.get_position() != toss_target_position)
			{
				if(target_actor == null || target_actor == actor)
				{
					return toss_target_position;
				}
			}

			E_Direction direction = get_toss_direction(source_position, actor.get_position());
			System.Collections.Generic.List<Game_Position> bounce_path = m_bounce_effect.compute_bounce_path(actor, toss_target_position, direction);
			// In the blocked or forced case, the result is the last cell of the bounce path.
			return bounce_path[bounce_path.Count - 1];
		}
		public override List<Effect_Output_Modifier> get_output_modifiers(Actor source_actor, Game_Position ability_target_position, Game_Position effect_position)
		{
			List<Effect_Output_Modifier> modifiers = new List<Effect_Output_Modifier>();

			// Get Push results
			Game_Position source_position = get_source_position(source_actor, ability_target_position);
			Game_Position toss_target_position = compute_toss_target_position(source_actor, source_position, effect_position);
			Actor target_actor = Base_Level.GS().get_inhabitant(toss_target_position);
			if(!m_force_land_in_new_position || effect_position != toss_target_position)
			{
				// Only an empty landing cell with a fall effect returns early here. Every other
				// case falls through to the bounce effect's fall damage, including a landing cell
				// holding the tossed actor itself.
				if(target_actor == null && m_effect_on_fall != null)
				{
					int fall_damage = Base_Level.GS().calculate_fall_damage(m_effect_on_fall.get_effect_damage(source_actor), source_position, toss_target_position);
					if(fall_damage > 0)
					{
						modifiers.Add(new Effect_Output_Modifier(E_Modifier_Type.EMT_Fall, E_Matchup_Result.EMR_Positive));
					}
					return modifiers;
				}
			}

			Actor effect_actor = Base_Level.GS().get_inhabitant(effect_position);
			E_Direction direction = get_toss_direction(source_position, effect_position);
			int bounce_damage = m_bounce_effect.get_fall_damage(effect_actor, toss_target_position, direction);
			if(bounce_damage > 0)
			{
				modifiers.Add(new Effect_Output_Modifier(E_Modifier_Type.EMT_Fall, E_Matchup_Result.EMR_Positive));
			}
			return modifiers;
		}

		public override List<Reposition_Path_Segment> get_reposition_path_segments(Actor source_actor, Game_Position ability_target_position, Game_Position effect_position)
		{
			List<Reposition_Path_Segment> segments = new List<Reposition_Path_Segment>();

			// Get Push results
			Game_Position source_position = get_source_position(source_actor, ability_target_position);
			Game_Position toss_target_position = compute_toss_target_position(source_actor, source_position, effect_position);

			// Determine how we'll hit
			// (so we can show positions along the path correctly)
			Actor effect_actor = Base_Level.GS().get_inhabitant(effect_position);
			Actor target_actor = Base_Level.GS().get_inhabitant(toss_target_position);
			E_Direction toss_dir = get_toss_direction(source_position, effect_position);
			// A zero-distance toss produces no segments.
			if(effect_position != toss_target_position)
			{
				// Moving originally
				Reposition_Path_Segment first_segment;
				first_segment = new Reposition_Path_Segment();
				first_segment.type = Reposition_Path_Segment.E_Type.ET_Curve;
				first_segment.source = effect_actor.get_position();
				first_segment.destination = toss_target_position;
				segments.Add(first_segment);

				// Moving additionally
				if((m_force_land_in_new_position && effect_position == toss_target_position) || target_actor != null)
				{
					// Within this branch the actor has moved, so bounce segments follow the curve
					// when the landing cell is occupied.
					segments.AddRange(m_bounce_effect.get_reposition_path_segments(effect_actor, toss_target_position, toss_dir));
				}
			}

			return segments;
		}


		// Implementation
		// ------------------------------
		private Game_Position compute_toss_target_position(Actor source_actor, Game_Position source_position, Game_Position effect_position)
		{
			// Compute the direction to toss and the actor we're trying to toss
			E_Direction direction = get_toss_direction(source_position, effect_position);
			Actor effect_actor = Base_Level.GS().get_inhabitant(effect_position);
			// Unmovable actors, and self-targeted tosses from the actor's own cell, stay in place.
			if(!effect_actor.can_be_moved())
			{
				return effect_position;
			}
			if(source_position == effect_position && m_toss_source_type == E_Toss_Source_Type.ETST_Ability_Target_Position)
			{
				// Target is on top of us, and we target ourselves, so 0 distance toss
				return effect_position;
			}

			// Setup pathfind query
			Movement_Package.Travel_Params toss_params = m_toss_package.get_params();

			// Adjust speed based on resources available
			if(!string.IsNullOrEmpty(m_resource_to_scale_push_distance))
			{
				N_combat_path.Combat_Resource scaling_resource = source_actor.get_combat_resource_package().get_resource(m_resource_to_scale_push_distance);
				if(scaling_resource != null)
				{
					if(m_explicit_toss_distance_per_resource.Length > 0)
					{
						// > 0 to ensure it launches
						int index = ((int)scaling_resource.m_amount) - 1;
						// For example, an amount of 2.7 truncates to 2, giving index 1 and the
						// second entry. Amounts below 1 or beyond the table keep the package's
						// distance.
						if(index >= 0 && index < m_explicit_toss_distance_per_resource.Length)
						{
							// The table value replaces move_speed, which is the step count of the
							// walk below.
							toss_params.move_speed = m_explicit_toss_distance_per_resource[index];
						}
					}
				}
			}

			// Create path query
			N_combat_path.Pathfind_Query query = new N_combat_path.Pathfind_Query(source_actor, toss_params);

			// Recalculate paths
			Pathfind.GS().recalculate_paths(source_position, query);

			// Walk in the direction until we can't anymore
			Game_Position current_position = source_position;
			// The walk reads pathfinding state that was recalculated just above from the source
			// cell with these parameters.
			Game_Position last_visitable_position = Game_Position.INVALID;

			// The height limit is fixed from the starting cell plus max ascent and does not rise
			// as the walk climbs.
			int height = Base_Level.GS().get_height(current_position) + toss_params.max_ascent;
			for(int i = 1; i <= toss_params.move_speed; ++i)
			{
				Game_Position next_position = Base_Level.GS().get_highest_valid_adjacent_position(current_position, direction, height);
				if(Base_Level.GS().is_valid_position(next_position) == false)
				{
					break;
				}

				// Is our next position visitable
				if(Pathfind.GS().is_visitable(next_position))
				{
					// Cells that are not visitable are passed over without stopping the walk. The
					// result is the farthest visitable cell reached before the walk leaves valid
					// ground or runs out of steps.
					last_visitable_position = next_position;
				}

				current_position = next_position;
			}

			// If no visitable cell was found, the toss ends on the source cell.
			return last_visitable_position != Game_Position.INVALID ? last_visitable_position : source_position;
		}
		private Game_Position get_source_position(Actor source_actor, Game_Position ability_target_position)
		{
			if(m_toss_source_type == E_Toss_Source_Type.ETST_Ability_Source_Position)
			{
				return source_actor.get_position();
			}
			else if(m_toss_source_type == E_Toss_Source_Type.ETST_Ability_Target_Position)
			{
				return ability_target_position;
			}
			else
			{
				// Any other source type gives INVALID, and that value then flows into the
				// direction and walk.
				return Game_Position.INVALID;
			}
		}
		private E_Direction get_toss_direction(Game_Position source_position, Game_Position effect_position)
		{
			if(m_toss_direction == E_Toss_Direction.ETD_Backward)
			{
				// Backward asks for the direction from the effect cell to the source cell, and
				// forward asks for the reverse. Any other setting gives INVALID.
				return Base_Level.get_direction_to_position(effect_position, source_position);
			}
			else if(m_toss_direction == E_Toss_Direction.ETD_Forward)
			{
				return Base_Level.get_direction_to_position(source_position, effect_position);
			}
			return E_Direction.INVALID;
		}
	}
}
