/*
 * Base component for an effect: every query returns a neutral answer, so a subclass overrides only
 * what it changes. The modifies_ checks answer false, and list queries return a new empty list on
 * each call. Spawn queries return the INVALID markers, damage and healing are 0, and result
 * position and facing are the actor's current ones. process does nothing and returns false. The
 * default timeline holds a single Process_Game_Logic_Clip for this effect at time zero and leaves
 * the shared position sequence and dependency list untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using N_combat_path;

//-----------------------------------------------------------------------------
// Effect
//-----------------------------------------------------------------------------
public class Effect : MonoBehaviour
{
	//-----------------------------------------------------------------------------
	// process
	//-----------------------------------------------------------------------------
	public virtual bool process( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position )
	{
		// Default does no game logic; overrides such as Checkpoint_Effect do their work here and
		// still return false.
		return false;
	}

	//-----------------------------------------------------------------------------
	// modifies_actor_position
	//-----------------------------------------------------------------------------
	public virtual bool modifies_actor_position( Actor source_actor, Game_Position effect_position )
	{
		// Combo_Effect reads this to pick which child answers get_affected_actors and
		// get_result_position_for_actor, so returning true here hands those queries to this
		// effect.
		return false;
	}

	//-----------------------------------------------------------------------------
	// modifies_actor_facing
	//-----------------------------------------------------------------------------
	public virtual bool modifies_actor_facing( Actor source_actor, Game_Position effect_position )
	{
		// Combo_Effect reads this to pick which child answers get_result_facing_for_actor.
		return false;
	}

	//-----------------------------------------------------------------------------
	// modifies_actor_list
	//-----------------------------------------------------------------------------
	public virtual bool modifies_actor_list( Actor source_actor, Game_Position effect_position )
	{
		// Paired with get_spawned_actor: Combo_Effect only asks for a spawned actor from a child
		// that returns true here.
		return false;
	}

	//-----------------------------------------------------------------------------
	// modifies_gadget_list
	//-----------------------------------------------------------------------------
	public virtual bool modifies_gadget_list( Actor source_actor, Game_Position effect_position )
	{
		// Paired with get_spawned_gadget in the same way as the actor-list check above.
		return false;
	}

	//-----------------------------------------------------------------------------
	// get_affected_actors
	//-----------------------------------------------------------------------------
	public virtual List<Actor> get_affected_actors( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position )
	{
		// A fresh list on each call, so a caller such as Combo_Effect can append the result to its
		// own list without touching any other effect's list.
		return new List<Actor>();
	}

	//-----------------------------------------------------------------------------
	// get_spawned_actor
	//-----------------------------------------------------------------------------
	public virtual Combat_Path_Data.Actor_Data get_spawned_actor( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position )
	{
		// INVALID marks that no actor is spawned.
		return Combat_Path_Data.Actor_Data.INVALID;
	}

	//-----------------------------------------------------------------------------
	// get_spawned_gadget
	//-----------------------------------------------------------------------------
	public virtual Combat_Path_Data.Gadget_Data get_spawned_gadget( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position )
	{
		return Combat_Path_Data.Gadget_Data.INVALID;
	}

	//-----------------------------------------------------------------------------
	// get_result_position_for_actor
	//-----------------------------------------------------------------------------
	public virtual Game_Position get_result_position_for_actor( Actor actor, Actor source_actor, Game_Position ability_target_position )
	{
		// Neutral result: the actor stays where it is. The actor must be non-null, since its own
		// position is read.
		return actor.get_position();
	}

	//-----------------------------------------------------------------------------
	// get_result_facing_for_actor
	//-----------------------------------------------------------------------------
	public virtual E_Direction get_result_facing_for_actor( Actor actor, Actor source_actor, Game_Position source_position, Game_Position ability_target_position )
	{
		return actor.get_facing();
	}

	//-----------------------------------------------------------------------------
	// get_effect_damage_type
	//-----------------------------------------------------------------------------
	public virtual E_Damage_Type get_effect_damage_type()
	{
		// None is the value Combo_Effect skips when looking for the first real damage type.
		return E_Damage_Type.None;
	}

	//-----------------------------------------------------------------------------
	// get_output_modifiers
	//-----------------------------------------------------------------------------
	public virtual List<Effect_Output_Modifier> get_output_modifiers( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position )
	{
		return new List<Effect_Output_Modifier>();
	}

	//-----------------------------------------------------------------------------
	// get_reposition_path_segments
	//-----------------------------------------------------------------------------
	public virtual List<Reposition_Path_Segment> get_reposition_path_segments( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position )
	{
		// An empty list is read by Combo_Effect as no repositioning.
		return new List<Reposition_Path_Segment>();
	}

	//-----------------------------------------------------------------------------
	// get_effect_buff_categories
	//-----------------------------------------------------------------------------
	public virtual List<N_combat_path.Buff.E_Buff_Category> get_effect_buff_categories()
	{
		return new List<N_combat_path.Buff.E_Buff_Category>();
	}

	//-----------------------------------------------------------------------------
	// get_effect_damage
	//-----------------------------------------------------------------------------
	public virtual int get_effect_damage( Actor source_actor )
	{
		// 0 leaves a combo's summed damage unchanged.
		return 0;
	}

	//-----------------------------------------------------------------------------
	// get_effect_healing
	//-----------------------------------------------------------------------------
	public virtual int get_effect_healing( Actor source_actor )
	{
		return 0;
	}

	//-----------------------------------------------------------------------------
	// get_effect_timeline
	//-----------------------------------------------------------------------------
	public virtual N_application.Timeline get_effect_timeline( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position, 
		ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies )
	{
		N_application.Timeline timeline = new N_application.Timeline();
		// The position sequence and dependencies are not written, so a subclass that moves or
		// waits on actors has to add its own entries.
		timeline.add_clip( 0, new Process_Game_Logic_Clip( this, source_actor, ability_target_position, effect_position ) );
		return timeline;
	}
};
