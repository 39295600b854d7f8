/*
 * Moves the source actor to the effect tile with an arcing jump clip. At landing it adds a
 * game-logic clip that carries this effect, and process is what sets and commits the new position.
 * The timeline also records a position event. It gathers entry-triggered gadget timelines while
 * the actor sits on the landing tile for a moment. Unlike Fly_Effect, it lands on effect_tile
 * rather than the ability target tile, and it does not report a facing change.
 */
using UnityEngine;
using System.Collections.Generic;
using N_application;
using N_combat_path;

public class Jump_Effect : Effect
{
    //- Serialized
    [SerializeField] private float m_horizontal_speed;
    [SerializeField] private float m_height_ratio_to_travel_distance;

    //- Properties

    //- Implementation
    public override bool process(Actor source_actor,
    Game_Position ability_target_tile,
    Game_Position effect_tile)
    {
        base.process(source_actor, ability_target_tile, effect_tile);
        // The position is committed here, unlike the temporary moves in get_effect_timeline, which
        // are always undone.
        source_actor.set_position(effect_tile);
        source_actor.commit_position_change(true);
        return false;
    }

    public override Timeline get_effect_timeline(Actor source_actor,
                                                 Game_Position ability_target_tile,
                                                 Game_Position effect_tile,
                                                 ref Actor_Position_Sequence position_sequence,
                                                 ref Timeline_Dependency_List dependencies)
    {
        Timeline t = new Timeline();

        N_combat_path.Game_Position source_actor_position = source_actor.get_position();
        dependencies.add_specific_actor_dependency(0, source_actor, source_actor_position);

        // The horizontal speed and height ratio shape the arc. The clip's duration fixes the
        // landing time used below.
        N_combat_path.Jump_Actor_Model_Clip jump_clip = new N_combat_path.Jump_Actor_Model_Clip(source_actor, source_actor.get_position(), effect_tile, N_combat_path.Jump_Actor_Model_Clip.E_Jump_Type.EJT_Normal, m_horizontal_speed, m_height_ratio_to_travel_distance);
        t.add_clip(0, jump_clip);

        N_combat_path.Game_Position actor_initial_position = source_actor.get_position();
        N_combat_path.Game_Position actor_final_position = effect_tile;
        int jump_end_time = jump_clip.get_duration();
        // When the jump ends, the landing tile must be empty or hold an ally.
        dependencies.add_empty_or_ally_dependency(jump_end_time, actor_final_position);

        // The logic clip is handed the landing tile as its effect tile, the same tile process
        // moves the actor to.
        t.add_clip(jump_end_time, new N_combat_path.Process_Game_Logic_Clip(this, source_actor, ability_target_tile, actor_final_position));
        position_sequence.add_event(jump_end_time, source_actor, actor_initial_position, actor_final_position);
        // This move is temporary, so the gadget timelines see the actor on the landing tile. It is
        // restored before returning.
        source_actor.set_position(actor_final_position);
        List<N_combat_path.Gadget> gadgets = Combat_Path.GS().get_gadget_controller().get_gadgets_for_position(actor_final_position);
        if (gadgets != null && gadgets.Count > 0)
        {
            foreach (N_combat_path.Gadget gadget in gadgets)
            {
                if (gadget.is_triggered_on_entry())
                {
                    t.add_timeline(jump_end_time, gadget.get_effect_timeline());
                }
            }
        }
        source_actor.set_position(source_actor_position);
        return t;
    }

    public override bool modifies_actor_position(Actor source_actor, N_combat_path.Game_Position effect_tile)
    {
        return true;
    }

    public override List<Actor> get_affected_actors(Actor source_actor, N_combat_path.Game_Position target_tile, N_combat_path.Game_Position effect_tile)
    {
        List<Actor> affected_actors = new List<Actor>(1);
        affected_actors.Add(source_actor);
        return affected_actors;
    }

    public override N_combat_path.Game_Position get_result_position_for_actor(Actor actor, Actor source_actor, N_combat_path.Game_Position target_tile)
    {
        if (actor == source_actor)
        {
            // The jumper is reported as ending on target_tile. Other actors get the base result.
            return target_tile;
        }
        return (base.get_result_position_for_actor(actor, source_actor, target_tile));
    }
}
