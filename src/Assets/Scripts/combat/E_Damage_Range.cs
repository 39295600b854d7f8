/*
 * Whether damage is dealt in melee or at range.
 */
namespace N_combat_path
{
	public enum E_Damage_Range
	{
		EDR_Melee,
		EDR_Ranged
	}
}
