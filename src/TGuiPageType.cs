/// <summary>
/// The pages TGUI shows one at a time; Unknown is set before the first page is shown.
/// </summary>
public enum TGuiPageType
{
	Unknown,
	Game,
	Game2048,
	GameSnake,
	Generator,
	Luck,
	MainMenu,
	Options,
	Player,
	Rank,
	Rating,
	RatingToSend,
	QuickMenu,
	SelCellBase,
	SelCellFactory,
	SelCellToBuild,
	SelCellToBuy,
	Social,
	StarterKits,
	SpecOrders,
	Tutorial,
	FriendsInterplay,
	Dig
}
