/// <summary>
/// The reason a game ended, as carried by the GameEvents.OnGameOver delegate.
/// </summary>
public enum GameOverReason
{
	OutOfTime,
	NoRemainingMoves,
	UserChoice
}
