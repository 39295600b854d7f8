/*
 * Runs the conversation screen: four animated portrait slots, two dialogue panels anchored left
 * and right, a background tint and a skip button. For each line, it decides from the party list
 * and any pending overrides whether the speaker belongs on the left or the right. It then shifts
 * the left portraits so a new party speaker takes the primary slot, retargets every slot through
 * Animated_Portrait_Helper, and shows the text in the panel opposite the speaker. Panel swaps are
 * staged, so the incoming panel opens only after the outgoing one reports through
 * on_dialogue_panel_hidden. All static entry points work through the instance stored in Awake.
 * reset must run before the first line because it creates the lists that line handling reads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using N_control;
using N_dialogue_resolution;
using N_game;

/**
 * The Conversation_UI_Controller is a singleton responsible for displaying the dialogue textboxes and
 * the on-screen portraits during dialogue sequences.
 *
 * General Workflow: Call reset() before beginning a dialogue sequence. The appearance of a character
 * is triggered by a call to set_conversation_line(), which passes in the name of the new speaker,
 * who will also be displaying their portrait.
 */
public class Conversation_UI_Controller : MonoBehaviour
{

    /// <summary>
    /// Portrait name that turns a line into a confirm/cancel prompt. It is compared
    /// case-sensitively.
    /// </summary>
    private const string C_ARTEMIS_PROMPT_SPEAKER_NAME = "ARTEMIS_PROMPT";
    /// <summary>
    /// Distance in UI units that a leaving portrait is pushed past its resting x, outward on its
    /// own side of the screen.
    /// </summary>
    private const float C_CHARACTER_LEAVING_PORTRAIT_OFFSET = 280;

    [SerializeField]
    private UI_Character_Portrait m_portrait_prefab = null;

    [SerializeField]
    private Transform m_portrait_anchor = null;

    [SerializeField]
    private UI_Dialogue_Panel m_dialogue_panel_prefab = null;

    [SerializeField]
    private UI_Dialogue_Panel m_epilogue_panel_prefab = null;

    [SerializeField]
    private Transform m_left_side_dialogue_anchor = null;

    [SerializeField]
    private Transform m_right_side_dialogue_anchor = null;

    [SerializeField]
    private GameObject m_background_tint = null;

    [SerializeField]
    private UI_Skip_Button m_skip_button = null;

    /// <summary>
    /// Set in Awake. Every static method dereferences it, so none of them can be used before Awake
    /// has run.
    /// </summary>
    private static Conversation_UI_Controller m_self_reference;
    private UI_Dialogue_Panel m_left_side_dialogue_panel;
    private UI_Dialogue_Panel m_right_side_dialogue_panel;
    /// <summary>
    /// Set when a panel must open but the opposite panel is still visible. on_dialogue_panel_hidden
    /// consumes the flag once that panel has hidden.
    /// </summary>
    private bool m_needs_left_side_dialogue_panel_enabled;
    private bool m_needs_right_side_dialogue_panel_enabled;
    /// <summary>
    /// Holds one portrait per slot, indexed by the integer value of E_Portrait_Slots. The retarget
    /// loop casts the index back to a slot, so array position and slot value must agree.
    /// </summary>
    private Animated_Portrait[] m_conversation_portraits;
    /// <summary>
    /// Set by the override methods. The next set_conversation_line applies the flag to its speaker
    /// and clears it.
    /// </summary>
    private bool m_pending_right_override;
    private bool m_pending_left_override;
    /// <summary>
    /// Names forced to one side for the rest of the conversation. reset replaces them with empty
    /// lists.
    /// </summary>
    private List<string> m_left_side_overrides;
    private List<string> m_right_side_overrides;
    /// <summary>
    /// Names shown on the left unless overridden. The list is filled lazily on the first line after
    /// reset.
    /// </summary>
    private List<string> m_party_members;
    /// <summary>
    /// Only Awake sets this to true. After hide_skip_button clears it, reset leaves it cleared, so
    /// the button stays hidden on later lines.
    /// </summary>
    private bool m_is_skip_enabled;

    private void Awake()
    {
        m_self_reference = this;

        m_background_tint.gameObject.SetActive(false);

        // Both panels come from one prefab. SetParent with false keeps the prefab's local layout
        // relative to each anchor rather than its world position.
        m_left_side_dialogue_panel = Instantiate(m_dialogue_panel_prefab, Vector3.zero, Quaternion.identity) as UI_Dialogue_Panel;
        m_left_side_dialogue_panel.transform.SetParent(m_left_side_dialogue_anchor, false);
        m_right_side_dialogue_panel = Instantiate(m_dialogue_panel_prefab, Vector3.zero, Quaternion.identity) as UI_Dialogue_Panel;
        m_right_side_dialogue_panel.transform.SetParent(m_right_side_dialogue_anchor, false);
        
        // All four portraits share one parent, so their sibling order decides which one draws on
        // top.
        m_conversation_portraits = new Animated_Portrait[4];
        for(int i = 0; i < m_conversation_portraits.Length; i++)
        {
            UI_Character_Portrait portrait = Instantiate(m_portrait_prefab);
            portrait.transform.SetParent(m_portrait_anchor, false);
            m_conversation_portraits[i] = new Animated_Portrait(portrait);
        }

        // Skipping is allowed, but the button stays hidden until the first line appears.
        m_is_skip_enabled = true;
        m_self_reference.m_skip_button.gameObject.SetActive(false);
    }

    private void Update()
    {
        foreach(Animated_Portrait portrait in m_conversation_portraits)
        {
            // Advances every slot's animation once per frame.
            portrait.update();
        }
    }

    public static void reset()
    {
        foreach(Animated_Portrait portrait in m_self_reference.m_conversation_portraits)
        {
            portrait.reset();
        }

        m_self_reference.m_left_side_dialogue_panel.set_enabled(false);
        m_self_reference.m_right_side_dialogue_panel.set_enabled(false);
        m_self_reference.m_background_tint.gameObject.SetActive(false);

        // These lists are created here rather than in Awake. Calling set_conversation_line before
        // any reset would dereference null lists.
        m_self_reference.m_left_side_overrides = new List<string>();
        m_self_reference.m_right_side_overrides = new List<string>();
        // An empty party list makes the next line rebuild it, so party changes between
        // conversations are picked up.
        m_self_reference.m_party_members = new List<string>();

        m_self_reference.m_pending_right_override = false;
        m_self_reference.m_pending_left_override = false;

        m_self_reference.m_skip_button.gameObject.SetActive(false);
    }

    public static void hide_portrait(E_Conversation_Position position)
    {
        // ECP_left slides out both left slots, ECP_right slides out only the right primary slot,
        // and any other value does nothing.
        switch(position)
        {
            case E_Conversation_Position.ECP_left:
                slide_offscreen(E_Portrait_Slots.EPS_LEFT_PRIMARY);
                slide_offscreen(E_Portrait_Slots.EPS_LEFT_SECONDARY);
                break;
            case E_Conversation_Position.ECP_right:
                slide_offscreen(E_Portrait_Slots.EPS_RIGHT_PRIMARY);
                break;
        }
    }

    public static void hide_skip_button()
    {
        m_self_reference.m_is_skip_enabled = false;
        m_self_reference.m_skip_button.gameObject.SetActive(false);
    }

    public static void override_character_position_to_right()
    {
        // Affects only the next line's speaker. That speaker is recorded and stays on the right
        // until reset.
        m_self_reference.m_pending_right_override = true;
    }

    public static void override_character_position_to_left()
    {
        m_self_reference.m_pending_left_override = true;
    }

    public static void set_conversation_line(string speaker_name, string line)
    {
        if (!m_self_reference.m_background_tint.gameObject.activeSelf)
        {
            m_self_reference.m_background_tint.gameObject.SetActive(true);
        }

        m_self_reference.set_conversation_line_impl(speaker_name, line);

        if(m_self_reference.m_is_skip_enabled)
        {
            m_self_reference.m_skip_button.gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Completes a staged panel swap. When the left panel has hidden while the right was waiting,
    /// the right opens, and the same applies the other way round. Each flag is cleared once used.
    /// </summary>
    public static void on_dialogue_panel_hidden(UI_Dialogue_Panel panel)
    {
        if(panel == m_self_reference.m_left_side_dialogue_panel &&
           m_self_reference.m_needs_right_side_dialogue_panel_enabled)
        {
            m_self_reference.m_right_side_dialogue_panel.set_enabled(true);
            m_self_reference.m_needs_right_side_dialogue_panel_enabled = false;
        }
        else if(panel == m_self_reference.m_right_side_dialogue_panel &&
                m_self_reference.m_needs_left_side_dialogue_panel_enabled)
        {
            m_self_reference.m_left_side_dialogue_panel.set_enabled(true);
            m_self_reference.m_needs_left_side_dialogue_panel_enabled = false;
        }
    }

    private static void slide_offscreen(E_Portrait_Slots slot)
    {
        Animated_Portrait portrait = m_self_reference.m_conversation_portraits[(int)slot];
        // The target comes from the portrait's current name at its own slot and is then pushed
        // outward. For example, "nyx" in left primary rests at x = -400 and slides to -680, and
        // "lysander" in right primary moves from 550 to 830.
        Animated_Portrait.Portrait_Keyframe target = Animated_Portrait_Helper.get_target_scale_and_position(portrait.m_portrait_name, slot);

        if (slot == E_Portrait_Slots.EPS_LEFT_PRIMARY || slot == E_Portrait_Slots.EPS_LEFT_SECONDARY)
        {
            target.position.x -= C_CHARACTER_LEAVING_PORTRAIT_OFFSET;
        }
        else
        {
            target.position.x += C_CHARACTER_LEAVING_PORTRAIT_OFFSET;
        }

        portrait.setup_animation(target);
        portrait.m_is_exit_animation = true;
        // m_anim is assigned after setup_animation, so this value is the one that stands for the
        // slide.
        portrait.m_anim = E_Portrait_Anim.EPA_SLIDING_OFF_SCREEN;
    }

    public static void use_epilogue_dialogue_textboxes()
    {
        // Unity's Destroy takes effect at the end of the frame, but the fields point at the new
        // panels straight away. Any pending open flags then apply to the new panels.
        Destroy(m_self_reference.m_left_side_dialogue_panel.gameObject);
        Destroy(m_self_reference.m_right_side_dialogue_panel.gameObject);

        m_self_reference.m_left_side_dialogue_panel = Instantiate(m_self_reference.m_epilogue_panel_prefab, Vector3.zero, Quaternion.identity) as UI_Dialogue_Panel;
        m_self_reference.m_left_side_dialogue_panel.transform.SetParent(m_self_reference.m_left_side_dialogue_anchor, false);
        m_self_reference.m_right_side_dialogue_panel = Instantiate(m_self_reference.m_epilogue_panel_prefab, Vector3.zero, Quaternion.identity) as UI_Dialogue_Panel;
        m_self_reference.m_right_side_dialogue_panel.transform.SetParent(m_self_reference.m_right_side_dialogue_anchor, false);
    }

    public static void use_default_dialogue_textboxes()
    {
        Destroy(m_self_reference.m_left_side_dialogue_panel.gameObject);
        Destroy(m_self_reference.m_right_side_dialogue_panel.gameObject);

        // Mirrors use_epilogue_dialogue_textboxes but rebuilds both panels from the default
        // prefab.
        m_self_reference.m_left_side_dialogue_panel = Instantiate(m_self_reference.m_dialogue_panel_prefab, Vector3.zero, Quaternion.identity) as UI_Dialogue_Panel;
        m_self_reference.m_left_side_dialogue_panel.transform.SetParent(m_self_reference.m_left_side_dialogue_anchor, false);
        m_self_reference.m_right_side_dialogue_panel = Instantiate(m_self_reference.m_dialogue_panel_prefab, Vector3.zero, Quaternion.identity) as UI_Dialogue_Panel;
        m_self_reference.m_right_side_dialogue_panel.transform.SetParent(m_self_reference.m_right_side_dialogue_anchor, false);
    }

    public void on_skip_button_pressed()
    {
        // Clears the conversation UI before asking the control system to skip, so nothing from the
        // skipped dialogue stays visible.
        reset();
        Control_System.GS().request_skip_dialogue();
    }

    private void new_party_speaker_animation_setup_helper(string portrait_name, Sprite speaker_portrait)
    {
        // The array elements are passed by ref, so the swap inside writes straight back into slots
        // 0 and 2.
        new_party_speaker_animation_setup(portrait_name,
                                          speaker_portrait,
                                          ref m_conversation_portraits[0], // left primary
                                          ref m_conversation_portraits[2]  // left secondary
                                         );
    }

    /// <summary>
    /// Moves the current left primary portrait into the secondary slot and reuses the object from
    /// the secondary slot for the new speaker. Whoever was in secondary loses its place, and its
    /// sprite and name are overwritten.
    /// </summary>
    private void new_party_speaker_animation_setup(string     portrait_name,
                                                   Sprite     speaker_portrait,
                                                   ref Animated_Portrait lp_port,
                                                   ref Animated_Portrait ls_port)
    {
        // Captured before the swap. A null name means no left speaker has appeared since the slots
        // were last reset.
        bool prev_lp_port_was_null = false;
        if (lp_port.m_portrait_name == null)
        {
            prev_lp_port_was_null = true;
        }

        // Store previous port in temp; slide it over toward the center
        Animated_Portrait temp = ls_port;
        ls_port = lp_port;
        ls_port.m_anim = E_Portrait_Anim.EPA_TRANSITION_TO_TARGET;
        ls_port.m_portrait.tint(Color.gray);

        // Store new port in left primary
        lp_port = temp;
        lp_port.m_portrait.tint(Color.white);
        lp_port.m_portrait.set_sprite(speaker_portrait);
        lp_port.m_portrait_name = portrait_name;

        Animated_Portrait.Portrait_Keyframe target_lp_port = Animated_Portrait_Helper.get_target_scale_and_position(portrait_name, E_Portrait_Slots.EPS_LEFT_SECONDARY);
        // The new speaker starts at the secondary-slot target for its own name, and the retarget
        // loop later animates it to the primary position. With no earlier left speaker it gets
        // EPA_APPEAR instead, so the loop snaps it directly to the primary position.
        lp_port.set_pos_and_scale(target_lp_port);
        if (prev_lp_port_was_null)
        {
            lp_port.m_anim = E_Portrait_Anim.EPA_APPEAR;
        }
        else
        {
            lp_port.m_anim = E_Portrait_Anim.EPA_TRANSITION_TO_TARGET;
        }
    }

    private void build_party_member_list()
    {

        // Diona and brasidas_noshield are always added, and the others only if the detail manager
        // reports them in the party. The names are later matched with a case-sensitive Contains,
        // so "Diona" does not match a speaker written as "diona".
        m_party_members.Add("Diona");
        m_party_members.Add("brasidas_noshield");

        if (dialogue_resolution_system.GS().get_detail_manager().is_Nephele_in_party())
        {
            m_party_members.Add("Nephele");
        }
        if (dialogue_resolution_system.GS().get_detail_manager().is_Brasidas_in_party())
        {
            m_party_members.Add("Brasidas");
        }
        if (dialogue_resolution_system.GS().get_detail_manager().is_Scylax_in_party())
        {
            m_party_members.Add("Scylax");
        }
    }

    /* 
     * Take the speaker name and output two things: an identifier corresponding to the 
     * animation data used to appear on-screen, and the char name to be displayed for the
     * dialogue box
     */
    private void get_portrait_and_display_name(out string portrait_name, out string display_name, string speaker_name)
    {
        // For example, "Guard (makarios)" has "(" at 6 and ")" at 15. It gives display "Guard "
        // with a trailing space and portrait "makarios", a length of 15 - 6 - 1 = 8. Without "("
        // both outputs are the whole name. A "(" with no ")" after it gives a negative length, and
        // Substring throws.
        portrait_name = speaker_name;
        display_name = speaker_name;
        int begin_paren_i = speaker_name.IndexOf("(");
        int end_paren_i = speaker_name.IndexOf(")");
        if (begin_paren_i != -1)
        {
            display_name = speaker_name.Substring(0, begin_paren_i);
            portrait_name = speaker_name.Substring(begin_paren_i + 1, ((end_paren_i - begin_paren_i) - 1));
        }
    }

    private void remove_if_duplicate(Animated_Portrait portrait, string portrait_name)
    {
        if(portrait.m_portrait_name == portrait_name)
        {
            // Only the image is cleared. The name stays, so the slot is still retargeted by that
            // name.
            portrait.m_portrait.set_sprite(null);
        }
    }

    private void set_conversation_line_impl(string speaker_name, string line)
    {
        // Diona is always added, so the list cannot be empty again until the next reset.
        if(m_party_members.Count == 0)
        {
            build_party_member_list();
        }

        for (int i = 0; i < m_conversation_portraits.Length; i++)
        {
            // Finishes any running animation so each slot is at its settled state before slots are
            // swapped and new targets are set.
            m_conversation_portraits[i].force_finish_animation();
        }

        string portrait_name;
        string display_name;
        get_portrait_and_display_name(out portrait_name, out display_name, speaker_name);

        // The override is stored under the parsed portrait name. A matching portrait on the
        // opposite side has its image cleared so the character is not shown on both sides. If both
        // flags are pending, the name enters both lists, and the left list wins in
        // is_speaker_on_left_side.
        if(m_pending_left_override)
        {
            m_left_side_overrides.Add(portrait_name);
            m_pending_left_override = false;
            remove_if_duplicate(m_conversation_portraits[(int)E_Portrait_Slots.EPS_RIGHT_PRIMARY], portrait_name);
            remove_if_duplicate(m_conversation_portraits[(int)E_Portrait_Slots.EPS_RIGHT_SECONDARY], portrait_name);
        }
        if(m_pending_right_override)
        {
            m_right_side_overrides.Add(portrait_name);
            m_pending_right_override = false;
            remove_if_duplicate(m_conversation_portraits[(int)E_Portrait_Slots.EPS_LEFT_PRIMARY], portrait_name);
            remove_if_duplicate(m_conversation_portraits[(int)E_Portrait_Slots.EPS_LEFT_SECONDARY], portrait_name);
        }

        bool is_speaker_on_left_side = this.is_speaker_on_left_side(portrait_name);

        // Load the sprite for the portrait to display
        Sprite speaker_portrait = N_game.Asset_Manager.get_character_portrait_large(portrait_name);

        // A null sprite means no large portrait exists for this name, and the speaker is shown by
        // text only.
        bool is_valid_portrait_for_speaker = (speaker_portrait != null);

        if (is_valid_portrait_for_speaker)
        {
            if (is_speaker_on_left_side)
            {
                // A speaker already in left primary keeps its place, and only the draw order
                // changes.
                if (m_conversation_portraits[(int)E_Portrait_Slots.EPS_LEFT_PRIMARY].m_portrait_name != portrait_name)
                {
                    new_party_speaker_animation_setup_helper(portrait_name, speaker_portrait);
                }
                m_conversation_portraits[(int)E_Portrait_Slots.EPS_LEFT_PRIMARY].m_portrait.move_to_foreground();
                m_conversation_portraits[(int)E_Portrait_Slots.EPS_RIGHT_PRIMARY].m_portrait.move_to_background();
                m_conversation_portraits[(int)E_Portrait_Slots.EPS_LEFT_SECONDARY].m_portrait.move_to_background();
                m_conversation_portraits[(int)E_Portrait_Slots.EPS_RIGHT_SECONDARY].m_portrait.move_to_background();
            }
            else
            {
                // The right side uses one slot. Its sprite and name are replaced in place with no
                // sliding shift.
                m_conversation_portraits[(int)E_Portrait_Slots.EPS_RIGHT_PRIMARY].m_portrait.set_sprite(speaker_portrait);
                m_conversation_portraits[(int)E_Portrait_Slots.EPS_RIGHT_PRIMARY].m_portrait_name = portrait_name;
                m_conversation_portraits[(int)E_Portrait_Slots.EPS_RIGHT_PRIMARY].m_portrait.move_to_foreground();
                m_conversation_portraits[(int)E_Portrait_Slots.EPS_LEFT_PRIMARY].m_portrait.move_to_background();
                m_conversation_portraits[(int)E_Portrait_Slots.EPS_LEFT_SECONDARY].m_portrait.move_to_background();
            }
        }
        else
        {
            // Without a portrait, a right-side speaker clears the right primary image. The left
            // portraits stay on screen but drop behind.
            if(!is_speaker_on_left_side)
            {
                m_conversation_portraits[(int)E_Portrait_Slots.EPS_RIGHT_PRIMARY].m_portrait.set_sprite(null);
            }
            m_conversation_portraits[(int)E_Portrait_Slots.EPS_LEFT_PRIMARY].m_portrait.move_to_background();
            m_conversation_portraits[(int)E_Portrait_Slots.EPS_LEFT_SECONDARY].m_portrait.move_to_background();
        }

        for (int i = 0; i < m_conversation_portraits.Length; i++)
        {
            // Each slot is retargeted by its current name. Slots in EPA_TRANSITION_TO_TARGET
            // animate there, and the rest snap. For example, when "nyx" replaces "diona" on the
            // left, slot 0 moves from (-750, -300) at 0.92 to (-400, -300) at 1. Meanwhile diona
            // in slot 2 moves from (-416, -300) to (-750, -300) at scale (-0.92, 0.92).
            Animated_Portrait.Portrait_Keyframe new_target = Animated_Portrait_Helper.get_target_scale_and_position(m_conversation_portraits[i].m_portrait_name,
                                                                                                               (E_Portrait_Slots)i);
            if (m_conversation_portraits[i].m_anim == E_Portrait_Anim.EPA_TRANSITION_TO_TARGET)
            {
                m_conversation_portraits[i].setup_animation(new_target);
            }
            else
            {
                m_conversation_portraits[i].set_pos_and_scale(new_target);
            }
        }
        
        // The text opens on the side opposite the speaker's portrait, so a left speaker uses the
        // right panel. If the panel being closed is still shown, opening waits for
        // on_dialogue_panel_hidden, so the two never show together.
        UI_Dialogue_Panel which_panel = null;
        if (is_speaker_on_left_side)
        {
            if (m_left_side_dialogue_panel.is_enabled())
            {
                m_needs_right_side_dialogue_panel_enabled = true;
            }
            else
            {
                m_right_side_dialogue_panel.set_enabled(true);
            }
            m_left_side_dialogue_panel.set_enabled(false);
            which_panel = m_right_side_dialogue_panel;
        }
        else
        {
            if (m_right_side_dialogue_panel.is_enabled())
            {
                m_needs_left_side_dialogue_panel_enabled = true;
            }
            else
            {
                m_left_side_dialogue_panel.set_enabled(true);
            }
            m_right_side_dialogue_panel.set_enabled(false);
            which_panel = m_left_side_dialogue_panel;
        }

        which_panel.set_speaker_name(display_name);
        which_panel.set_dialogue_text(line);
        which_panel.set_frame_click_delegate(Control_System.GS().request_continue_dialogue);
        which_panel.set_text_click_delegate(Control_System.GS().request_continue_dialogue);
        which_panel.set_skip_click_delegate(Control_System.GS().request_skip_dialogue);
        // NOTE: Buttons should either be null for prompts or the artemis prompt option below
        which_panel.set_button_click_delegate(null);
        which_panel.set_confirm_button_click_delegate(null);
        which_panel.set_cancel_button_click_delegate(null);

        // Frame, text and skip clicks are removed here, so only confirm or cancel can advance past
        // the prompt.
        if(portrait_name.Equals(C_ARTEMIS_PROMPT_SPEAKER_NAME))
        {
            which_panel.set_confirm_button_click_delegate(Control_System.GS().request_continue_dialogue);
            which_panel.set_cancel_button_click_delegate(Game_State_Machine.GS().queue_jump_back_to_athens_agora_and_continue_dialogue);
            which_panel.set_frame_click_delegate(null);
            which_panel.set_text_click_delegate(null);
            which_panel.set_skip_click_delegate(null);
            which_panel.set_button_click_delegate(null);
        }
    }

    private bool is_speaker_on_left_side(string portrait_name)
    {
        // Overrides are checked on the trimmed name, left before right. Party membership uses the
        // untrimmed name, case-sensitively, and anything unmatched goes right. For example,
        // "Nephele" is on the left only while in the party, and "Lysander" is always on the right
        // unless overridden.
        string trimmed_name = portrait_name.Trim();
        if(m_left_side_overrides.Contains(trimmed_name))
        {
            return true;
        }

        if(m_right_side_overrides.Contains(trimmed_name))
        {
            return false;
        }

        if (m_party_members.Contains(portrait_name))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Conditional("DEBUG") drops calls to this method unless DEBUG is defined. It asserts that no
    /// name appears in both override lists.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    private void debug_verify_no_override_overlap()
    {
        foreach(string override_name in m_right_side_overrides)
        {
            if(m_left_side_overrides.Contains(override_name))
            {
                System.Diagnostics.Debug.Assert(false, override_name + " exists in both lists! Help!");
            }
        }
    }
}
