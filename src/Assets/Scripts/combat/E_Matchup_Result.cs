/*
 * Outcome of a matchup: positive, negative or neutral; Positive is 0.
 */
namespace N_combat_path
{
	public enum E_Matchup_Result
	{
		EMR_Positive,
		EMR_Negative,
		EMR_Neutral
	}
}
