/*
 * Runs the battle menu for four situations: pre-battle, pause, victory and defeat. open picks a
 * banner sprite and a list of button definitions for the requested type. It writes the enabled
 * buttons' labels and actions into the fixed button slots, starting from the last slot, and picks
 * slide animations by how many buttons it filled. It then refreshes the three objective icons and
 * panels and enables the click blocker. close only starts the banner panel sliding in; Update
 * waits for that slide to finish, then lifts the click blocker, clears the current type and fires
 * BATTLE_MENU_FINISHED_CLOSING to the game state machine. on_button_0 to on_button_3 run whichever
 * action open stored in that slot, while the other on_ handlers each fire a single game state
 * event.
 */
using N_game;
using N_player_progress_data;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace N_combat_path
{
    public class UI_Battle_Menu : MonoBehaviour
    {
        /// <summary>
        /// EMT_INVALID is the value held while no menu is open: it is set in Awake and again once
        /// closing has finished in Update.
        /// </summary>
        public enum E_Menu_Type
        {
            EMT_INVALID = -1,

            EMT_Pre_Battle = 0,
            EMT_Pause,
            EMT_Victory,
            EMT_Defeat,

            EMT_COUNT
        }

        /// <summary>
        /// One button as authored in the inspector: its label, the action to run, and two flags
        /// that let the filter in open drop it during the player's first fight or first combat
        /// path.
        /// </summary>
        [Serializable]
        private struct Menu_Button_Definition
        {
            public string label;
            public UnityEvent action;
            public bool is_disabled_for_first_fight;
            public bool is_disabled_on_first_combat_path;
        }

        //------------------------------------------------------------
        private const string C_BUTTON_PANEL_SLIDE_IN_PREFIX = "battle_menu_buttons_slide_in_";
        private const string C_BUTTON_PANEL_SLIDE_OUT_PREFIX = "battle_menu_buttons_slide_out_";
        /// <summary>
        /// Animator bool on the skills button. open clears it on every call and sets it again only
        /// for the pre-battle menu when unlocks are available.
        /// </summary>
        private const string C_CONTROL_HIGHLIGHT_BOOL_ID = "PLAY_HIGHLIGHT";

        //------------------------------------------------------------
        [SerializeField]
        private UI_Slide_Panel m_banner_panel;

        [SerializeField]
        private UI_Slide_Panel m_button_panel;

        [SerializeField]
        private Image m_banner;

        //------------------------------------------------------------
        [SerializeField]
        private Mask m_mask;

        [SerializeField]
        private Image m_mask_image;

        [SerializeField]
        private Mask m_click_blocker;

        [SerializeField]
        private Image m_click_blocker_image;

        //------------------------------------------------------------
        [SerializeField]
        private UI_Experience_Panel m_experience_panel;

        /// <summary>
        /// m_button_labels and m_button_events are parallel by index and line up with on_button_0
        /// to on_button_3; open fills both from the highest index down.
        /// </summary>
        [SerializeField]
        private Text[] m_button_labels;

        [SerializeField]
        private Button[] m_buttons;

        [SerializeField]
        private UI_Objective_Icon[] m_icons;

        [SerializeField]
        private UI_Objective_Message_Panel[] m_panels;

        //------------------------------------------------------------
        [SerializeField]
        private Animator m_skills_button_animator;

        //------------------------------------------------------------
        [SerializeField]
        private Sprite m_pre_battle_banner_sprite;

        [SerializeField]
        private Menu_Button_Definition[] m_pre_battle_menu_button_definitions;

        //------------------------------------------------------------
        [SerializeField]
        private Sprite m_pause_banner_sprite;

        [SerializeField]
        private Menu_Button_Definition[] m_pause_menu_button_definitions;

        //------------------------------------------------------------
        [SerializeField]
        private Sprite m_victory_banner_sprite;

        [SerializeField]
        private Menu_Button_Definition[] m_victory_menu_button_definitions;

        //------------------------------------------------------------
        [SerializeField]
        private Sprite m_defeat_banner_sprite;

        [SerializeField]
        private Menu_Button_Definition[] m_defeat_menu_button_definitions;

        //------------------------------------------------------------
        private UnityEvent[] m_button_events;

        // ------------------------------------------------------------
        private E_Menu_Type  m_current_type;

        //------------------------------------------------------------
        private bool m_waiting_on_slide_in;

        //------------------------------------------------------------
        public bool is_animating()
        {
            // True while either the banner panel or the button panel has not finished its current
            // slide.
            return m_banner_panel.is_finished_sliding() == false || m_button_panel.is_finished_sliding() == false;
        }

        //------------------------------------------------------------
        void Awake()
        {
            for (int i = 0; i < m_icons.Length; i++)
            {
                m_icons[i].reset();
            }

            // The array is allocated only when null. Its four slots match the four on_button_N
            // handlers, so m_button_labels must not be longer than four.
            if (m_button_events == null)
            {
                m_button_events = new UnityEvent[4];
            }

            m_current_type = E_Menu_Type.EMT_INVALID;
        }

        //------------------------------------------------------------
        void Update()
        {
            // m_waiting_on_slide_in limits this to once per close. Without it, a banner that is
            // simply hidden, such as before the first open, would fire the closing event every
            // frame.
            if(m_waiting_on_slide_in && m_banner_panel.is_finished_sliding() && m_banner_panel.is_revealed() == false)
            {
                m_click_blocker.enabled = false;
                m_click_blocker_image.enabled = false;

                m_waiting_on_slide_in = false;
                m_current_type = E_Menu_Type.EMT_INVALID;
             
                // The event fires after the blocker and type are cleared, so anything reacting to
                // it sees the menu as fully closed.
                Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.BATTLE_MENU_FINISHED_CLOSING),null);
            }
        }

        //------------------------------------------------------------
        public void toggle(E_Menu_Type menu_type)
        {
            // Toggle requests are ignored while the banner is still sliding. Otherwise the button
            // panel's revealed state decides between opening and closing.
            if (m_banner_panel.is_finished_sliding())
            {
                if (m_button_panel.is_revealed() == false)
                {
                    this.open(menu_type);
                }
                else
                {
                    this.close();
                }
            }          
        }

        //------------------------------------------------------------
        public void open(E_Menu_Type menu_type)
        {
            // def_list stays null for any type other than the four handled below, and the button
            // loop dereferences it, so callers must pass one of those four types.
            Menu_Button_Definition[] def_list = null;

            // just make sure we aren't lit up when this opens.
            m_skills_button_animator.SetBool(C_CONTROL_HIGHLIGHT_BOOL_ID, false);

            switch (menu_type)
            {
                case E_Menu_Type.EMT_Pre_Battle:
                    {

                        def_list = m_pre_battle_menu_button_definitions;

                        // The skills button lights up only for the pre-battle menu, and only when
                        // active progress data exists and reports at least one combat ability
                        // unlock available.
                        if (Player_Progress_Data.get_active() != null &&
                            Player_Progress_Data.get_active().get_combat_ability_unlocks_available() > 0)
                        {
                            m_skills_button_animator.SetBool(C_CONTROL_HIGHLIGHT_BOOL_ID, true);
                        }
                        m_banner.sprite = m_pre_battle_banner_sprite;
                    }
                break;

                case E_Menu_Type.EMT_Pause:
                    {
                        def_list = m_pause_menu_button_definitions;
                        m_banner.sprite = m_pause_banner_sprite;
                    }
                break;

                case E_Menu_Type.EMT_Victory:
                    {
                        def_list = m_victory_menu_button_definitions;
                        m_banner.sprite = m_victory_banner_sprite;
                    }
                break;

                case E_Menu_Type.EMT_Defeat:
                    {
                        def_list = m_defeat_menu_button_definitions;
                        m_banner.sprite = m_defeat_banner_sprite;
                    }
                break;
            }

            // Recorded so that turn_on_objective_highlights and on_blocker_click can tell which
            // menu is showing.
            m_current_type = menu_type;

            // buttons are authored and listed on the serialized monobehaviour one at a time.
            // This is meant to build a list that will be correctly aligned to button outcomes.

            int count = 0;
            int label_index = m_button_labels.Length - 1;
            // Definitions and labels are both walked from the end, and a skipped definition uses
            // up no slot, so visible buttons pack into the highest slots. Example: four labels and
            // definitions A, B, C with B disabled gives C in slot 3, A in slot 2 and count 2.
            // Slots 0 and 1 are not written and keep whatever an earlier open put there. def_list
            // must not hold more enabled entries than there are labels, or label_index goes below
            // zero.
            for (int i = def_list.Length - 1; i >= 0; --i)
            {
                // A definition is dropped in two cases. One is when it is flagged for the first
                // fight and the player has zero combat ability points. The other is when it is
                // flagged for the first combat path and the current path's id equals
                // C_FIRST_FIGHT_LEVEL_ID.
                if ( (def_list[i].is_disabled_for_first_fight == true && Player_Progress_Data.get_active().get_combat_ability_points() == 0) || 
                    (def_list[i].is_disabled_on_first_combat_path == true && Combat_Path.GS().get_id().Equals(Player_Progress_Data.C_FIRST_FIGHT_LEVEL_ID)))
                {
                    continue;
                }

                m_button_labels[label_index].text = def_list[i].label;
                m_button_events[label_index] = def_list[i].action;

                ++count;

                --label_index;
            }

            // The clip names depend on count, so each possible number of visible buttons needs its
            // own pair of animations on the button panel.
            m_button_panel.set_animation_ids(C_BUTTON_PANEL_SLIDE_IN_PREFIX + count, C_BUTTON_PANEL_SLIDE_OUT_PREFIX + count);

            // Starts the button panel's slide. toggle later reads this panel's is_revealed to
            // choose between open and close.
            m_button_panel.slide_out();

            //
            // objectives
            //
            Objective_Controller objective_controller = Objective_Controller.GS();

            // In m_icons and m_panels, index 0 is the main objective, 1 is the bonus objective and
            // 2 is the hard objective.
            bool is_main_satisfied = objective_controller.is_main_objective_satisfied();
            bool is_bonus_satisfied = objective_controller.is_bonus_objective_satisfied();
            bool is_hard_satisfied = objective_controller.is_hard_objective_satisfied();

            bool was_main_satisfied = objective_controller.was_main_objective_previously_satisfied();

            bool was_bonus_satisfied = objective_controller.was_bonus_objective_previously_satisfied();

            bool was_hard_satisfied = objective_controller.was_hard_objective_previously_satisfied();

            bool is_main_locked = objective_controller.is_main_objective_locked();
            bool is_bonus_locked = objective_controller.is_bonus_objective_locked();
            bool is_hard_locked = objective_controller.is_hard_objective_locked();
            
            // console icons are filled if the objective is currently or has previously been met.
            m_icons[0].set_filled((is_main_locked == false) && (is_main_satisfied == true || was_main_satisfied == true));
            m_icons[1].set_filled((is_bonus_locked == false) && (is_bonus_satisfied == true || was_bonus_satisfied == true));
            m_icons[2].set_filled((is_hard_locked == false) && (is_hard_satisfied == true || was_hard_satisfied == true));

            // Panels get their lock state and description for every menu type. A locked objective
            // also leaves its icon above unfilled, even if it was met.
            m_panels[0].set_is_locked(is_main_locked);
            m_panels[1].set_is_locked(is_bonus_locked);
            m_panels[2].set_is_locked(is_hard_locked);

            m_panels[0].set_message(objective_controller.get_main_objective_description());
            m_panels[1].set_message(objective_controller.get_bonus_objective_description());
            m_panels[2].set_message(objective_controller.get_hard_objective_description());

            #region click blocker stuff
            // The blocker stays enabled while the menu is up; only Update turns it off, once
            // closing has finished.
            m_click_blocker.enabled = true;
            m_click_blocker_image.enabled = true;
            #endregion

            #region experience panel
            m_experience_panel.initialize(menu_type);
            #endregion
        }

        //------------------------------------------------------------
        public void turn_on_objective_highlights()
        {
            // Highlights only objectives that are unlocked and newly satisfied, and only while the
            // victory menu is open. In every other case it sets each highlight off, so it relies
            // on open having already set m_current_type.
            Objective_Controller objective_controller = Objective_Controller.GS();

            bool is_main_metnow = objective_controller.is_main_objective_newly_satisfied();
            bool is_bonus_metnow = objective_controller.is_bonus_objective_newly_satisfied();
            bool is_hard_metnow = objective_controller.is_hard_objective_newly_satisfied();

            bool is_main_locked = objective_controller.is_main_objective_locked();
            bool is_bonus_locked = objective_controller.is_bonus_objective_locked();
            bool is_hard_locked = objective_controller.is_hard_objective_locked();

            m_icons[0].set_highlight((is_main_locked == false) && is_main_metnow && m_current_type == E_Menu_Type.EMT_Victory);
            m_icons[1].set_highlight((is_bonus_locked == false) && is_bonus_metnow && m_current_type == E_Menu_Type.EMT_Victory);
            m_icons[2].set_highlight((is_hard_locked == false) && is_hard_metnow && m_current_type == E_Menu_Type.EMT_Victory);
        }

        //------------------------------------------------------------
        public void close()
        {
            // Only the banner panel is told to slide. Update detects completion through
            // m_waiting_on_slide_in and then finishes the close.
            m_banner_panel.slide_in();
            m_waiting_on_slide_in = true;
        }

        //------------------------------------------------------------
        public void on_button_0()
        {
            // Presses are ignored while the button panel is still sliding. The slot's action is
            // whatever open last stored at index 0, and it must not be null.
            if (m_button_panel.is_finished_sliding())
            {
                m_button_events[0].Invoke();
            }
        }

        //------------------------------------------------------------
        public void on_button_1()
        {
            if (m_button_panel.is_finished_sliding())
            {
                m_button_events[1].Invoke();
            }
        }

        //------------------------------------------------------------
        public void on_button_2()
        {
            if (m_button_panel.is_finished_sliding())
            {
                m_button_events[2].Invoke();
            }
        }

        //------------------------------------------------------------
        public void on_button_3()
        {
            if (m_button_panel.is_finished_sliding())
            {
                m_button_events[3].Invoke();
            }
        }

        //------------------------------------------------------------
        public void on_customize()
        {
            // Each of these handlers fires one game state machine event with a null payload and
            // changes no menu state itself.
            Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.OPEN_CUSTOMIZATION_UI_FROM_BATTLE_START), null);
        }

        //------------------------------------------------------------
        public void on_view_map()
        {
            Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.VIEW_MAP), null);
        }

        //------------------------------------------------------------
        public void on_start_battle()
        {
            Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.START_BATTLE), null);
        }

        //------------------------------------------------------------
        public void on_open_options()
        {
            Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.OPEN_OPTIONS_UI), null);
        }

        //------------------------------------------------------------
        public void on_quit_to_main_menu()
        {
            Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.QUIT_TO_MAIN_MENU), null);
        }

        //------------------------------------------------------------
        public void on_play_again()
        {
            Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.RESTART_ENTIRE_CP), null);
        }

        //------------------------------------------------------------
        public void on_restart_level()
        {
            Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.RESTART_CURRENT_CP), null);
        }

        //------------------------------------------------------------
        public void on_travel_back()
        {
            Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.TRAVEL_BACK_TO_SH), null);
        }

        //------------------------------------------------------------
        public void on_continue()
        {
            Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.EXIT_VICTORY_SCREEN), null);
        }

        //------------------------------------------------------------
        public void on_blocker_click()
        {
            // Only the pause menu reacts, by going through Combat_Path_UI.toggle_combat_menu; for
            // every other menu type the call does nothing.
            if (this.m_current_type == E_Menu_Type.EMT_Pause)
            {
                Combat_Path_UI.GS().toggle_combat_menu();
            }
        }
    }
}
