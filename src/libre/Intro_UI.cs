/*
 * Plays the title-screen intro, then waits for the player's first touch to open the title menu.
 * start_animation runs a coroutine that first finds the cinematic camera. On the first run only,
 * it fades a logo in and out, pans the camera and fades in the title; later runs jump to the end
 * state and only fade the backdrop. When the coroutine ends it records that the sequence has run
 * and arms the touch collider and instructions; on_touch then hides them and toggles the title
 * menu. Awake stores a static reference so other code can reach the instance through GS.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Diagnostics;
using N_game;

public class Intro_UI : MonoBehaviour
{
    /// <summary>
    /// Timing and camera settings for one intro variant. Durations are in seconds and become whole
    /// milliseconds when eased values are built from them.
    /// </summary>
    [System.Serializable]
    private class Intro_Data
    {
        [SerializeField]
        public float m_logo_fade_duration;

        [SerializeField]
        public float m_logo_hold_duration;

        [SerializeField]
        public float m_camera_pan_duration;

        [SerializeField]
        public Vector3 m_camera_start_position;

        [SerializeField]
        public Vector3 m_camera_end_position;

        [SerializeField]
        public EaseType m_background_color_ease_type;

        [SerializeField]
        public float m_background_fade_duration;

        [SerializeField]
        public float m_title_fade_duration;

        [SerializeField]
        public float m_post_title_wait_duration;

        [SerializeField]
        public float m_instruction_fade_duration;

        [SerializeField]
        public float m_instruction_wait_duration;
    }

    [SerializeField]
    private Image m_logo_image, m_logo_bg, m_title_image;

    [SerializeField]
    private Text m_instructions_text;
    [SerializeField]
    private GameObject m_collider;
    [SerializeField]
    private UI_Title_Menu m_title_menu;
    [SerializeField]
    private Profile_Menu_UI m_profile_menu;
    [SerializeField]
    private Block_Mesh_Renderer m_block_mesh_renderer;

    [SerializeField]
    private Intro_Data[] m_animation_data;

    /// <summary>
    /// Only the entry at this index is used by perform_intro_animation, so it must lie within
    /// m_animation_data.
    /// </summary>
    [SerializeField]
    private int m_animation_data_index;

    /// <summary>
    /// Set in Awake and returned by GS; if more than one instance awakens, the last one wins.
    /// </summary>
    private static Intro_UI m_self_reference;
    private Transform m_camera_transform;
    private GameObject m_current_block_mesh;
    /// <summary>
    /// Starts false, becomes true only in on_restart_instructions and false again in on_touch, so
    /// touches are ignored until the intro has finished or instructions are restarted.
    /// </summary>
    private bool m_allow_interaction;

    void Awake()
    {
        m_self_reference = this;

        // Starting the game here ties it to this object loading, ahead of any Start method in the
        // scene.
        Game_State_Machine.GS().start_game();
    }

    public void on_touch()
    {
        // Touches count only when interaction is armed and neither menu reports being visible; the
        // profile menu's is_visible also covers a panel that is still sliding.
        if (m_allow_interaction &&
          !m_profile_menu.is_visible() &&
          !m_title_menu.is_visible())
        {
            // Disarming and disabling the collider first keeps a second touch from toggling the
            // title menu again.
            m_allow_interaction = false;
            m_collider.SetActive(false);

            // Stops anything this component is still running, such as the intro coroutine, before
            // the menu opens.
            StopAllCoroutines();

            m_instructions_text.GetComponent<Animator>().SetBool(
              "SHOW_INSTRUCTIONS", false);

            Color color = m_instructions_text.color;
            color.a = 0.0f;
            m_instructions_text.color = color;

            m_title_menu.toggle_visible();
        }
    }

    /// <summary>
    /// Re-arms the touch collider and turns the instruction text back on. It is called at the end
    /// of the intro and can be called later to return to the waiting state.
    /// </summary>
    public void on_restart_instructions()
    {
        m_allow_interaction = true;
        m_collider.SetActive(true);

        Color color = m_instructions_text.color;
        color.a = 42.0f;
        m_instructions_text.color = color;

        m_instructions_text.GetComponent<Animator>().SetBool(
          "SHOW_INSTRUCTIONS", true);

    }

    public static Intro_UI GS()
    {
        return m_self_reference;
    }

    /// <summary>
    /// Must be called for the intro to play, because nothing in this class starts it on its own.
    /// </summary>
    public void start_animation()
    {
        StartCoroutine(perform_intro_animation());
    }

    [Conditional("DEBUG")]
    private void OnGUI()
    {
    }


    private IEnumerator perform_intro_animation()
    {
        // Selects the intro variant; its settings stay fixed for the whole coroutine.
        Intro_Data data = m_animation_data[m_animation_data_index];

        // Polls once per frame until Camera_Controller exists, then caches its cinematic camera
        // transform. The loop repeats only while the transform is still null.
        while (m_camera_transform == null)
        {
            if (Camera_Controller.GS() != null)
                m_camera_transform = Camera_Controller.GS().get_cinematic_camera().transform;

            yield return null;
        }

        // Places the camera at the start pose before the first-run check, on both paths.
        m_camera_transform.localPosition = data.m_camera_start_position;

        // The first run plays the full logo, pan and title animation; later runs take the short
        // path below.
        if (!Game_Systems.get_has_run_title_sequence())
        {
            // EasedValue works in whole milliseconds. A 1.5 s fade gives 1500, and each frame adds
            // deltaTime cast to int, so a 16.7 ms frame advances it by 16.
            EasedValue logo_alpha = new EasedValue(Ease.FromType(EaseType.QuadIn),
              (int)(1000.0f * data.m_logo_fade_duration), 0.0f, 1.0f);

            while (logo_alpha.is_finished() == false)
            {
                logo_alpha.update_time_with_delta(
                  (int)(1000.0f * Time.deltaTime));

                float alpha = logo_alpha.evaluate();
                Color color = m_logo_image.color;
                color.a = alpha;
                m_logo_image.color = color;

                yield return null;
            }

            // The logo stays fully opaque for the hold time before fading out.
            yield return new WaitForSeconds(data.m_logo_hold_duration);

            // Fades the logo and its backdrop out together with one eased alpha, going from 1 to
            // 0.
            logo_alpha = new EasedValue(Ease.FromType(EaseType.CubeOut),
              (int)(1000.0f * data.m_logo_fade_duration), 1.0f, 0.0f);

            while (logo_alpha.is_finished() == false)
            {
                logo_alpha.update_time_with_delta(
                  (int)(1000.0f * Time.deltaTime));

                float alpha = logo_alpha.evaluate();
                Color color = m_logo_image.color;
                color.a = alpha;
                m_logo_image.color = color;

                color = m_logo_bg.color;
                color.a = alpha;
                m_logo_bg.color = color;

                yield return null;
            }

            // Eases a fraction from 0 to 1 linearly and lerps the camera between the two stored
            // positions, so at t = 0.5 it sits halfway.
            EasedValue camera_position = new EasedValue(Ease.FromType(EaseType.Linear),
              (int)(1000.0f * data.m_camera_pan_duration), 0.0f, 1.0f);

            while (camera_position.is_finished() == false)
            {
                camera_position.update_time_with_delta(
                  (int)(1000.0f * Time.deltaTime));

                float t = camera_position.evaluate();
                m_camera_transform.localPosition = Vector3.Lerp(
                  data.m_camera_start_position, data.m_camera_end_position, t);

                yield return null;
            }

            // The title fades in last, before a fixed pause ahead of the instructions.
            EasedValue title_alpha = new EasedValue(Ease.FromType(EaseType.ExpoIn),
                (int)(1000.0f * data.m_title_fade_duration), 0.0f, 1.0f);
            while (title_alpha.is_finished() == false)
            {
                title_alpha.update_time_with_delta((int)(1000.0f * Time.deltaTime));

                float alpha = title_alpha.evaluate();
                Color color = m_title_image.color;
                color.a = alpha;
                m_title_image.color = color;

                yield return null;
            }

            yield return new WaitForSeconds(data.m_post_title_wait_duration);
        }
        else
        {
            // Short path: hide the logo, show the title and snap the camera to the end of the pan,
            // then fade only the backdrop out over the logo fade duration.
            Color color = m_logo_image.color;
            color.a = 0.0f;
            m_logo_image.color = color;

            color = m_title_image.color;
            color.a = 255.0f;
            m_title_image.color = color;

            m_camera_transform.localPosition = data.m_camera_end_position;

            EasedValue bg_alpha = new EasedValue(Ease.FromType(EaseType.CubeOut),
              (int)(1000.0f * data.m_logo_fade_duration), 1.0f, 0.0f);

            while (bg_alpha.is_finished() == false)
            {
                bg_alpha.update_time_with_delta(
                  (int)(1000.0f * Time.deltaTime));

                float alpha = bg_alpha.evaluate();
                color = m_logo_bg.color;
                color.a = alpha;
                m_logo_bg.color = color;

                yield return null;
            }
        }

        // Recorded after either path, so every later run takes the short path.
        Game_Systems.set_has_run_title_sequence();

        // Touch input is armed only now, which is why on_touch does nothing while the animation
        // plays.
        on_restart_instructions();
    }
}
