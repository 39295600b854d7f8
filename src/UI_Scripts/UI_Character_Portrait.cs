/*
 * Shows one character image and controls whether it draws above or below its sibling portraits.
 * Foreground and background requests only record the wanted position and mark it dirty. The next
 * Update applies the change once, by moving the transform to the end or the start of its parent's
 * child list.
 */
using UnityEngine;
using UnityEngine.UI;
using N_control;
 
public class UI_Character_Portrait : MonoBehaviour
{

    private enum E_Portrait_Position
    {
        EPP_foreground,
        EPP_background
    }

    [SerializeField]
    private Image m_image;

    /// <summary>
    /// Set when the requested position changes, and cleared once Update has reordered.
    /// </summary>
    private bool m_dirty;

    /// <summary>
    /// Starts as EPP_foreground, the enum's default, so move_to_foreground does nothing until
    /// move_to_background has been called.
    /// </summary>
    private E_Portrait_Position m_portrait_position;

    private Transform m_transform;

    private void Awake()
    {
        m_transform = transform;
    }

    public void set_sprite(Sprite sprite)
    {
        m_image.sprite = sprite;
        // Disabling the Image for a null sprite hides the portrait instead of drawing an empty
        // Image.
        m_image.enabled = (sprite != null);
    }

    public void tint(Color color_to_tint)
    {
        m_image.color = color_to_tint;
    }

    public void move_to_foreground()
    {
        if (m_portrait_position != E_Portrait_Position.EPP_foreground)
        {
            m_portrait_position = E_Portrait_Position.EPP_foreground;
            m_dirty = true;
        }
    }

    public void move_to_background()
    {
        if (m_portrait_position != E_Portrait_Position.EPP_background)
        {
            m_portrait_position = E_Portrait_Position.EPP_background;
            m_dirty = true;
        }
    }

    private void Update()
    {
        if(m_dirty)
        {
            // Render priority is defined by sibling order
            if (m_portrait_position == E_Portrait_Position.EPP_background)
            {
                // The first sibling is drawn first, behind the others, and the last sibling is
                // drawn on top.
                m_transform.SetAsFirstSibling();
            }
            else if (m_portrait_position == E_Portrait_Position.EPP_foreground)
            {
                m_transform.SetAsLastSibling();
            }

            m_dirty = false;
        }
    }
}
