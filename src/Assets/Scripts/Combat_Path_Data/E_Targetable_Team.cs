/*
 * Which team a target may belong to; INVALID is -1, so none is 0.
 */
namespace N_combat_path
{
	public enum E_Targetable_Team
	{
		INVALID = -1,
		none,
		any,
		any_or_none,
		self,
		self_or_none,
		other,
		other_or_none
	}
}
