/*
 * Slides out a panel showing the definition of a chosen glossary entry. Through a dirty flag, the
 * label is written on the next Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Glossary_Panel : MonoBehaviour
{
    [SerializeField]
    private UI_Slide_Panel m_slide_panel;

    [SerializeField]
    private Text m_definition_label;

    private string m_definition;

    private bool m_dirty;

    public void show_entry(string entry)
    {
        m_definition = glossary_system.GS().get_definition(entry);

        m_slide_panel.slide_out();

        m_dirty = true;
    }

    /// <summary>
    /// Only slides the panel in; the last definition stays in the label.
    /// </summary>
    public void hide()
    {
        m_slide_panel.slide_in();
    }

    private void Update()
    {
        if (m_dirty)
        {
            m_definition_label.text = m_definition;
            m_dirty = false;
        }
    }
}
