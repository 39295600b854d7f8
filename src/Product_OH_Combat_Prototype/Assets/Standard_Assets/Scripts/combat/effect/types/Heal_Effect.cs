/*
 * Heals the actor standing on the effect tile by a fixed serialized amount, capped at its max
 * hitpoints, and announces the heal through the event system. get_effect_timeline first requires
 * both the source and the target to be in place at time 0. It then schedules one logic clip at
 * time 0 that carries the same arguments process receives.
 */
using UnityEngine;
using N_application;
using N_game;
using N_combat_path;

[AddComponentMenu("Game/Effects/Heal Effect")]
public class Heal_Effect : Effect
{
    //- Constants

    //- Serialized
    public int m_heal_to_apply;

    //- Properties

    //- Implementation
    
    public override bool process(Actor source_actor,
                                 Game_Position ability_target_tile,
                                 Game_Position effect_tile)
    {
        base.process(source_actor, ability_target_tile, effect_tile);

        Actor target = Base_Level.GS().get_inhabitant(effect_tile);

        uint final_healing = (uint)get_effect_healing(source_actor);
        
        // Health is capped at the maximum. With 8 of 10 hitpoints and a heal of 5, health becomes
        // min(10, 13) = 10.
        target.set_health(Mathf.Min(target.get_max_hitpoints(), target.m_hitpoints + (int)(final_healing)));

        Event_Listener.event_healing_dealt event_healing;
        event_healing = new Event_Listener.event_healing_dealt();
        event_healing.source = source_actor;
        event_healing.target = target;
        event_healing.effect = this;
        // The event carries the configured amount (5 in that example), not the 2 points actually
        // gained.
        event_healing.healing = (int)(final_healing);

        Event_System.GS().notify_healing_dealt(ref event_healing);

		return false;
    }

    public override int get_effect_healing(Actor source_actor)
    {
        return m_heal_to_apply;
    }

    public override Timeline get_effect_timeline(Actor source_actor,
                                                 Game_Position ability_target_tile,
                                                 Game_Position effect_tile,
                                                 ref Actor_Position_Sequence position_sequence,
                                                 ref Timeline_Dependency_List dependencies)
    {
        Timeline t = new Timeline();

        dependencies.add_specific_actor_dependency(0, source_actor, source_actor.get_position());
        // This ties whichever actor stands on the effect tile now to that tile at time 0.
        dependencies.add_specific_actor_dependency(0, Base_Level.GS().get_inhabitant(effect_tile), effect_tile);

        t.add_clip(0, new Process_Game_Logic_Clip(this, source_actor, ability_target_tile, effect_tile));
        return t;
    }
}
