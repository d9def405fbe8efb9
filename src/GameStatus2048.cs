/// <summary>
/// State of the 2048 game.
/// </summary>
public enum GameStatus2048
{
	NotStarted,
	InGame,
	Finish
}
