/*
 * Particle kinds; EPT_INVALID is -1, and the other kinds run from zero.
 */
namespace N_combat_path
{
	public enum E_Particle_Type
	{
		EPT_INVALID = -1,
		EPT_Hop,
		EPT_Local_Ability_Indicator,
		EPT_Death_Skull,
		EPT_Hit_Normal,
		EPT_Hit_Pierced,
		EPT_Hit_Magic,
		EPT_Hit_Armored,
		EPT_Hit_Ethereal
	}
}
