/// <summary>
/// Teams in declared order; a default E_team is player; INVALID is 3.
/// </summary>
public enum E_team
{
	player,
	enemy_npc,
	neutral,
	INVALID
}
