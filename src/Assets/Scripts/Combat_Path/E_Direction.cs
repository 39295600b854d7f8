/// <summary>
/// Four grid directions that orient slots, plus INVALID for none.
/// </summary>
public enum E_Direction
{
	Up,
	Down,
	Right,
	Left,
	INVALID
}
