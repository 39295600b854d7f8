/*
 * Wraps another effect and only passes calls through when the actor standing at the tested
 * position passes a filter; otherwise it gives back empty lists, INVALID data, false or the base
 * class result. test_filter reads the inhabitant at the position and checks the rules in priority
 * order: the source-only flag first, then a non-empty explicit team list, then the targetable-team
 * rule. Queries that take an effect position are gated by this filter. The modifies flags, damage
 * type, damage, healing and buff categories are forwarded without filtering.
 */
using System.Collections.Generic;
using UnityEngine;
using N_combat_path;

public class Target_Filter_Effect : Effect
{
	// Data
	// ------------------------------
	[SerializeField] private N_combat_path.E_Targetable_Team m_team_to_accept = N_combat_path.E_Targetable_Team.INVALID;
	/// <summary>
	/// A non-empty array overrides m_team_to_accept: an inhabitant passes when its team equals any
	/// entry, and an empty position never passes.
	/// </summary>
	[SerializeField] private E_team[] m_explicit_teams_to_accept = null;
	/// <summary>
	/// When true, every other filter setting is ignored and only the source actor standing at the
	/// tested position passes.
	/// </summary>
	[SerializeField] private bool m_only_accept_source_actor = false;
	/// <summary>
	/// The wrapped effect, which every override dereferences, including the unfiltered ones, so it
	/// must be assigned.
	/// </summary>
	[SerializeField] private Effect m_effect_to_apply = null;

	// Actions
	// ------------------------------
	public override bool process(Actor source_actor, Game_Position ability_target_position, Game_Position effect_position)
	{
		// The base step runs even when the filter rejects, so a rejection only skips the wrapped
		// effect and returns false.
		base.process(source_actor, ability_target_position, effect_position);
		if(test_filter(source_actor, effect_position))
		{
			return m_effect_to_apply.process(source_actor, ability_target_position, effect_position);
		}
		return false;
	}
	/// <summary>
	/// The modifies flags are forwarded unfiltered because they receive no effect position to test.
	/// </summary>
	public override bool modifies_actor_position(Actor source_actor, Game_Position ability_target_position)
	{
		return m_effect_to_apply.modifies_actor_position(source_actor, ability_target_position);
	}
	public override bool modifies_actor_facing(Actor source_actor, Game_Position ability_target_position)
	{
		return m_effect_to_apply.modifies_actor_facing(source_actor, ability_target_position);
	}
	public override bool modifies_actor_list(Actor source_actor, Game_Position ability_target_position)
	{
		return m_effect_to_apply.modifies_actor_list(source_actor, ability_target_position);
	}
	public override bool modifies_gadget_list(Actor source_actor, Game_Position ability_target_position)
	{
		return m_effect_to_apply.modifies_gadget_list(source_actor, ability_target_position);
	}

	// Queries
	// ------------------------------
	public override List<Actor> get_affected_actors(Actor source_actor, Game_Position ability_target_position, Game_Position effect_position)
	{
		if(test_filter(source_actor, effect_position))
		{
			return m_effect_to_apply.get_affected_actors(source_actor, ability_target_position, effect_position);
		}
		return new List<Actor>();
	}
	public override N_combat_path.Combat_Path_Data.Actor_Data get_spawned_actor(Actor source_actor, Game_Position ability_target_position, Game_Position effect_position)
	{
		if(test_filter(source_actor, effect_position))
		{
			return m_effect_to_apply.get_spawned_actor(source_actor, ability_target_position, effect_position);
		}
		return N_combat_path.Combat_Path_Data.Actor_Data.INVALID;
	}
	public override N_combat_path.Combat_Path_Data.Gadget_Data get_spawned_gadget(Actor source_actor, Game_Position ability_target_position, Game_Position effect_position)
	{
		if(test_filter(source_actor, effect_position))
		{
			return m_effect_to_apply.get_spawned_gadget(source_actor, ability_target_position, effect_position);
		}
		return N_combat_path.Combat_Path_Data.Gadget_Data.INVALID;
	}
	public override Game_Position get_result_position_for_actor(Actor actor, Actor source_actor, Game_Position ability_target_position)
	{
		// Tests the queried actor's own current position instead of an effect position; rejected
		// actors get the base class result.
		if(test_filter(source_actor, actor.get_position()))
		{
			return m_effect_to_apply.get_result_position_for_actor(actor, source_actor, ability_target_position);
		}
		return base.get_result_position_for_actor(actor, source_actor, ability_target_position);
	}
	/// <summary>
	/// Like damage, healing and buff categories below, the damage type is forwarded without
	/// filtering.
	/// </summary>
	public override N_combat_path.E_Damage_Type get_effect_damage_type()
	{
		return m_effect_to_apply.get_effect_damage_type();
	}
	public override List<N_combat_path.Effect_Output_Modifier> get_output_modifiers(Actor source_actor, Game_Position ability_target_position, Game_Position effect_position)
	{
		if(test_filter(source_actor, effect_position))
		{
			return m_effect_to_apply.get_output_modifiers(source_actor, ability_target_position, effect_position);
		}
		return new List<Effect_Output_Modifier>();
	}
	public override List<Reposition_Path_Segment> get_reposition_path_segments(Actor source_actor, Game_Position ability_target_position, Game_Position effect_position)
	{
		if(test_filter(source_actor, effect_position))
		{
			return m_effect_to_apply.get_reposition_path_segments(source_actor, ability_target_position, effect_position);
		}
		return new List<Reposition_Path_Segment>();
	}
	public override List<N_combat_path.Buff.E_Buff_Category> get_effect_buff_categories()
	{
		// Copying into a fresh list means the caller never holds the list object that the wrapped
		// effect returned.
		List<N_combat_path.Buff.E_Buff_Category> categories = new List<N_combat_path.Buff.E_Buff_Category>();
		categories.AddRange(m_effect_to_apply.get_effect_buff_categories());
		return categories;
	}
	public override int get_effect_damage(Actor source_actor)
	{
		return m_effect_to_apply.get_effect_damage(source_actor);
	}
	public override int get_effect_healing(Actor source_actor)
	{
		return m_effect_to_apply.get_effect_healing(source_actor);
	}
	public override N_application.Timeline get_effect_timeline(Actor source_actor, Game_Position ability_target_position, Game_Position effect_position, ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies)
	{
		if(test_filter(source_actor, effect_position))
		{
			return m_effect_to_apply.get_effect_timeline(source_actor, ability_target_position, effect_position, ref position_sequence, ref dependencies);
		}
		else
		{
			// A rejected position yields the base class timeline rather than an empty one.
			return base.get_effect_timeline(source_actor, ability_target_position, effect_position, ref position_sequence, ref dependencies);
		}
	}

	// Implementation
	// ------------------------------
	private bool test_filter(Actor source_actor, Game_Position effect_position)
	{
		// Null when nobody stands at the position; each mode below handles that case in its own
		// way.
		Actor effect_actor = Base_Level.GS().get_inhabitant(effect_position);

		// Checked first, so it takes priority over both team rules.
		if(m_only_accept_source_actor)
		{
			return source_actor == effect_actor;
		}

		// For example, if the explicit list holds two teams and the inhabitant is on the second,
		// the loop matches at i = 1 and returns true. An empty array counts as no list, so the
		// targetable-team rule is used instead.
		bool use_team_list = m_explicit_teams_to_accept != null && m_explicit_teams_to_accept.Length > 0;

		bool valid_targetable_team = false;
		if(use_team_list == false)
		{
			valid_targetable_team = Actor.test_targetable_team(source_actor, m_team_to_accept, effect_actor);
		} 
		else
		{
			if(effect_actor == null)
			{
				valid_targetable_team = false;
			} 
			else
			{
				valid_targetable_team = false;
				for(int i = 0; i<m_explicit_teams_to_accept.Length; ++i)
				{
					if(effect_actor.get_team() == m_explicit_teams_to_accept[i])
					{
						valid_targetable_team = true;
						break;
					}
				}
			}
		}

		return valid_targetable_team;
	}

}
