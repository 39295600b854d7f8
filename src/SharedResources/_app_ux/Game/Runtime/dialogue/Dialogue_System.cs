using UnityEngine;
using UnityEngine.EventSystems;
using N_criteria_shared;
using N_dialogue;
using N_dialogue_internal;
using N_player_progress_data;
using N_dialogue_resolution;


/// <summary>
/// Single place through which events get into the Dialogue system: each call sets the relevant details
/// on the detail manager and then lets the dialogue resolution system resolve and play dialogue.
/// </summary>
public class Dialogue_System
{
    public Dialogue_System()
    {
    }


    public static void reset()
    {
        // reset the state of the dialogue system itself
        dialogue_resolution_system.GS().clear_loaded_chunks(); //< clears the loaded chunks
        dialogue_resolution_system.GS().get_detail_manager().remove_temporary_details(); //< Removes all the temporary, triggerable (start of level) details.
    }

    private static void set_up_super_permanent_details()
    {

		Player_Progress_Data pm = Player_Progress_Data.get_active();
        if( pm.is_agesilaus_acquired() )
            dialogue_resolution_system.GS().get_detail_manager().set_detail( C_Detail_Attribute.ACQUIRED_AGESILAUS, 1, true );
        if( pm.is_jackal_acquired() )
            dialogue_resolution_system.GS().get_detail_manager().set_detail( C_Detail_Attribute.ACQUIRED_JACKAL, 1, true );
        if( pm.is_makarios_acquired() )
            dialogue_resolution_system.GS().get_detail_manager().set_detail( C_Detail_Attribute.ACQUIRED_MAKARIOS, 1, true );
        if( pm.is_nyx_acquired() )
            dialogue_resolution_system.GS().get_detail_manager().set_detail( C_Detail_Attribute.ACQUIRED_NYX, 1, true );
        if( pm.is_pollux_acquired() )
            dialogue_resolution_system.GS().get_detail_manager().set_detail( C_Detail_Attribute.ACQUIRED_POLLUX, 1, true );
        if( pm.is_xenophon_acquired() )
            dialogue_resolution_system.GS().get_detail_manager().set_detail( C_Detail_Attribute.ACQUIRED_XENOPHON, 1, true );

        dialogue_resolution_system.GS().get_detail_manager().set_detail( C_Detail_Attribute.ACQUIRED_ALLY_COUNT, pm.get_acquired_ally_count(), true );

        if (pm.get_has_used_narrative_map_time_travel())
        {
            dialogue_resolution_system.GS().get_detail_manager().set_detail(C_Detail_Attribute.HAS_USED_NARRATIVE_MAP_TIME_TRAVEL, C_Detail_Value.TRUE, "true");
        }

        if (pm.get_has_seen_epilogues())
        {
            dialogue_resolution_system.GS().get_detail_manager().set_detail(C_Detail_Attribute.HAS_SEEN_EPILOGUES, C_Detail_Value.TRUE, "true");
        }
        else
        {
            dialogue_resolution_system.GS().get_detail_manager().set_detail(C_Detail_Attribute.HAS_SEEN_EPILOGUES, C_Detail_Value.FALSE, "true");
        }
    }

    public static void set_social_hub_detail(string social_hub_id) //we need this called before some of the other details so that it's present when our rangefinders query, otherwise the character that's placed isn't enabled.
    {
        string social_hub_detail = "sh" + N_game.Game_Map.get_social_hub_number(social_hub_id); //converts social_hub2 to just a 2
        dialogue_resolution_system.GS().get_detail_manager().set_detail( social_hub_detail, social_hub_id, "false");
    }

    public static void set_up_social_hub_details(string social_hub_id) //used by the social hub logic on a scene launch
    {
        set_social_hub_detail(social_hub_id);
        dialogue_resolution_system.GS().get_detail_manager().set_detail( C_Detail_Attribute.CURRENT_SOCIAL_HUB, social_hub_id, "true" );
        set_up_super_permanent_details();
    }

    public static void start_social_hub_dialogue() //called the first time entering a social hub
    {
        dialogue_resolution_system.GS().get_detail_manager().set_detail( C_Detail_Attribute.SITUATION, C_Detail_Value.START_TRIGGER, "true" ); // i.e. givedetail( situation = begin_level )
        dialogue_resolution_system.GS().resolve_and_play_dialogue( false );
    }

    public static void finish_social_hub_dialogue( string next_social_hub_id )
    {
        dialogue_resolution_system.GS().get_detail_manager().set_detail( C_Detail_Attribute.SITUATION, C_Detail_Value.LEAVING_SOCIAL_HUB, "true" );
        dialogue_resolution_system.GS().get_detail_manager().set_detail( C_Detail_Attribute.NEXT_SOCIAL_HUB, next_social_hub_id, "true" ); 
        dialogue_resolution_system.GS().resolve_and_play_dialogue( false );
    }

    public static void finish_social_hub_dialogue_to_new_timeline()
    {
        dialogue_resolution_system.GS().get_detail_manager().set_detail( C_Detail_Attribute.SITUATION, C_Detail_Value.LEAVING_SOCIAL_HUB_TIME_TRAVEL, "true" );
        dialogue_resolution_system.GS().resolve_and_play_dialogue( false );
    }

    public static void set_up_combat_path_details(string combat_path_id) //also used by combat path scene launchre 
    {
        dialogue_resolution_system.GS().get_detail_manager().set_detail(C_Detail_Attribute.CURRENT_COMBAT_PATH, combat_path_id, "true");
        set_up_super_permanent_details();
    }

    public static void start_combat_path_dialogue( string combat_path_id )
    {
        dialogue_resolution_system.GS().get_detail_manager().set_detail(C_Detail_Attribute.SITUATION, C_Detail_Value.START_TRIGGER, "true"); // i.e. givedetail( situation = begin_level )
        dialogue_resolution_system.GS().resolve_and_play_dialogue( false );
    }

    public static void combat_path_cinematic_dialogue( string cinematic_dialogue_id )
    {
        dialogue_resolution_system.GS().get_detail_manager().set_detail(C_Detail_Attribute.SITUATION, C_Detail_Value.CINEMATIC, "true");
        dialogue_resolution_system.GS().get_detail_manager().set_detail(C_Detail_Attribute.CINEMATIC, cinematic_dialogue_id, "true");
        dialogue_resolution_system.GS().resolve_and_play_dialogue( false );
    }
    

    public static void finish_combat_path_dialogue( string combat_path_id )
    {
        dialogue_resolution_system.GS().get_detail_manager().set_detail(C_Detail_Attribute.SITUATION, C_Detail_Value.LEAVING_COMBAT_PATH, "true");
        dialogue_resolution_system.GS().resolve_and_play_dialogue( false );
    }

}
