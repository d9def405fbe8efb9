/// <summary>
/// Status of a special order, saved as an int. AccessDenied is 0, what a missing saved status reads
/// back as: the locked order, shown with its level lock, that UpdateAccess unlocks once the player
/// reaches its level.
/// </summary>
public enum SpecorderStatus
{
	AccessDenied,
	Enabled,
	InProgres,
	Complete,
	Cooldown
}
