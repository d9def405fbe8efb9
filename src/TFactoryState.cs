/// <summary>
/// Stages of a factory's cycle. A new factory is InBuilding by default: nothing else sets that
/// state, and TFactory.Process moves it to NeedEnergy once BuildTime has passed.
/// </summary>
public enum TFactoryState
{
	InBuilding,
	NeedEnergy,
	Charging,
	Working,
	Complete
}
