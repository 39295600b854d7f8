/*
 * Holds a table of log category names with an empty registration hook, and a component that
 * survives scene loads and stages the new-game intro. When begin is called, the component hides
 * the profile screen and parents a blocker instance to the active camera. It then draws the actor
 * named "Diona" above the blocker and only after that resumes the paused sequences.
 */
using UnityEngine;

public static class LC
{
    public const string Achievements = "ACHIEVEMENT";
    public const string Actor_Positions = "ACTOR_POSITIONS";
    public const string AI = "AI";
    public const string Analytics = "ANALYTICS";
    public const string Animation = "ANIMATION";
    public const string Asset_Manager = "ASSET_MANAGER";
    public const string Camera = "CAMERA";
    public const string Combat_Actions = "COMBAT_ACTIONS";
    public const string Combat_Effects = "COMBAT_EFFECT";
    public const string Combat_Effects_Damage_Mods = "COMBAT_DAMAGE_MODS";
    public const string Combat_Fate = "COMBAT_FATE";
    public const string Combat_Path = "COMBAT_PATH";
    public const string Combat_Triggers = "COMBAT_TRIGGERS";
    public const string Conversation_UI = "CONVERSATION_UI";
    public const string Dialogue = "DIALOGUE";
    public const string Events = "EVENT";
    public const string Game_Storage = "GAME_STORAGE";
    public const string Glossary = "GLOSSARY";
    public const string Level_Loading = "LOADING";
    public const string Map_UI = "MAP_UI";
    public const string Pathfind = "PATHFIND";
    public const string Persistent_Storage = "PERSISTENT_STORAGE";
    public const string Player_Progress_Data = "PLAYER_PROGRESS_DATA";
    public const string Sequencer = "SEQUENCER";
    public const string Sound = "SOUND";
    public const string State_Machine = "STATE_MACHINE";
    public const string String_Table = "STRING_TABLE";
    public const string Timeline = "TIMELINE";
    public const string Timeline_Composition = "TIMELINE_COMPOSITION";

    /// <summary>
    /// The body is empty, so calling this registers nothing and has no effect.
    /// </summary>
    static public void register_logs() { }
}

namespace N_game
{
    public class New_Game_Intro_Helper : MonoBehaviour
    {
        [SerializeField]
        private Intro_UI m_intro_ui;
        [SerializeField]
        private Profile_Menu_UI m_profile_ui;

        [SerializeField]
        private GameObject m_blocker_prefab;

        // Use this for initialization
        void Awake()
        {
            // Without this the helper would be destroyed on the next scene load, and a later call
            // to begin would fail.
            DontDestroyOnLoad(gameObject);
        }

        public void begin()
        {
            // Disable profile screen
            m_profile_ui.gameObject.SetActive(false);

            GameObject blocker = Instantiate<GameObject>(m_blocker_prefab);
            // Instantiate appends "(Clone)" to the copy's name. Removing it makes the instance
            // match the prefab name, so "Blocker(Clone)" becomes "Blocker".
            blocker.name = blocker.name.Replace("(Clone)", string.Empty);
            // Passing false keeps the prefab's local offset, rotation and scale relative to the
            // camera instead of its world pose, so the blocker moves with the camera.
            blocker.transform.SetParent(Camera_Controller.GS().get_active_camera_transform(), false);

            // Find Diona and make sure she's sorted on top of the fade blocker image
            foreach (Actor act in Combat_Path.GS().get_actor_list())
                if (act.get_name() == "Diona")
                {
                    // Order 2 puts her sprite above the blocker image. Only the first actor with
                    // that exact name is changed, because the loop breaks after it.
                    act.get_model().get_sprite_renderer().sortingOrder = 2;
                    break;
                }

            // Resuming comes last, so the sequences start only after the blocker and sorting order
            // are in place.
            Sequence_Controller.GS().resume_active_sequences();
        }

        // Update is called once per frame
        void Update()
        {
        }

    } // New_Game_Intro_Helper
} // Namespace
