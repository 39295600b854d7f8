/*
 * Base asset for an objective. It holds a description string id and empty notify hooks, which
 * subclasses override to update an Objective_Instance_Buffer passed by ref. It also fills the
 * description's %i placeholders from that buffer's ints.
 */
using System;
using UnityEngine;
using Objective_String_ID = System.String;
using Event_Listener = N_game.Event_Listener;

namespace N_combat_path {
//-------------------------------------------------------------------------------------

    public abstract class Objective_Data : ScriptableObject {

        [SerializeField] protected Objective_String_ID m_description_string_id;

        public virtual void initialize_buffer(ref Objective_Instance_Buffer buffer) {}

        public string get_description(ref Objective_Instance_Buffer buffer) {
            string result = N_application.String_Table.look_up(
                N_game.String_Table_Constants.get_table_id(N_game.E_String_Table.EST_Objectives), 
                m_description_string_id);

            int index;
            int search_end = result.Length - 1;
            // Scans from the end for '%' and handles three-character tokens. %iN becomes
            // buffer.ints[N] for a single digit N, while any other letter after '%' removes the
            // token. For example, 'Kill %i0 of %i1' with ints {3, 5} becomes 'Kill 3 of 5'. A '%'
            // in the last two characters is skipped, and a non-digit after %i makes Int32.Parse
            // throw.
            while(search_end >= 0 && (index = result.LastIndexOf('%', search_end)) != -1) {

                if(index + 2 >= result.Length) {
                    search_end = index - 1;
                    continue;
                }

                string substring = result.Substring(index, 3);
                string replacement_string = string.Empty;

                switch(result[index+1]) {

                    case 'i':
                        replacement_string = string.Empty + buffer.ints[Int32.Parse(string.Empty + result[index+2])];
                        break;
                }
                // Replace swaps every copy of the token at once, and the scan then restarts from
                // the new end of the string.
                result = result.Replace(substring, replacement_string);
                search_end = result.Length - 1;
            }
            return result;
        }

        public virtual void notify_actor_died(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_actor_died e) {}
        public virtual void notify_checkpoint_reached(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_checkpoint_reached e) {}
        public virtual void notify_healing_dealt(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_healing_dealt e) {}
        public virtual void notify_damage_dealt(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_damage_dealt e) {}
        public virtual void notify_buff_applied(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_buff_applied e) {}
        public virtual void notify_end_turn(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_end_turn e) {}
        public virtual void notify_combat_won(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_combat_won e) {}
    }
}
