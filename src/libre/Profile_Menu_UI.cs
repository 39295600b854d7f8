/*
 * Loads stored playthrough details for each profile slot on first Start and passes each slot the
 * result, or null when none loads. Toggling slides the panel in or out; the collider is turned off
 * before sliding in and back on only through the animation-out callback.
 */
using UnityEngine;

namespace N_game
{
    public class Profile_Menu_UI : MonoBehaviour
    {
        [SerializeField]
        private UI_Profile_Slot[] m_profile_slots;

        [SerializeField]
        private UI_Slide_Panel m_slide_panel;

        [SerializeField]
        private GameObject m_collider;

        bool m_initialized = false;

        public void on_animation_out_complete()
        {
            m_collider.gameObject.SetActive(true);
        }

        public bool is_visible()
        {
            // A panel that is still sliding counts as visible even when not revealed.
            return m_slide_panel.is_revealed() || !m_slide_panel.is_finished_sliding();
        }

        public void toggle_visible()
        {
            if (m_slide_panel.is_revealed())
            {
                m_collider.gameObject.SetActive(false);
                m_slide_panel.slide_in();
            }
            else
            {
                m_slide_panel.slide_out();
            }
        }

        void Start()
        {
            if (!m_initialized)
                initialize();
        }

        void initialize()
        {
            for (int index = 0; index < m_profile_slots.Length; index++)
            {
                // Slot 0 reads the entry keyed "0", slot 1 reads "1", and so on.
                Playthrough_Persistent_Storage_Container container = 
                  Game_Storage.load_playthrough_details("" + index);

                if (container != null)
                {
                    m_profile_slots[index].initialize(container);
                }
                else
                {
                    m_profile_slots[index].initialize(null);
                }
            }
            m_initialized = true;
        }
    }
}
