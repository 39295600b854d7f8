/*
 * Kinds of ability targeting: single, area, single plus area, or line.
 */
namespace N_combat_path
{
	public enum E_Ability_Type
	{
		single_target,
		area_target,
		single_target_plus_area_targets,
		line
	}
}
