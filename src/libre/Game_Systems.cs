/*
 * Keeps one instance alive across scene loads. A later copy destroys itself in Awake, while the
 * first loads every string table and then updates Game_State_Machine each frame. The
 * title-sequence flag is static, so it outlives scenes and can only be set.
 */
using UnityEngine;
using N_application;

namespace N_game
{
    // The first scene's driver: lives through scene loads, loads the string tables and updates the game state machine every frame.
    public class Game_Systems : MonoBehaviour
    {
        // In the order of the E_String_Table values, from 1.
        private static readonly string[] C_STRING_TABLE_PATHS =
        {
            Directories.abilities_string_table_path,
            Directories.defeat_condition_string_table_path,
            Directories.glossary_string_table_path,
            Directories.objective_string_table_path,
            Directories.tutorials_string_table_path,
            Directories.destinations_string_table_path,
            Directories.ui_string_table_path,
        };

        private static Game_Systems m_self_reference;
        private static bool m_has_run_title_sequence = false;

        public static bool get_has_run_title_sequence()
        {
            return m_has_run_title_sequence;
        }

        public static void set_has_run_title_sequence()
        {
            m_has_run_title_sequence = true;
        }

        void Awake()
        {
            if (m_self_reference != null)
            {
                // Returning here keeps a duplicate from loading the tables a second time.
                DestroyImmediate(gameObject);
                return;
            }
            m_self_reference = this;
            DontDestroyOnLoad(gameObject);

            for (int index = 0; index < C_STRING_TABLE_PATHS.Length; index++)
            {
                // Adds 1 because the enum starts at 1: index 0 loads E_String_Table value 1 with
                // the first path.
                String_Table.load_string_table(
                  String_Table_Constants.get_table_id((E_String_Table)(index + 1)), C_STRING_TABLE_PATHS[index]);
            }
        }

        void Update()
        {
            Game_State_Machine.GS().update();
        }
    }
}
