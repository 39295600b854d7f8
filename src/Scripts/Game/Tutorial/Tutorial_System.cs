/*
 * Singleton that queues tutorial slides by trigger id and shows them one at a time. play_tutorial
 * looks up the first loaded Tutorial_Info with a matching chain, appends its slides, and opens one
 * if none is showing. The UI then calls on_tutorial_slide_closed, which opens the next slide or
 * ends the run. Update keeps retrying while slides wait, because show_next_slide does nothing
 * during active dialogue.
 */
using UnityEngine;
using System.Collections.Generic;
using N_social_hub_ui;

public class Tutorial_System : MonoBehaviour
{
    #region Class Members

    /// <summary>
    /// Set in Awake, so GS returns null until this component has woken.
    /// </summary>
    static private Tutorial_System m_self_reference;

    /// <summary>
    /// Once the player picks never show again, play_tutorial returns early and no slide opens, so
    /// no later close call can clear this flag.
    /// </summary>
    private bool m_never_show_tutorials;

    private List< Tutorial_Info > m_loaded_infos;

    private List< Tutorial_Slide > m_slide_queue;

    private bool m_slide_open;

    private List< string > m_tutorial_triggers_to_ignore;

    #endregion

    #region MonoBehaviour Functions

    void Awake ()
    {
        m_self_reference = this;

        m_loaded_infos = new List<Tutorial_Info>();

        m_slide_queue = new List<Tutorial_Slide>();

        m_tutorial_triggers_to_ignore = new List<string>();
    }

    void Update ()
    {
        if (m_slide_queue.Count > 0 && !is_slide_open())
        {
            show_next_slide();
        }
    }

    #endregion

    #region Public Functions

    static public Tutorial_System GS()
    {
        return m_self_reference;
    }

    /// <summary>
    /// The ignore list and the never-show flag survive a reset, so once-only tutorials stay
    /// suppressed.
    /// </summary>
    public void reset()
    {
        m_loaded_infos.Clear();
        m_slide_queue.Clear();
    }

    public void load_tutorial_info( Tutorial_Info info )
    {
        m_loaded_infos.Add( info );
    }

    public void unload_tutorial_info( Tutorial_Info info )
    {
        m_loaded_infos.Remove(info);
    }

    public void ignore_tutorial(string tutorial_trigger_id)
    {
        if(m_tutorial_triggers_to_ignore != null &&
            !m_tutorial_triggers_to_ignore.Contains( tutorial_trigger_id ))
        {
            m_tutorial_triggers_to_ignore.Add(tutorial_trigger_id);
        }
    }

    public List<string> get_ignored_tutorial_trigger_ids()
    {
        // Returns the live list, not a copy, so changes made by the caller alter which triggers
        // are skipped.
        return m_tutorial_triggers_to_ignore;
    }

    public void play_tutorial( string trigger_id )
    {
        if(m_never_show_tutorials)
        {
            return;
        }

        foreach(string s in m_tutorial_triggers_to_ignore)
        {
            if(trigger_id == s)
            {
                return;
            }
        }

        foreach(Tutorial_Info ti in m_loaded_infos)
        {
            List< Tutorial_Slide > slides = ti.get_chain_for_trigger_id(trigger_id);

            if(slides != null)
            {
                m_slide_queue.AddRange(slides);
                
                if(ti.should_only_trigger_once(trigger_id))
                {
                    // This cannot add a duplicate, because an id already in the list returned
                    // early above.
                    m_tutorial_triggers_to_ignore.Add(trigger_id);
                }

                break;
            }
        }

        if(m_slide_queue.Count > 0 && !is_slide_open())
        {
            show_next_slide();
        }
    }

    public bool has_tutorials_to_process()
    {
        return is_slide_open() || m_slide_queue.Count > 0;
    }

    public bool is_slide_open()
    {
        return m_slide_open;
    }

    #endregion

    #region Tutorial_UI Event Listener 

    /// <summary>
    /// When showing stops, the rest of the queue is dropped and the social hub buttons hidden by
    /// show_next_slide are restored.
    /// </summary>
    public void on_tutorial_slide_closed(bool never_show_again)
    {
        m_never_show_tutorials = never_show_again;
        m_slide_open = false;

        if(!m_never_show_tutorials && m_slide_queue.Count > 0)
        {
            show_next_slide();
        }
        else
        {
            m_slide_open = false;
            m_slide_queue.Clear();

            if (Social_Hub_UI.GS() != null)
            {
                Social_Hub_UI.GS().hide_buttons(false);
            }
        }
    }

    #endregion

    #region Private functions

    void show_next_slide()
    {
        if(!Prototype_GUI.GS().is_dialogue_active())
        {       
            Tutorial_Slide next = m_slide_queue[0];
            m_slide_queue.RemoveAt(0);

            // Worked out after the removal, so a queue of one slide marks that slide as the last.
            bool is_last_slide = (m_slide_queue.Count == 0);

            if (Social_Hub_UI.GS() != null)
            {
                Social_Hub_UI.GS().hide_buttons( true );
                Social_Hub_UI.GS().show_tutorial_slide( next, is_last_slide );
            }
            else
            {
                Combat_Path_UI.GS().show_tutorial_slide(next, is_last_slide);
            }

            m_slide_open = true;
        }
    }

    #endregion
}
