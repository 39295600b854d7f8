/*
 * Applies a configured buff with a set duration to the actor using the effect and ignores both
 * tiles. Like the general buff effect, its timeline holds one game-logic clip at time zero. It
 * depends only on the source actor's position and offers no hook to adjust the buff instance.
 */
using UnityEngine;
using System.Collections.Generic;

using N_application;
using N_combat_path;

[AddComponentMenu("Game/Effects/Apply Buff Effect to Self")]
public class Apply_Buff_To_Self_Effect : Effect
{
    [SerializeField]
    Buff m_buff_to_apply;

    [SerializeField]
    int m_duration;

    public override bool process(Actor source_actor, Game_Position ability_target_tile, Game_Position effect_tile)
    {
        base.process(source_actor, ability_target_tile, effect_tile);

        // A null source actor skips applying the buff.
        if (source_actor != null)
        {
            Combat_Path.GS().get_buff_controller().apply_buff(m_buff_to_apply, source_actor, source_actor, m_duration);
        }

        // Returns false whether or not a buff was applied.
        return false;
    }

    public override Timeline get_effect_timeline(Actor source_actor, Game_Position ability_target_tile, Game_Position effect_tile
        , ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies)
    {
        Timeline timeline = new Timeline();

        // Only the source actor is registered, since no other actor is affected.
        dependencies.add_specific_actor_dependency(0, source_actor, source_actor.get_position());

        timeline.add_clip(0, new Process_Game_Logic_Clip(this, source_actor, ability_target_tile, effect_tile));
        return timeline;
    }

    public override List<Buff.E_Buff_Category> get_effect_buff_categories()
    {
        List<Buff.E_Buff_Category> buff_categories = new List<Buff.E_Buff_Category>();
        buff_categories.AddRange(m_buff_to_apply.get_buff_categories());
        return buff_categories;
    }
}
