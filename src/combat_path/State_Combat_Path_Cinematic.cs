/*
 * Plays an optional sequence with the camera in cinematic mode and the interactive UI hidden. Each
 * update then checks until neither a sequence nor a dialogue is active. The next step depends on
 * m_type: intro checks end conditions and saves dialogue, playthrough and retry data before moving
 * on, load moves on directly, interstitial saves dialogue and combat state first, and outro moves
 * on only if a next state is set. The next state comes from the Cinematic_Info passed on entry.
 */
using N_application;

namespace N_game
{
    public class State_Combat_Path_Cinematic : State
    {
        /// <summary>
        /// Not assigned in this class. Its default value 0 is ECT_Intro, so an instance that never
        /// sets it behaves as an intro.
        /// </summary>
        protected E_Cinematic_Type m_type;

        private Cinematic_Info m_cinematic_info;

        /// <summary>
        /// Latches once end conditions report a win or a loss. After that the intro branch neither
        /// checks again nor transitions on later updates.
        /// </summary>
        private bool m_is_combat_ended;

        public State_Combat_Path_Cinematic(State_Machine sm)
        : base(sm)
        {
        }

        protected override void on_enter(object args)
        {
            m_cinematic_info = (Cinematic_Info)args;

            // A null prefab skips playback; update then finishes as soon as no sequence or
            // dialogue is active.
            if (m_cinematic_info.sequence_prefab != null)
            {
                Sequence_Controller.GS().play_sequence(m_cinematic_info.sequence_prefab);
            }

            Combat_Path.GS().get_combat_camera().set_mode(Combat_Camera.E_Camera_Mode.ECM_Cinematic);

            m_is_combat_ended = false;

            Combat_Path_UI.GS().set_interactive_visibility(false);
        }

        public override void update()
        {
            bool is_transition_complete = !Sequence_Controller.GS().has_active_sequence() && !Prototype_GUI.GS().is_dialogue_active();

            if (is_transition_complete)
            {
                if (m_type == E_Cinematic_Type.ECT_Intro)
                {
                    if (!m_is_combat_ended)
                    {
                        m_is_combat_ended = Combat_Path.GS().process_end_conditions();

                        if (!m_is_combat_ended)
                        {
                            string active_profile_name = Profile.GS().get_active_profile_name();
                            Game_Storage.save_dialogue_details(active_profile_name, null);
                            Game_Storage.save_playthrough_details(active_profile_name, true);
                            
                            // The first playable combat path saves only the retry combat state.
                            // Other paths save the retry-current state as well as the regular
                            // combat state.
                            if (Combat_Path.GS().is_first_playable_combat_path())
                            {
                                Game_Storage.save_retry_combat_state(active_profile_name);
                            }
                            else
                            {
                                Game_Storage.save_retry_current_combat_state(active_profile_name);
                                Game_Storage.save_combat_state(active_profile_name);
                            }

                            m_state_machine.go_to_state(m_cinematic_info.game_state_to_trigger_on_completion);
                        }
                    }
                }
                else if (m_type == E_Cinematic_Type.ECT_Load)
                {
                    m_state_machine.go_to_state(m_cinematic_info.game_state_to_trigger_on_completion);
                }
                else if (m_type == E_Cinematic_Type.ECT_Interstitial)
                {
                    string active_profile_name = Profile.GS().get_active_profile_name();
                    Game_Storage.save_dialogue_details(active_profile_name, null);
                    Game_Storage.save_combat_state(active_profile_name);
                    
                    m_state_machine.go_to_state(m_cinematic_info.game_state_to_trigger_on_completion);
                }
                else if (m_type == E_Cinematic_Type.ECT_Outro && m_cinematic_info.game_state_to_trigger_on_completion != null)
                {
                    m_state_machine.go_to_state(m_cinematic_info.game_state_to_trigger_on_completion);
                }
            }
        }

        public override void on_exit()
        {
            Combat_Path_UI.GS().set_interactive_visibility(true);
        }
        #region Private and Protected Enums
        protected enum E_Cinematic_Type
        {
            ECT_INVALID = -1,
            ECT_Intro = 0,
            ECT_Load,
            ECT_Interstitial,
            ECT_Outro
        }
        #endregion
    }
}
