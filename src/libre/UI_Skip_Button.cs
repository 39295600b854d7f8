/*
 * Fires the conversation skip only after the button has been held for m_required_press_time
 * seconds, and shows progress in a fill image.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Skip_Button : MonoBehaviour 
{
    [SerializeField]
    private Conversation_UI_Controller m_parent_panel;

    [SerializeField]
    private Image m_highlight_image;

    [SerializeField]
    private float m_required_press_time;
    private float m_current_time_pressed;
    private bool m_is_pressed;



    public void on_button_press()
    {
        m_is_pressed = true;
        m_current_time_pressed = 0.0f;
    }

    public void on_button_release()
    {
        m_is_pressed = false;
        m_current_time_pressed = 0.0f;
    }

    void OnEnable()
    {
        m_is_pressed = false;
        m_current_time_pressed = 0.0f;
    }

	void Update () 
    {
	    if (m_is_pressed)
        {
            m_current_time_pressed += Time.deltaTime;

            // Fires once per hold: the flag and timer reset, so the player must release and press
            // again to skip again.
            if (m_current_time_pressed > m_required_press_time)
            {
                m_is_pressed = false; // make sure there are no multiple
                                      // button presses
                m_current_time_pressed = 0.0f;

                if (m_parent_panel != null)
                    m_parent_panel.on_skip_button_pressed();
            }
        }

        // The fill is the held fraction, so 0.75 s of a 1.5 s requirement gives 0.5. It returns to
        // 0 after a release or a skip.
        float percent = m_current_time_pressed/m_required_press_time;
        m_highlight_image.fillAmount = percent;
	}
}
