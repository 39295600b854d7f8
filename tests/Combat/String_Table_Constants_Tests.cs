using N_game;
using Xunit;

public class String_Table_Constants_Tests {

	[Fact]
	public void each_string_table_names_its_own_table() {
		Assert.Equal("abilities", String_Table_Constants.get_table_id(E_String_Table.EST_Abilities));
		Assert.Equal("objective", String_Table_Constants.get_table_id(E_String_Table.EST_Objectives));
		Assert.Equal("tutorial", String_Table_Constants.get_table_id(E_String_Table.EST_Tutorials));
		Assert.Equal("ui", String_Table_Constants.get_table_id(E_String_Table.EST_UI));
	}
}
