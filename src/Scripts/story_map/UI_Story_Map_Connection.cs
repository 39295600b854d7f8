/*
 * Draws one link between story map nodes and reports the node it leads to. The setters only flag
 * changes. Update redraws once when the link is dirty, showing the image only for a visible link,
 * with the active or inactive sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Story_Map_Connection : MonoBehaviour
{
    [SerializeField]
    private Image m_image;
    [SerializeField]
    private Sprite m_inactive_sprite;
    [SerializeField]
    private Sprite m_active_sprite;
    [SerializeField]
    private UI_Story_Map_CP_Node m_cp_destination;
    [SerializeField]
    private UI_Story_Map_SH_Node m_sh_destination;

    private bool m_is_visible;
    private bool m_is_active;
    private bool m_is_dirty;

    private void Awake()
    {
        m_is_dirty = true;
    }

    /// <summary>
    /// A combat path destination wins when both are set; with neither set the result is null.
    /// </summary>
    public UI_Story_Map_Node get_destination()
    {
        UI_Story_Map_Node destination;
        if(m_cp_destination != null)
        {
            destination = m_cp_destination;
        }
        else
        {
            destination = m_sh_destination;
        }
        
        return destination;
    }

    public void set_is_visible(bool value)
    {
        if (m_is_visible != value)
        {
            m_is_visible = value;
            m_is_dirty = true;
        }
    }

    public void set_active(bool value)
    {
        if (m_is_active != value)
        {
            m_is_active = value;
            m_is_dirty = true;
        }
    }

    public bool get_is_active()
    {
        return m_is_active;
    }

    private void Update()
    {
        if (m_is_dirty)
        {
            m_image.enabled = false;
            if (m_is_visible)
            {
                if(m_is_active)
                {
                    m_image.sprite = m_active_sprite;
                }
                else
                {
                    m_image.sprite = m_inactive_sprite;
                }
                m_image.enabled = true;
            }

            m_is_dirty = false;
        }
    }
}
