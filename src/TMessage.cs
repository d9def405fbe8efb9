/// <summary>
/// Game messages shown by TGameMessages, each with the term "Messages/" + its name.
/// </summary>
public enum TMessage
{
	NotEnoughMoney,
	NotEnoughLicense,
	NoThisResOnStore,
	StoreOver,
	GeneratorIsBusy,
	IncreaseRank,
	TheConditionsAreNotMet
}
