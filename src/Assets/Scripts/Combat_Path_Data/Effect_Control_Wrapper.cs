/*
 * Bundles one ability's configuration and answers questions about what it would do before it runs,
 * then builds its playback timeline. It holds a required main effect applied per affected tile, an
 * optional self effect applied at the caster's tile, an optional self buff played last, and, for
 * single_target_plus_area_targets, nested wrappers of the same class that are queried and played
 * recursively. Most queries ask the main effect first, then the self effect, then each secondary
 * package in array order, and stop at the first answer that signals a change. Tile lists come from
 * get_potential_effect_tiles, which get_affected_tiles narrows. For line abilities, computing
 * tiles recalculates the shared pathfinding state that is_target_valid later reads.
 */
using N_extensions;
using System.Collections.Generic;
using UnityEngine;

namespace N_combat_path
{

	/// <summary>
	/// Scene component whose serialized fields make up an ability. The enum fields choose branches
	/// and the arrays feed per-tile and per-package loops.
	/// </summary>
	[System.Serializable]
	public class Effect_Control_Wrapper : MonoBehaviour
	{
		/// <summary>
		/// Applied once per affected tile. Nearly every query and get_effect_timeline dereference
		/// it with no null check, so it must be assigned.
		/// </summary>
		[SerializeField]
		private Effect m_effect_to_trigger;

		/// <summary>
		/// Read only by get_effect_timeline, which plays it at the caster's position after the main
		/// and self effects already on the timeline. The queries never consult it.
		/// </summary>
		[SerializeField]
		private Apply_Buff_To_Self_Effect m_self_buff_effect_to_trigger;

		/// <summary>
		/// May be null. When set, it is evaluated with the caster's own position as its tile and is
		/// consulted after the main effect in the queries.
		/// </summary>
		[SerializeField]
		private Effect m_self_effect_to_trigger;

		/// <summary>
		/// Supplies the travel parameters for get_targeting_params, which line abilities pass into
		/// the pathfinding query.
		/// </summary>
		[SerializeField]
		private Movement_Package m_targeting_package;

		/// <summary>
		/// Only area_target abilities read it, to expand the target tile into the tiles the ability
		/// could hit.
		/// </summary>
		[SerializeField]
		private Target_Pattern m_target_pattern;

		/// <summary>
		/// Stored and returned by its getter; nothing else in this class branches on it.
		/// </summary>
		[SerializeField]
		private E_Target_Selection_Type m_target_selection_type;

		/// <summary>
		/// Chooses the branch in target validation, tile gathering, filtering, and whether the
		/// secondary packages are visited at all.
		/// </summary>
		[SerializeField]
		private E_Ability_Type m_ability_type;

		/// <summary>
		/// Filter used by is_target_valid for single-target and line types, and by
		/// get_affected_tiles for area and line types.
		/// </summary>
		[SerializeField]
		private E_Targetable_Team m_targetable_team;

		/// <summary>
		/// Deducted from the caster's resource package by pay_costs.
		/// </summary>
		[SerializeField]
		private Combat_Resource[] m_costs;

		/// <summary>
		/// EAT_none skips both the preparation clip and the animation clip. The remaining value
		/// also chooses which animation event the clip waits on.
		/// </summary>
		[SerializeField]
		private Actor_Model.E_Animation_Type m_ability_animation_type;

		/// <summary>
		/// EPT_INVALID disables this particle. Otherwise it spawns at the caster's position, at the
		/// effect start time plus the offset below.
		/// </summary>
		[SerializeField]
		private E_Particle_Type m_source_particle_type = E_Particle_Type.EPT_INVALID;

		[SerializeField]
		private int m_source_particle_start_time_offset;

		/// <summary>
		/// EPT_INVALID disables this particle. Otherwise it spawns on the target tile, at the
		/// effect start time plus the offset below.
		/// </summary>
		[SerializeField]
		private E_Particle_Type m_target_particle_type = E_Particle_Type.EPT_INVALID;

		[SerializeField]
		private int m_target_particle_start_time_offset;

		/// <summary>
		/// Spawned on every potential effect tile, including tiles that get_affected_tiles would
		/// filter out.
		/// </summary>
		[SerializeField]
		private E_Particle_Type m_effect_particle_type = E_Particle_Type.EPT_INVALID;

		[SerializeField]
		private int m_effect_particle_start_time_offset;

		/// <summary>
		/// Extra delay added for each successive potential tile. The same per-index delay shifts
		/// each tile's main effect timeline, so particles and effects stay in step.
		/// </summary>
		[SerializeField]
		private int m_effect_particle_sequential_start_time_offset;

		/// <summary>
		/// Only ECTT_Focus_Target_Space produces a clip; NONE and any other value add nothing.
		/// </summary>
		[SerializeField]
		private E_Camera_Tracking_Type m_camera_tracking_type;

		[SerializeField]
		private int m_camera_tracking_delay_after_effect;

		[SerializeField]
		private int m_camera_tracking_duration;

		/// <summary>
		/// Nested wrappers, each with its own effects, patterns and timing. They are read only when
		/// m_ability_type is single_target_plus_area_targets.
		/// </summary>
		[SerializeField]
		private Effect_Control_Wrapper[] m_secondary_area_effect_packages;

		/// <summary>
		/// Parallel to m_secondary_area_effect_packages and matched by index. A package with no
		/// entry, or with EST_After_Main_Effect, keeps the original target and starts after
		/// everything already on the timeline.
		/// </summary>
		[SerializeField]
		private E_Sequence_Type[] m_secondary_area_effect_package_sequence_types;

		// Data conversion routines.

		public Movement_Package.Travel_Params get_targeting_params()
		{
			// Throws if no targeting package is assigned, since get_params is called on the field
			// directly.
			return m_targeting_package.get_params();
		}

		public Target_Pattern get_target_pattern()
		{
			return m_target_pattern;
		}

		public E_Target_Selection_Type get_target_selection_type()
		{
			return m_target_selection_type;
		}

		public E_Ability_Type get_ability_type()
		{
			return m_ability_type;
		}

		public Combat_Resource[] get_costs()
		{
			return m_costs;
		}

		// Target test interface.

		public bool is_target_valid( Actor source_actor, Game_Position target_position )
		{
			// Validates from wherever the actor currently stands.
			return is_target_valid( source_actor, source_actor.get_position(), target_position );
		}

		/// <summary>
		/// source_position is accepted but not used below; team checks use source_actor and the
		/// walkability check uses the pathfinding singleton's current state.
		/// </summary>
		public bool is_target_valid( Actor source_actor, Game_Position source_position, Game_Position target_position )
		{
			// These types land on one chosen tile, so the tile must be reachable and its occupant
			// (possibly null when empty) must pass the team filter.
			if ( m_ability_type == E_Ability_Type.single_target ||
				m_ability_type == E_Ability_Type.single_target_plus_area_targets ||
				m_ability_type == E_Ability_Type.line )
			{
				if ( Pathfind.GS().is_visitable( target_position ) )
				{
					// The inhabitant is looked up even for empty tiles. test_targetable_team
					// decides whether a null occupant is acceptable.
					Actor experiment_actor = Base_Level.GS().get_inhabitant( target_position );
					return Actor.test_targetable_team( source_actor, m_targetable_team, experiment_actor );
				}
				else
				{
					// Can't ever teleport or be targeted onto a non-walkable tile.
					return false;
				}
			}
			else if ( m_ability_type == E_Ability_Type.area_target )
			{
				// Area targets only need a reachable centre tile. The team filter is applied per
				// tile later in get_affected_tiles.
				return Pathfind.GS().is_visitable( target_position );
			}

			// Any other ability type, including single_target_plus_area_targets, accepts every
			// tile here.
			return true;
		}

		public bool modifies_actor_position( Actor source_actor, Game_Position target_position )
		{
			// Short-circuit chain: main effect, then self effect, then each secondary package. For
			// example, if the main effect returns false and the second secondary package returns
			// true, the third package is never asked.
			bool modifies_position = m_effect_to_trigger.modifies_actor_position( source_actor, target_position );

			if ( !modifies_position &&
				m_self_effect_to_trigger != null )
			{
				modifies_position = m_self_effect_to_trigger.modifies_actor_position( source_actor, target_position );
			}

			if ( !modifies_position &&
				m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					// Secondary packages may be aimed at the caster rather than the chosen tile,
					// depending on their sequence type.
					Game_Position target_package_position = get_secondary_package_target_position( buff_package, source_actor.get_position(), target_position );
					modifies_position = buff_package.modifies_actor_position( source_actor, target_package_position );
					if ( modifies_position )
						break;
				}
			}

			return modifies_position;
		}

		public bool modifies_actor_facing( Actor source_actor, Game_Position target_position )
		{
			// True whenever the target differs from the caster's tile, because the timeline always
			// turns the caster to face a different tile before anything else.
			bool modifies_facing = ( source_actor.get_position() != target_position ) ||
				m_effect_to_trigger.modifies_actor_facing( source_actor, target_position );

			if ( !modifies_facing &&
				m_self_effect_to_trigger != null )
			{
				modifies_facing = m_self_effect_to_trigger.modifies_actor_facing( source_actor, target_position );
			}

			if ( !modifies_facing &&
				m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					Game_Position target_package_position = get_secondary_package_target_position( buff_package, source_actor.get_position(), target_position );
					modifies_facing = buff_package.modifies_actor_facing( source_actor, target_package_position );
					if ( modifies_facing )
						break;
				}
			}

			return modifies_facing;
		}

		public bool modifies_actor_list( Actor source_actor, Game_Position target_position )
		{
			// The local keeps the name modifies_position but tracks whether the actor list
			// changes, using the same main, self, then secondary order.
			bool modifies_position = m_effect_to_trigger.modifies_actor_list( source_actor, target_position );

			if ( !modifies_position &&
				m_self_effect_to_trigger != null )
			{
				modifies_position = m_self_effect_to_trigger.modifies_actor_list( source_actor, target_position );
			}

			if ( !modifies_position &&
				m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					Game_Position target_package_position = get_secondary_package_target_position( buff_package, source_actor.get_position(), target_position );
					modifies_position = buff_package.modifies_actor_list( source_actor, target_package_position );
					if ( modifies_position )
						break;
				}
			}

			return modifies_position;
		}

		public bool modifies_gadget_list( Actor source_actor, Game_Position target_position )
		{
			bool modifies_position = m_effect_to_trigger.modifies_gadget_list( source_actor, target_position );

			if ( !modifies_position &&
				m_self_effect_to_trigger != null )
			{
				modifies_position = m_self_effect_to_trigger.modifies_gadget_list( source_actor, target_position );
			}

			if ( !modifies_position &&
				m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					Game_Position target_package_position = get_secondary_package_target_position( buff_package, source_actor.get_position(), target_position );
					modifies_position = buff_package.modifies_gadget_list( source_actor, target_package_position );
					if ( modifies_position )
						break;
				}
			}

			return modifies_position;
		}
		
		/// <summary>
		/// The caster is appended if absent, because modifies_actor_facing reports a turn for it
		/// whenever the target is a different tile.
		/// </summary>
		public List<Actor> get_facing_affected_actors( Actor source_actor, Game_Position target_position )
		{
			List<Actor> affected_actors = get_affected_actors_IMPL( source_actor, target_position );
			if ( !affected_actors.Contains( source_actor ) )
			{
				affected_actors.Add( source_actor );
			}

			return affected_actors;
		}

		/// <summary>
		/// Unlike the facing variant, the caster appears only if one of the effects reports it.
		/// </summary>
		public List<Actor> get_position_affected_actors( Actor source_actor, Game_Position target_position )
		{
			return get_affected_actors_IMPL( source_actor, target_position );
		}

		/// <summary>
		/// Self-effect actors and per-tile actors are appended as they come, so one actor can
		/// appear more than once. Only the secondary packages' results go through
		/// MergeWithoutDuplicates.
		/// </summary>
		private List<Actor> get_affected_actors_IMPL( Actor source_actor, Game_Position target_position )
		{
			List<Actor> affected_actors = new List<Actor>();
			if ( m_self_effect_to_trigger != null )
			{
				// The self effect is evaluated with the caster's position as the tile.
				affected_actors.AddRange( m_self_effect_to_trigger.get_affected_actors( source_actor, target_position, source_actor.get_position() ) );
			}

			List<Game_Position> affected_tiles = get_affected_tiles( source_actor, target_position );
			foreach ( Game_Position tile in affected_tiles )
			{
				List<Actor> affected_actors_on_tile = m_effect_to_trigger.get_affected_actors( source_actor, target_position, tile );
				// A tile's effect may return null, which is skipped rather than added.
				if ( affected_actors_on_tile != null )
				{
					affected_actors.AddRange( affected_actors_on_tile );
				}
			}

			if ( m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					Game_Position target_package_position = get_secondary_package_target_position( buff_package, source_actor.get_position(), target_position );
					// Calls the child's private implementation directly, so the child does not add
					// the caster the way get_facing_affected_actors does.
					affected_actors.MergeWithoutDuplicates( buff_package.get_affected_actors_IMPL( source_actor, target_package_position ) );
				}
			}

			return affected_actors;
		}

		public List<Combat_Path_Data.Actor_Data> get_spawned_actors( Actor source_actor, Game_Position target_position )
		{
			List<Combat_Path_Data.Actor_Data> spawned_actors = new List<Combat_Path_Data.Actor_Data>();
			if ( m_self_effect_to_trigger != null )
			{
				Combat_Path_Data.Actor_Data self_spawned_actor = m_self_effect_to_trigger.get_spawned_actor( source_actor, target_position, source_actor.get_position() );
				// Effects report "nothing spawned" with the INVALID sentinel, which is compared
				// through the type's Comparer and dropped.
				if ( !Combat_Path_Data.Actor_Data.Comparer.IsEqual( self_spawned_actor, Combat_Path_Data.Actor_Data.INVALID ) )
				{
					spawned_actors.Add( self_spawned_actor );
				}
			}

			List<Game_Position> affected_tiles = get_affected_tiles( source_actor, target_position );
			foreach ( Game_Position tile in affected_tiles )
			{
				Combat_Path_Data.Actor_Data spawned_actor_on_tile = m_effect_to_trigger.get_spawned_actor( source_actor, target_position, tile );
				if ( !Combat_Path_Data.Actor_Data.Comparer.IsEqual( spawned_actor_on_tile, Combat_Path_Data.Actor_Data.INVALID ) )
				{
					spawned_actors.Add( spawned_actor_on_tile );
				}
			}

			if ( m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					Game_Position target_package_position = get_secondary_package_target_position( buff_package, source_actor.get_position(), target_position );
					// The child's spawns are appended without deduplication.
					spawned_actors.AddRange( buff_package.get_spawned_actors( source_actor, target_package_position ) );
				}
			}

			return spawned_actors;
		}

		public List<Combat_Path_Data.Gadget_Data> get_spawned_gadgets( Actor source_actor, Game_Position target_position )
		{
			List<Combat_Path_Data.Gadget_Data> spawned_gadgets = new List<Combat_Path_Data.Gadget_Data>();
			if ( m_self_effect_to_trigger != null )
			{
				Combat_Path_Data.Gadget_Data self_spawned_gadget = m_self_effect_to_trigger.get_spawned_gadget( source_actor, target_position, source_actor.get_position() );
				if ( !Combat_Path_Data.Gadget_Data.Comparer.IsEqual( self_spawned_gadget, Combat_Path_Data.Gadget_Data.INVALID ) )
				{
					spawned_gadgets.Add( self_spawned_gadget );
				}
			}

			List<Game_Position> affected_tiles = get_affected_tiles( source_actor, target_position );
			foreach ( Game_Position tile in affected_tiles )
			{
				Combat_Path_Data.Gadget_Data spawned_gadget_on_tile = m_effect_to_trigger.get_spawned_gadget( source_actor, target_position, tile );
				if ( !Combat_Path_Data.Gadget_Data.Comparer.IsEqual( spawned_gadget_on_tile, Combat_Path_Data.Gadget_Data.INVALID ) )
				{
					spawned_gadgets.Add( spawned_gadget_on_tile );
				}
			}

			if ( m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					Game_Position target_package_position = get_secondary_package_target_position( buff_package, source_actor.get_position(), target_position );
					spawned_gadgets.AddRange( buff_package.get_spawned_gadgets( source_actor, target_package_position ) );
				}
			}

			return spawned_gadgets;
		}

		public Game_Position get_result_position_for_actor( Actor actor, Actor source_actor, Game_Position target_position )
		{
			// For any actor the main effect decides first. If the result equals the actor's
			// current tile, the actor is treated as unmoved and later sources get a chance.
			Game_Position result_position = m_effect_to_trigger.get_result_position_for_actor( actor, source_actor, target_position );

			// The self effect only ever moves the caster, so it is skipped for other actors.
			if ( m_self_effect_to_trigger != null && actor == source_actor && result_position == actor.get_position() )
			{
				result_position = m_self_effect_to_trigger.get_result_position_for_actor( actor, source_actor, target_position );
			}

			if ( m_ability_type == E_Ability_Type.single_target_plus_area_targets && result_position == actor.get_position() )
			{
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					Game_Position target_package_position = get_secondary_package_target_position( buff_package, source_actor.get_position(), target_position );
					// Each package overwrites the result, and the loop stops at the first one that
					// moves the actor. If none do, the result still equals the current tile.
					result_position = buff_package.get_result_position_for_actor( actor, source_actor, target_package_position );
					if ( result_position != actor.get_position() )
						break;
				}
			}

			return result_position;
		}

		public E_Direction get_result_facing_for_actor( Actor query_actor, Actor source_actor, Game_Position source_position, Game_Position target_position )
		{
			// Priority order: main effect, self effect (caster only), secondary packages, turning
			// toward the target, then the current facing. INVALID means no source has answered
			// yet.
			E_Direction result_facing = E_Direction.INVALID;

			if ( m_effect_to_trigger.modifies_actor_facing( source_actor, target_position ) )
			{
				result_facing = m_effect_to_trigger.get_result_facing_for_actor( query_actor, source_actor, source_position, target_position );
			}
			else if ( m_self_effect_to_trigger != null && query_actor == source_actor &&
					  m_self_effect_to_trigger.modifies_actor_facing( source_actor, target_position ) )
			{
				result_facing = m_self_effect_to_trigger.get_result_facing_for_actor( query_actor, source_actor, source_position, target_position );
			}
			else if ( m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					Game_Position target_package_position = get_secondary_package_target_position( buff_package, source_actor.get_position(), target_position );
					result_facing = buff_package.get_result_facing_for_actor( query_actor, source_actor, source_position, target_package_position );
					if ( result_facing != E_Direction.INVALID )
						break;
				}
			}
			else if ( query_actor == source_actor && source_position != target_position )
			{
				// The caster turns toward the target tile when it does not target itself.
				result_facing = Base_Level.get_direction_to_position( source_position, target_position );
			}
			else
			{
				// Other actors, and a caster targeting its own tile, keep their current facing.
				result_facing = query_actor.get_facing();
			}

			return result_facing;
		}

		public E_Damage_Type get_ability_damage_type()
		{
			// Returns the first damage type that is not None, checking main, then self, then the
			// secondary packages recursively.
			E_Damage_Type result_damage_type = m_effect_to_trigger.get_effect_damage_type();
			if ( result_damage_type == E_Damage_Type.None && m_self_effect_to_trigger != null )
			{
				result_damage_type = m_self_effect_to_trigger.get_effect_damage_type();
			}

			if ( result_damage_type == E_Damage_Type.None && m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					result_damage_type = buff_package.get_ability_damage_type();
					if ( result_damage_type != E_Damage_Type.None )
						break;
				}
			}

			return result_damage_type;
		}

		public List<Effect_Output_Modifier> get_ability_output_modifiers( Actor source_actor, Game_Position target_position )
		{
			// Only the main effect's per-tile modifiers and the secondary packages contribute; the
			// self effect is not consulted here.
			List<Effect_Output_Modifier> result_output_modifiers = new List<Effect_Output_Modifier>();

			List<Game_Position> affected_tiles = get_affected_tiles( source_actor, target_position );
			foreach ( Game_Position tile in affected_tiles )
			{
				List<Effect_Output_Modifier> output_modifiers_on_tile = m_effect_to_trigger.get_output_modifiers( source_actor, target_position, tile );
				if ( output_modifiers_on_tile != null )
				{
					result_output_modifiers.MergeWithoutDuplicates( output_modifiers_on_tile );
				}
			}

			if ( m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					Game_Position target_package_position = get_secondary_package_target_position( buff_package, source_actor.get_position(), target_position );
					result_output_modifiers.MergeWithoutDuplicates( buff_package.get_ability_output_modifiers( source_actor, target_package_position ) );
				}
			}

			return result_output_modifiers;
		}

		public List<List<Reposition_Path_Segment>> get_reposition_path_segments( Actor source_actor, Game_Position target_position )
		{
			// Produces one inner path list per source: the self effect, each affected tile in
			// order, then every inner list from each secondary package.
			List<List<Reposition_Path_Segment>> result_paths = new List<List<Reposition_Path_Segment>>();

			if ( m_self_effect_to_trigger != null )
			{
				result_paths.Add( m_self_effect_to_trigger.get_reposition_path_segments( source_actor, target_position, source_actor.get_position() ) );
			}

			List<Game_Position> affected_tiles = get_affected_tiles( source_actor, target_position );
			foreach ( Game_Position tile in affected_tiles )
			{
				List<Reposition_Path_Segment> reposition_path = m_effect_to_trigger.get_reposition_path_segments( source_actor, target_position, tile );
				result_paths.Add( reposition_path );
			}

			if ( m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					Game_Position target_package_position = get_secondary_package_target_position( buff_package, source_actor.get_position(), target_position );
					result_paths.AddRange( buff_package.get_reposition_path_segments( source_actor, target_package_position ) );
				}
			}

			return result_paths;
		}

		public List<Buff.E_Buff_Category> get_ability_buff_categories()
		{
			// Only the main effect and the secondary packages are consulted. The list the effect
			// returns is the one extended and returned.
			List<Buff.E_Buff_Category> buff_categories = m_effect_to_trigger.get_effect_buff_categories();

			if ( m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					buff_categories.MergeWithoutDuplicates( buff_package.get_ability_buff_categories() );
				}
			}

			return buff_categories;
		}

		public int get_ability_damage( Actor source_actor )
		{
			// A main damage of 0 lets secondary packages supply a value, and the first positive
			// one wins. For example, packages returning 0 then 12 give 12.
			int result_damage = m_effect_to_trigger.get_effect_damage( source_actor );

			if ( result_damage == 0 && m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					result_damage = buff_package.get_ability_damage( source_actor );
					if ( result_damage > 0 )
						break;
				}
			}

			return result_damage;
		}

		public int get_ability_healing( Actor source_actor )
		{
			// Follows the same rule as get_ability_damage: the first positive healing among the
			// secondaries replaces a main value of 0.
			int result_healing = m_effect_to_trigger.get_effect_healing( source_actor );

			if ( result_healing == 0 && m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					result_healing = buff_package.get_ability_healing( source_actor );
					if ( result_healing > 0 )
						break;
				}
			}

			return result_healing;
		}

		// Effect control interface.

		public N_application.Timeline get_effect_timeline( Actor source_actor, Game_Position target_tile, ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies )
		{
			// Timeline layout: optional turn, optional animation, then all effects offset from the
			// end of those. position_sequence and dependencies collect each sub-effect's data
			// shifted to the same start times.
			N_application.Timeline result_timeline = null;

			// A turn clip at time 0 is needed only when the target is another tile.
			if ( source_actor.get_position() != target_tile )
			{
				// Must turn before animation.
				result_timeline = new N_application.Timeline();
				E_Direction facing_direction = Base_Level.get_direction_to_position( source_actor.get_position(), target_tile );
				Set_Facing_Clip face_targeting_direction = new Set_Facing_Clip( source_actor, facing_direction );
				result_timeline.add_clip( 0, face_targeting_direction );
			}

			// Play animation for ability.
			if ( m_ability_animation_type != Actor_Model.E_Animation_Type.EAT_none )
			{
				if ( result_timeline == null )
				{
					result_timeline = new N_application.Timeline();
				}

				// Melee and cast animations wait on EAE_process and ranged attacks on EAE_release;
				// any other animation type keeps EAE_none.
				Actor_Model.E_Animation_Event event_type = Actor_Model.E_Animation_Event.EAE_none;

				if ( m_ability_animation_type == Actor_Model.E_Animation_Type.EAT_melee_attack )
				{
					event_type = Actor_Model.E_Animation_Event.EAE_process;
				}
				else if ( m_ability_animation_type == Actor_Model.E_Animation_Type.EAT_range_attack )
				{
					event_type = Actor_Model.E_Animation_Event.EAE_release;
				}
				else if ( Actor_Model.is_cast_animation_type( m_ability_animation_type ) )
				{
					event_type = Actor_Model.E_Animation_Event.EAE_process;
				}

				// Collects the occupants of the filtered tiles, excluding the caster, for the
				// preparation clip below.
				List<Game_Position> animation_affected_tiles = get_affected_tiles( source_actor, target_tile );
				List<Actor> affected_actors = new List<Actor>();
				foreach ( Game_Position tile in animation_affected_tiles )
				{
					Actor target = Base_Level.GS().get_inhabitant( tile );
					if ( target != null && target != source_actor )
					{
						affected_actors.Add( target );
					}
				}

				// Have the living actors from the start of the list prepare to be flashed so the timeline can play successfully.
				Prepare_Effects_Playback_Clip prepare_target_flash_for_all = new Prepare_Effects_Playback_Clip( source_actor, affected_actors );
				// Appended after the turn clip, so preparation and animation play in sequence
				// after turning.
				result_timeline.append_clip( prepare_target_flash_for_all );
				Animate_Actor_Model_Clip actor_animate_test = new Animate_Actor_Model_Clip( source_actor, target_tile, m_ability_animation_type, false, event_type );
				result_timeline.append_clip( actor_animate_test );
			}

			// Start playing effects any time after the ability animation.
			if ( result_timeline == null )
			{
				result_timeline = new N_application.Timeline();
			}
			// All effect timing is relative to this point. For example, if the turn and animation
			// take 30 units and the source particle offset is 5, that particle spawns at 35.
			int relative_start_time = result_timeline.get_duration();

			if ( m_self_effect_to_trigger != null )
			{
				Actor_Position_Sequence self_effect_position_sequence = new Actor_Position_Sequence();
				Timeline_Dependency_List self_effect_dependencies = new Timeline_Dependency_List();
				// Fresh sequence and dependency containers are filled by the self effect and then
				// merged into the caller's at the shared offset.
				N_application.Timeline self_effect_timeline = m_self_effect_to_trigger.get_effect_timeline( source_actor, target_tile, source_actor.get_position(), ref self_effect_position_sequence, ref self_effect_dependencies );
				result_timeline.add_timeline( relative_start_time, self_effect_timeline );
				position_sequence.add_sequence( relative_start_time, self_effect_position_sequence );
				dependencies.add_dependency_list( relative_start_time, self_effect_dependencies );
			}

			if ( m_source_particle_type != E_Particle_Type.EPT_INVALID )
			{
				// Can play source particles on ability start, based off of user starting position.
				int source_particle_start_time = relative_start_time + m_source_particle_start_time_offset;
				result_timeline.add_clip( source_particle_start_time, new Spawn_Particle_Clip( m_source_particle_type, source_actor.get_position() ) );
			}

			if ( m_target_particle_type != E_Particle_Type.EPT_INVALID )
			{
				// Can play target particles on ability start, based off of the target position. 
				int target_particle_start_time = relative_start_time + m_target_particle_start_time_offset;
				result_timeline.add_clip( target_particle_start_time, new Spawn_Particle_Clip( m_target_particle_type, target_tile ) );
			}

			// Determine whether any effects are to play.
			List<Game_Position> potential_affected_tiles = get_potential_effect_tiles( source_actor, source_actor.get_position(), target_tile );

			if ( m_effect_particle_type != E_Particle_Type.EPT_INVALID )
			{
				int effect_particle_start_time = relative_start_time + m_effect_particle_start_time_offset;

				int current_particle_start_time_offset = 0;
				foreach ( var target_pos in potential_affected_tiles )
				{
					// Can play effect particles on any effect tile of the ability.
					result_timeline.add_clip( effect_particle_start_time + current_particle_start_time_offset, new Spawn_Particle_Clip( m_effect_particle_type, target_pos ) );
					// For example, with an effect particle offset of 4, a sequential offset of 10,
					// a start time of 30 and three tiles, particles spawn at 34, 44 and 54.
					current_particle_start_time_offset += m_effect_particle_sequential_start_time_offset;
				}
			}

			if ( m_camera_tracking_type != E_Camera_Tracking_Type.NONE )
			{
				// The camera delay counts from the effect start time, not from the end of the
				// effects.
				int camera_track_start_time = relative_start_time + m_camera_tracking_delay_after_effect;

				if ( m_camera_tracking_type == E_Camera_Tracking_Type.ECTT_Focus_Target_Space )
				{
					Camera_Tracking_Clip new_camera_track = new Camera_Tracking_Clip( target_tile, m_camera_tracking_duration );
					new_camera_track.set_camera_priority( Combat_Camera.E_Camera_Priority.ECP_Effect_Target_Highlighting );
					result_timeline.add_clip( camera_track_start_time, new_camera_track );
				}
			}

			// Filtered tiles; each one receives its own main-effect timeline.
			List<Game_Position> affected_tiles = get_affected_tiles( source_actor, target_tile );

			if ( affected_tiles.Count > 0 )
			{
				foreach ( var tile in affected_tiles )
				{
					int effect_start_time_offset = 0;
					// The tile's index in the potential list sets its delay. For example, index 2
					// with a sequential offset of 10 starts 20 after the effect start time. This
					// delay does not include m_effect_particle_start_time_offset.
					if ( m_effect_particle_sequential_start_time_offset != 0 )
					{
						for ( int i = 0; i < potential_affected_tiles.Count; i++ )
						{
							if ( potential_affected_tiles[i] == tile )
							{
								effect_start_time_offset = i * m_effect_particle_sequential_start_time_offset;
								break;
							}
						}
					}

					Actor_Position_Sequence effect_position_sequence = new Actor_Position_Sequence();
					Timeline_Dependency_List effect_dependencies = new Timeline_Dependency_List();
					// target_tile stays the ability's aim point and tile is the cell being
					// affected, so effects can tell the two apart.
					N_application.Timeline effect_timeline = m_effect_to_trigger.get_effect_timeline( source_actor, target_tile, tile, ref effect_position_sequence, ref effect_dependencies );
					result_timeline.add_timeline( relative_start_time + effect_start_time_offset, effect_timeline );
					position_sequence.add_sequence( relative_start_time + effect_start_time_offset, effect_position_sequence );
					dependencies.add_dependency_list( relative_start_time + effect_start_time_offset, effect_dependencies );
				}
			}

			// Play another timeline on the source bound after all other effects for this ability complete.
			if ( m_self_buff_effect_to_trigger != null )
			{
				if ( result_timeline == null )
				{
					result_timeline = new N_application.Timeline();
				}

				// The self buff starts when everything added so far has finished; the secondary
				// packages added below are not waited for.
				int self_effect_start_time = result_timeline.get_duration();
				Actor_Position_Sequence self_buff_position_sequence = new Actor_Position_Sequence();
				Timeline_Dependency_List self_buff_dependencies = new Timeline_Dependency_List();
				N_application.Timeline self_additive_effect_timeline = m_self_buff_effect_to_trigger.get_effect_timeline( source_actor, target_tile, source_actor.get_position(), ref self_buff_position_sequence, ref self_buff_dependencies );
				result_timeline.add_timeline( self_effect_start_time, self_additive_effect_timeline );
				position_sequence.add_sequence( self_effect_start_time, self_buff_position_sequence );
				dependencies.add_dependency_list( self_effect_start_time, self_buff_dependencies );
			}

			// If this ability is multi-tiered, play each of the packages. It is important that these be kept separate because different effects have to be applied to each.

			if ( m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				if ( result_timeline == null )
				{
					result_timeline = new N_application.Timeline();
				}

				// Captured once, before any secondary package is added, so
				// EST_Start_Of_Secondary_Package_Effects packages all share this start time.
				int timeline_duration = result_timeline.get_duration();
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					// Re-read on each iteration, so default-sequenced packages chain. For example,
					// if the timeline ends at 50 and package A lasts 20, the next default package
					// starts at 70.
					int buff_package_duration = result_timeline.get_duration();
					int buff_package_start_time = get_secondary_package_timeline_start_time( buff_package, relative_start_time, timeline_duration, buff_package_duration );

					Actor_Position_Sequence buff_package_position_sequence = new Actor_Position_Sequence();
					Timeline_Dependency_List buff_package_dependencies = new Timeline_Dependency_List();
					Game_Position target_package_position = get_secondary_package_target_position( buff_package, source_actor.get_position(), target_tile );
					// The child builds its whole timeline, including its own turn and animation if
					// configured, against its possibly redirected target.
					N_application.Timeline buff_package_timeline = buff_package.get_effect_timeline( source_actor, target_package_position, ref buff_package_position_sequence, ref buff_package_dependencies );
					// Packages that produce nothing add no timeline, positions or dependencies.
					if ( !buff_package_timeline.is_empty() )
					{
						result_timeline.add_timeline( buff_package_start_time, buff_package_timeline );
						position_sequence.add_sequence( buff_package_start_time, buff_package_position_sequence );
						dependencies.add_dependency_list( buff_package_start_time, buff_package_dependencies );
					}
				}
			}

			return result_timeline;
		}

		public void pay_costs( Actor source_actor )
		{
			// Costs are taken from the caster's resource package in one call.
			source_actor.get_combat_resource_package().pay_resources( m_costs );
		}

		// Metadata retrieval interface.

		public List<Game_Position> get_potential_effect_tiles( Actor source_actor, Game_Position source_position, Game_Position target_tile )
		{
			List<Game_Position> potential_affected_tiles = new List<Game_Position>();

			// A single target covers exactly the chosen tile.
			if ( m_ability_type == E_Ability_Type.single_target )
			{
				potential_affected_tiles.Add( target_tile );
			}
			else if ( m_ability_type == E_Ability_Type.area_target )
			{
				// The direction from source to target orients the area pattern.
				E_Direction facing_direction = Base_Level.get_direction_to_position( source_position, target_tile );

				// Handle cases where the user passes in their current tile as the target tile.
				if ( source_position == target_tile )
				{
					// Targeting one's own tile gives no direction, so the actor's current facing
					// is used instead.
					facing_direction = source_actor.get_facing();
				}

				potential_affected_tiles.AddRange( m_target_pattern.get_potential_effect_tiles_for_area_target( source_position, target_tile, facing_direction ) );
			}
			else if ( m_ability_type == E_Ability_Type.line )
			{
				// Cast a ray from the source to the target position to get the columns along the line.
				Game_Position current_relative_pos = target_tile;
				// Collects the discrete column positions along the ray from source to target, in
				// ray order.
				List<XZ_Position> column_ordered_test_positions = Base_Level.GS().get_discrete_ray_positions( source_position, current_relative_pos );

				Pathfind_Query visitable_query = new Pathfind_Query( source_actor, get_targeting_params() );
				// Recomputes reachability from the source with this ability's travel parameters.
				// This overwrites the shared pathfinding state that the is_visitable calls here
				// and in is_target_valid read.
				Pathfind.GS().recalculate_paths( source_position, visitable_query );

				foreach ( var pos in column_ordered_test_positions )
				{
					// Build a list of everything in the column that is targetable.
					foreach ( var possible_pos in Base_Level.GS().get_valid_positions_in_column( pos ) )
					{
						// Every valid height in each column is considered. The caster's own tile
						// is skipped, and a cell is kept only if it is both reachable and marked
						// targetable.
						if ( possible_pos != source_position && Pathfind.GS().is_visitable( possible_pos ) &&
							Base_Level.GS().get_is_targetable( possible_pos ) )
						{
							potential_affected_tiles.Add( possible_pos );
						}
					}
				}
			}
			else if ( m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				// The chosen tile comes first, followed by the secondary packages' tiles aimed as
				// their sequence types dictate.
				potential_affected_tiles.Add( target_tile );
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					Game_Position target_package_position = get_secondary_package_target_position( buff_package, source_position, target_tile );
					potential_affected_tiles.MergeWithoutDuplicates( buff_package.get_potential_effect_tiles( source_actor, source_position, target_package_position ) );
				}
			}

			return potential_affected_tiles;
		}

		public List<Actor> get_all_affected_actors( Actor source_actor, Game_Position target_position )
		{
			List<Actor> affected_actors = new List<Actor>();

			// Counts every occupant of a filtered tile, whether or not the effect reports
			// affecting it.
			List<Game_Position> affected_tiles = get_affected_tiles( source_actor, target_position );
			foreach ( Game_Position tile in affected_tiles )
			{
				Actor occupant_actor = Base_Level.GS().get_inhabitant( tile );
				if ( occupant_actor != null )
				{
					affected_actors.Add( occupant_actor );
				}
			}

			// A self effect always involves the caster, so it is added once if absent.
			if ( m_self_effect_to_trigger != null && !affected_actors.Contains( source_actor ) )
			{
				affected_actors.Add( source_actor );
			}

			if ( m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				foreach ( var buff_package in m_secondary_area_effect_packages )
				{
					Game_Position target_package_position = get_secondary_package_target_position( buff_package, source_actor.get_position(), target_position );
					affected_actors.MergeWithoutDuplicates( buff_package.get_all_affected_actors( source_actor, target_package_position ) );
				}
			}

			return affected_actors;
		}

		private List<Game_Position> get_affected_tiles( Actor source_actor, Game_Position target_tile )
		{
			// Starts from the potential tiles and narrows them according to the ability type.
			List<Game_Position> affected_tiles = get_potential_effect_tiles( source_actor, source_actor.get_position(), target_tile );

			if ( m_ability_type == E_Ability_Type.single_target )
			{
				// Default option; no potential effect tiles will be filtered out here.
			}
			else if ( m_ability_type == E_Ability_Type.area_target || m_ability_type == E_Ability_Type.line )
			{
				List<Game_Position> allowed_effect_tiles = new List<Game_Position>();
				for ( int i = 0; i < affected_tiles.Count; i++ )
				{
					Game_Position test_tile = affected_tiles[i];
					Actor occupant = Base_Level.GS().get_inhabitant( test_tile );
					// Each tile is kept or dropped based on its occupant, or null if empty,
					// against the team filter.
					if ( Actor.test_targetable_team( source_actor, m_targetable_team, occupant ) )
					{
						allowed_effect_tiles.Add( test_tile );
					}
				}
				affected_tiles = allowed_effect_tiles;
			}
			else if ( m_ability_type == E_Ability_Type.single_target_plus_area_targets )
			{
				// For this type the main effect applies only to the chosen tile; the secondary
				// packages cover the surrounding area.
				affected_tiles.Clear();
				affected_tiles.Add( target_tile );
			}

			return affected_tiles;
		}

		/// <summary>
		/// Resolves a package's start time by finding it by reference in the packages array and
		/// reading the matching sequence type. Unmatched packages and EST_After_Main_Effect fall
		/// back to the sequential time. For example, with an effect start of 30, a secondary start
		/// of 80 and a current duration of 95, Start_Of_Timeline gives 30, Start_Of_Secondary gives
		/// 80 and the default gives 95.
		/// </summary>
		private int get_secondary_package_timeline_start_time( Effect_Control_Wrapper secondary_package, int effect_start_time, int secondary_packages_start_time, int sequential_secondary_packages_start_time )
		{
			int result_start_time = sequential_secondary_packages_start_time;
			if ( m_secondary_area_effect_package_sequence_types != null && m_secondary_area_effect_package_sequence_types.Length > 0 )
			{
				// The loop stops at the shorter of the two arrays, so packages beyond the end of
				// the sequence types use the default.
				for ( int i = 0; i < m_secondary_area_effect_packages.Length && i < m_secondary_area_effect_package_sequence_types.Length; i++ )
				{
					if ( m_secondary_area_effect_packages[i] == secondary_package )
					{
						if ( m_secondary_area_effect_package_sequence_types[i] == E_Sequence_Type.EST_Start_Of_Timeline )
						{
							result_start_time = effect_start_time;
							break;
						}
						else if ( m_secondary_area_effect_package_sequence_types[i] == E_Sequence_Type.EST_Start_Of_Secondary_Package_Effects )
						{
							result_start_time = secondary_packages_start_time;
							break;
						}
					}
				}
			}

			return result_start_time;
		}

		/// <summary>
		/// Only packages sequenced at EST_Start_Of_Timeline are re-aimed at the source position;
		/// every other package keeps the original target.
		/// </summary>
		private Game_Position get_secondary_package_target_position( Effect_Control_Wrapper secondary_package, Game_Position source_position, Game_Position original_target_position )
		{
			Game_Position result_position = original_target_position;
			if ( m_secondary_area_effect_package_sequence_types != null && m_secondary_area_effect_package_sequence_types.Length > 0 )
			{
				for ( int i = 0; i < m_secondary_area_effect_packages.Length && i < m_secondary_area_effect_package_sequence_types.Length; i++ )
				{
					if ( m_secondary_area_effect_packages[i] == secondary_package &&
						 m_secondary_area_effect_package_sequence_types[i] == E_Sequence_Type.EST_Start_Of_Timeline )
					{
						result_position = source_position;
						break;
					}
				}
			}

			return result_position;
		}

		/// <summary>
		/// Sequence types for the secondary packages. EST_After_Main_Effect, the default, starts a
		/// package after whatever is on the timeline. EST_Start_Of_Timeline starts it at the effect
		/// start time and aims it at the caster. EST_Start_Of_Secondary_Package_Effects starts it
		/// when the first secondary package would.
		/// </summary>
		private enum E_Sequence_Type
		{
			EST_INVALID = -1,
			EST_After_Main_Effect = 0,
			EST_Start_Of_Timeline = 1,
			EST_Start_Of_Secondary_Package_Effects = 2,
			EST_COUNT = 3
		}
	}
}
