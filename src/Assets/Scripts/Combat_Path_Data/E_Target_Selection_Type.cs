/*
 * How a target is chosen: selected, or one's own position automatically.
 */
namespace N_combat_path
{
	public enum E_Target_Selection_Type
	{
		ETST_Select_Target,
		ETST_Auto_Select_Self_Position
	}
}
