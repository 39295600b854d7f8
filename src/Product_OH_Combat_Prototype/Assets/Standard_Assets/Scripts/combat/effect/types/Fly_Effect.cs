/*
 * Moves the source actor from its current tile straight to the ability target tile along a flight
 * clip. At the landing it schedules any gadgets there that trigger on entry. get_effect_timeline
 * builds the timeline and records the dependencies and a position event. While the gadget
 * timelines are gathered, the actor is placed on the landing tile for a moment and then put back.
 * The overrides tell callers that only the source actor is affected, and that it ends on the
 * target tile facing the way it flew.
 */
using UnityEngine;
using System.Collections.Generic;
using N_application;

namespace N_combat_path
{
    public class Fly_Effect : Effect 
    {
        //- Serialized
        [SerializeField] private float m_speed;

        //- Properties
        public override Timeline get_effect_timeline(Actor  source_actor, 
                                                     Game_Position ability_target_position,
                                                     Game_Position effect_position,
                                                     ref Actor_Position_Sequence position_sequence,
                                                     ref Timeline_Dependency_List dependencies)
        {          
            Timeline t = new Timeline();

            // Captured before any change, so the time-0 dependency and the final restore both use
            // the starting tile.
            Game_Position source_actor_position = source_actor.get_position();
            dependencies.add_specific_actor_dependency(0, source_actor, source_actor_position);

            // The clip flies from the start tile to the ability target tile at m_speed. Its
            // duration sets the time at which every later step happens.
            Fly_Actor_Model_Clip jump_clip = new Fly_Actor_Model_Clip(source_actor, source_actor_position, ability_target_position, m_speed);
            t.add_clip(0, jump_clip);
            int jump_end_time = jump_clip.get_duration();
            // By the moment the flight ends, the landing tile must be empty or hold an ally.
            dependencies.add_empty_or_ally_dependency(jump_end_time, ability_target_position);

            // Appended after the flight clip. Move_Effect passes true here only for a path's final
            // tile.
            t.append_clip(new Set_Position_Clip(source_actor, ability_target_position, true));
            position_sequence.add_event(jump_end_time, source_actor, source_actor_position, ability_target_position);
            // The actor is moved only while the gadget timelines are built, so they see it
            // standing on the landing tile. The restore below puts it back, so building the
            // timeline leaves its real position unchanged.
            source_actor.set_position(ability_target_position);
            List<Gadget> gadgets = Combat_Path.GS().get_gadget_controller().get_gadgets_for_position(ability_target_position);
            if(gadgets != null && gadgets.Count > 0)
            {
                foreach(Gadget gadget in gadgets)
                {
                    if (gadget.is_triggered_on_entry())
                    {
                        // Gadget timelines start at landing time, not at time 0.
                        t.add_timeline(jump_end_time, gadget.get_effect_timeline());
                    }
                }
            }
            source_actor.set_position(source_actor_position);
            return t;
        }

        public override bool modifies_actor_position(Actor source_actor, Game_Position target_position)
        {
            return true;
        }

        public override bool modifies_actor_facing(Actor source_actor, Game_Position target_position)
        {
            return true;
        }

        public override List<Actor> get_affected_actors(Actor source_actor, Game_Position target_position, Game_Position effect_position)
        {
            List<Actor> affected_actors = new List<Actor>(1);
            affected_actors.Add(source_actor);
            return affected_actors;
        }

        public override Game_Position get_result_position_for_actor(Actor actor, Actor source_actor, Game_Position target_position)
        {
            if (actor == source_actor)
            {
                return target_position;
            }
            return(base.get_result_position_for_actor(actor, source_actor, target_position));
        }

        public override E_Direction get_result_facing_for_actor(Actor actor, 
                                                                Actor source_actor, 
                                                                Game_Position source_position, 
                                                                Game_Position target_position)
        {
            if(actor == source_actor)
            {
                // The flyer faces the direction from where it started to where it lands. Every
                // other actor falls back to the base rule.
                return Base_Level.get_direction_to_position(source_position, target_position);
            }
            return(base.get_result_facing_for_actor(actor, source_actor, source_position, target_position));
        }
    }
}
