/*
 * End-of-turn state. on_enter lets Combat_Path process the end of the turn. start then broadcasts
 * the end-turn event, checks win or lose conditions and, if the battle continues, chooses the next
 * state.
 */
using N_application;

namespace N_game
{
    public class State_Combat_Path_Resolution : State
    {
        public State_Combat_Path_Resolution(State_Machine sm)
        : base(sm)
        {
        }

        protected override void on_enter(object args)
        {
            Combat_Path.GS().process_turn_end();
        }

        protected override void start()
        {
            E_team active_team = Combat_Path.GS().get_active_team();
            Event_Listener.event_end_turn args = new Event_Listener.event_end_turn(active_team, Combat_Path.GS().get_turn_count());
            Event_System.GS().notify_end_turn(ref args);
            
            // When an end condition fires, this state makes no transition of its own.
            bool is_win_or_lose = Combat_Path.GS().process_end_conditions();
            if (!is_win_or_lose)
            {
                // Counts as the start of a player turn when the enemy has just acted or no enemy
                // actor is alive. Only in that case is the combat state saved (when nothing is
                // queued) or one queued sequence popped and played, with Pre_Planning as the state
                // to enter once it completes.
                bool is_start_of_player_turn = (Combat_Path.GS().get_active_team() == E_team.enemy_npc || !Combat_Path.GS().team_has_living_actors(E_team.enemy_npc));
                if (is_start_of_player_turn && !Combat_Path.GS().has_queued_sequences())
                {
                    Game_Storage.save_combat_state(Profile.GS().get_active_profile_name());
                }

                if (is_start_of_player_turn && Combat_Path.GS().has_queued_sequences())
                {
                    Cinematic_Info interstitial_info = new Cinematic_Info();
                    interstitial_info.sequence_prefab = Combat_Path.GS().pop_queued_sequence();
                    interstitial_info.game_state_to_trigger_on_completion = typeof(State_Combat_Path_Pre_Planning);
                    m_state_machine.go_to_state(typeof(State_Combat_Path_Cinematic_Interstitial), interstitial_info);
                }
                else if (Combat_Path.GS().get_active_team() == E_team.enemy_npc)
                {
                    m_state_machine.go_to_state(typeof(State_Combat_Path_Pre_Planning));
                }
                else if(Combat_Path.GS().get_active_team() == E_team.player)
                {
                    m_state_machine.go_to_state(typeof(State_Combat_Path_Pre_Enemy_Turn));
                }
            }
        }

        public override void on_exit()
        {
        }
    }
}
