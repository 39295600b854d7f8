/*
 * Applies a configured buff with a set duration to whichever actor occupies the effect tile. The
 * timeline step registers dependencies on the source actor and the tile's occupant at time zero,
 * then schedules a Process_Game_Logic_Clip built from this effect and its tiles. When process
 * runs, it asks the buff controller for a buff instance and hands it to initialize_buff_instance,
 * which subclasses override to adjust it.
 */
using UnityEngine;
using System.Collections.Generic;

using N_application;

namespace N_combat_path
{
	[AddComponentMenu("Game/Effects/Apply Buff Effect")]
    public class Apply_Buff_Effect : Effect
    {
        [SerializeField]
        Buff m_buff_to_apply;

        [SerializeField]
        int m_duration;

        public Apply_Buff_Effect() : base() { }

        public override bool process(Actor source_actor, Game_Position ability_target_position, Game_Position effect_position)
        {
            base.process(source_actor, ability_target_position, effect_position);

            // get the actors
            Actor buff_actor = Base_Level.GS().get_inhabitant(effect_position);

            // check for null and apply the buff which will have its own logic
            if (buff_actor != null)
            {
                Buff buff_instance = Combat_Path.GS().get_buff_controller().apply_buff(m_buff_to_apply, source_actor, buff_actor, m_duration);
                // The ability-target occupant is looked up separately from the buffed actor and
                // may be null when that tile is empty.
                initialize_buff_instance(buff_instance, source_actor, buff_actor, Base_Level.GS().get_inhabitant(ability_target_position));
            }

            // Returns false whether or not a buff was applied.
            return false;
        }

        /// <summary>
        /// Empty hook; subclasses override it to configure the instance that apply_buff returns.
        /// </summary>
        protected virtual void initialize_buff_instance(Buff buff_instance, Actor source_actor, Actor buff_actor, Actor ability_target_actor)
        {

        }

        public override Timeline get_effect_timeline(Actor source_actor, Game_Position ability_target_tile, Game_Position effect_tile
            , ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies)
        {
            Timeline timeline = new Timeline();

            dependencies.add_specific_actor_dependency(0, source_actor, source_actor.get_position());
            // The occupant registered here may be null when the effect tile is empty.
            dependencies.add_specific_actor_dependency(0, Base_Level.GS().get_inhabitant(effect_tile), effect_tile);

            timeline.add_clip(0, new Process_Game_Logic_Clip(this, source_actor, ability_target_tile, effect_tile));
            return timeline;
        }

        public override List<Buff.E_Buff_Category> get_effect_buff_categories()
        {
            List<Buff.E_Buff_Category> buff_categories = new List<Buff.E_Buff_Category>();
            // The categories are copied into a new list, so callers can change it without touching
            // the buff's own list.
            buff_categories.AddRange(m_buff_to_apply.get_buff_categories());
            return buff_categories;
        }
    }
}
