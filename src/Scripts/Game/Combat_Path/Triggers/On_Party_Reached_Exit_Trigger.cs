/*
 * Fires a combat path trigger's actions at the end of a player turn when the party stands on an
 * exit. The designer can narrow the check to one exit id and to a set of character definitions.
 * The current actors and exits both come from the Combat_Path singleton. The first exit that every
 * considered actor occupies fires the actions once for that notification.
 */
using UnityEngine;
using System.Collections.Generic;
using N_game;

namespace N_combat_path
{
    public class On_Party_Reached_Exit_Trigger : Combat_Path_Trigger
    {
        #region Designer Variables

        [SerializeField]
        private string m_exit_id;

        [SerializeField]
        private List<Character_Definition> m_specific_characters;

        #endregion

        #region Event Notifications

        public bool notify ( ref Event_Listener.event_end_turn e )
        {
            if (e.team == E_team.player)
            {
                List< Actor > active_characters =
                    Combat_Path.GS().get_active_actor_list();

                // When a character list is set, only active actors whose definition is listed must
                // stand on the exit; listed characters that are not active are not required.
                if(m_specific_characters != null && m_specific_characters.Count > 0)
                {
                    List<Actor> specific_characters = new List<Actor>();
                    foreach(Actor a in active_characters)
                    {
                        if(m_specific_characters.Contains(a.get_character_definition()))
                        {
                            specific_characters.Add(a);
                        }
                    }

                    active_characters = specific_characters;
                }

                List<Combat_Path_Data.Exit_Data> exits = Combat_Path.GS().get_exits();
                foreach (Combat_Path_Data.Exit_Data ed in exits)
                {
                    if (m_exit_id != null && m_exit_id != string.Empty && m_exit_id != ed.id)
                    {
                        continue;
                    }

                    // An empty actor set counts as failure, so the trigger never fires when no
                    // considered actor is active.
                    bool failed_to_find_active_position = active_characters.Count == 0;

                    foreach (Actor actor in active_characters)
                    {
                        bool found = false;
                        // Example: the exit has positions {A, B} and the actors stand on A and C;
                        // C matches neither, so this exit fails and the next one is checked.
                        foreach (Game_Position p in ed.positions)
                        {
                            if (actor.get_position() == p)
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            failed_to_find_active_position = true;
                            break;
                        }
                    }

                    if (!failed_to_find_active_position)
                    {
                        trigger_actions();
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
