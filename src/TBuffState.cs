/// <summary>
/// Value of a base or generator bonus flag, stored as an int: 1 is on.
/// </summary>
public enum TBuffState
{
	OFF = 0,
	ON = 1
}
