/*
 * Runs the trigger's actions whenever a combat path start event arrives, always reporting success.
 */
using UnityEngine;
using N_game;
using N_combat_path;

public class On_Start_Combat_Path_Trigger : Combat_Path_Trigger
{
    #region Event Listeners

    public bool notify ( ref Event_Listener.event_start_combat_path e )
    {
        trigger_actions();
        return true;
    }

    #endregion
}
