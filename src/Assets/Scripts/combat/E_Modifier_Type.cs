/*
 * Six named kinds of combat modifier, numbered from zero in declared order.
 */
namespace N_combat_path
{
	public enum E_Modifier_Type
	{
		EMT_Fall,
		EMT_Behind,
		EMT_Flanking,
		EMT_Above,
		EMT_Below,
		EMT_Collision
	}
}
