/*
 * Adds game-specific debug console commands by overriding the base processor's registration hook.
 * Each command name is bound to a handler that receives the split command as a list of strings,
 * with the command word as the first entry. Handlers first check the argument count and log a
 * usage message if it is wrong. They then act on shared singletons reached through GS() or
 * get_active(): the dialogue detail manager and social hub, the active profile's stored combat and
 * playthrough data, and the active player progress record.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using N_application;
using N_game;
using N_social_hub;
using N_dialogue_resolution;
using N_player_progress_data;


public class Console_Command_Processor : N_application.Console.Command_Processor
{
    #region Protected Functions

    /// <summary>
    /// The list is passed by ref and appended to, so entries already in it are kept. The name
    /// strings here are what a user types to call each handler.
    /// </summary>
    protected override void register_console_command_functions ( ref List<command_name_function_pairing> commands )
    {
        commands.Add(new command_name_function_pairing(
            "set_detail",
            this.set_detail_temporary));

        commands.Add(new command_name_function_pairing(
            "set_detail_permanent",
            this.set_detail_permanent));

        commands.Add(new command_name_function_pairing(
            "unlock_all_paths",
            this.unlock_all_paths));

        commands.Add(new command_name_function_pairing(
            "save_combat_state",
            this.save_combat_state));

        commands.Add(new command_name_function_pairing(
            "wipe_combat_state",
            this.wipe_combat_state));

        commands.Add(new command_name_function_pairing(
            "wipe_profile_data",
            this.wipe_profile_data));

        commands.Add(new command_name_function_pairing("add_ability_points", add_ability_points));

        commands.Add(new command_name_function_pairing("kill_all_enemies", kill_all_enemies));

        commands.Add(new command_name_function_pairing("add_ally", add_ally));
    }

    #endregion

    #region Command Functions

    /// <summary>
    /// Both set_detail variants share one method and differ only in the flag passed through.
    /// </summary>
    private void set_detail_temporary( List<string> command_as_string_array)
    {
        set_detail(command_as_string_array, true);
    }

    private void set_detail_permanent(List<string> command_as_string_array)
    {
        set_detail(command_as_string_array, false);
    }

    /// <summary>
    /// Expects exactly three entries: the command word, the detail name and the value. For example,
    /// "set_detail gold 50" gives the name "gold" and the value "50"; any other count logs the
    /// usage text and stops.
    /// </summary>
    private void set_detail ( List<string> command_as_string_array, bool temporary )
    {
        if (command_as_string_array.Count != 3)
        {
            Debug.Log("Incorrect format, it should be set_detail <detail_name> <detail_value>.");
            return;
        }

        string detail_name = command_as_string_array[1];
        string detail_value = command_as_string_array[2];

        if(detail_name == "reply_id")
        {
            Debug.LogError("You can't currently set reply_id s with this console command because the force_recalculate_associate_line code will wipe it away.");
        }

        Debug.Log( "Setting Detail \"" + detail_name + "\" to \"" + detail_value + "\"" );
        
        // The flag reaches the detail manager as the string "true" or "false" rather than as a
        // bool.
        if( temporary )
        {
            dialogue_resolution_system.GS().get_detail_manager().
                        set_detail( detail_name, detail_value, "true");
        }
        else
        {
            dialogue_resolution_system.GS().get_detail_manager().
                        set_detail(detail_name, detail_value, "false");
        }

        // The hub refresh runs only when a hub instance exists, so the command still completes
        // when no hub is present.
        if (Social_Hub.GS() != null)
        {
            Social_Hub.GS().refresh_clickable_regions();
        }
    }

    private void unlock_all_paths(List<string> command_as_string_array)
    {
        
    }

    /// <summary>
    /// Both combat-state commands ignore their arguments and key storage by the active profile's
    /// name.
    /// </summary>
    private void save_combat_state(List<string> command_as_string_array)
    {
        Game_Storage.save_combat_state( Profile.GS().get_active_profile_name() );
    }

    private void wipe_combat_state(List<string> command_as_string_array)
    {
        Game_Storage.clear_combat_state(Profile.GS().get_active_profile_name());
    }

    /// <summary>
    /// Clears both playthrough details and combat state, either for one named profile or for the
    /// fixed set of profiles.
    /// </summary>
    private void wipe_profile_data(List<string> command_as_string_array)
    {
        if(command_as_string_array.Count != 2)
        {
            Debug.Log("Incorrect format for command \"wipe_profile_data\" -- wipe_profile_data <0, 1, 2, or ALL>");
            return;
        }

        string profile = command_as_string_array[1];

        // The match ignores case and surrounding whitespace, so " ALL " also works. The fixed set
        // is the profile names "0", "1" and "2".
        if(profile.ToLower().Trim() == "all")
        {
            Game_Storage.clear_playthrough_details(0.ToString());
            Game_Storage.clear_combat_state(0.ToString());

            Game_Storage.clear_playthrough_details(1.ToString());
            Game_Storage.clear_combat_state(1.ToString());

            Game_Storage.clear_playthrough_details(2.ToString());
            Game_Storage.clear_combat_state(2.ToString());
        }
        else
        {
            // Any other text is passed through unchanged as the profile name, with no check
            // against 0, 1 or 2.
            Game_Storage.clear_playthrough_details(profile);
            Game_Storage.clear_combat_state(profile);
        }
    }

    /// <summary>
    /// Expects the command word plus one unsigned count.
    /// </summary>
    private void add_ability_points( List<string> command_as_string_array )
    {
        string format = "Incorrect format for command \"add_ability_points\" -- add_ability_points <count>";
        if(command_as_string_array.Count != 2)
        {
            Debug.Log(format);
            return;
        }
        
        Player_Progress_Data pp_data = Player_Progress_Data.get_active();

        // With no active progress record, the command does nothing and logs nothing.
        if (pp_data != null)
        {
            try
            {
                // Parse throws on non-numeric text and on values outside 0 to 4294967295, such as
                // "5000000000". The catch then logs the exception message followed by the usage
                // text.
                uint points = System.UInt32.Parse(command_as_string_array[1]);

                pp_data.add_combat_ability_points(points);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message + "\n" + format);
            }
        }
    }

    private void kill_all_enemies(List<string> command_as_string_array)
    {
        if(Combat_Path.GS() != null)
        {
        }
    }

    private void add_ally(List<string> command_as_string_array)
    {
        if(command_as_string_array.Count != 2)
        {
            Debug.Log("Incorrect format for command \"add_ally\" -- add_ally <0 to 5>");
            return;
        }

        // As in add_ability_points, nothing happens when no progress record is active.
        Player_Progress_Data pp_data = Player_Progress_Data.get_active();

        if(pp_data != null)
        {
            int index;
            // A non-numeric argument becomes -1, so it falls to the default branch and gets the
            // same error as an out-of-range index.
            if(!int.TryParse(command_as_string_array[1], out index))
            {
                index = -1;
            }

            // Indices 0 to 5 map to six allies in the order of the cases below; for example,
            // "add_ally 3" adds EA_Nyx.
            switch(index)
            {
                case 0:
                    pp_data.add_ally(Player_Progress_Data.E_Ally.EA_Agesilaus);
                    break;

                case 1:
                    pp_data.add_ally(Player_Progress_Data.E_Ally.EA_Jackal);
                    break;

                case 2:
                    pp_data.add_ally(Player_Progress_Data.E_Ally.EA_Makarios);
                    break;

                case 3:
                    pp_data.add_ally(Player_Progress_Data.E_Ally.EA_Nyx);
                    break;

                case 4:
                    pp_data.add_ally(Player_Progress_Data.E_Ally.EA_Pollux);
                    break;

                case 5:
                    pp_data.add_ally(Player_Progress_Data.E_Ally.EA_Xenophon);
                    break;

                default:
                    Debug.LogError("Invalid ally index! Must be between 0 and 5.");
                    break;
            }
        }
    }

    #endregion
}
