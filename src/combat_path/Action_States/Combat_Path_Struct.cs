/*
 * Holds the choices made while planning one actor's turn. Planning_Data is a mutable, reusable
 * record of the actor, its move ability and move position, and its action ability and action
 * position. finalized_action_data is a struct snapshot of actor, ability and target actor, built
 * either from explicit values or from a Planning_Data.
 */
using N_combat_path;

namespace N_game
{
    public struct finalized_action_data
    {
        public Actor actor;
        public Ability_Info action;
        public Actor target;

        public finalized_action_data(Actor source_actor, Ability_Info ability, Actor target_actor)
        {
            actor = source_actor;
            action = ability;
            target = target_actor;
        }

        public finalized_action_data(Planning_Data planning_data)
        {
            actor = planning_data.actor;
            action = planning_data.action_ability;
            // An INVALID action target gives a null target without asking the level. Otherwise the
            // target is whatever actor inhabits that tile, which may be none.
            target = (planning_data.action_target != Game_Position.INVALID) ? Base_Level.GS().get_inhabitant(planning_data.action_target) : null;
        }
    }

    public class Planning_Data
    {
        public Actor                  actor;
        public Ability_Info             move_ability;
        public Game_Position            move_target;
        public Ability_Info             action_ability;
        public Game_Position            action_target;

        public Planning_Data()
        {

        }

        /// <summary>
        /// Clears the record so it can be reused. The positions go back to INVALID rather than to a
        /// default Game_Position.
        /// </summary>
        public void reset()
        {
            actor = null;
            move_ability = null;
            move_target = Game_Position.INVALID;
            action_ability = null;
            action_target = Game_Position.INVALID;
        }
    }
}
