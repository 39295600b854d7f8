/*
 * Central table of resource and file paths that loaders across the game use, grouped into dialogue
 * and map data, combat path meshes, loader subfolders, string tables and asset lists. Every member
 * is a static string, set once when the class is first used. Fields without readonly can still be
 * reassigned at runtime by any caller, while the readonly loader subfolders cannot.
 */
using UnityEngine;
using N_social_hub;
using N_dialogue_resolution;
using N_combat_path;
using N_player_progress_data;

public static class Directories
{
    #region Thoth_Directories

    public static string game_map_path = "Game_Data/game_map";
    public static string dialogue_path = "Game_Data/Dialogue/";
    /// <summary>
    /// Static initializers run in declaration order, so dialogue_path must stay above this line. If
    /// it were moved below, it would still be null here and the result would be only the
    /// Assets/Resources/ prefix.
    /// </summary>
    public static string complete_dialogue_path = "Assets/Resources/" + dialogue_path;

    public static string narrative_social_hub_descriptions = "Game_data/Narrative_Map_Descriptions/";
    public static string geographic_map_destination_descriptions = "Game_Data/Destination_Descriptions/";

    /// <summary>
    /// Application.dataPath points at the project's Assets folder in the editor, so this and
    /// block_mesh_root_path are absolute file system paths, unlike the bare relative strings around
    /// them.
    /// </summary>
    public static string human_readable_dialogue_path = Application.dataPath + "/Human_Readable_Dialogue/";
    public static string thoth_files_default_location = "Thoth/";

    public static string social_hubs_path = "Game_Data/Social_Hub/";

    public static string combat_path_path = "Game_Data/Combat_Path/";

    public static string combat_path_data_path = "Combat_Path/Levels/";

    #endregion

    #region Mesh_Data_Directories

    public static string block_mesh_path = "Game_Data/Combat_Path/Meshes/";
    public static string block_mesh_root_path = Application.dataPath + "/Resources/";

    #endregion

    #region Loader_Directories

    public static readonly string buff_path = "Buffs/";
    public static readonly string gadgets_path = "Gadgets/";
    public static readonly string local_abilities_path = "Local_Abilities/";
    public static readonly string platforms_path = "Platforms/";

    public static readonly string generic_character_definition_path = "Generic/";
    public static readonly string neutral_character_definition_path = "Neutral/";
    public static readonly string summons_character_definition_path = "Summons/";

    #endregion

    #region String_Directory

    public static string abilities_string_table_path = "Game_Data/strings/abilities";
    public static string defeat_condition_string_table_path = "Game_Data/strings/defeat_conditions";
    public static string destinations_string_table_path = "Game_Data/strings/destinations";
    public static string glossary_string_table_path = "Game_Data/strings/glossary";
    public static string objective_string_table_path = "Game_Data/strings/objectives";
    public static string tutorials_string_table_path = "Game_Data/strings/tutorials";
    public static string ui_string_table_path = "Game_Data/strings/ui";

    #endregion

    #region Dictionary_Directories

    public static string character_portraits_asset_list_path = "Asset_Lists/character_portraits";

    #endregion
}
