/*
 * Names string tables by explicit number; 2, 3 and 6 are unused.
 */
namespace N_game
{
	public enum E_String_Table
	{
		EST_Abilities = 1,
		EST_Objectives = 4,
		EST_Tutorials = 5,
		EST_UI = 7
	}
}
