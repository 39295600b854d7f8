/*
 * Names for sound clip entries; it declares no members, so fields default to 0.
 */
namespace N_game
{
	public enum E_Hellenica_Sounds
	{
	}
}
