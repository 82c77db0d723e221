using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One start of the game as the example runs it, on a prefs file of the test's own. The game's
/// static fields are put back as a fresh process has them.
/// </summary>
public sealed class Game : IDisposable
{
	static readonly List<(FieldInfo field, object value)> freshStatics = typeof(BlockManager).Assembly.GetTypes()
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		.Where(f => !f.IsInitOnly && !f.IsLiteral && !f.DeclaringType.ContainsGenericParameters)
		.Select(f => (f, f.GetValue(null))).ToList();

	readonly StringWriter output = new StringWriter();
	bool ownsPrefs;
	public readonly string Prefs;
	public readonly Session Session;

	// Prefs lines are "key TAB i|s TAB value"; the seed fixes every random board of the run.
	public Game(string prefs = null, string screen = "480x800", int seed = 7, params string[] prefsLines)
	{
		foreach ((FieldInfo field, object value) in freshStatics)
		{
			field.SetValue(null, value);
		}
		Prefs = prefs ?? Path.GetTempFileName();
		ownsPrefs = prefs == null;
		if (ownsPrefs)
		{
			File.WriteAllLines(Prefs, prefsLines);
		}
		UnityEngine.Random.seed = seed;
		string[] size = screen.Split('x');
		Session = new Session(Prefs, int.Parse(size[0]), int.Parse(size[1]), output);
	}

	// A returning player: the gift question answered, the tutorial seen.
	public static Game Returning(params string[] prefsLines)
	{
		return new Game(null, "480x800", 7, prefsLines.Concat(new[] { "HasChosenGiftOption\ti\t1", "HAS_SEEN_TUTORIAL_KEY\ti\t1" }).ToArray());
	}

	// Runs the commands and gives what they printed.
	public string Run(params string[] commands)
	{
		int start = output.GetStringBuilder().Length;
		foreach (string command in commands)
		{
			Session.Run(command);
		}
		return output.ToString().Substring(start);
	}

	public string Show()
	{
		return Run("show");
	}

	// The line of the named object in a show, or null.
	public static string Line(string show, string name)
	{
		return show.Split('\n').FirstOrDefault(l => l.StartsWith(name + ": ") || l.StartsWith(name + "(Clone): "));
	}

	public static string Board(string show)
	{
		return string.Join("|", show.Split('\n').Where(l => l.StartsWith("  ring ")).Select(l => {
			string[] parts = l.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			return (parts[1].EndsWith("*") ? "*" : "") + parts[2];
		}));
	}

	// The key's value in the prefs file, after quitting unless told not to.
	public string Saved(string key, bool quit = true)
	{
		if (quit)
		{
			Run("quit");
		}
		string line = File.ReadAllLines(Prefs).FirstOrDefault(l => l.StartsWith(key + "\t"));
		return line == null ? null : line.Substring(line.IndexOf('\t', key.Length + 1) + 1);
	}

	// A prefs line holding a saved game: blocks ring by ring ('0' empty, '1' to '3' colours), ring
	// offsets, selected ring, combo, banked points, rings left, time left and score.
	public static string SavedGame(string mode, string blocks, string offsets, int ring = 0, int combo = 0, int banked = 0, int ringsLeft = int.MaxValue, double time = 0, int score = 0)
	{
		return "SavedGame" + mode + "\ts\t" + string.Join("|", blocks, offsets, ring, combo, banked, ringsLeft, time, score, 0, 0, 0, "Player");
	}

	// Rings of colours that make no run in any column.
	public static string NoRuns(int rings)
	{
		return string.Concat(Enumerable.Range(0, rings * 8).Select(i => (char)('1' + (i / 8 + i % 8) % 3)));
	}

	// The next start of the game, on the same prefs file, after quitting this one.
	public Game Restart()
	{
		Run("quit");
		ownsPrefs = false;
		return new Game(Prefs) { ownsPrefs = true };
	}

	public void Dispose()
	{
		if (ownsPrefs)
		{
			File.Delete(Prefs);
		}
		Assert.Empty(Host.Errors);
	}
}
