/*
 * Plays each job of the game from a fresh start through the Game helper, which resets the game's
 * statics, writes a prefs file for the test and feeds text commands to a Session. Each test moves
 * time with "wait", gives input with "click", "tap", "drag", "down", "move", "up", "touch" and
 * "key", and reads the printed "show" listing, picking lines with Game.Line and ring rows with
 * Game.Board. Checks that read prefs go through Game.Saved, which quits first unless told not to,
 * so they come after the on-screen checks.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One short test for each job of the game, played through the example's scenes and commands.
/// </summary>
public class JobTests
{
	[Fact]
	public void Job01_SplashFadesInTheCreditsInTurnThenLoadsTheGame()
	{
		using (var game = new Game())
		{
			// At one second only the first credit is up; the second appears by 2.5 seconds and the
			// gift question by 6.
			string first = game.Run("wait 1", "show");
			Assert.Contains("platform 2x", first);
			Assert.NotNull(Game.Line(first, "GameCredit"));
			Assert.Null(Game.Line(first, "MusicCredit"));
			Assert.NotNull(Game.Line(game.Run("wait 1.5", "show"), "MusicCredit"));
			Assert.Contains("Is this game a gift?", game.Run("wait 3.5", "show"));
			// Saved returns the text after the second tab, so "" means the key was written with an
			// empty value, while null would mean there is no line for the key at all.
			Assert.Equal("", game.Saved("HighScoresMode3"));
		}
	}

	[Fact]
	public void Job02_FirstStartAsksTheGiftQuestionWithoutBackAndLaterStartsShowTheTitle()
	{
		using (var game = new Game())
		{
			string show = game.Run("wait 5.5", "show");
			Assert.Contains("Is this game a gift?", show);
			// A first start offers no Back on the gift question; Job04 shows that the same screen
			// opened from Personalize has one.
			Assert.Null(Game.Line(show, "Back"));
			Assert.Contains("music: MenuMusic playing", show);
			game.Run("click NotAGift", "wait 1");
			// Restart quits this game and hands the prefs file to the new Game, so the second
			// start reads the answer NotAGift saved; only the new Game deletes the file.
			using (var again = game.Restart())
			{
				string title = again.Run("wait 6.5", "show");
				Assert.NotNull(Game.Line(title, "Play"));
				Assert.DoesNotContain("gift", title);
			}
		}
	}

	[Fact]
	public void Job03_NotAGiftClearsTheNameAndOpensTheTitleWithoutWithLove()
	{
		// Starts with a name already saved, so the test shows that NotAGift removes the key rather
		// than just not setting it.
		using (var game = new Game(null, "480x800", 7, "GiftGiversName\ts\tOld"))
		{
			string show = game.Run("wait 5.5", "click NotAGift", "wait 3", "show");
			Assert.NotNull(Game.Line(show, "Play"));
			Assert.Null(Game.Line(show, "WithLove"));
			Assert.Null(game.Saved("GiftGiversName"));
			Assert.Equal("1", game.Saved("HasChosenGiftOption"));
		}
	}

	[Fact]
	public void Job04_TheGiftGiversNameIsEnteredTrimmedAndShownOnTheTitle()
	{
		using (var game = new Game())
		{
			// Typing only spaces leaves a blank name and the OK label prints a half-alpha colour;
			// a white label prints no colour at all, which is what the "OK\" at" check below
			// relies on.
			string blank = game.Run("wait 5.5", "click EnterName", "wait 1", "type   ", "show");
			Assert.Contains("OKLabel: \"OK\" #FFFFFF80", blank);
			string typed = game.Run("type  Ann ", "show");
			Assert.Contains("OKLabel: \"OK\" at", typed);
			Assert.Contains("NameInput: input \" Ann \" at (0.00, 0.40)", typed);
			// Clicking the field focuses it and it rises from y 0.40 to 1.60; every left press
			// resets the focused input to whatever it hit, so the tap elsewhere below brings it
			// back down.
			Assert.Contains("NameInput: input \" Ann \" at (0.00, 1.60)", game.Run("click NameInput", "wait 0.5", "show"));
			Assert.Contains("at (0.00, 0.40)", Game.Line(game.Run("tap 0 -1.5", "wait 0.5", "show"), "NameInput"));
			string title = game.Run("click OK", "wait 3", "show");
			// The stored name is trimmed: " Ann " is shown as "Ann".
			Assert.Contains("WithLove: \"With Love\\nFrom: Ann\"", title);
			Assert.Contains("WithLoveShadow: \"With Love\\nFrom: Ann\" #00000080", title);
			string again = game.Run("click Personalize", "wait 1", "show");
			Assert.NotNull(Game.Line(again, "Back"));
			Assert.Null(Game.Line(game.Run("key escape", "wait 1", "show"), "NotAGift"));
		}
	}

	[Fact]
	public void Job05_TheTitlesDemoBoardPlaysItselfAndEscapeQuits()
	{
		using (var game = Game.Returning())
		{
			// Board gives one entry per ring row, so four entries means the demo shows four rings,
			// and a different string twelve seconds later shows that it moved by itself.
			string before = Game.Board(game.Run("wait 6.5", "show"));
			string after = Game.Board(game.Run("wait 12", "show"));
			Assert.Equal(4, after.Split('|').Length);
			Assert.NotEqual(before, after);
			game.Run("key escape");
			Assert.True(game.Session.Ended);
		}
	}

	[Fact]
	public void Job06_SoundOffFadesTheMasterVolumeAndHoldsAtTheNextStart()
	{
		using (var game = Game.Returning())
		{
			string off = game.Run("wait 6.5", "click Sound", "wait 1", "show");
			Assert.Contains("Sound: sprite SoundButton_off", off);
			Assert.Contains("master volume 0.00", off);
			using (var again = game.Restart())
			{
				string show = again.Run("wait 6.5", "show");
				Assert.Contains("Sound: sprite SoundButton_off", show);
				Assert.Contains("master volume 0.00", show);
				// After 0.2 seconds the master volume is partway up at 0.44 and a second later it
				// is at 1.00, so turning sound on fades in.
				Assert.Contains("master volume 0.44", again.Run("click Sound", "wait 0.2", "show"));
				Assert.Contains("master volume 1.00", again.Run("wait 1", "show"));
			}
		}
	}

	[Fact]
	public void Job07_PlayOpensTheTutorialFirstAndTheModeMenuOnceItWasSeen()
	{
		// Only the gift answer is set, not the tutorial key, so Play must open the tutorial.
		using (var game = new Game(null, "480x800", 7, "HasChosenGiftOption\ti\t1"))
		{
			string tutorial = game.Run("wait 6.5", "click Play", "wait 3", "show");
			Assert.Contains("Message0: \"Message 0\"", tutorial);
			Assert.NotNull(Game.Line(tutorial, "SkipText"));
		}
		using (var game = Game.Returning())
		{
			Assert.Contains("Choose a game", game.Run("wait 6.5", "click Play", "wait 3", "show"));
		}
	}

	[Fact]
	public void Job08_TheTutorialWalksItsStepsAndItsShowMeDragsTheRealBoard()
	{
		using (var game = new Game(null, "480x800", 7, "HasChosenGiftOption\ti\t1"))
		{
			// Two Next clicks, each given 1.2 seconds to animate, reach the step whose button
			// reads "Show Me".
			game.Run("wait 6.5", "click Play", "wait 3", "click Next", "wait 1.2", "click Next", "wait 1.2");
			string showMe = game.Run("show");
			Assert.Contains("NextLabel: \"Show Me\"", showMe);
			string board = Game.Board(showMe);
			// During Show Me a finger appears, the board changes and the combo display shows that
			// the drag scored like a player's move.
			string during = game.Run("click Next", "wait 4", "show");
			Assert.NotNull(Game.Line(during, "Finger"));
			Assert.NotEqual(board, Game.Board(during));
			Assert.Contains("ComboScore: \"30\"", during);
			Assert.Contains("Combo: \"x2\"", during);
			Assert.Contains("Message3", game.Run("wait 4", "show"));
			Assert.Contains("Choose a game", game.Run("key escape", "wait 3", "show"));
			// Leaving the tutorial with escape still stores the seen key as 1.
			Assert.Equal("1", game.Saved(HowToPlayScreen.HAS_SEEN_TUTORIAL_KEY));
		}
		using (var game = Game.Returning())
		{
			// Opened from the mode menu, the tutorial starts at the Show Me step, with a back
			// graphic and no skip.
			string fromMenu = game.Run("wait 6.5", "click Play", "wait 3", "click HowToPlay", "wait 3", "show");
			Assert.Contains("Message2: \"Message 2\"", fromMenu);
			Assert.Contains("NextLabel: \"Show Me\"", fromMenu);
			Assert.NotNull(Game.Line(fromMenu, "BackGraphic"));
			Assert.Null(Game.Line(fromMenu, "SkipText"));
		}
	}

	[Fact]
	public void Job09_TheModeMenuShowsEachModesTimeOrRingsAndReturnsToTheTitle()
	{
		using (var game = Game.Returning())
		{
			string menu = game.Run("wait 6.5", "click Play", "wait 3", "show");
			// The three mode cards read a two-minute timer, 30 rings and infinite rings, stacked
			// at y 2.10, 0.52 and -1.06.
			Assert.Contains("Rings: \"2:00\" at (0.00, 2.10)", menu);
			Assert.Contains("Rings: \"30 Rings\" at (0.00, 0.52)", menu);
			Assert.Contains("Rings: \"Infinite Rings\" at (0.00, -1.06)", menu);
			Assert.Contains("ModeSprite: sprite GameSelectMode2 at (-1.40, 0.22)", menu);
			// With no saved game every card reads Play rather than Continue.
			Assert.Equal(3, menu.Split('\n').Count(l => l.StartsWith("PlayText: \"Play\"")));
			Assert.NotNull(Game.Line(game.Run("key escape", "wait 3", "show"), "Play"));
		}
	}

	[Fact]
	public void Job10_ATimedGameCountsDownThenTakesSelectionAndDrags()
	{
		using (var game = Game.Returning("HighScoresMode1\ts\t40|40|1|0|Ann"))
		{
			string start = game.Run("wait 6.5", "click Play", "wait 3", "click PlayContinue", "wait 1.5", "show");
			Assert.Contains("Countdown: sprite Countdown3", start);
			Assert.Contains("TimeLeft: \"2:00\"", start);
			Assert.Contains("BestText: \"Best\\n40\"", start);
			string counting = game.Run("wait 1", "show");
			Assert.Contains("Countdown: sprite Countdown2", counting);
			// A drag during the countdown leaves the board unchanged.
			Assert.Equal(Game.Board(counting), Game.Board(game.Run("drag 0 -1.3 1.2 -0.4", "wait 0.5", "show")));
			Assert.Contains("Countdown: sprite CountdownGo", game.Run("wait 0.6", "show"));
			Assert.Contains("TimeLeft: \"2:00\"", game.Run("wait 1", "show"));
			string selected = game.Run("wait 3", "tap 0 -1.3", "show");
			Assert.Contains("sounds: Select2", selected);
			// Board marks the selected ring with a leading "*"; the tap selected ring 1.
			string[] before = Game.Board(selected).Split('|');
			Assert.StartsWith("*", before[1]);
			string[] after = Game.Board(game.Run("drag 0 -1.3 1.2 -0.4 0.5", "wait 0.5", "show")).Split('|');
			// A turn by two slots: for a row "*abcdefgh" the expected row is "gh" + "abcdef". A
			// '.' there is an empty slot and matches anything, and after[1][i + 1] skips the "*",
			// so ring 1 must still be selected.
			string turned = before[1].Substring(7) + before[1].Substring(1, 6);
			Assert.All(Enumerable.Range(0, 8), i => Assert.True(turned[i] == '.' || turned[i] == after[1][i + 1], turned + " turned, now " + after[1]));
			Assert.Equal(before[0], after[0]);
			Assert.Contains("TimeLeft: \"1:5", game.Run("wait 2", "show"));
			// Sets the ring highlight to green with alpha 80, which prints as #00FF0050 since 80
			// is 0x50.
			Host.SceneObjects().Select(go => go.GetComponent<BlockManager>()).First(b => b != null).ringColour = new Color32(0, 255, 0, 80);
			Assert.Contains("8 slots #00FF0050", game.Run("tap 0 -0.9", "wait 0.5", "show"));
		}
	}

	[Fact]
	public void Job11_EndGameAsksFirstThenShowsTheResult()
	{
		using (var game = Game.Returning())
		{
			game.Run("wait 6.5", "click Play", "wait 3", "click PlayContinue", "wait 3");
			string ask = game.Run("click EndGame", "wait 1", "show");
			Assert.Contains("Message: \"You still have time remaining.\"", ask);
			// Escape dismisses the question without finishing, so no Finished button is left.
			Assert.Null(Game.Line(game.Run("key escape", "wait 1", "show"), "Finished"));
			string result = game.Run("click EndGame", "wait 1", "click Finished", "wait 1.5", "show");
			Assert.Contains("Message: \"You Did It! New High Score!\"", result);
			// With no table in prefs even a score of 0 counts as a new high score and offers name
			// entry.
			Assert.Contains("YourScore: \"0\"", result);
			Assert.NotNull(Game.Line(result, "EnterName"));
		}
	}

	[Fact]
	public void Job12_AHighScoreTakesANameJoinsTheTableAndTheSavedGameIsDeleted()
	{
		// Continues a six-ring save with no runs and 300 points; "PlayContinue 3" picks the third
		// mode card.
		using (var game = Game.Returning(Game.SavedGame("Mode3", Game.NoRuns(6), "0,0,0,0,0,0", score: 300)))
		{
			game.Run("wait 6.5", "click Play", "wait 3", "click PlayContinue 3", "wait 3", "click EndGame", "wait 1", "click Finished", "wait 1.5");
			string name = game.Run("click EnterName", "wait 1", "show");
			// No last name is saved, so the field starts blank and OK stays at half alpha.
			Assert.Contains("OKLabel: \"OK\" #FFFFFF80", name);
			string table = game.Run("type Zed", "click OK", "wait 1", "show");
			Assert.Contains("Name: \"Zed\"", table);
			Assert.Contains("Score: \"300\"", table);
			Assert.Contains("Bar: sprite ScoreBar #FFD933FF", table);
			Assert.NotNull(Game.Line(game.Run("click Close", "wait 3", "show"), "Play"));
			// Each Saved call quits first; the table now leads with 300, the name is remembered
			// and the finished game's save is gone.
			Assert.Contains("300|", game.Saved("HighScoresMode3"));
			Assert.Equal("Zed", game.Saved("LastHighScoreName"));
			Assert.Null(game.Saved("SavedGameMode3"));
		}
	}

	[Fact]
	public void Job13_BackSavesTheGameAndContinueRestoresIt()
	{
		using (var game = Game.Returning())
		{
			// Plays a few seconds of a timed game, selecting and turning ring 1, before backing
			// out with escape.
			game.Run("wait 6.5", "click Play", "wait 3", "click PlayContinue", "wait 6", "tap 0 -1.3", "drag 0 -1.3 1.2 -0.4 0.5", "wait 2");
			string played = game.Run("show");
			string menu = game.Run("key escape", "wait 3", "show");
			Assert.Contains("Rings: \"1:5", menu);
			// The card for a saved timed game shows the time left instead of the full time and
			// reads Continue.
			Assert.Contains(" Left\" at (0.00, 2.10)", menu);
			Assert.Contains("PlayText: \"Continue\" at (1.40, 2.10)", menu);
			string resumed = game.Run("click PlayContinue", "wait 6", "show");
			// The board and score come back as they were when the game was left.
			Assert.Equal(Game.Board(played), Game.Board(resumed));
			Assert.Equal(Game.Line(played, "Score"), Game.Line(resumed, "Score"));
		}
	}

	[Fact]
	public void Job14_HighScoreTablesListRanksNamesScoresAndCombosAndPersist()
	{
		// Table entries are separated by a backslash and an n, not a line break, since a real
		// newline would split the prefs line WriteAllLines writes.
		using (var game = Game.Returning("HighScoresMode2\ts\t90|30|3|1|Bo\\n40|40|1|2|Al"))
		{
			string table = game.Run("wait 6.5", "click Play", "wait 3", "click HighScores 2", "wait 1", "show");
			Assert.Contains("Name: \"Name\"", table);
			Assert.Contains("Max: \"Combo\"", table);
			Assert.Contains("Rank: \"1\"", table);
			Assert.Contains("Name: \"Bo\"", table);
			// Bo's second and third fields print as the combo, 30x3.
			Assert.Contains("Max: \"30x3\"", table);
			Assert.Contains("Rank: \"2\"", table);
			Assert.Contains("Max: \"40x1\"", table);
			Assert.Contains("ModeSprite: sprite GameSelectMode2 at (0.00, 3.30)", table);
			Assert.Contains("Choose a game", game.Run("click Close", "wait 1", "show"));
		}
	}

	[Fact]
	public void Job15_ButtonsClickAndTintWhileHeldInEachVariant()
	{
		using (var game = Game.Returning())
		{
			game.Run("wait 6.5");
			// Pressing Play tints it #999999FF; moving off makes the manager call Exit, which
			// raises OnUp, and the tint goes.
			Assert.Contains("Play: sprite ButtonPlay #999999FF", game.Run("down 0 -2.5", "wait 0.1", "show"));
			Assert.Contains("Play: sprite ButtonPlay at", game.Run("move 1 0", "wait 0.1", "show"));
			game.Run("up 1 0");
			// Personalize keeps its tint after the pointer leaves and loses it only when released.
			Assert.Contains("Personalize: sprite ButtonPersonalize #999999FF", game.Run("down -1.3 -3.4", "wait 0.1", "move 1 0", "wait 0.1", "show"));
			Assert.Contains("Personalize: sprite ButtonPersonalize at", game.Run("up 1 0", "wait 0.1", "show"));
			// The sound button shows no tint while held, and the click sound plays only on
			// release.
			Assert.Contains("Sound: sprite SoundButton_on at", game.Run("down 1.3 -3.4", "wait 0.2", "show"));
			Assert.Contains("sounds: ButtonClick", game.Run("up 1.3 -3.4", "show"));
		}
	}

	[Fact]
	public void Job16_ATouchSelectsTurnsAndACancelReverts()
	{
		using (var game = Game.Returning(Game.SavedGame("Mode3", Game.NoRuns(6), "0,0,0,0,0,0")))
		{
			game.Run("wait 6.5", "click Play", "wait 3", "click PlayContinue 3", "wait 3");
			// A touch that begins and ends in one place selects a ring.
			string tapped = game.Run("touch began 0 -1.05", "touch ended 0 -1.05", "show");
			Assert.Contains("Select2", tapped);
			string before = Game.Board(tapped);
			game.Run("touch began 0 -1.05", "touch moved 1.0 -0.4", "wait 0.2");
			// A touch cancelled after moving puts the ring back where it was.
			Assert.Equal(before, Game.Board(game.Run("touch canceled 1.0 -0.4", "wait 1", "show")));
			Assert.Contains("Select4", game.Run("touch began 0 -1.55 2", "show"));
		}
	}

	[Fact]
	public void Job17_ScreenSizesAreSortedAndThePerspectiveCamerasFollowTheExtents()
	{
		using (var game = new Game(null, "320x480"))
		{
			// 320x480 sorts to the 1x platform; 1080x1920 sorts to 4x and the perspective camera's
			// field of view is fitted to it.
			Assert.Contains("platform 1x", game.Run("show"));
		}
		using (var game = new Game(null, "1080x1920"))
		{
			string show = game.Run("wait 5.5", "show");
			Assert.Contains("platform 4x", show);
			Assert.Contains("perspective fov 77.3", show);
		}
	}

	[Fact]
	public void Job18_TheEditorsMenuItemsRunByName()
	{
		using (var game = Game.Returning("HighScoresMode1\ts\t40|40|1|0|Ann"))
		{
			game.Run("wait 6.5");
			// "menu" runs an editor menu item by object and item name; this one prints every saved
			// key and value.
			Assert.Contains("Key: HighScoresMode1 Value: 40|40|1|0|Ann", game.Run("menu SceneManager Print all save data"));
			// Flash Screen turns the background white, and within a second it is back to its usual
			// colour.
			Assert.Contains("background #FFFFFFFF", game.Run("menu MainCamera Flash Screen", "show"));
			Assert.Contains("background #1A1A33FF", game.Run("wait 1", "show"));
			// Test AnimateIn first hides the title logo, then brings it back in within a second.
			Assert.Null(Game.Line(game.Run("menu TitleScreen Test AnimateIn", "show"), "Logo"));
			Assert.NotNull(Game.Line(game.Run("wait 1", "show"), "Logo"));
			Assert.Null(Game.Line(game.Run("menu Play AnimateIn", "show"), "Play"));
			Assert.NotNull(Game.Line(game.Run("wait 1", "show"), "Play"));
			Assert.Null(Game.Line(game.Run("menu Personalize AnimateOut", "wait 1", "show"), "Personalize"));
			game.Run("click Play", "wait 3", "click HowToPlay", "wait 3", "menu HowToPlayScreen Delete Has Seen Key");
			// Read without quitting, to show that the menu item deleted the key at once.
			Assert.Null(game.Saved(HowToPlayScreen.HAS_SEEN_TUTORIAL_KEY, false));
			game.Run("key escape", "wait 3", "click PlayContinue", "wait 3");
			Assert.Contains("Score: \"40\"", game.Run("menu Score Debug set number", "wait 1", "show"));
			Assert.Contains("Key: SavedGameMode1 Value: ", game.Run("menu BlockManager Save Game", "menu SceneManager Print all save data"));
			game.Run("menu SceneManager Delete all save data");
			// Delete all save data removes the high score table too.
			Assert.Null(game.Saved("HighScoresMode1", false));
			Assert.Null(Game.Line(game.Run("menu GameScreen Test AnimateOut", "wait 1", "show"), "EndGame"));
		}
	}

	[Fact]
	public void Job19_TheInputRecorderLogsTapsAndMovesInWorldCoordinates()
	{
		using (var game = Game.Returning())
		{
			game.Run("wait 6.5");
			// A tap is logged at the world position of the press, printed to one decimal.
			Assert.Contains("Tap at world position: (1.0, 2.0)", game.Run("down 1 2", "wait 0.3", "up 1 2"));
			Assert.Contains("Touch move to world position: (0.5, 0.5) with duration", game.Run("drag 1 1 0.5 0.5 0.6"));
			// With a third argument of 1 on down and up the recorder logs a float move instead of
			// a tap.
			Assert.Contains("Float move to world position: (-1.0, 0.0) with duration", game.Run("down 0 0 1", "up -1 0 1"));
			// This down with a third argument of 2 is logged as a tap at once, without waiting for
			// an up.
			Assert.Contains("Tap at world position: (2.0, -1.0)", game.Run("down 2 -1 2"));
		}
	}
}
