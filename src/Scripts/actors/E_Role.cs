/*
 * Roles numbered from zero; a default E_Role is ER_Fighter.
 */
namespace N_game
{
	public enum E_Role
	{
		ER_Fighter,
		ER_Archer,
		ER_Rogue,
		ER_Brute,
		ER_Mage
	}
}
