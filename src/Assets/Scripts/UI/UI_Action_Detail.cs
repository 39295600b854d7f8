/*
 * Shows the detail view for the current combat plan step: the acting actor on the left, the chosen
 * or hovered ability's number and status effects, the damage-versus-defense matchup, position
 * modifiers, and up to three target portraits on the right. set_current_fate_step and
 * set_hovered_ability only store state and raise a dirty flag. Update rebuilds every panel once
 * per change and then slides the main, target and confirm panels in or out. LateUpdate copies each
 * shown actor's current sprite every frame so portraits follow changes on the models. Cancel and
 * confirm clicks reach Combat_Path_Control_System only after all four slide panels have stopped
 * moving.
 */
namespace N_combat_path
{
    using UnityEngine;
    using UnityEngine.UI;

    using N_game;
    using System.Collections.Generic;

    using N_application;

    public class UI_Action_Detail : MonoBehaviour 
    {
        /// <summary>
        /// Keys looked up in the UI string table; the health and damage keys label the single
        /// number shown for an ability.
        /// </summary>
        public static readonly string C_HEALTH_LABEL_ID = "health";
        public static readonly string C_DAMAGE_LABEL_ID = "damage";
        private static readonly string C_VERSUS_LABEL_ID = "versus";

        /// <summary>
        /// Indexed by the integer value of E_Damage_Type, so its order must match that enum; each
        /// entry is a string-table key.
        /// </summary>
        public static readonly string[] C_DAMAGE_TYPES = new string[]
        {
            "Physical",
            "Piercing",
            "Magic",
            "Ethereal",
        };

        /// <summary>
        /// Indexed by the integer value of a defense type, so its order must match E_Defense_Type;
        /// each entry is a string-table key.
        /// </summary>
        public static readonly string[] C_DEFENSE_TYPES = new string[]
        {
            "Light",
            "Heavy",
            "Ethereal",
            "IMMUNE",
            "Superior",
        };

        private static readonly string C_MIXED_DEFENSE_TYPES_ID = "mixed";

        /// <summary>
        /// Indexed by the integer value of Buff.E_Buff_Category; the same index also picks the icon
        /// from Combat_Path_UI's status sprite array.
        /// </summary>
        public static readonly string[] C_STATUS_TYPES = new string[]
        {
            "root",
            "stun",
            "control",
            "attack_up",
            "attack_down",
            "defense_up",
            "defense_down",
        };

        private static readonly string C_NO_TARGET_ID = "no_target";
        private static readonly string C_SELECT_TARGET_INSTRUCTION_ID = "select_target";

        /// <summary>
        /// Added to the local Y position of any target portrait whose character display name is
        /// "Gaia".
        /// </summary>
        public float C_GAIA_Y_OFFSET = 30.00f;

        [SerializeField]
        private Image m_left_sprite;

        [SerializeField]
        private Text m_left_name;

        [SerializeField]
        private UI_Actor_Stand m_left_actor_stand;

        [SerializeField]
        private UI_Ability_Picker m_ability_picker;

        [SerializeField]
        private GameObject m_source_actor_description_panel;

        [SerializeField]
        private GameObject m_ability_description_panel;

        [SerializeField]
        private GameObject m_description_panel;

        
        // source actor description panel data
        [SerializeField]
        private GameObject m_matchup_panel;

        [SerializeField]
        private Text m_name_label;

        [SerializeField]
        private Text m_current_health_label;

        [SerializeField]
        private Text m_max_health_label;

        [SerializeField]
        private Text m_defense_label;

        [SerializeField]
        private GameObject m_resource_root;

        [SerializeField]
        private Text m_resource_label;

        [SerializeField]
        private Text m_current_resource_label;

        [SerializeField]
        private Text m_max_resource_label;

        [SerializeField]
        private Text m_ability_panel_ability_name;

        [SerializeField]
        private Text m_ability_description_damage_health;

        [SerializeField]
        private Text m_ability_description_damage_health_label;

        [SerializeField]
        private Image[] m_status_modifier_sprites;

        [SerializeField]
        private Text[] m_status_modifier_labels;

        [SerializeField]
        private Text m_ability_panel_ability_description;

        [SerializeField]
        private Sprite m_positive_effect_sprite;

        [SerializeField]
        private Sprite m_neutral_effect_sprite;

        [SerializeField]
        private Image m_ability_description_armor_matchup_sprite;

        [SerializeField]
        private Text m_ability_description_armor_matchup;

        [SerializeField]
        private Image[] m_action_modifier_sprites;

        [SerializeField]
        private Text[] m_action_modifier_labels;

        // target panel data
        [SerializeField]
        private Text m_right_name;

        /// <summary>
        /// Played on every rebuild that has a target position set.
        /// </summary>
        [SerializeField]
        private AudioClip m_soundFX_target;
        [SerializeField]
        private Text m_target_instruction;

        [SerializeField]
        private GameObject m_single_target_root;

        [SerializeField]
        private Image m_single_target_sprite;

        /// <summary>
        /// Filled by set_default_sprite_positions. initialize_target_panel restores portraits to
        /// these values before any Gaia offset is added, so the offset never builds up across
        /// rebuilds.
        /// </summary>
        [SerializeField]
        private Vector3 m_single_target_sprite_default_position;

        [SerializeField]
        private UI_Actor_Stand m_single_target_actor_stand;

        [SerializeField]
        private GameObject m_two_targets_root;

        [SerializeField]
        private Image[] m_two_targets_sprites;

        /// <summary>
        /// Must have at least as many entries as m_two_targets_sprites, because
        /// initialize_target_panel indexes it by that array's length.
        /// </summary>
        [SerializeField]
        private Vector3[] m_two_targets_sprites_default_positions;

        [SerializeField]
        private GameObject m_three_targets_root;

        [SerializeField]
        private Image[] m_three_targets_sprites;

        [SerializeField]
        private Vector3[] m_three_targets_sprites_default_positions;

        [SerializeField]
        private Image m_many_targets_image;

        /// <summary>
        /// All four slide panels must finish sliding before cancel or confirm clicks are acted on.
        /// </summary>
        [SerializeField]
        private UI_Slide_Panel m_main_slide_panel;

        [SerializeField]
        private UI_Slide_Panel m_confirm_untargeted_button;

        [SerializeField]
        private UI_Slide_Panel m_target_slide_panel;

        [SerializeField]
        private UI_Slide_Panel m_confirm_targeted_button;
        
        /// <summary>
        /// Raised by any state change and cleared at the end of Update, so the full rebuild runs at
        /// most once per frame.
        /// </summary>
        private bool m_dirty;
        private bool m_is_valid_action;
        private Actor m_current_source_actor;
        /// <summary>
        /// Used only when no ability is committed; m_current_ability wins when both are set.
        /// </summary>
        private Ability_Info m_current_hovered_ability;

        private Ability_Info m_current_ability;
        private List<Actor> m_current_affected_actors;
        private List<Effect_Output_Modifier> m_current_modifiers;
        /// <summary>
        /// Game_Position.INVALID means no target is chosen yet. This switches the view to the
        /// description and select-target instruction instead of the matchup.
        /// </summary>
        private Game_Position m_current_target_position;

        /// <summary>
        /// Layout of the target panel. ETPS_Instruction and ETPS_Ground, like ETPS_NONE, leave
        /// every target root hidden.
        /// </summary>
        enum E_Target_Panel_State
        {
            ETPS_NONE = -1,
            ETPS_Instruction,
            ETPS_One,
            ETPS_Two,
            ETPS_Three,
            ETPS_Many,
            ETPS_Ground,
        }

        /// <summary>
        /// Editor context-menu action that records the portraits' current local positions as their
        /// defaults. Rerun it after moving them in the scene, because these arrays are what
        /// initialize_target_panel resets to.
        /// </summary>
        [ContextMenu("Set Default Sprite Positions")]
        public void set_default_sprite_positions()
        {
            m_single_target_sprite_default_position = m_single_target_sprite.rectTransform.localPosition;
            m_two_targets_sprites_default_positions = new Vector3[m_two_targets_sprites.Length];
            for ( int i = 0; i < m_two_targets_sprites.Length; ++i )
            {
                m_two_targets_sprites_default_positions[i] = m_two_targets_sprites[i].rectTransform.localPosition; 
            }

            m_three_targets_sprites_default_positions = new Vector3[m_three_targets_sprites.Length];
            for ( int i = 0; i < m_three_targets_sprites.Length; ++i )
            {
                m_three_targets_sprites_default_positions[i] = m_three_targets_sprites[i].rectTransform.localPosition; 
            }
        }

        /// <summary>
        /// Always marks the view dirty, even for an unchanged step. The lists the step returns are
        /// stored and read again in every LateUpdate.
        /// </summary>
        public void set_current_fate_step(ref Combat_Fate.fate_step fate_step)
        {
            m_dirty = true;
            m_is_valid_action = !fate_step.is_invalid();
            m_current_source_actor = fate_step.actor;
            m_current_ability = fate_step.ability_info;
            m_current_target_position = fate_step.get_ability_target_position();
            m_current_affected_actors = fate_step.get_affected_actors();
            m_current_modifiers = fate_step.get_effect_modifiers();
        }

        public void set_hovered_ability(Ability_Info ability)
        {
            // Only a change of hovered ability forces a rebuild; the OR keeps a dirty flag that is
            // already pending.
            m_dirty |= m_current_hovered_ability != ability;
            m_current_hovered_ability = ability;
        }

        public void on_cancel_click()
        {
            // Clicks that arrive while any panel is still sliding are dropped rather than queued.
            if ( this.panels_done_sliding() )
            {
                Combat_Path_Control_System.GS().cancel_action();    
            }
        }

        public void on_confirm_click()
        {
            if ( this.panels_done_sliding() )
            {
                Combat_Path_Control_System.GS().confirm_action();    
            }
        }

        public bool panels_done_sliding()
        {
            return m_target_slide_panel.is_finished_sliding()
                && m_confirm_targeted_button.is_finished_sliding()
                && m_confirm_untargeted_button.is_finished_sliding()
                && m_main_slide_panel.is_finished_sliding();
        }

        /// <summary>
        /// The lists are created here so LateUpdate can read their counts before any step is set.
        /// m_dirty starts true so the first Update lays out the empty state.
        /// </summary>
        void Awake () 
        {
            m_current_affected_actors = new List<Actor>();
            m_current_modifiers = new List<Effect_Output_Modifier>();

            m_left_actor_stand.set_ui_mode();
            m_single_target_actor_stand.set_ui_mode();

            m_current_target_position = Game_Position.INVALID;
            m_dirty = true;
        }
        
        void Update () 
        {
            if ( m_dirty )
            {
                // Every label below is looked up in the UI string table.
                string table_id = String_Table_Constants.get_table_id(E_String_Table.EST_UI);

                // Forced dirty so the picker refreshes enabled states from current resources even
                // when the actor has not changed.
                m_ability_picker.set_dirty();

                m_ability_picker.set_actor( m_current_source_actor );
                m_ability_picker.set_selected_ability( m_current_ability );

                if ( m_current_source_actor != null )
                {
                    m_left_sprite.sprite = m_current_source_actor.get_model().get_sprite_renderer().sprite;
                    m_left_sprite.SetNativeSize();

                    m_left_name.text = m_current_source_actor.get_UI_display_name();

                    m_left_actor_stand.set_actor(m_current_source_actor);
                    
                }

                // Everything is hidden and the target panel reset first; the branches below turn
                // back on only what the current state needs.
                m_source_actor_description_panel.SetActive(false);
                m_ability_description_panel.SetActive(false);
                m_description_panel.SetActive(false);
                m_matchup_panel.SetActive(false);

                initialize_target_panel( E_Target_Panel_State.ETPS_NONE );

                // With neither a committed nor a hovered ability, the source actor's stats panel
                // is shown instead.
                if ( m_current_ability != null || m_current_hovered_ability != null )
                {
                    Ability_Info ai = m_current_ability != null ? m_current_ability : m_current_hovered_ability;
                    
                    m_ability_description_panel.SetActive(true);

                    m_ability_panel_ability_name.text = ai.get_ability_title(m_current_source_actor);


                    // A null wrapper leaves nothing to show, so the number and every status slot
                    // are cleared in the else branch.
                    Effect_Control_Wrapper w = ai.get_ability( m_current_source_actor );
                    if ( w != null )
                    {
                        int heal_amount = w.get_ability_healing(m_current_source_actor);
                        int damage_amount = w.get_ability_damage(m_current_source_actor);

                        // Healing is checked first, so an ability with both shows only its heal
                        // amount. For example, heal 0 and damage 12 shows 12 with the damage
                        // label.
                        if ( heal_amount > 0 )
                        {
                            m_ability_description_damage_health.text = string.Empty + heal_amount;
                            m_ability_description_damage_health_label.text = String_Table.look_up(table_id, C_HEALTH_LABEL_ID);
                            m_ability_description_damage_health_label.gameObject.SetActive(true);
                        }
                        else if ( damage_amount > 0 )
                        {
                            m_ability_description_damage_health.text = string.Empty + damage_amount;
                            m_ability_description_damage_health_label.text = String_Table.look_up(table_id, C_DAMAGE_LABEL_ID);
                            m_ability_description_damage_health_label.gameObject.SetActive(true);
                        }
                        else
                        {
                            m_ability_description_damage_health.text = string.Empty;
                            m_ability_description_damage_health_label.gameObject.SetActive(false);
                        }

                        List<Buff.E_Buff_Category> buff_categories = w.get_ability_buff_categories();
                        // The loop runs over the label array, so the sprite array must be at least
                        // as long. Categories beyond the slot count are not shown.
                        for ( int i = 0; i < m_status_modifier_labels.Length; ++i )
                        {
                            if ( i < buff_categories.Count )
                            {
                                m_status_modifier_sprites[i].enabled = true;
                                m_status_modifier_sprites[i].sprite = Combat_Path_UI.GS().m_status_icon_sprites[(int)buff_categories[i]];

                                string s = C_STATUS_TYPES[(int)buff_categories[i]];
                                m_status_modifier_labels[i].text = String_Table.look_up(table_id, s);
                            }
                            else
                            {
                                m_status_modifier_sprites[i].enabled = false;
                                m_status_modifier_labels[i].text = string.Empty;
                            }
                        }
                    }
                    else
                    {
                        m_ability_description_damage_health.text = string.Empty;
                        m_ability_description_damage_health_label.gameObject.SetActive(false);

                        for ( int i = 0; i < m_status_modifier_labels.Length; ++i )
                        {
                            m_status_modifier_sprites[i].enabled = false;
                            m_status_modifier_labels[i].text = string.Empty;
                        }   
                    }

                    // With no target position, the ability text and the select-target instruction
                    // are shown in place of the matchup.
                    if ( m_current_target_position == Game_Position.INVALID )
                    {
                        m_description_panel.SetActive(true);
                        m_ability_panel_ability_description.text = ai.get_ability_description(m_current_source_actor);

                        this.initialize_target_panel( E_Target_Panel_State.ETPS_Instruction );

                        m_right_name.text = string.Empty;
                        m_target_instruction.text = String_Table.look_up(table_id, C_SELECT_TARGET_INSTRUCTION_ID);
                    }
                    else
                    {
                        m_matchup_panel.SetActive(true);

                        m_ability_description_armor_matchup_sprite.enabled = false;
                        m_ability_description_armor_matchup.text = string.Empty;
                        if ( m_current_affected_actors.Count > 0 )
                        {
                            E_Damage_Type damage_type = ai.get_ability( m_current_source_actor ).get_ability_damage_type();
                            // Only the first defense type of each target is considered.
                            E_Defense_Type defense_type = m_current_affected_actors[0].m_defensive_types[0];

                            bool all_targets_same = true;
                            // For example, targets with Heavy, Heavy and Light first defenses set
                            // all_targets_same to false, so the text ends with the mixed label and
                            // the icon stays disabled.
                            foreach ( Actor decoy_actor in m_current_affected_actors )
                            {
                                if ( decoy_actor.m_defensive_types[0] != defense_type )
                                {
                                    all_targets_same = false;
                                    break;
                                }
                            }

                            // An ability whose damage type is None shows no matchup text at all.
                            if ( damage_type != E_Damage_Type.None )
                            {
                                string d = C_DAMAGE_TYPES[(int)damage_type];
                                // The text is built from separate lookups: the damage name, then
                                // the versus label, then either the shared defense name or the
                                // mixed label.
                                m_ability_description_armor_matchup.text = String_Table.look_up(table_id, d) + String_Table.look_up(table_id, C_VERSUS_LABEL_ID); 

                                if ( all_targets_same )
                                {
                                    string df = C_DEFENSE_TYPES[(int)defense_type];
                                    m_ability_description_armor_matchup.text += String_Table.look_up(table_id, df);

                                    E_Matchup_Result type_result = Damage_Calculator.get_matchup_result(damage_type, defense_type);
                                    m_ability_description_armor_matchup_sprite.enabled = true;
                                    // Negative reuses the positive icon in red, flipped by a -1 Y
                                    // scale. The positive case sets the scale back to 1 so an
                                    // earlier flip does not carry over.
                                    switch( type_result )
                                    {
                                        case E_Matchup_Result.EMR_Positive:
                                            m_ability_description_armor_matchup_sprite.sprite = m_positive_effect_sprite;
                                            m_ability_description_armor_matchup_sprite.color = Colors.C_GOLD;
                                            m_ability_description_armor_matchup_sprite.transform.localScale = new Vector3(1.00f, 1.00f, 1.00f);
                                            break;
                                        case E_Matchup_Result.EMR_Neutral:
                                            m_ability_description_armor_matchup_sprite.sprite = m_neutral_effect_sprite;
                                            m_ability_description_armor_matchup_sprite.color = Colors.C_DARK_GREY;
                                            break;
                                        case E_Matchup_Result.EMR_Negative:
                                            m_ability_description_armor_matchup_sprite.sprite = m_positive_effect_sprite;
                                            m_ability_description_armor_matchup_sprite.color = Colors.C_RED;
                                            m_ability_description_armor_matchup_sprite.transform.localScale = new Vector3(1.00f, -1.00f, 1.00f);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                else
                                {
                                    m_ability_description_armor_matchup.text += String_Table.look_up(table_id, C_MIXED_DEFENSE_TYPES_ID);
                                    m_ability_description_armor_matchup_sprite.sprite = null;
                                }

                               
                            }
                            else
                            {
                                m_ability_description_armor_matchup.text = string.Empty;
                            }
                            
                        }


                        // All modifier slots are hidden first. The loop below then fills one slot
                        // per modifier by a running count, so m_current_modifiers must not hold
                        // more entries than there are slots.
                        for ( int i = 0; i < m_action_modifier_sprites.Length; ++i )
                        {
                            m_action_modifier_sprites[i].enabled = false;
                            m_action_modifier_labels[i].enabled = false;
                        }

                    
                        int count = 0;
                        foreach( Effect_Output_Modifier o in m_current_modifiers )
                        {
                            // Any result other than EMR_Positive is drawn as the red, flipped
                            // icon.
                            Color c = o.result == E_Matchup_Result.EMR_Positive ? Colors.C_GOLD : Colors.C_RED;
                            m_action_modifier_sprites[count].enabled = true;
                            m_action_modifier_labels[count].enabled = true;

                            m_action_modifier_sprites[count].sprite = m_positive_effect_sprite;
                            m_action_modifier_sprites[count].color = c;
                            m_action_modifier_sprites[count].transform.localScale = o.result == E_Matchup_Result.EMR_Positive ? Vector3.one : new Vector3(1.00f, -1.00f, 1.00f);

                            // Modifier types not listed in the switch look up the "UNKNOWN" key.
                            string i = "UNKNOWN";
                            switch( o.type )
                            {
                                case E_Modifier_Type.EMT_Flanking:
                                    i = "flanking";
                                    break;
                                case E_Modifier_Type.EMT_Behind:
                                    i = "behind";
                                    break;
                                case E_Modifier_Type.EMT_Above:
                                    i = "above";
                                    break;
                                case E_Modifier_Type.EMT_Below:
                                    i = "below";
                                    break;
                                case E_Modifier_Type.EMT_Collision:
                                    i = "collision";
                                    break;
                                case E_Modifier_Type.EMT_Fall:
                                    i = "fall";
                                    break;
                            }
                            m_action_modifier_labels[count].text = String_Table.look_up(table_id, i);
                            m_action_modifier_labels[count].color = c;

                            ++count;
                        }
                        
                        // Three or more targets show only the first three portraits and no name.
                        // One target also shows its name and an actor stand. Zero targets show the
                        // no-target label.
                        if ( m_current_affected_actors.Count >= 3 )
                        {
                            initialize_target_panel( E_Target_Panel_State.ETPS_Three );
                            m_right_name.text = string.Empty;
                            for ( int i = 0; i < 3; ++i )
                            {
                                m_three_targets_sprites[i].sprite = m_current_affected_actors[i].get_model().get_sprite_renderer().sprite;
                                m_three_targets_sprites[i].SetNativeSize();

                                // Positions were reset in initialize_target_panel just above, so
                                // adding the offset here raises a "Gaia" portrait exactly once per
                                // rebuild.
                                if (m_current_affected_actors[i].get_character_definition().get_UI_display_name().Equals("Gaia"))
                                {
                                    m_three_targets_sprites[i].rectTransform.localPosition = m_three_targets_sprites[i].rectTransform.localPosition + new Vector3(0.0f, C_GAIA_Y_OFFSET, 0.0f);
                                }
                            }
                        }
                        else if ( m_current_affected_actors.Count == 2 )
                        {
                            initialize_target_panel( E_Target_Panel_State.ETPS_Two );
                            m_right_name.text = string.Empty;
                            for ( int i = 0; i < 2; ++i )
                            {
                                m_two_targets_sprites[i].sprite = m_current_affected_actors[i].get_model().get_sprite_renderer().sprite;
                                m_two_targets_sprites[i].SetNativeSize();

                                if ( m_current_affected_actors[i].get_character_definition().get_UI_display_name().Equals("Gaia") )
                                {
                                    m_two_targets_sprites[i].rectTransform.localPosition = m_two_targets_sprites[i].rectTransform.localPosition + new Vector3(0.0f, C_GAIA_Y_OFFSET, 0.0f);
                                }
                            }
                        }
                        else if ( m_current_affected_actors.Count == 1 )
                        {
                            initialize_target_panel( E_Target_Panel_State.ETPS_One );
                            m_right_name.text = m_current_affected_actors[0].get_UI_display_name();

                            m_single_target_sprite.gameObject.SetActive(true);
                            m_single_target_sprite.sprite = m_current_affected_actors[0].get_model().get_sprite_renderer().sprite;
                            m_single_target_sprite.SetNativeSize();

                            if ( m_current_affected_actors[0].get_character_definition().get_UI_display_name().Equals("Gaia") )
                            {
                                m_single_target_sprite.rectTransform.localPosition = m_single_target_sprite.rectTransform.localPosition + new Vector3(0.0f, C_GAIA_Y_OFFSET, 0.0f);
                            }

                            m_single_target_actor_stand.set_actor(m_current_affected_actors[0]);
                            m_single_target_actor_stand.gameObject.SetActive(true);
                        }
                        else
                        {
                            // A target position with no affected actors hides every portrait root.
                            initialize_target_panel( E_Target_Panel_State.ETPS_Ground );
                            m_right_name.text = String_Table.look_up(table_id, C_NO_TARGET_ID);
                        }
                    }
                }
                else if ( m_current_source_actor != null )
                {
                    // With no ability in play, this panel shows the source actor's health as
                    // current over max, its defense type and its resources.
                    m_name_label.text = m_current_source_actor.get_UI_display_name();
                    m_current_health_label.text = string.Empty + m_current_source_actor.get_health();
                    m_max_health_label.text = "/" + m_current_source_actor.get_max_hitpoints();

                    // Only the actor's first defense type is shown.
                    string df = C_DEFENSE_TYPES[(int)m_current_source_actor.m_defensive_types[0]];
                    m_defense_label.text = String_Table.look_up(table_id, df);

                    List<Combat_Resource> resources = m_current_source_actor.get_combat_resource_package().get_resources_for_display();
                    if ( resources.Count > 0 )
                    {
                        m_resource_label.text = string.Empty;
                        // Each pass overwrites the same three labels, so only the last resource in
                        // the list stays visible.
                        foreach ( Combat_Resource s in resources )
                        {
                            m_resource_label.text = String_Table.look_up(table_id, s.m_name);
                            m_current_resource_label.text = string.Empty + s.m_amount;
                            m_max_resource_label.text = "/" + s.m_max;
                        }
                        m_resource_root.SetActive(true);
                    }
                    else
                    {
                        m_resource_root.SetActive(false);
                    }

                    m_source_actor_description_panel.SetActive(true);
                }

                // The main panel follows only the step's validity, not whether an ability or
                // target is chosen.
                if ( m_is_valid_action )
                {
                    m_main_slide_panel.slide_out();
                }
                else
                {
                    m_main_slide_panel.slide_in();
                }

                // Once a target is set, the targeted confirm button replaces the untargeted one.
                // Because this runs on every rebuild, the target sound replays on each rebuild
                // with a target, including hover changes.
                if ( m_current_target_position != Game_Position.INVALID )
                {
                    Sound_Manager.GS().play_UI_SFX_clip(m_soundFX_target);
                    m_confirm_untargeted_button.slide_in();
                    m_confirm_targeted_button.slide_out();
                }
                else
                {
                    m_confirm_untargeted_button.slide_in();
                    m_confirm_targeted_button.slide_in();
                }

                // The target panel is out only when nothing is hovered and either a target
                // position or a committed ability exists; hovering any ability slides it back in.
                if ( m_current_target_position != Game_Position.INVALID && m_current_hovered_ability == null )
                {
                    m_target_slide_panel.slide_out();   
                }
                else if ( m_current_ability != null && m_current_hovered_ability == null )
                {
                    m_target_slide_panel.slide_out();
                }
                else
                {
                    m_target_slide_panel.slide_in();
                }

                m_dirty = false;
            }
        }

        /// <summary>
        /// Runs every frame regardless of m_dirty. It uses the same count thresholds as Update, so
        /// it writes only to the portrait set that is shown.
        /// </summary>
        void LateUpdate () 
        {
            if ( m_current_source_actor != null )
            {
                m_left_sprite.sprite = m_current_source_actor.get_model().get_sprite_renderer().sprite;
            }

            if ( m_current_affected_actors.Count >= 3 )
            {
                for ( int i = 0; i < 3; ++i )
                {
                    m_three_targets_sprites[i].sprite = m_current_affected_actors[i].get_model().get_sprite_renderer().sprite;
                }
            }
            else if ( m_current_affected_actors.Count == 2 )
            {
                for ( int i = 0; i < 2; ++i )
                {
                    m_two_targets_sprites[i].sprite = m_current_affected_actors[i].get_model().get_sprite_renderer().sprite;
                }
            }
            else if ( m_current_affected_actors.Count == 1 )
            {
                m_single_target_sprite.sprite = m_current_affected_actors[0].get_model().get_sprite_renderer().sprite;
            }
        }

        /// <summary>
        /// Clears the instruction text, hides every target root and restores every portrait to its
        /// recorded default before enabling the root for state. Callers set the instruction text
        /// and the Gaia offset afterwards.
        /// </summary>
        private void initialize_target_panel( E_Target_Panel_State state )
        {
            m_target_instruction.text = string.Empty;

            m_single_target_root.SetActive(false);
            m_two_targets_root.SetActive(false);
            m_three_targets_root.SetActive(false);
            m_many_targets_image.gameObject.SetActive(false);

            m_single_target_sprite.rectTransform.localPosition = m_single_target_sprite_default_position;
            for ( int i = 0; i < m_two_targets_sprites.Length; ++i )
            {
                m_two_targets_sprites[i].rectTransform.localPosition = m_two_targets_sprites_default_positions[i];
            }
            for ( int i = 0; i < m_three_targets_sprites.Length; ++i )
            {
                m_three_targets_sprites[i].rectTransform.localPosition = m_three_targets_sprites_default_positions[i];
            }

            switch ( state )
            {
                case E_Target_Panel_State.ETPS_One:
                    m_single_target_root.SetActive(true);
                    break;
                case E_Target_Panel_State.ETPS_Two:
                    m_two_targets_root.SetActive(true);
                    break;
                case E_Target_Panel_State.ETPS_Three:
                    m_three_targets_root.SetActive(true);
                    break;
                case E_Target_Panel_State.ETPS_Many:
                    m_many_targets_image.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
        }
    }
}
