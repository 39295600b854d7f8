/*
 * Fires a projectile that hops from tile to tile and builds an animation timeline and actor
 * dependencies for the whole chain. get_target_positions picks every hop tile first. It starts at
 * the effect position and steps through live, team-eligible actors that the bounce movement
 * package can reach. get_effect_timeline then appends one projectile flight per tile, each
 * starting where the previous one ended, and nests m_effect_on_bounce at each flight's arrival on
 * an occupied tile. When m_effect_on_bounce is set, the damage, healing, damage type and modifier
 * queries report its values instead of the base ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bouncing_Projectile_Effect : Effect
{
	/// <summary>
	/// Upper bound on hops after the effect position. Zero or less leaves only the effect position,
	/// and the chain can end sooner when no tile qualifies.
	/// </summary>
	[SerializeField] private int m_number_of_bounces;
	/// <summary>
	/// Supplies the travel parameters used to recalculate reachable tiles from each hop; a
	/// candidate tile must be visitable under them.
	/// </summary>
	[SerializeField] private N_combat_path.Movement_Package m_bounce_movement_package;
	[SerializeField] private Effect m_effect_on_bounce;
	/// <summary>
	/// Filter passed to Actor.test_targetable_team, together with the caster, to decide which
	/// actors can serve as hop targets.
	/// </summary>
	[SerializeField] private N_combat_path.E_Targetable_Team m_can_bounce_on_team;

	[SerializeField] private N_combat_path.E_Particle_Type m_projectile_particle;
	[SerializeField] private float m_projectile_speed;
	[SerializeField] private float m_projectile_height_ratio_to_travel_distance;

	public override N_combat_path.E_Damage_Type get_effect_damage_type()
	{
		if( m_effect_on_bounce == null )
		{
			return base.get_effect_damage_type();
		}
		return m_effect_on_bounce.get_effect_damage_type();
	}

	public override List<N_combat_path.Effect_Output_Modifier> get_output_modifiers( Actor source_actor, N_combat_path.Game_Position ability_target_position, N_combat_path.Game_Position effect_position )
	{
		if( m_effect_on_bounce == null )
		{
			return base.get_output_modifiers( source_actor, ability_target_position, effect_position );
		}
		return m_effect_on_bounce.get_output_modifiers( source_actor, ability_target_position, effect_position );
	}

	public override int get_effect_damage( Actor source_actor )
	{
		if( m_effect_on_bounce == null )
		{
			return base.get_effect_damage( source_actor );
		}
		return m_effect_on_bounce.get_effect_damage( source_actor );
	}

	public override int get_effect_healing( Actor source_actor )
	{
		if( m_effect_on_bounce == null )
		{
			return base.get_effect_healing( source_actor );
		}
		return m_effect_on_bounce.get_effect_healing( source_actor );
	}

	public override N_application.Timeline get_effect_timeline( Actor source_actor, N_combat_path.Game_Position ability_target_position, N_combat_path.Game_Position effect_position, ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies )
	{
		N_application.Timeline timeline = new N_application.Timeline();
		// The caster is locked at time zero on its current tile.
		dependencies.add_specific_actor_dependency( 0, source_actor, source_actor.get_position() );

		N_combat_path.Game_Position source = source_actor.get_position();
		List<N_combat_path.Game_Position> target_positions = get_target_positions( source_actor, effect_position );

		foreach( N_combat_path.Game_Position target_position in target_positions )
		{
			// Clips are appended, so each flight starts after the previous one ends; after the
			// first iteration source is the previous hop tile.
			N_combat_path.Move_Projectile_Model_Clip projectile_model_clip = new N_combat_path.Move_Projectile_Model_Clip( m_projectile_particle, source, target_position , m_projectile_speed, m_projectile_height_ratio_to_travel_distance );
			timeline.append_clip( projectile_model_clip );
			// Last frame of the flight just appended, used as the impact moment for the nested
			// effect and its dependencies.
			int move_clip_time = timeline.get_duration() - 1;

			if( m_effect_on_bounce != null )
			{
				Actor target = N_combat_path.Base_Level.GS().get_inhabitant( target_position );
				if( target != null )
				{
					dependencies.add_specific_actor_dependency( move_clip_time, target, target_position );
					N_application.Timeline on_hit_timeline;
					// The nested effect fills its own sequence and dependency list, which are then
					// merged into the outer ones at move_clip_time.
					Actor_Position_Sequence position_sequence2 = new Actor_Position_Sequence();
					Timeline_Dependency_List dependencies2 = new Timeline_Dependency_List();
					on_hit_timeline = m_effect_on_bounce.get_effect_timeline( source_actor, target_position, target_position, ref position_sequence2, ref dependencies2 );
					timeline.add_timeline( move_clip_time, on_hit_timeline );
					position_sequence.add_sequence( move_clip_time, position_sequence2 );
					dependencies.add_dependency_list( move_clip_time, dependencies2 );
				}
				else
				{
					// An empty hop tile still gets a dependency at impact, but only when a bounce
					// effect is set.
					dependencies.add_empty_dependency( move_clip_time, target_position );
				}
			}
			source = target_position;
		}

		return timeline;
	}

	private List<N_combat_path.Game_Position> get_target_positions( Actor source_actor, N_combat_path.Game_Position start_position )
	{
		List<N_combat_path.Game_Position> target_positions = new List<N_combat_path.Game_Position>();
		// Tracks tiles already chosen so that fresh targets are preferred; a repeated tile is
		// accepted only as a fallback.
		HashSet<N_combat_path.Game_Position> used_target_positions = new HashSet<N_combat_path.Game_Position>();
		target_positions.Add( start_position );
		used_target_positions.Add( start_position );

		var actors = Combat_Path.GS().get_actor_list();
		// Iterating backward keeps indices valid while RemoveAt drops dead actors and those
		// failing the team test from the list returned by get_actor_list.
		for( int i = actors.Count - 1; i >= 0; --i )
		{
			if( actors[ i ].is_alive() == false ||
				Actor.test_targetable_team( source_actor, m_can_bounce_on_team, actors[ i ] ) == false )
			{
				actors.RemoveAt( i );
			}
		}
		// Sorting fixes the scan order, so among several eligible tiles the first in
		// compare_by_position order wins.
		actors.Sort( Actor.compare_by_position );

		N_combat_path.Movement_Package.Travel_Params move_params = m_bounce_movement_package.get_params();
		N_combat_path.Game_Position current_position = start_position;
		for( int i = m_number_of_bounces; i > 0; --i )
		{
			N_combat_path.Pathfind_Query query = new N_combat_path.Pathfind_Query( source_actor, move_params );
			// Reachability is recomputed from the current hop each time, so is_visitable below
			// answers relative to that tile.
			N_combat_path.Pathfind.GS().recalculate_paths( current_position, query );

			// Find a target position for the attack.
			N_combat_path.Game_Position target_position = N_combat_path.Game_Position.INVALID;
			N_combat_path.Game_Position used_target_position = N_combat_path.Game_Position.INVALID;
			foreach( Actor potential_target in actors )
			{
				// Attack at his location.
				N_combat_path.Game_Position potential_position = potential_target.get_position();

				if( potential_position == current_position )
				{
					continue; // Can't target where we start.
				}

				if( N_combat_path.Pathfind.GS().is_visitable( potential_position ) == false )
				{
					continue; // Can't target a tile we can't go to.
				}

				if( used_target_positions.Contains( potential_position ) == false )
				{
					target_position = potential_position;
					break; // Target found.
				}

				// Keeps the first visitable, already-used tile in scan order as a fallback, which
				// lets the chain bounce back. Example: with actors only on the start tile A and on
				// B, each reachable from the other, hops go A, B, A, B.
				if( used_target_position == N_combat_path.Game_Position.INVALID )
				{
					used_target_position = potential_position;
				}
			}

			if( target_position != N_combat_path.Game_Position.INVALID )
			{
				target_positions.Add( target_position );
				used_target_positions.Add( target_position );
			}
			else if( used_target_position != N_combat_path.Game_Position.INVALID )
			{
				// The fallback is not re-added to the set because it is already there.
				target_positions.Add( used_target_position );
			}
			else
			{
				// With no reachable tile at all the chain ends early, so the list can be shorter
				// than m_number_of_bounces plus one.
				break; // No target found.
			}
			current_position = target_positions[ target_positions.Count - 1 ];
		}

		return target_positions;
	}
};
