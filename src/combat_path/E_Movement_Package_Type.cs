/*
 * Pathfind's reach modes: adjacent steps, straight lines, or positions held by a targeted team.
 */
namespace N_combat_path
{
	public enum E_Movement_Package_Type
	{
		EMPT_Neighbor,
		EMPT_Direct,
		EMPT_Actor
	}
}
