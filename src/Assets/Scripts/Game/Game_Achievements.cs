/*
 * Turns gameplay notifications into achievement ids. Each public handler maps its input to one or
 * more of the string constants below and passes each one to on_achievement_event on the object
 * returned by N_application.Achievement_Tracker.GS(). The input can be an enum value, a hub id,
 * the unlocked-skill map or the objective map. The class keeps no state, so handlers can be called
 * in any order and as often as events happen, and a repeat call sends the same id again. Inputs
 * that match no case send nothing, including the INVALID and COUNT enum members and hub ids with
 * none of the known substrings.
 */
namespace N_game
{
    /// <summary>
    /// Static, so it has no instances; every handler is reached through the class name.
    /// </summary>
    public static class Game_Achievements
    {
        //*******************************************
        #region Constants
        const string C_ACHIEVEMENT_READ_GLOSSARY_ENTRY         = "READ_GLOSSARY_ENTRY";
        /// <summary>
        /// The string values, not the constant names, are what reach on_achievement_event, so
        /// editing a value changes which achievement is reported.
        /// </summary>
        const string C_ACHIEVEMENT_UNLOCK_1_SKILL               = "UNLOCK_1_SKILL";
        /// <summary>
        /// Sent only when the summed skill count equals C_TOTAL_SKILL_COUNT exactly.
        /// </summary>
        const string C_ACHIEVEMENT_UNLOCK_ALL_SKILLS            = "UNLOCK_ALL_SKILLS";
        const string C_ACHIEVEMENT_BACKSTAB                     = "BACKSTAB";
        const string C_ACHIEVEMENT_CHALLENGE_DESTROY_BARRELS    = "CHALLENGE_DESTROY_BARRELS";
        const string C_ACHIEVEMENT_DAMAGE_STEAM_PIPES           = "DAMAGE_STEAM_PIPES";
        const string C_ACHIEVEMENT_KILL_ALLY                    = "KILL_ALLY";
        const string C_ACHIEVEMENT_CHALLENGE_BRASIDAS           = "CHALLENGE_BRASIDAS";

        /// <summary>
        /// Public, unlike the id strings, so it can be read outside this class.
        /// </summary>
        public const string C_ACHIEVEMENT_CHALLENGE_DIONA_TOSS_ACTOR_NAME = "brasidas";
        const string C_ACHIEVEMENT_CHALLENGE_DIONA              = "CHALLENGE_DIONA";

        /// <summary>
        /// Public, so it can be read outside this class; this class only forwards the finished
        /// ECE_Challenge_Nephele event.
        /// </summary>
        public const int C_CHALLENGE_NEPHELE_HEIGHT_DIFFERENCE  = 10;
        const string C_ACHIEVEMENT_CHALLENGE_NEPHELE            = "CHALLENGE_NEPHELE";

        const string C_ACHIEVEMENT_CHALLENGE_SCYLAX             = "CHALLENGE_SCYLAX";

        /// <summary>
        /// Public, so it can be read outside this class; this class only forwards the finished
        /// ECE_Challenge_Bounce_Chain event.
        /// </summary>
        public const int C_CHALLENGE_BOUNCE_CHAIN_COUNT         = 5;
        const string C_ACHIEVEMENT_CHALLENGE_BOUNCE_CHAIN       = "CHALLENGE_BOUNCE_CHAIN";

        /// <summary>
        /// Sent by on_objectives_updated when index 0 is true in every entry; the hard id below
        /// uses index 2 the same way.
        /// </summary>
        const string C_ACHIEVEMENT_ALL_MAIN_OBJECTIVES          = "COMPLETE_ALL_MAIN_OBJECTIVES";
        const string C_ACHIEVEMENT_ALL_HARD_OBJECTIVES          = "COMPLETE_ALL_HARD_OBJECTIVES";

        /// <summary>
        /// These ids are chosen in on_social_hub_visited by substring tests on the lowered hub id,
        /// and the first test that matches wins.
        /// </summary>
        const string C_ACHIEVEMENT_VISIT_SH_AIRSHIP             = "VISIT_SH_AIRSHIP";
        const string C_ACHIEVEMENT_VISIT_SH_ATHENS_ACROPOLIS    = "VISIT_SH_ATHENS_ACROPOLIS";
        const string C_ACHIEVEMENT_VISIT_SH_ATHENS_AGORA        = "VISIT_SH_ATHENS_AGORA";
        /// <summary>
        /// Sent for ids containing "sh5_athens_agora", which is tested before the plain
        /// "athens_agora" case.
        /// </summary>
        const string C_ACHIEVEMENT_VISIT_SH_ATHENS_AGORA_RUIN   = "VISIT_SH_ATHENS_AGORA_RUIN";
        const string C_ACHIEVEMENT_VISIT_SH_ATLANTIS            = "VISIT_SH_ATLANTIS";
        const string C_ACHIEVEMENT_VISIT_SH_CORINTH             = "VISIT_SH_CORINTH";
        const string C_ACHIEVEMENT_VISIT_SH_CRETE               = "VISIT_SH_CRETE";
        const string C_ACHIEVEMENT_VISIT_SH_EGYPT               = "VISIT_SH_EGYPT";
        const string C_ACHIEVEMENT_VISIT_SH_HADES               = "VISIT_SH_HADES";
        const string C_ACHIEVEMENT_VISIT_SH_ISLE_OF_CIRCE       = "VISIT_SH_ISLE_OF_CIRCE";
        const string C_ACHIEVEMENT_VISIT_SH_ORACLE_AT_DELPHI    = "VISIT_SH_ORACLE_AT_DELPHI";
        const string C_ACHIEVEMENT_VISIT_SH_RHODES              = "VISIT_SH_RHODES";
        /// <summary>
        /// Sent for ids containing "sh8_rhodes", which is tested before the plain "rhodes" case.
        /// </summary>
        const string C_ACHIEVEMENT_VISIT_SH_RHODES_RUIN         = "VISIT_SH_RHODES_RUIN";
        const string C_ACHIEVEMENT_VISIT_SH_SPARTA              = "VISIT_SH_SPARTA";
        const string C_ACHIEVEMENT_VISIT_SH_THEBES              = "VISIT_SH_THEBES";
        const string C_ACHIEVEMENT_VISIT_SH_WAR_CAMP            = "VISIT_SH_WAR_CAMP";
        
        /// <summary>
        /// Each of these is sent by exactly one E_Ally case in on_ally_recruited.
        /// </summary>
        const string C_ACHIEVEMENT_RECRUIT_AGESILAUS            = "RECRUIT_AGESILAUS";
        const string C_ACHIEVEMENT_RECRUIT_JACKAL               = "RECRUIT_JACKAL";
        const string C_ACHIEVEMENT_RECRUIT_MAKARIOS             = "RECRUIT_MAKARIOS";
        const string C_ACHIEVEMENT_RECRUIT_NYX                  = "RECRUIT_NYX";
        const string C_ACHIEVEMENT_RECRUIT_POLLUX               = "RECRUIT_POLLUX";
        const string C_ACHIEVEMENT_RECRUIT_XENOPHON             = "RECRUIT_XENOPHON";

        /// <summary>
        /// Each of these is sent by exactly one E_Cinematic_Event case.
        /// </summary>
        const string C_ACHIEVEMENT_THROWN_IN_LABYRINTH          = "THROWN_IN_LABYRINTH";
        const string C_ACHIEVEMENT_SPRUNG_EGYPT_TRAP            = "SPRUNG_EGYPT_TRAP";
        const string C_ACHIEVEMENT_FOUND_TRUE_FLAME             = "FOUND_TRUE_FLAME";
        const string C_ACHIEVEMENT_DEFEAT_GAIA                  = "DEFEAT_GAIA";

        /// <summary>
        /// Each of these is sent by exactly one E_Dialogue_Event case in on_dialogue_event.
        /// </summary>
        const string C_ACHIEVEMENT_LEARNED_ARTAXERXES_HISTORY   = "LEARNED_ARTAXERXES_HISTORY";
        const string C_ACHIEVEMENT_LEARNED_LYSITHEA_HISTORY     = "LEARNED_LYSITHEA_HISTORY";
        const string C_ACHIEVEMENT_LEARNED_SCYLAX_AGESILAUS_HISTORY = "LEARNED_SCYLAX_AGESILAUS_HISTORY";
        const string C_ACHIEVEMENT_LEARNED_SCYLAX_SWORD_NAME    = "LEARNED_SCYLAX_SWORD_NAME";
        const string C_ACHIEVEMENT_RESCUED_TURTLE_BRASS         = "RESCUED_TURTLE_BRASS";
        const string C_ACHIEVEMENT_MAKARIOS_SHIP_NAME           = "MAKARIOS_SHIP_NAME";
        const string C_ACHIEVEMENT_THEBAN_RAILROAD              = "THEBAN_RAILROAD";
        /// <summary>
        /// The value, with "CONVERSION", is what gets sent.
        /// </summary>
        const string C_ACHIEVEMENT_LUDDITE_CONVERSATION_DIALOGUE = "LUDDITE_CONVERSION_DIALOGUE";
        const string C_ACHIEVMENT_SOCRATES_LETTERS              = "SOCRATES_LETTERS";

        /// <summary>
        /// Compared with ==, so a total of 33 or 35 does not send UNLOCK_ALL_SKILLS.
        /// </summary>
        const int C_TOTAL_SKILL_COUNT                           = 34;
        /// <summary>
        /// on_objectives_updated does nothing unless the objective map holds exactly this many
        /// entries.
        /// </summary>
        const int C_TOTAL_COMBAT_PATH_COUNT                     = 41;
        #endregion
        //*******************************************

        //*******************************************
        #region Event Listeners
        public static void on_read_glossary_entry( )
        {
            // Sent on every call with no count kept here, so each read reports again.
            N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_READ_GLOSSARY_ENTRY );
        }

        /// <summary>
        /// Sums the lengths of all skill lists and ignores the keys. For example, {"a":["x","y"],
        /// "b":["z"]} gives 3, which sends only UNLOCK_1_SKILL; 34 is needed for UNLOCK_ALL_SKILLS.
        /// </summary>
        public static void on_unlocked_skill( System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> unlocked_skills )
        {
            int skill_count = 0;
            // The map and each list in it must be non-null, or the loop throws.
            foreach( System.Collections.Generic.List<string> ability in unlocked_skills.Values )
            {
                skill_count += ability.Count;
            }

            // Sent on every call before the total check, even when the map is empty and the count
            // is 0.
            N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_UNLOCK_1_SKILL );

            // Both events can go out in one call: the first unlock event always goes, and this one
            // goes as well when the total hits 34.
            if( skill_count == C_TOTAL_SKILL_COUNT )
            {
                N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_UNLOCK_ALL_SKILLS );
            }
        }

        /// <summary>
        /// Lowering the id first makes every test case-insensitive. A null sh_id throws at ToLower.
        /// At most one event is sent per call because the tests form one else-if chain.
        /// </summary>
        public static void on_social_hub_visited( string sh_id )
        {
            string search_string = sh_id.ToLower( );
            // Must stay above the "athens_agora" test: "SH5_Athens_Agora" lowers to
            // "sh5_athens_agora", which also contains "athens_agora" but must report the ruin.
            if( search_string.Contains( "sh5_athens_agora" ) )
            {
                N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_VISIT_SH_ATHENS_AGORA_RUIN );
            }
            else if( search_string.Contains( "sh8_rhodes" ) )
            {
                // Must stay above the plain "rhodes" test, since any id containing "sh8_rhodes"
                // also contains "rhodes".
                N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_VISIT_SH_RHODES_RUIN );
            }
            else if( search_string.Contains( "airship" ) )
            {
                // Tested before the city names, so an id containing both "airship" and a city
                // reports the airship.
                N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_VISIT_SH_AIRSHIP );
            }
            else if( search_string.Contains( "athens_acropolis" ) )
            {
                N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_VISIT_SH_ATHENS_ACROPOLIS );
            }
            else if( search_string.Contains( "athens_agora" ) )
            {
                N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_VISIT_SH_ATHENS_AGORA );
            }
            else if( search_string.Contains( "atlantis" ) )
            {
                N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_VISIT_SH_ATLANTIS );
            }
            else if( search_string.Contains( "corinth" ) )
            {
                N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_VISIT_SH_CORINTH );
            }
            else if( search_string.Contains( "crete" ) )
            {
                N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_VISIT_SH_CRETE );
            }
            else if( search_string.Contains( "egypt" ) )
            {
                N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_VISIT_SH_EGYPT );
            }
            else if( search_string.Contains( "hades" ) )
            {
                N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_VISIT_SH_HADES );
            }
            else if( search_string.Contains( "isle_of_circe" ) )
            {
                N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_VISIT_SH_ISLE_OF_CIRCE );
            }
            else if( search_string.Contains( "oracle_at_delphi" ) )
            {
                N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_VISIT_SH_ORACLE_AT_DELPHI );
            }
            else if( search_string.Contains( "rhodes" ) )
            {
                N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_VISIT_SH_RHODES );
            }
            else if( search_string.Contains( "sparta" ) )
            {
                N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_VISIT_SH_SPARTA );
            }
            else if( search_string.Contains( "thebes" ) )
            {
                N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_VISIT_SH_THEBES );
            }
            else if( search_string.Contains( "warcamp" ) )
            {
                // Matches "warcamp" with no underscore, so an id spelled "war_camp" reaches no
                // case and sends nothing.
                N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_VISIT_SH_WAR_CAMP );
            }
        }

        /// <summary>
        /// Allies with no case here, and any other value, send nothing.
        /// </summary>
        public static void on_ally_recruited( N_player_progress_data.Player_Progress_Data.E_Ally ally )
        {
            switch( ally )
            {
            case N_player_progress_data.Player_Progress_Data.E_Ally.EA_Agesilaus:   N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_RECRUIT_AGESILAUS ); break;
            case N_player_progress_data.Player_Progress_Data.E_Ally.EA_Jackal:      N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_RECRUIT_JACKAL ); break;
            case N_player_progress_data.Player_Progress_Data.E_Ally.EA_Makarios:    N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_RECRUIT_MAKARIOS ); break;
            case N_player_progress_data.Player_Progress_Data.E_Ally.EA_Nyx:         N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_RECRUIT_NYX ); break;
            case N_player_progress_data.Player_Progress_Data.E_Ally.EA_Pollux:      N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_RECRUIT_POLLUX ); break;
            case N_player_progress_data.Player_Progress_Data.E_Ally.EA_Xenophon:    N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_RECRUIT_XENOPHON ); break;
            }
        }

        /// <summary>
        /// ECE_INVALID is -1, so the real events number from 0 and ECE_COUNT equals their count, 4.
        /// Neither sentinel has a case in the switch.
        /// </summary>
        public enum E_Cinematic_Event
        {
            ECE_INVALID = -1,
            ECE_Thrown_In_Labyrinth,
            ECE_Sprung_Egypt_Trap,
            ECE_Found_True_Flame,
            ECE_Defeat_Gaia,

            ECE_COUNT
        }
        /// <summary>
        /// Each real event maps to one id; the sentinels fall through the switch without a call.
        /// </summary>
        public static void on_cinematic_event( E_Cinematic_Event evt )
        {
            switch( evt )
            {
            case E_Cinematic_Event.ECE_Thrown_In_Labyrinth: N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_THROWN_IN_LABYRINTH ); break;
            case E_Cinematic_Event.ECE_Sprung_Egypt_Trap:   N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_SPRUNG_EGYPT_TRAP ); break;
            case E_Cinematic_Event.ECE_Found_True_Flame:    N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_FOUND_TRUE_FLAME ); break;
            case E_Cinematic_Event.ECE_Defeat_Gaia:         N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_DEFEAT_GAIA ); break;
            }
        }

        /// <summary>
        /// The same layout as E_Cinematic_Event: -1 for INVALID, real events from 0, and EDE_COUNT
        /// equal to 9.
        /// </summary>
        public enum E_Dialogue_Event
        {
            EDE_INVALID = -1,
            EDE_Learned_Artaxerxes_History,
            EDE_Learned_Lysithea_History,
            EDE_Learned_Scylax_Agesilaus_History,
            EDE_Learned_Scylax_Sword_Name,
            EDE_Rescued_Turtle_Brass,
            EDE_Makarios_Ship_Name,
            EDE_Theban_Railroad,
            EDE_Luddite_Conversion_Dialogue,
            EDE_Socrates_Letters,

            EDE_COUNT
        }
        /// <summary>
        /// Each of the nine real events maps to one id; EDE_INVALID and EDE_COUNT send nothing.
        /// </summary>
        public static void on_dialogue_event( E_Dialogue_Event evt )
        {
            switch( evt )
            {
            case E_Dialogue_Event.EDE_Learned_Artaxerxes_History:       N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_LEARNED_ARTAXERXES_HISTORY ); break;
            case E_Dialogue_Event.EDE_Learned_Lysithea_History:         N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_LEARNED_LYSITHEA_HISTORY ); break;
            case E_Dialogue_Event.EDE_Learned_Scylax_Agesilaus_History: N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_LEARNED_SCYLAX_AGESILAUS_HISTORY ); break;
            case E_Dialogue_Event.EDE_Learned_Scylax_Sword_Name:        N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_LEARNED_SCYLAX_SWORD_NAME ); break;
            case E_Dialogue_Event.EDE_Rescued_Turtle_Brass:             N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_RESCUED_TURTLE_BRASS ); break;
            case E_Dialogue_Event.EDE_Makarios_Ship_Name:               N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_MAKARIOS_SHIP_NAME ); break;
            case E_Dialogue_Event.EDE_Theban_Railroad:                  N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_THEBAN_RAILROAD ); break;
            case E_Dialogue_Event.EDE_Luddite_Conversion_Dialogue:      N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_LUDDITE_CONVERSATION_DIALOGUE ); break;
            case E_Dialogue_Event.EDE_Socrates_Letters:                 N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVMENT_SOCRATES_LETTERS ); break;
            }
        }

        /// <summary>
        /// Expects one bool[] per combat path. Index 0 is read as the main result and index 2 as
        /// the hard result; index 1 is not read. For example, 41 entries that are all {true, false,
        /// true} send both ids, while 40 entries send nothing at all.
        /// </summary>
        public static void on_objectives_updated( System.Collections.Generic.Dictionary<string, bool[]> objective_map )
        {
            if( objective_map.Count == C_TOTAL_COMBAT_PATH_COUNT )
            {
                bool main_objective_failed = false;
                bool hard_objective_failed = false;
                // The loop never breaks early, because one entry may fail main while another fails
                // hard, and both flags need every entry.
                foreach( System.Collections.Generic.KeyValuePair<string, bool[]> map_entry in objective_map )
                {
                    // A single false at index 0 in any entry blocks the main achievement.
                    if( !map_entry.Value[0] )
                    {
                        main_objective_failed = true;
                    }

                    // Every array needs at least three elements, or this index throws
                    // IndexOutOfRangeException.
                    if( !map_entry.Value[2] )
                    {
                        hard_objective_failed = true;
                    }
                }

                // The two checks are independent, so one call can send either id, both, or
                // neither.
                if( !main_objective_failed )
                {
                    N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_ALL_MAIN_OBJECTIVES );
                }

                if( !hard_objective_failed )
                {
                    N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_ALL_HARD_OBJECTIVES );
                }
            }
        }

        /// <summary>
        /// The same layout as the other event enums: INVALID is -1 and ECE_COUNT is 9. The names
        /// overlap with E_Cinematic_Event but live in a separate enum type.
        /// </summary>
        public enum E_Combat_Event
        {
            ECE_INVALID = -1,
            ECE_Backstab,
            ECE_Destroy_Barrels,
            ECE_Damage_With_Steam_Pipes,
            ECE_Kill_Ally,       
            ECE_Challenge_Brasidas,
            ECE_Challenge_Diona,
            ECE_Challenge_Nephele,
            ECE_Challenge_Scylax,
            ECE_Challenge_Bounce_Chain,

            ECE_COUNT
        }
        /// <summary>
        /// Each of the nine real events maps to one id; the sentinels send nothing.
        /// </summary>
        public static void on_combat_event( E_Combat_Event evt )
        {
            switch( evt )
            {
            case E_Combat_Event.ECE_Backstab:               N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_BACKSTAB ); break;
            case E_Combat_Event.ECE_Destroy_Barrels:        N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_CHALLENGE_DESTROY_BARRELS ); break;
            case E_Combat_Event.ECE_Damage_With_Steam_Pipes:N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_DAMAGE_STEAM_PIPES ); break;
            case E_Combat_Event.ECE_Kill_Ally:              N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_KILL_ALLY ); break;
            case E_Combat_Event.ECE_Challenge_Brasidas:     N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_CHALLENGE_BRASIDAS ); break;
            case E_Combat_Event.ECE_Challenge_Diona:        N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_CHALLENGE_DIONA ); break;
            case E_Combat_Event.ECE_Challenge_Nephele:      N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_CHALLENGE_NEPHELE ); break;
            case E_Combat_Event.ECE_Challenge_Scylax:       N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_CHALLENGE_SCYLAX ); break;
            case E_Combat_Event.ECE_Challenge_Bounce_Chain: N_application.Achievement_Tracker.GS( ).on_achievement_event( C_ACHIEVEMENT_CHALLENGE_BOUNCE_CHAIN ); break;
            }
        }
        #endregion
        //*******************************************
    }
}
