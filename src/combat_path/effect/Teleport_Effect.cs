/*
 * Moves the source actor to the effect position. process applies the move and commits it right
 * away. get_effect_timeline builds a preview instead: it records dependencies and the position
 * event, and briefly places the actor at the destination so that gadgets there which trigger on
 * entry can append their timelines. Afterwards it restores the original position.
 */
using System.Collections.Generic;
using UnityEngine;
using N_combat_path;

[AddComponentMenu("Game/Effects/Teleport Effect")]
public class Teleport_Effect : Effect
{
	// Actions
	// ------------------------------
	public override bool process(Actor source_actor, Game_Position ability_target_tile, Game_Position effect_tile)
	{
		base.process(source_actor, ability_target_tile, effect_tile);
		source_actor.set_position(effect_tile);
		source_actor.commit_position_change(true);
		return false;
	}

	// Queries
	// ------------------------------
	public override N_application.Timeline get_effect_timeline(Actor source_actor, Game_Position ability_target_position, Game_Position effect_position, ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies)
	{
		N_application.Timeline timeline = new N_application.Timeline();

		// At time 0 this needs the source actor at its current position and the destination empty.
		dependencies.add_specific_actor_dependency(0, source_actor, source_actor.get_position());
		dependencies.add_empty_dependency(0, effect_position);
		timeline.add_clip(0, new Process_Game_Logic_Clip(this, source_actor, ability_target_position, effect_position));

		Game_Position old_position = source_actor.get_position();
		position_sequence.add_event(0, source_actor, old_position, effect_position);
		// A temporary move, so the gadget timelines below are built with the actor already at the
		// destination.
		source_actor.set_position(effect_position);

		List<Gadget> gadgets = Combat_Path.GS().get_gadget_controller().get_gadgets_for_position(effect_position);
		if(gadgets != null && gadgets.Count > 0)
		{
			foreach(Gadget gadget in gadgets)
			{
				if(gadget.is_triggered_on_entry())
				{
					timeline.append_timeline(gadget.get_effect_timeline());
				}
			}
		}

		// Puts the actor back, because building a timeline must leave the actor's state as it was.
		source_actor.set_position(old_position);

		return timeline;
	}
	public override bool modifies_actor_position(Actor source_actor, Game_Position effect_tile)
	{
		return true;
	}
	public override bool modifies_actor_facing(Actor source_actor, Game_Position effect_tile)
	{
		return true;
	}
	public override List<Actor> get_affected_actors(Actor source_actor, Game_Position target_tile, Game_Position effect_tile)
	{
		List<Actor> affected_actors = new List<Actor>(1);
		affected_actors.Add(source_actor);
		return affected_actors;
	}
	public override Game_Position get_result_position_for_actor(Actor actor, Actor source_actor, Game_Position target_tile)
	{
		// Only the source actor ends up on the target tile; all other actors fall back to the base
		// result.
		if(actor == source_actor)
		{
			return target_tile;
		}
		else
		{
			return base.get_result_position_for_actor(actor, source_actor, target_tile);
		}
	}

}
