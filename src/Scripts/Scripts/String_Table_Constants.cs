/*
 * Maps a string table enum value to its table id, with enum value 1 giving the first entry,
 * "abilities".
 */
using UnityEngine;
namespace N_game
{
	public static class String_Table_Constants
	{
		static string [] C_TABLE_IDS =
		{
			"abilities",
			"defeat",
			"glossary",
			"objective",
			"tutorial",
            "destinations",
            "ui",
		};

		public static string get_table_id ( E_String_Table table_index )
		{
			return C_TABLE_IDS [(int)table_index - 1];
		}
	}
}
