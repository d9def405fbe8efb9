/// <summary>
/// Direction of a 2048 move; None means no move.
/// </summary>
public enum Dir2048
{
	Up,
	Down,
	Left,
	Right,
	None
}
