/// <summary>
/// The rules of one kind of game. Modes are compared by reference, so only the static ones exist.
/// </summary>
public class GameMode
{
	#region Modes
	// Two minutes, rings without end.
	public static readonly GameMode Mode1 = new GameMode("Mode1", 4, 3, 0, 120, false, true, true, 0);
	// Thirty rings, no clock.
	public static readonly GameMode Mode2 = new GameMode("Mode2", 5, 4, 30, 0, true, false, true, 0);
	// No clock and rings without end, on six rings.
	public static readonly GameMode Mode3 = new GameMode("Mode3", 6, 3, 0, 0, true, true, true, 0);
	// The title screen's board.
	public static readonly GameMode ModeDemo = new GameMode("ModeDemo", 4, 3, 0, 0, true, true, false, 0);
	// The tutorial's board, the same every time.
	public static readonly GameMode ModeHowToPlay = new GameMode("ModeHowToPlay", 4, 3, 0, 0, true, true, false, 3);
	#endregion
	
	#region Read Only Properties
	public string Name { get; private set; }
	public int NumColumns { get { return 8; } }
	public int NumRings { get; private set; }
	public int MinimumRun { get; private set; }
	public int TotalRings { get; private set; }
	public int TimeLimit { get; private set; }
	public bool InfiniteTime { get; private set; }
	public bool InfiniteRings { get; private set; }
	public bool Saveable { get; private set; }
	public bool UseSeed { get { return Seed != 0; } }
	public int Seed { get; private set; }
	public bool FillHoles { get { return false; } }
	#endregion
	
	protected GameMode(string name, int numRings, int minimumRun, int totalRings, int timeLimit, bool infiniteTime, bool infiniteRings, bool saveable, int seed)
	{
		Name = name;
		NumRings = numRings;
		MinimumRun = minimumRun;
		TotalRings = totalRings;
		TimeLimit = timeLimit;
		InfiniteTime = infiniteTime;
		InfiniteRings = infiniteRings;
		Saveable = saveable;
		Seed = seed;
	}
}
