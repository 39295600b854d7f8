/*
 * Opening state of a battle. It only starts the combat music on entry and handles no events
 * itself.
 */
using N_application;

namespace N_game
{
    public class State_Combat_Path_Battle_Intro : State
    {
        public State_Combat_Path_Battle_Intro(State_Machine sm)
        : base(sm)
        {
        }
        
        protected override void on_enter(object args)
        {
            Sound_Manager.GS().start_combat_music();
        }
    }
}
