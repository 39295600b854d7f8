/*
 * Keeps one shared command processor, built as a Console_Command_Processor on the first
 * get_command_processor call. Each Command_Processor fills its list of name and function pairings
 * once, through a virtual hook its constructor calls. process_command splits the line on spaces
 * and tabs, finds the first pairing with that name, and hands it the whole word list. It logs a
 * warning when no name matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace N_application
{
    // The debug console: a command line is split into words; the first names a registered command, which is given all the words.
    public static class Console
    {
        /// <summary>
        /// Null until the first get_command_processor call; every later call returns the same
        /// instance.
        /// </summary>
        private static Command_Processor m_command_processor;

        public static Command_Processor get_command_processor()
        {
            if (m_command_processor == null)
            {
                // The subclass built here decides which commands exist, through its override of
                // register_console_command_functions.
                m_command_processor = new Console_Command_Processor();
            }

            return m_command_processor;
        }

        public class Command_Processor
        {
            public class command_name_function_pairing
            {
                public string name;
                public Action<List<string>> function;

                public command_name_function_pairing(string name, Action<List<string>> function)
                {
                    this.name = name;
                    this.function = function;
                }
            }

            private List<command_name_function_pairing> m_commands;

            public Command_Processor()
            {
                m_commands = new List<command_name_function_pairing>();
                // Called from the base constructor, so an override runs before the subclass's own
                // constructor body and must not rely on anything that body sets.
                register_console_command_functions(ref m_commands);
            }

            /// <summary>
            /// Empty by default, so a plain Command_Processor knows no commands and warns on every
            /// line.
            /// </summary>
            protected virtual void register_console_command_functions(ref List<command_name_function_pairing> commands)
            {
            }

            public void process_command(string command)
            {
                // Example: "  spawn\t goblin 3 " gives [spawn, goblin, 3], and the command name
                // stays at index 0 of the list the function receives.
                List<string> command_as_string_array = new List<string>(command.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
                if (command_as_string_array.Count == 0)
                {
                    // A blank or whitespace-only line does nothing and logs nothing.
                    return;
                }

                // Names are compared with ==, which is exact and case-sensitive; the first
                // registered match wins, so a later pairing with the same name never runs.
                foreach (command_name_function_pairing pairing in m_commands)
                {
                    if (pairing.name == command_as_string_array[0])
                    {
                        pairing.function(command_as_string_array);
                        return;
                    }
                }

                Debug.LogWarning("Unknown console command \"" + command_as_string_array[0] + "\"");
            }
        }
    }
}
