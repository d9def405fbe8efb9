/// <summary>
/// The sound a SoundOnClick button plays.
/// </summary>
public enum ESoundClickType
{
	Click,
	Click_Deny,
	Upgrade,
	SellRes,
	SendRes
}
