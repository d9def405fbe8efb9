/// <summary>
/// Messages of the short-message window, each shown with its "ShortMsg/" term.
/// </summary>
public enum EMsgType
{
	Failure,
	Error,
	PurchaseSucceded,
	PurchaseFailed,
	ConsumePurchaseSucceeded,
	ConsumePurchaseFailed,
	TransactionRestored,
	RestoreSucceeded,
	RestoreFailed,
	SendInviteSuccessed,
	SaveDataCorruption,
	PleaseReEnter,
	GetFreeLicense,
	GameWasLoadedFromServer,
	Need5Level,
	CouldNotConnectToServer
}
