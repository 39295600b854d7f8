/*
 * Types of damage; None is the last value, 4.
 */
namespace N_combat_path
{
	public enum E_Damage_Type
	{
		Physical,
		Piercing,
		Magic,
		Ethereal,
		None
	}
}
