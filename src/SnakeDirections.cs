/// <summary>
/// Direction of the snake, saved as an int. Up is 0, what a missing saved direction reads back
/// as, and the direction a new game starts with; None means no turn.
/// </summary>
public enum SnakeDirections
{
	Up,
	Down,
	Left,
	Right,
	None
}
