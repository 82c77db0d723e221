using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The best scores of one mode, best first, kept as one PlayerPrefs string per mode: a line a
/// score, its fields split by '|' with the name last.
/// </summary>
public class HighScores
{
	public static readonly int NumScores = 10;
	
	#region Fields
	public Score[] Scores = new Score[NumScores];
	
	protected GameMode mode;
	#endregion
	
	protected HighScores(GameMode mode)
	{
		this.mode = mode;
	}
	
	#region Public Methods
	/// <summary>
	/// The place the score would take: the count of stored scores that rank at or above it.
	/// NumScores when it misses the table.
	/// </summary>
	public int RankIndexOfNewScore(Score score)
	{
		int index = 0;
		foreach (Score stored in Scores)
		{
			if (!object.ReferenceEquals(stored, null) && stored.CompareTo(score) >= 0)
			{
				index++;
			}
		}
		return index;
	}
	
	public void AddScore(Score score)
	{
		int index = RankIndexOfNewScore(score);
		if (index >= NumScores)
		{
			return;
		}
		for (int i = NumScores - 1; i > index; i--)
		{
			Scores[i] = Scores[i - 1];
		}
		Scores[index] = score;
	}
	#endregion
	
	#region Static Methods
	public static string GetKeyForGameMode(GameMode mode)
	{
		return "HighScores" + mode.Name;
	}
	
	/// <summary>
	/// Never null: an empty table when none is stored or it can't be read.
	/// </summary>
	public static HighScores GetHighScores(GameMode mode)
	{
		HighScores highScores = new HighScores(mode);
		string stored = PlayerPrefs.GetString(GetKeyForGameMode(mode), string.Empty);
		if (stored == string.Empty)
		{
			return highScores;
		}
		
		try
		{
			string[] lines = stored.Split('\n');
			for (int i = 0; i < lines.Length && i < NumScores; i++)
			{
				string[] parts = lines[i].Split(new char[] { '|' }, 5);
				Score score = new Score();
				score.Value = int.Parse(parts[0], CultureInfo.InvariantCulture);
				score.topComboScore = int.Parse(parts[1], CultureInfo.InvariantCulture);
				score.topComboMultiplier = int.Parse(parts[2], CultureInfo.InvariantCulture);
				score.Date = new DateTime(long.Parse(parts[3], CultureInfo.InvariantCulture));
				score.Name = parts[4];
				highScores.Scores[i] = score;
			}
		}
		catch (Exception)
		{
			return new HighScores(mode);
		}
		return highScores;
	}
	
	public static void SaveHighScores(HighScores highScores, bool writeNow)
	{
		List<string> lines = new List<string>();
		foreach (Score score in highScores.Scores)
		{
			if (!object.ReferenceEquals(score, null))
			{
				lines.Add(string.Join("|", score.Value, score.topComboScore, score.topComboMultiplier, score.Date.Ticks, score.Name));
			}
		}
		PlayerPrefs.SetString(GetKeyForGameMode(highScores.mode), string.Join("\n", lines));
		if (writeNow)
		{
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Stores an empty table for each menu mode that has none.
	/// </summary>
	public static void PopulateHighScoresIfNecessary()
	{
		foreach (GameMode mode in new GameMode[] { GameMode.Mode1, GameMode.Mode2, GameMode.Mode3 })
		{
			if (!PlayerPrefs.HasKey(GetKeyForGameMode(mode)))
			{
				SaveHighScores(new HighScores(mode), false);
			}
		}
	}
	#endregion
}
