/*
 * Shows one actor's portrait in the character bar, together with an optional highlight and cancel
 * button. Setters and the hover and press handlers only change fields and set a dirty flag. Update
 * then pushes that state to the image, highlight, canvas group and cancel button. Hover changes
 * are passed to the parent bar so its highlight behavior can light related portraits. Press and
 * cancel fire game state machine events that carry the owning actor.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Character_Bar_Portrait : MonoBehaviour
{
    [SerializeField]
    private UI_Slide_Panel m_slide_panel;

    [SerializeField]
    private Image m_portrait;

    [SerializeField]
    private Image m_highlight;

    [SerializeField]
    private CanvasGroup m_canvas_group;

    [SerializeField]
    private UI_Slide_Panel m_cancel_button;

    private Actor m_owner;

    private N_combat_path.UI_Character_Bar m_parent_bar;

    private bool m_is_interactive;

    private bool m_show_highlight;

    private bool m_show_cancel_button;

    private bool m_dirty;

    // -------------------------------------------------------------
    void Awake()
    {
        this.reset();
    }

    // -------------------------------------------------------------
    void Start()
    {
        // Looked up here only if nothing has set it yet. The hover and cancel handlers call
        // through it.
        if (m_parent_bar == null)
        {
            m_parent_bar = this.gameObject.GetComponentInParent<N_combat_path.UI_Character_Bar>();
        }
    }

    // -------------------------------------------------------------
    public void initialize(Actor owner, bool allow_interactivity)
    {
        m_owner = owner;
        m_is_interactive = allow_interactivity;
        // reset clears the highlight and cancel-button state on each assignment, so a reused
        // portrait starts plain.
        this.reset();

        m_dirty = true;
    }

    // -------------------------------------------------------------
    public Actor get_owner()
    {
        return m_owner;
    }

    // -------------------------------------------------------------
    public UI_Slide_Panel get_slide_panel()
    {
        return m_slide_panel;
    }

    // -------------------------------------------------------------
    public void set_owner(Actor actor)
    {
        // Marked dirty only when the owner actually changes; assigning the same actor again
        // triggers no refresh.
        m_dirty |= m_owner != actor;

        m_owner = actor;
    }

    // -------------------------------------------------------------
    public void set_highlight_active(bool value)
    {
        m_dirty |= m_show_highlight != value;

        m_show_highlight = value;
    }

    // -------------------------------------------------------------
    public void on_hover_enter()
    {
        // Goes through the bar, so its highlight behavior decides whether later portraits light up
        // as well.
        m_parent_bar.highlight_actor(m_owner, true);
        m_show_cancel_button = true;
        m_dirty = true;
    }

    // -------------------------------------------------------------
    public void on_hover_exit()
    {
        m_parent_bar.highlight_actor(m_owner, false);
        m_show_cancel_button = false;
        m_dirty = true;
    }

    // -------------------------------------------------------------
    public void on_press()
    {
        N_game.Game_State_Machine.GS().fire_event(new N_game.game_state_machine_event(N_game.E_Game_State_Event_Type.SELECT_ACTOR_PORTRAIT), m_owner);
    }

    // -------------------------------------------------------------
    public void on_cancel()
    {
        // The event carries the owner, which is null for an empty portrait.
        N_game.Game_State_Machine.GS().fire_event(new N_game.game_state_machine_event(N_game.E_Game_State_Event_Type.CANCEL_PARTIAL_PLAN), m_owner);

        m_show_cancel_button = false;

        m_parent_bar.highlight_actor(m_owner, false);
    }

    // -------------------------------------------------------------
    private void reset()
    {
        m_show_highlight = false;
        m_show_cancel_button = false;

        if (m_canvas_group != null)
        {
            // Input stays off until Update finds an owned, interactive portrait.
            m_canvas_group.blocksRaycasts = false;
            m_canvas_group.interactable = false;
        }

        m_dirty = true;
    }

    // -------------------------------------------------------------
    void Update()
    {
        if (m_dirty)
        {
            if (m_canvas_group != null)
            {
                // Input is switched off first and turned back on only for an owned, interactive
                // portrait, so an empty or non-interactive portrait never takes raycasts.
                m_canvas_group.blocksRaycasts = false;
                m_canvas_group.interactable = false;
            }

            if (m_owner != null)
            {
                m_portrait.sprite = m_owner.get_portrait_sprite();
                m_portrait.enabled = true;

                if (m_is_interactive && m_canvas_group != null)
                {
                    m_canvas_group.blocksRaycasts = true;
                    m_canvas_group.interactable = true;
                }
            }
            else
            {
                m_portrait.enabled = false;
            }

            if (m_highlight != null) { m_highlight.enabled = m_show_highlight; }

            if (m_cancel_button != null)
            {
                // The cancel panel slides out while m_show_cancel_button is set, which happens
                // from hover enter until hover exit or cancel, and slides in otherwise.
                if(m_show_cancel_button)
                {
                    m_cancel_button.slide_out();
                }
                else
                {
                    m_cancel_button.slide_in();
                }
            }

            m_dirty = false;
        }
    }
} // public class UI_Character_Bar_Portrait : MonoBehaviour
