/*
 * Groups several child effects into one effect and answers each query from the children in
 * m_effects_to_apply, in list order. Additive queries gather from every child: damage, healing,
 * output modifiers and buff categories. Yes-or-no queries return true as soon as one child says
 * so. Single-valued queries take the first child that claims them, either by a matching modifies_
 * check or by a non-empty result, and fall back to the base Effect default when none does. These
 * are damage type, reposition segments, spawned actor or gadget, and result position and facing.
 * The timeline runs a logic clip for the combo itself and starts every child timeline alongside it
 * at time zero, threading the shared position sequence and dependency list through each child in
 * order.
 */
using UnityEngine;
using System.Collections.Generic;
using N_combat_path;
using N_extensions;

//-----------------------------------------------------------------------------
//
//-----------------------------------------------------------------------------
[AddComponentMenu( "Game/Effects/Combo Effect" )]
public class Combo_Effect : Effect
{
	//-----------------------------------------------------------------------------
	// get_effect_damage_type
	//-----------------------------------------------------------------------------
	public override E_Damage_Type get_effect_damage_type()
	{
		// List order decides precedence. If the children report None, then a damage type, then
		// another type, the second child's type wins and the third is never consulted.
		foreach( Effect effect in m_effects_to_apply )
		{
			E_Damage_Type type = effect.get_effect_damage_type();
			if( type != E_Damage_Type.None )
			{
				return type;
			}
		}
		// Reached when the list is empty or every child reports None.
		return E_Damage_Type.None;
	}

	//-----------------------------------------------------------------------------
	// get_output_modifiers
	//-----------------------------------------------------------------------------
	public override List<Effect_Output_Modifier> get_output_modifiers( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position )
	{
		List<Effect_Output_Modifier> modifiers = new List<Effect_Output_Modifier>();
		foreach( Effect effect in m_effects_to_apply )
		{
			// Child lists are concatenated as returned, so two children giving one modifier each
			// yield two entries; repeats are not merged.
			modifiers.AddRange( effect.get_output_modifiers( source_actor, ability_target_position, effect_position ) );
		}
		return modifiers;
	}

	//-----------------------------------------------------------------------------
	// get_reposition_path_segments
	//-----------------------------------------------------------------------------
	public override List<Reposition_Path_Segment> get_reposition_path_segments( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position )
	{
		foreach( Effect effect in m_effects_to_apply )
		{
			List<Reposition_Path_Segment> segments = effect.get_reposition_path_segments( source_actor, ability_target_position, effect_position );
			// An empty list means a child does not reposition anything. The first child with at
			// least one segment supplies the whole answer, and segments from later children are
			// dropped.
			if( segments.Count > 0 )
			{
				return segments;
			}
		}
		return new List<Reposition_Path_Segment>();
	}

	//-----------------------------------------------------------------------------
	// get_effect_buff_categories
	//-----------------------------------------------------------------------------
	public override List<N_combat_path.Buff.E_Buff_Category> get_effect_buff_categories()
	{
		List<N_combat_path.Buff.E_Buff_Category> buff_categories = new List<N_combat_path.Buff.E_Buff_Category>();

		foreach( Effect effect in m_effects_to_apply )
		{
			// Each child's categories are folded into the same list through the
			// MergeWithoutDuplicates extension.
			buff_categories.MergeWithoutDuplicates( effect.get_effect_buff_categories() );
		}

		return buff_categories;
	}

	//-----------------------------------------------------------------------------
	// get_effect_damage
	//-----------------------------------------------------------------------------
	public override int get_effect_damage( Actor source_actor )
	{
		int damage = 0;
		foreach( Effect effect in m_effects_to_apply )
		{
			// Plain sum over all children: children dealing 5 and 3 make the combo report 8, and
			// with no children the result stays 0.
			damage += effect.get_effect_damage( source_actor );
		}
		return damage;
	}

	//-----------------------------------------------------------------------------
	// get_effect_healing
	//-----------------------------------------------------------------------------
	public override int get_effect_healing( Actor source_actor )
	{
		int healing = 0;
		foreach( Effect effect in m_effects_to_apply )
		{
			// Summed the same way as damage, so a combo that both hurts and heals reports nonzero
			// values from both queries.
			healing += effect.get_effect_healing( source_actor );
		}
		return healing;
	}

	//-----------------------------------------------------------------------------
	// modifies_actor_position
	//-----------------------------------------------------------------------------
	public override bool modifies_actor_position( Actor source_actor, Game_Position effect_position )
	{
		// Any-of check: one position-moving child is enough, and later children are not asked once
		// one answers true. The facing, actor-list and gadget-list checks below follow the same
		// pattern.
		foreach( Effect effect in m_effects_to_apply )
		{
			if( effect.modifies_actor_position( source_actor, effect_position ) )
			{
				return true;
			}
		}
		return false;
	}

	//-----------------------------------------------------------------------------
	// modifies_actor_facing
	//-----------------------------------------------------------------------------
	public override bool modifies_actor_facing( Actor source_actor, Game_Position effect_position )
	{
		foreach( Effect effect in m_effects_to_apply )
		{
			if( effect.modifies_actor_facing( source_actor, effect_position ) )
			{
				return true;
			}
		}
		return false;
	}

	//-----------------------------------------------------------------------------
	// modifies_actor_list
	//-----------------------------------------------------------------------------
	public override bool modifies_actor_list( Actor source_actor, Game_Position effect_position )
	{
		foreach( Effect effect in m_effects_to_apply )
		{
			if( effect.modifies_actor_list( source_actor, effect_position ) )
			{
				return true;
			}
		}
		return false;
	}

	//-----------------------------------------------------------------------------
	// modifies_gadget_list
	//-----------------------------------------------------------------------------
	public override bool modifies_gadget_list( Actor source_actor, Game_Position effect_position )
	{
		foreach( Effect effect in m_effects_to_apply )
		{
			if( effect.modifies_gadget_list( source_actor, effect_position ) )
			{
				return true;
			}
		}
		return false;
	}

	//-----------------------------------------------------------------------------
	// get_affected_actors
	//-----------------------------------------------------------------------------
	public override List<Actor> get_affected_actors( Actor source_actor, Game_Position target_position, Game_Position effect_position )
	{
		List<Actor> affected_actors = new List<Actor>();
		foreach( Effect effect in m_effects_to_apply )
		{
			// Only children that move actors contribute, and the check is made against
			// target_position rather than effect_position. Lists from several such children are
			// concatenated, so an actor named by two children appears twice.
			if( effect.modifies_actor_position( source_actor, target_position ) )
			{
				List<Actor> new_affected_actors = effect.get_affected_actors( source_actor, target_position, effect_position );
				affected_actors.AddRange( new_affected_actors );
			}
		}

		if( affected_actors.Count > 0 )
		{
			return affected_actors;
		}

		// With no contributing child this is the base Effect answer, an empty list.
		return base.get_affected_actors( source_actor, target_position, effect_position );
	}

	//-----------------------------------------------------------------------------
	// get_spawned_actor
	//-----------------------------------------------------------------------------
	public override N_combat_path.Combat_Path_Data.Actor_Data get_spawned_actor( Actor source_actor, Game_Position target_position, Game_Position effect_position )
	{
		foreach( Effect effect in m_effects_to_apply )
		{
			// The first child that changes the actor list supplies the spawned actor; later
			// spawning children are not consulted.
			if( effect.modifies_actor_list( source_actor, target_position ) )
			{
				return effect.get_spawned_actor( source_actor, target_position, effect_position );
			}
		}

		// Base default, Actor_Data.INVALID, when no child spawns an actor.
		return base.get_spawned_actor( source_actor, target_position, effect_position );
	}

	//-----------------------------------------------------------------------------
	// get_spawned_gadget
	//-----------------------------------------------------------------------------
	public override N_combat_path.Combat_Path_Data.Gadget_Data get_spawned_gadget( Actor source_actor, Game_Position target_position, Game_Position effect_position )
	{
		foreach( Effect effect in m_effects_to_apply )
		{
			if( effect.modifies_gadget_list( source_actor, target_position ) )
			{
				return effect.get_spawned_gadget( source_actor, target_position, effect_position );
			}
		}

		// Base default, Gadget_Data.INVALID, when no child spawns a gadget.
		return base.get_spawned_gadget( source_actor, target_position, effect_position );
	}

	//-----------------------------------------------------------------------------
	// get_result_position_for_actor
	//-----------------------------------------------------------------------------
	public override Game_Position get_result_position_for_actor( Actor actor, Actor source_actor, Game_Position target_position )
	{
		foreach( Effect effect in m_effects_to_apply )
		{
			// The first position-moving child answers for any actor passed in. A later moving
			// child is ignored, even if it is the one that would move this actor.
			if( effect.modifies_actor_position( source_actor, target_position ) )
			{
				return effect.get_result_position_for_actor( actor, source_actor, target_position );
			}
		}

		// Without such a child the actor keeps its current position.
		return base.get_result_position_for_actor( actor, source_actor, target_position );
	}

	//-----------------------------------------------------------------------------
	// get_result_facing_for_actor
	//-----------------------------------------------------------------------------
	public override E_Direction get_result_facing_for_actor( Actor actor, Actor source_actor, Game_Position source_position, Game_Position target_position )
	{
		foreach( Effect effect in m_effects_to_apply )
		{
			// Same first-match rule as positions, keyed on modifies_actor_facing; source_position
			// is passed through unchanged.
			if( effect.modifies_actor_facing( source_actor, target_position ) )
			{
				return effect.get_result_facing_for_actor( actor, source_actor, source_position, target_position );
			}
		}

		return base.get_result_facing_for_actor( actor, source_actor, source_position, target_position );
	}

	//-----------------------------------------------------------------------------
	// get_effect_timeline
	//-----------------------------------------------------------------------------
	public override N_application.Timeline get_effect_timeline( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position, ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies )
	{
		N_application.Timeline timeline = new N_application.Timeline();
		// The combo's own logic clip sits at time zero. Combo_Effect does not override process, so
		// this clip refers to an effect whose process is the inherited one returning false.
		timeline.add_clip( 0, new Process_Game_Logic_Clip( this, source_actor, ability_target_position, effect_position ) );

		foreach( Effect effect in m_effects_to_apply )
		{
			// Both ref arguments are shared, so each child appends to the same position sequence
			// and dependency list that earlier children have already filled. Reordering
			// m_effects_to_apply changes that order.
			N_application.Timeline effect_timeline = effect.get_effect_timeline( source_actor, ability_target_position, effect_position, ref position_sequence, ref dependencies );
			if( effect_timeline.is_empty() == false )
			{
				// Every non-empty child timeline is placed at offset zero, so children run in
				// parallel rather than one after another. A child that starts later must carry
				// that delay inside its own timeline.
				timeline.add_timeline( 0, effect_timeline );
			}
		}

		return timeline;
	}

	//+---------------------+
	//| Public Declarations |
	//+---------------------+
	public List<Effect> m_effects_to_apply;
};
