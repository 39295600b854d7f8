/*
 * Runs a combat path trigger's actions at the start or end of a chosen turn, optionally repeating
 * every few turns after it. Each notify method fires only for the event that matches m_type.
 */
using UnityEngine;
using N_game;
using N_combat_path;

public class On_Turn_Count_Trigger : Combat_Path_Trigger
{
    #region Designer Variables

    [SerializeField]
    private int m_turn_count;

    private enum E_Type
    {
        ET_INVALID = -1,
        ET_On_Begin_Turn = 0,
        ET_On_End_Turn,
        ET_COUNT
    }

    [SerializeField]
    private E_Type m_type;

    [SerializeField]
    private bool m_is_repeating_trigger;

    [SerializeField]
    private int m_turns_per_repetition;

    #endregion                           

    #region Event Notifications

    public bool notify_begin_turn (ref Event_Listener.event_begin_turn e)
    {
        if(m_type == E_Type.ET_On_Begin_Turn && is_trigger_turn(e.turn_count))
        {
            trigger_actions();
            return true;
        }

        return false;
    }

    public bool notify_end_turn ( ref Event_Listener.event_end_turn e )
    {
        if (m_type == E_Type.ET_On_End_Turn && is_trigger_turn(e.turn_count))
        {
            trigger_actions();
            return true;
        }

        return false;
    }

    private bool is_trigger_turn( int current_turn_count )
    {
        if (m_is_repeating_trigger && current_turn_count >= m_turn_count)
        {
            int difference = (current_turn_count - m_turn_count);

            // Example: m_turn_count 3 with m_turns_per_repetition 2 fires on turns 3, 5 and 7,
            // while turn 4 leaves remainder 1. A repetition of zero throws DivideByZeroException
            // here.
            return difference % m_turns_per_repetition == 0;
        }
        else
        {
            // This is also reached before the first trigger turn of a repeating trigger, where it
            // is always false.
            return current_turn_count == m_turn_count;
        }
    }

    #endregion
}
