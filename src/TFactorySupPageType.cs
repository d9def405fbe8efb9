/// <summary>
/// Tabs of the factory info panel, in the order of the tab numbers SwitchSubPageInt takes.
/// </summary>
public enum TFactorySupPageType
{
	ShortDescr,
	DetailDescr,
	Features
}
