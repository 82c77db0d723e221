/*
 * Checks the rules the jobs rest on, on boards and prefs built by the tests: boards come from
 * Game.SavedGame strings, mostly Game.NoRuns so nothing clears unless a test arranges it, and
 * Continue loads them by clicking a mode card. Regions cover clearing and falling blocks, game
 * over, saving and loading, the high score table, drag and touch input, and screen flow and
 * sizing. Each test reads its results from the show listing or the prefs file.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on, played on boards and prefs of the
/// tests' own making.
/// </summary>
public class RuleTests
{
	/// <summary>
	/// Time for the splash and title to settle before the first click.
	/// </summary>
	const string Start = "wait 6.5";
	static readonly string[] ToMenu = { Start, "click Play", "wait 3" };

	/// <summary>
	/// A returning player opens the mode menu and continues the given card; 1.9 seconds later the
	/// board is in play, so runs laid out in the saved blocks start clearing at once.
	/// </summary>
	static Game Continue(int card, params string[] prefsLines)
	{
		Game game = Game.Returning(prefsLines);
		game.Run(ToMenu);
		game.Run("click PlayContinue " + card, "wait 1.9");
		return game;
	}

	#region Board
	[Fact]
	public void ARunAcrossATurnedRingClearsBlockByBlockAndBlocksFallInward()
	{
		// Column 0 reads 1 1 1 across ring 1's turn of two; column 1's run of two stays.
		string blocks = "12312312" + "12312312" + "13231231" + "21312312" + "32123123" + "23231231";
		using (Game game = Continue(3, Game.SavedGame("Mode3", blocks, "0,2,0,0,0,0")))
		{
			// The first block of the run pops a small 5 straight away; the run of three scores 15
			// once it has settled.
			Assert.Contains("ScoreNumber(Clone): sprite InGameSmallNumbers_Small5 at (0.89, -0.01)", game.Show());
			string settled = game.Run("wait 2", "show");
			// The three outer rings now start with '.': column 0 lost three blocks and the ones
			// further in moved inward.
			Assert.Equal("*GGBRGBRG|BGRGBRGB|GBGBRGBR|.RBRGBRG|.GRGBRGB|.BGBRGBR", Game.Board(settled));
			Assert.Contains("Score: \"15\"", settled);
		}
	}

	[Fact]
	public void RunsClearedTogetherMakeACombo()
	{
		// Column 0 a run of three (5 + 5 + 5), column 2 a run of four (5 + 5 + 5 + 10): 40 twice.
		string blocks = "12312312" + "13323123" + "11331231" + "22312312" + "33123123" + "21231231";
		using (Game game = Continue(3, Game.SavedGame("Mode3", blocks, "0,0,0,0,0,0")))
		{
			string combo = game.Run("wait 1.6", "show");
			Assert.Contains("Combo: \"x2\"", combo);
			Assert.Contains("ComboScore: \"40\"", combo);
			string counting = game.Run("wait 0.5", "show");
			int shown = int.Parse(Game.Line(counting, "Score").Split('"')[1]);
			// Midway through, the score is counting up toward 80 rather than jumping to it.
			Assert.InRange(shown, 1, 79);
			Assert.Contains("Score: \"80\"", game.Run("wait 2", "show"));
			Assert.Null(Game.Line(game.Run("wait 2", "show"), "Combo"));
		}
	}

	[Fact]
	public void AHoleIsFilledFromAboveAndAnEmptyOuterRingBringsANewRingFromTheCentre()
	{
		// Empties slot 3 of ring 1: index 11 is ring 11 / 8 = 1, slot 11 % 8 = 3.
		string holed = Game.NoRuns(6).Remove(11, 1).Insert(11, "0");
		using (Game game = Continue(3, Game.SavedGame("Mode3", holed, "0,0,0,0,0,0")))
		{
			// Each ring from 1 outward takes slot 3 from the ring beyond it, so the hole ends up
			// in the outer ring.
			Assert.Equal("*RGBRGBRG|GBRBBRGB|BRGRRGBR|RGBGGBRG|GBRBBRGB|BRG.RGBR", Game.Board(game.Run("wait 2", "show")));
		}
		// Four no-run rings and an empty fifth; with 10 rings left, one is used at once.
		string fourRings = Game.NoRuns(4) + "00000000";
		using (Game game = Continue(2, Game.SavedGame("Mode2", fourRings, "0,0,0,0,0", ringsLeft: 10)))
		{
			string show = game.Show();
			Assert.Contains("RingsLeft: \"9\"", show);
			// Rings 1 to 4 now hold the old rings 0 to 3, so the new ring came in at the centre
			// and the rest moved out.
			Assert.Equal(Game.Board(game.Run("wait 0.1", "show")).Split('|').Skip(1).Select(r => r.TrimStart('*')), new[] { "RGBRGBRG", "GBRGBRGB", "BRGBRGBR", "RGBRGBRG" });
		}
	}
	#endregion

	#region Game over
	static string FullTable(int value)
	{
		// Ten entries of one value whose fourth field runs 1 to 10, joined by a backslash and an n
		// as the prefs value expects.
		return string.Join("\\n", Enumerable.Range(1, 10).Select(i => value + "|0|0|" + i + "|P" + i));
	}

	[Fact]
	public void NoMovesLeftEndsTheGameAndAScoreThatMissesTheTableShowsItBelow()
	{
		// Three no-run rings, two empty ones and no rings left give no move, so the game ends
		// straight away.
		string threeRings = Game.NoRuns(3) + "0000000000000000";
		using (Game game = Continue(2, "HighScoresMode2\ts\t" + FullTable(100), Game.SavedGame("Mode2", threeRings, "0,0,0,0,0", ringsLeft: 0, score: 50)))
		{
			Assert.Contains("Countdown: sprite CountdownFinished", game.Show());
			string result = game.Run("wait 2.5", "show");
			Assert.Contains("Message: \"Great Job!\"", result);
			// 50 is below every entry of the full table of 100s, so no name entry is offered and
			// the table shows the score apart as "your score".
			Assert.Null(Game.Line(result, "EnterName"));
			string table = game.Run("click ViewHighScores", "wait 1", "show");
			Assert.Contains("YourScore: \"your score\"", table);
			Assert.Contains("Score: \"50\"", table);
			Assert.NotNull(Game.Line(game.Run("click Close", "wait 3", "show"), "Play"));
			Assert.Null(game.Saved("SavedGameMode2"));
		}
	}

	[Fact]
	public void TheLastSecondsPulseAndTimeRunningOutShowsTimeUpAndAZeroScoreThatMissesGetsNoMessage()
	{
		using (Game game = Continue(1, "HighScoresMode1\ts\t" + FullTable(100), Game.SavedGame("Mode1", Game.NoRuns(4), "0,0,0,0", time: 1.5)))
		{
			// The trailing "\n" proves 0:02 prints with no size; at 0:01 the clock grows to 1.2.
			Assert.Contains("TimeLeft: \"0:02\" at (-1.40, -3.50)\n", game.Run("wait 3", "show"));
			Assert.Contains("TimeLeft: \"0:01\" at (-1.40, -3.50) size 1.2", game.Run("wait 0.5", "show"));
			Assert.Contains("Countdown: sprite TimeUp", game.Run("wait 1.1", "show"));
			string result = game.Run("wait 2.5", "show");
			Assert.Contains("YourScore: \"0\"", result);
			// A zero score that misses the table gets no message, only the button to view the
			// scores.
			Assert.Null(Game.Line(result, "Message"));
			Assert.NotNull(Game.Line(result, "ViewHighScores"));
		}
	}

	[Fact]
	public void TheBestButtonOpensTheTableAndTheClockHoldsBehindIt()
	{
		using (Game game = Continue(1, "HighScoresMode1\ts\t40|40|1|0|Ann", Game.SavedGame("Mode1", Game.NoRuns(4), "0,0,0,0", time: 100)))
		{
			string table = game.Run("wait 5", "click Best", "wait 1", "show");
			Assert.Contains("Name: \"Ann\"", table);
			string time = Game.Line(table, "TimeLeft");
			// The clock text stays the same for three seconds while the table is open and moves on
			// after Close.
			Assert.Equal(time, Game.Line(game.Run("wait 3", "show"), "TimeLeft"));
			Assert.NotEqual(time, Game.Line(game.Run("click Close", "wait 1.5", "show"), "TimeLeft"));
		}
	}
	#endregion

	#region Save and load
	[Fact]
	public void AnUnreadableSaveIsDeletedAndANewGameStarts()
	{
		using (Game game = Game.Returning("SavedGameMode3\ts\tnot a save"))
		{
			game.Run(ToMenu);
			string menu = game.Show();
			// Every card still reads Play, so the unreadable save is not offered as a game to
			// continue.
			Assert.Equal(3, menu.Split('\n').Count(l => l.StartsWith("PlayText: \"Play\"")));
			string board = Game.Board(game.Run("click PlayContinue 3", "wait 3", "show"));
			// The new game has six full rings of eight blocks.
			Assert.Equal(6, board.Split('|').Count(r => r.TrimStart('*').Length == 8));
			Assert.Contains("Key: SavedGameMode3 Value: (No key)", game.Run("menu SceneManager Print all save data"));
		}
	}

	[Fact]
	public void PausingTheGameWritesTheSaveAtOnce()
	{
		using (Game game = Continue(3, Game.SavedGame("Mode3", Game.NoRuns(6), "0,0,0,0,0,1", ring: 4, score: 7)))
		{
			// The tap selects ring 1 and pause writes the save, read here without quitting.
			game.Run("tap 0 -1.1", "pause");
			string saved = game.Saved("SavedGameMode3", false);
			// The saved ring is now 1, followed by combo 0 and banked 0, and the score of 7 is
			// kept.
			Assert.StartsWith(Game.NoRuns(6) + "|0,0,0,0,0,1|1|0|0|", saved);
			Assert.Contains("|7|0|0|", saved);
		}
	}
	#endregion

	#region High scores
	[Fact]
	public void HighScoresRankOlderFirstDropPastTheTableAndPersist()
	{
		using (Game game = new Game())
		{
			HighScores table = HighScores.GetHighScores(GameMode.Mode2);
			Assert.Empty(table.Scores.Where(s => !ReferenceEquals(s, null)));
			for (int i = 0; i < 12; i++)
			{
				// Values run 0, 10, ..., 50 twice, each a day later than the one before; the two
				// scores of 0 fall off the ten-entry table.
				table.AddScore(new Score { Value = 10 * (i % 6), Name = "S" + i, Date = new DateTime(2026, 1, 1).AddDays(i) });
			}
			// Equal values keep the older first: S5 (day 5) comes before S11 (day 11).
			Assert.Equal(new[] { "S5", "S11", "S4", "S10", "S3", "S9", "S2", "S8", "S1", "S7" }, table.Scores.Select(s => s.Name));
			Score tied = new Score { Value = 50, Date = new DateTime(2027, 1, 1) };
			// A 50 dated after both existing 50s ranks third, index 2.
			Assert.Equal(2, table.RankIndexOfNewScore(tied));
			// A 50 with a combo and the default date ranks first.
			Assert.Equal(0, table.RankIndexOfNewScore(new Score { Value = 50, topComboScore = 5, topComboMultiplier = 2 }));
			// A 10 dated later ranks after S1 and S7, at index NumScores, off the table.
			Assert.Equal(HighScores.NumScores, table.RankIndexOfNewScore(new Score { Value = 10, Date = new DateTime(2027, 1, 1) }));
			HighScores.SaveHighScores(table, true);
			Assert.Equal(table.Scores.Select(s => s.Name + s.Value), HighScores.GetHighScores(GameMode.Mode2).Scores.Select(s => s.Name + s.Value));
			PlayerPrefs.SetString(HighScores.GetKeyForGameMode(GameMode.Mode2), "broken");
			// An unreadable table leaves the first slot null.
			Assert.Null(HighScores.GetHighScores(GameMode.Mode2).Scores[0]);
		}
	}

	[Fact]
	public void TheNameEntryOffersTheLastNameAndKeepsOKGreyWhileBlank()
	{
		using (Game game = Continue(3, "LastHighScoreName\ts\tZed", Game.SavedGame("Mode3", Game.NoRuns(6), "0,0,0,0,0,0", score: 20)))
		{
			string name = game.Run("click EndGame", "wait 1", "click Finished", "wait 1.5", "click EnterName", "wait 1", "show");
			// The field starts with the last saved name, so OK starts white.
			Assert.Contains("NameInput: input \"Zed\"", name);
			Assert.Contains("OKLabel: \"OK\" at", name);
			Assert.Contains("OKLabel: \"OK\" #FFFFFF80", game.Run("type  ", "show"));
			// Clicking a greyed OK leaves the name entry open.
			Assert.NotNull(Game.Line(game.Run("click OK", "wait 1", "show"), "NameInput"));
		}
	}
	#endregion

	#region Input
	[Fact]
	public void ADragAcrossTheSeamTurnsTheShortWay()
	{
		using (Game game = Continue(3, Game.SavedGame("Mode3", Game.NoRuns(6), "0,0,0,0,0,0")))
		{
			// The press selects the ring under it, ring 3, at 20 degrees; the drag ends at 340.
			string before = Game.Board(game.Show()).Split('|')[3];
			string during = game.Run("down 1.07 -0.01", "move 1.14 -0.4", "move 1.07 -0.79", "wait 0.04", "show");
			Assert.EndsWith(", 2 slots #FFDC00FF at (0.00, -0.40)", Game.Line(during, "Highlight"));
			string after = Game.Board(game.Run("up 1.07 -0.79", "wait 1", "show")).Split('|')[3];
			// The ring turns one slot the short way across the seam: "abcdefgh" becomes
			// "bcdefgha", and ring 3 is now the selected one.
			Assert.Equal("*" + before.Substring(1) + before[0], after);
		}
	}

	[Fact]
	public void AHeldTouchTurnsWithoutSelecting()
	{
		using (Game game = Continue(3, Game.SavedGame("Mode3", Game.NoRuns(6), "0,0,0,0,0,0", ring: 2)))
		{
			string[] before = Game.Board(game.Show()).Split('|');
			game.Run("touch began 0 -2.17", "wait 0.4", "touch stationary 0 -2.17", "touch moved -1.77 -0.4", "touch ended -1.77 -0.4", "wait 1");
			string[] after = Game.Board(game.Show()).Split('|');
			// A turn by two slots: "*abcdefgh" gives "cdefghab", and ring 2 stays selected.
			string turned = before[2].Substring(3) + before[2].Substring(1, 2);
			Assert.Equal("*" + turned, after[2]);
			Assert.Equal(before[5], after[5]);
		}
	}
	#endregion

	#region Screens
	[Fact]
	public void TheSplashSkipsAheadOnAClickOnlyOnceItHasFadedIn()
	{
		using (Game game = new Game())
		{
			// A tap 0.2 seconds in, before the credits have faded in, is ignored, so no music has
			// started.
			Assert.DoesNotContain("music:", game.Run("wait 0.2", "tap 0 0", "wait 0.6", "show"));
			Assert.Contains("music: MenuMusic playing", game.Run("tap 0 0", "wait 1", "show"));
		}
	}

	[Fact]
	public void TheBlockerStopsClicksWhileScreensAnimateAndEscapeReachesOnlyTheFrontScreen()
	{
		using (Game game = Game.Returning())
		{
			// Personalize, clicked while the mode menu is still animating in, is blocked.
			string menu = game.Run(Start, "click Play", "click Personalize", "wait 3", "show");
			Assert.Contains("Choose a game", menu);
			Assert.DoesNotContain("gift", menu);
			game.Run("click HighScores", "wait 1");
			string afterEscape = game.Run("key escape", "wait 1", "show");
			// Escape closes only the table in front, leaving the mode menu.
			Assert.Null(Game.Line(afterEscape, "Close"));
			Assert.Contains("Choose a game", afterEscape);
		}
	}

	[Fact]
	public void CancelKeepsTheEarlierNameAndALongNameShrinksToFit()
	{
		using (Game game = new Game(null, "480x800", 7, "GiftGiversName\ts\tOld"))
		{
			// Escape cancels the name entry: the old name stays, yet the gift question counts as
			// answered.
			string title = game.Run("wait 5.5", "click EnterName", "wait 1", "type New", "key escape", "wait 3", "show");
			Assert.Contains("WithLove: \"With Love\\nFrom: Old\" at", title);
			Assert.Equal("1", game.Saved("HasChosenGiftOption", false));
			string shrunk = game.Run("click Personalize", "wait 1", "click EnterName", "wait 1", "type Bartholomew Featherstonehaugh-Smythe", "click OK", "wait 3", "show");
			// The long name shrinks the text and its shadow to a scale of 0.71.
			Assert.Contains("From: Bartholomew Featherstonehaugh-Smythe\" x0.71", shrunk);
			Assert.Contains("#00000080 x0.71", shrunk);
		}
	}

	[Fact]
	public void TheTutorialStepsRunInTheirOrderToTheModeMenu()
	{
		using (Game game = new Game(null, "480x800", 7, "HasChosenGiftOption\ti\t1"))
		{
			game.Run(ToMenu);
			string seen = "";
			// At most 12 steps, each given 14 seconds after Next, recording the message number and
			// button label.
			for (int step = 0; step < 12 && !game.Show().Contains("Choose a game"); step++)
			{
				string show = game.Show();
				if (show.Contains("Message15: "))
				{
					// Step 15 waits for the Out button, which must select ring 1.
					Assert.Contains("ring 1*", game.Run("click Out", "wait 0.5", "show"));
				}
				seen += Game.Line(show, "NextLabel") == null ? "" : show.Split('\n').First(l => l.StartsWith("Message")).Split(':')[0].Substring(7) + "/" + Game.Line(show, "NextLabel").Split('"')[1] + " ";
				game.Run("click Next", "wait 14");
			}
			// The steps run 0 to 5, then 15 and 16, then 6, 13 and 14.
			Assert.Equal("0/Next 1/Next 2/Show Me 3/Next 4/Show Me 5/Show Me 15/Next 16/Next 6/Next 13/Next 14/Done ", seen);
		}
	}

	[Theory]
	[InlineData("360x640", "1x")]
	[InlineData("480x854", "2x")]
	[InlineData("1080x1920", "4x")]
	[InlineData("480x560", "1x")]
	[InlineData("800x800", "2x")]
	[InlineData("1200x1200", "4x")]
	public void TheScreenIsSortedByItsShortSideWhenElongatedAndOtherwiseByItsLongSide(string screen, string platform)
	{
		using (Game game = new Game(null, screen))
		{
			Assert.Contains("platform " + platform, game.Show());
		}
	}
	#endregion
}
