/// <summary>
/// The three self-improving features of a factory.
/// </summary>
public enum FactoryFeatureType
{
	EnergyNeed,
	ProductTime,
	ProductAmount
}
