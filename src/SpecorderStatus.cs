/// <summary>
/// Status of a special order, saved as an int. Disabled is 0, what a missing saved status reads
/// back as: the locked order that UpdateAccess unlocks once the player reaches its level.
/// </summary>
public enum SpecorderStatus
{
	Disabled,
	AccessDenied,
	Enabled,
	InProgres,
	Complete,
	Cooldown
}
