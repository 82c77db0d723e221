/// <summary>
/// Game-wide notifications. They are plain delegate fields, so the sender tests them for null.
/// </summary>
public static class GameEvents
{
	#region Delegates
	public delegate void ScoreEvent(int newScore, int delta);
	public delegate void ComboEvent(int accumulatedBaseScore, int combo);
	public delegate void RingEvent(bool infinite, int ringsRemaining);
	public delegate void NumberEvent(int number);
	public delegate void VoidEvent();
	/// <summary>
	/// Carries a GameOverReason, so a single handler can tell the different endings apart.
	/// </summary>
	public delegate void GameOverEvent(GameOverReason reason);
	#endregion
	
	/// <summary>
	/// Because these are not declared as events, any class can invoke them. Assigning with =
	/// instead of += drops every handler added before.
	/// </summary>
	public static ScoreEvent OnScoreChanged;
	public static ComboEvent OnComboUpdated;
	public static RingEvent OnRingAdded;
	public static NumberEvent OnTimeTickedDown;
	public static NumberEvent OnCowndownTick;
	public static VoidEvent OnTimeUp;
	public static VoidEvent OnNoMovesLeft;
	public static NumberEvent OnSelectedRing;
	public static GameOverEvent OnGameOver;
}
