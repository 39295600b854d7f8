/*
 * Teleports the acting actor next to the farthest placed gadget that was created from the
 * configured gadget info. The destination is chosen by get_teleport_target_position, which both
 * the timeline builder and the position prediction use, so they agree on it. The timeline places
 * the actor at time 0 and adds the timelines of entry-triggered gadgets at the landing tile. It
 * finds those gadgets by moving the actor there briefly and then moving it back.
 */
using UnityEngine;
using System.Collections.Generic;

using N_application;
using N_combat_path;

[AddComponentMenu("Game/Effects/Artaxerxes Relocate Effect")]
public class Artaxerxes_Relocate_Effect : Effect
{
    [SerializeField]
    private Gadget_Info m_targeting_gadget;

    public Artaxerxes_Relocate_Effect() : base() { }

    /// <summary>
    /// Requires the actor on its current tile and an empty destination tile at time 0, then places
    /// the actor with a Set_Position_Clip rather than a movement animation.
    /// </summary>
    public override Timeline get_effect_timeline(Actor source_actor, Game_Position ability_target_position, Game_Position effect_position
        , ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies)
    {
        Timeline timeline = new Timeline();

        Game_Position teleport_position = get_teleport_target_position(source_actor);
        dependencies.add_specific_actor_dependency(0, source_actor, source_actor.get_position());
        dependencies.add_empty_dependency(0, teleport_position);
        timeline.add_clip(0, new Set_Position_Clip(source_actor, teleport_position, true));

        Game_Position starting_position = source_actor.get_position();
        position_sequence.add_event(0, source_actor, starting_position, teleport_position);

        source_actor.set_position(teleport_position);
        List<Gadget> gadget_list = Combat_Path.GS().get_gadget_controller().get_gadgets_for_position(teleport_position);
        if (gadget_list != null && gadget_list.Count > 0)
        {
            foreach (Gadget gadget in gadget_list)
            {
                if (gadget.is_triggered_on_entry())
                {
                    timeline.append_timeline(gadget.get_effect_timeline());
                }
            }
        }
        source_actor.set_position(starting_position);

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

    /// <summary>
    /// Only the source actor is predicted to move. Every other actor resolves through the base
    /// implementation.
    /// </summary>
    public override Game_Position get_result_position_for_actor(Actor actor, Actor source_actor, Game_Position target_tile)
    {
        if (actor == source_actor)
        {
            return get_teleport_target_position(actor);
        }
        else
        {
            return base.get_result_position_for_actor(actor, source_actor, target_tile);
        }
    }

    /// <summary>
    /// Measures the straight-line length of the tile delta to every gadget created from the
    /// configured info and keeps the largest. On a tie, the earlier gadget in the list wins,
    /// because the comparison is strict.
    /// </summary>
    private Game_Position get_teleport_target_position(Actor actor)
    {
        List<Gadget> artubak_list = Combat_Path.GS().get_gadget_controller().get_gadgets_for_gadget_info(m_targeting_gadget);

        Game_Position current_position = actor.get_position();
        // Starting at float.MinValue means the first gadget in a non-empty list is always selected
        // at first.
        float greatest_distance = float.MinValue;
        Gadget target_artubak = null;
        foreach (Gadget artubak in artubak_list)
        {
            float distance = Game_Position.Delta(current_position, artubak.get_position()).magnitude;
            if (distance > greatest_distance)
            {
                target_artubak = artubak;
                greatest_distance = distance;
            }
        }

        // If no gadget matches, the actor stays where it is.
        if (target_artubak == null)
        {
            return current_position;
        }

        // The destination is the empty tile closest to the chosen gadget. If none is found
        // (INVALID), the actor stays on its current tile.
        Game_Position position = Base_Level.GS().get_closest_empty_position(target_artubak.get_position());
        if (position == Game_Position.INVALID)
        {
            return current_position;
        }
        return position;
    }
}
