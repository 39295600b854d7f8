/*
 * Shows or hides the credits and resets the scrollbar to 1 each time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace N_game
{
    public class UI_Credits_Menu : MonoBehaviour
    {
        [SerializeField]
        private Scrollbar m_scrollbar;

        void Start()
        {
            m_scrollbar.value = 1.0f;
        }

        void OnEnable()
        {
            m_scrollbar.value = 1.0f;
        }

        /// <summary>
        /// Flips the object's own active flag; turning it on also runs OnEnable.
        /// </summary>
        public void toggle_visible()
        {
            gameObject.SetActive(!gameObject.activeSelf);
            m_scrollbar.value = 1.0f;
        }
    }
}
