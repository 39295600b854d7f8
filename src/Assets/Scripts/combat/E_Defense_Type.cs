/*
 * Types of defense; Normal is the last value, 5.
 */
namespace N_combat_path
{
	public enum E_Defense_Type
	{
		Light,
		Armored,
		Ethereal,
		Gaia,
		SuperSpartan,
		Normal
	}
}
