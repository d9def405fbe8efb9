/// <summary>
/// State of a map cell. NotBuyed is the default: new cells never set State, and saves skip
/// NotBuyed cells.
/// </summary>
public enum TCellState
{
	NotBuyed,
	Base,
	Factory,
	ReadyToBuild
}
