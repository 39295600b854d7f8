/*
 * Sets up party, level and player progress from inspector flags when the scene starts, for scenes
 * entered outside the normal game flow. Start first adds the party members whose flags are set,
 * then loads a level, and only after that records acquired allies and two progress flags on the
 * active Player_Progress_Data.
 */
using UnityEngine;
using N_dialogue_resolution;
using N_game;
using N_player_progress_data;

// Helper for initializing game state out-of-order in summary/information scenes...
public class Load_Level_On_Start : MonoBehaviour {

	void Start () {

        // The three party flags default to true, so an untouched component adds all of Nephele,
        // Brasidas and Scylax, and they are added before load_level runs.
        if (Nephele_in_party)
        {
            dialogue_resolution_system.GS().get_detail_manager().add_to_party("Nephele");
        }

        if (Brasidas_in_party)
        {
            dialogue_resolution_system.GS().get_detail_manager().add_to_party("Brasidas");
        }

        if (Scylax_in_party)
        {
            dialogue_resolution_system.GS().get_detail_manager().add_to_party("Scylax");
        }

        // An assigned combat_path_to_load wins: its id is passed to load_level, and level_name is
        // used only when no Combat_Path_Data asset is set.
        if (combat_path_to_load != null)
        {
            Game_State_Machine.GS().load_level(combat_path_to_load.id, E_Load_Type.ELT_NORMAL_PROGRESS_LOAD, null);
        }
        else
        {
            Game_State_Machine.GS().load_level(level_name, E_Load_Type.ELT_NORMAL_PROGRESS_LOAD, null);
        }

        // Ally and progress flags are written after load_level returns, to whatever
        // Player_Progress_Data.get_active() returns at that moment; each defaults to false, so
        // nothing is added unless it is ticked in the inspector.
        if (Agesilaus_is_acquired)
        {
            Player_Progress_Data.get_active().add_ally(Player_Progress_Data.E_Ally.EA_Agesilaus);
        }
        if (Jackal_is_acquired)
        {
            Player_Progress_Data.get_active().add_ally(Player_Progress_Data.E_Ally.EA_Jackal);
        }
        if (Makarios_is_acquired)
        {
            Player_Progress_Data.get_active().add_ally(Player_Progress_Data.E_Ally.EA_Makarios);
        }
        if (Nyx_is_acquired)
        {
            Player_Progress_Data.get_active().add_ally(Player_Progress_Data.E_Ally.EA_Nyx);
        }
        if (Pollux_is_acquired)
        {
            Player_Progress_Data.get_active().add_ally(Player_Progress_Data.E_Ally.EA_Pollux);
        }
        if (Xenophon_is_acquired)
        {
            Player_Progress_Data.get_active().add_ally(Player_Progress_Data.E_Ally.EA_Xenophon);
        }
        if (has_used_narrative_map_time_travel)
        {
            Player_Progress_Data.get_active().set_has_used_narrative_map_time_travel();
        }
        if (has_seen_epilogues)
        {
            Player_Progress_Data.get_active().set_has_seen_epilogues();
        }
    }

    #pragma warning disable 0649
    #pragma warning disable 0414 // Serialized for inspector
    /// <summary>
    /// Fields are filled only through the inspector, so warnings 0649 and 0414 are turned off
    /// because the compiler sees these fields as never assigned or never read.
    /// </summary>
    [SerializeField]
    private string level_name;
    [SerializeField]
    private N_combat_path.Combat_Path_Data combat_path_to_load = null;
    [SerializeField]
    private bool Agesilaus_is_acquired = false;
    [SerializeField]
    private bool Jackal_is_acquired = false;
    [SerializeField]
    private bool Makarios_is_acquired = false;
    [SerializeField]
    private bool Nyx_is_acquired = false;
    [SerializeField]
    private bool Pollux_is_acquired = false;
    [SerializeField]
    private bool Xenophon_is_acquired = false;
    [SerializeField]
    private bool has_used_narrative_map_time_travel = false;
    [SerializeField]
    private bool has_seen_epilogues = false;
    [SerializeField]
    private bool Nephele_in_party = true;
    [SerializeField]
    private bool Brasidas_in_party = true;
    [SerializeField]
    private bool Scylax_in_party = true;
}
