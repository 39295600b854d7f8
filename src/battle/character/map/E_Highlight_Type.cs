/// <summary>
/// Map highlight kinds: own movement and attack, target, enemy movement and attack, and debug.
/// </summary>
public enum E_Highlight_Type
{
	Movement,
	Attack,
	Target,
	Enemy_Movement,
	Enemy_Attack,
	DEBUG
}
