/*
 * Checks String_Table look-ups once Game_Systems has started, and how String_Table_Serializer
 * parses raw table text.
 */
using System.Collections.Generic;
using N_application;
using N_game;
using UnityEngine;
using Xunit;

public class String_Table_Tests {

	[Fact]
	public void the_driver_loads_the_shipped_tables_and_an_id_missing_from_them_reads_as_itself() {
		Test_Setup.forget(typeof(String_Table));
		Player_Loop.reset();
		// String_Table was forgotten first, so adding Game_Systems loads the shipped tables anew.
		new GameObject("game_systems").AddComponent<Game_Systems>();

		string ui = String_Table_Constants.get_table_id(E_String_Table.EST_UI);
		Assert.Equal("New Game", String_Table.look_up(ui, "new_game"));
		// The versus entry carries its own spaces for the three to read "Physical vs Heavy".
		Assert.Equal("Physical vs Heavy", String_Table.look_up(ui, "Physical") + String_Table.look_up(ui, "versus") + String_Table.look_up(ui, "Heavy"));
		Assert.True(glossary_system.GS().contains_entry("Athens"));
		Assert.Equal("Win within %i1 turns", String_Table.look_up(String_Table_Constants.get_table_id(E_String_Table.EST_Objectives), "defeat_in_turns"));
		// An unknown id, or an unknown table, gives back the id itself.
		Assert.Equal("no_such_id", String_Table.look_up(ui, "no_such_id"));
		Assert.Equal("new_game", String_Table.look_up("no_such_table", "new_game"));
	}

	[Fact]
	public void an_entry_joins_its_lines_up_to_the_semicolon_and_a_blank_line_drops_nothing() {
		Player_Loop.reset();
		// title's lines are joined as they stand, "The long " and "road", up to the ";"; the blank
		// line is skipped, and last, with no closing ";", still ends where the text does.
		Resources.add("test/table", new TextAsset("title\nThe long \nroad\n;\n\nlast\nLast entry"));

		Dictionary<string, string> table = String_Table_Serializer.load_string_table("test/table");
		Assert.Equal("The long road", table["title"]);
		Assert.Equal("Last entry", table["last"]);
	}
}
