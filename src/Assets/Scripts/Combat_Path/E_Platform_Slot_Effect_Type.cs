/*
 * How a platform reaches a slot: by turning, one move, or several steps.
 */
namespace N_combat_path
{
	public enum E_Platform_Slot_Effect_Type
	{
		EPSET_Rotate,
		EPSET_Translate,
		EPSET_Translate_Multi
	}
}
