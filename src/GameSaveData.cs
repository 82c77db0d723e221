/*
 * Writes and reads back one unfinished game per GameMode, under a key built from the mode's Name.
 * SaveGameData writes twelve fields in a fixed order and GetGameSaveData reads them by position,
 * so the two must change together. Numbers go through the invariant culture, so a save made under
 * one locale still parses under another.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A game left unfinished, kept as one PlayerPrefs string per mode: the fields in order, split by
/// '|', with the player's name last.
/// </summary>
public class GameSaveData
{
	#region Fields
	public GameMode Mode;
	public string Blocks;
	public int[] ringRotationOffsets;
	public Score Score;
	public int CurrentRing;
	public int ComboCount;
	public int AccumulatingScore;
	public int RingsRemaining;
	public double TimeRemaining;
	#endregion
	
	#region Static Methods
	public static string GetKeyForGameMode(GameMode mode)
	{
		return "SavedGame" + mode.Name;
	}
	
	/// <summary>
	/// Null when the mode has no save or its string can't be read; the key is given either way.
	/// </summary>
	public static GameSaveData GetGameSaveData(GameMode mode, out string key)
	{
		key = GetKeyForGameMode(mode);
		if (!PlayerPrefs.HasKey(key))
		{
			return null;
		}
		
		// The split is capped at 12 pieces, so a '|' inside the name, which is the last field,
		// stays part of the name instead of creating extra fields.
		string[] parts = PlayerPrefs.GetString(key).Split(new char[] { '|' }, 12);
		try
		{
			GameSaveData data = new GameSaveData();
			data.Mode = mode;
			data.Blocks = parts[0];
			data.ringRotationOffsets = Array.ConvertAll(parts[1].Split(','), Number);
			data.CurrentRing = Number(parts[2]);
			data.ComboCount = Number(parts[3]);
			data.AccumulatingScore = Number(parts[4]);
			data.RingsRemaining = Number(parts[5]);
			data.TimeRemaining = double.Parse(parts[6], CultureInfo.InvariantCulture);
			data.Score = new Score();
			data.Score.Value = Number(parts[7]);
			data.Score.topComboScore = Number(parts[8]);
			data.Score.topComboMultiplier = Number(parts[9]);
			data.Score.Date = new DateTime(long.Parse(parts[10], CultureInfo.InvariantCulture));
			data.Score.Name = parts[11];
			
			// Sizes that don't fit the mode count as no save. With 4 rings, Blocks must be 4 × 8 =
			// 32 characters long and there must be exactly 4 offsets.
			if (data.Blocks.Length != mode.NumRings * mode.NumColumns || data.ringRotationOffsets.Length != mode.NumRings)
			{
				return null;
			}
			return data;
		}
		catch (Exception)
		{
			return null;
		}
	}
	
	public static void SaveGameData(GameSaveData data)
	{
		// TimeRemaining is written with the "R" format so that double.Parse on load returns the
		// same value.
		string[] offsets = Array.ConvertAll(data.ringRotationOffsets, offset => offset.ToString(CultureInfo.InvariantCulture));
		object[] fields = {
			data.Blocks, string.Join(",", offsets), data.CurrentRing, data.ComboCount, data.AccumulatingScore,
			data.RingsRemaining, data.TimeRemaining.ToString("R", CultureInfo.InvariantCulture), data.Score.Value,
			data.Score.topComboScore, data.Score.topComboMultiplier, data.Score.Date.Ticks, data.Score.Name
		};
		PlayerPrefs.SetString(GetKeyForGameMode(data.Mode), string.Join("|", fields));
	}
	
	public static void DeleteSaveGameData(GameMode mode)
	{
		PlayerPrefs.DeleteKey(GetKeyForGameMode(mode));
	}
	
	protected static int Number(string text)
	{
		return int.Parse(text, CultureInfo.InvariantCulture);
	}
	#endregion
}
