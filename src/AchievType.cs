/// <summary>
/// What an achievement counts; Achiev.GetValue reads the counter for each type.
/// </summary>
public enum AchievType
{
	Game2048,
	Snake,
	Dig,
	TopRating,
	Luck,
	Friends,
	Amnekaza,
	Generator,
	Quests,
	Sponsor
}
