/*
 * Categories of damage: normal, or from a collision.
 */
namespace N_combat_path
{
	public enum E_Damage_Category
	{
		Normal,
		Collision
	}
}
