/*
 * Shows the end-of-game result and routes the player onward: a score that would place in the
 * mode's high-score table leads to name entry, and any other score goes straight to the high-score
 * list. Initialize must run before OnContineClick, because the click uses the mode, score and
 * block manager that Initialize stores.
 */
using UnityEngine;
using System.Text;

public class GameOverCompleteScreen : SceneScreen 
{
	public tk2dTextMesh MessageText;
	public tk2dTextMesh YourScoreText;
	public GameObject ViewHighScoresButton;
	public GameObject EnterNameButton;
	
	protected bool isHighScore;
	protected Score score;
	protected GameMode mode;
	protected BlockManager blockManager;
	
	public void Initialize(GameMode theMode, BlockManager manager, GameOverReason reason, Score theScore)
	{
		score = theScore;
		mode = theMode;
		blockManager = manager;
		var builder = new StringBuilder();
		// RankIndexOfNewScore gives the position the score would take, so any index below
		// NumScores means it makes the table.
		int index = HighScores.GetHighScores(mode).RankIndexOfNewScore(score);
		if (index < HighScores.NumScores)
		{
			isHighScore = true;
			ViewHighScoresButton.SetActive(false);
			EnterNameButton.SetActive(true);
			builder.Append("You Did It! New High Score!");
		}
		else
		{
			isHighScore = false;
			ViewHighScoresButton.SetActive(true);
			EnterNameButton.SetActive(false);
			// A zero score gets no message and leaves MessageText empty.
			if (theScore.Value > 0) 
			{
				builder.Append("Great Job!");
			}
		}
		
		MessageText.text = builder.ToString();
		
		YourScoreText.text = theScore.Value.ToString();
		
		AudioManager.Instance.PlayMusic(AudioManager.Instance.MenuMusic);
	}
	
	protected void OnContineClick()
	{
		if (isHighScore)
		{
			var sceneManager = SceneManager.Instance;
			
			// The game data is kept for now and is deleted only when the name screen submits a
			// name.
			GameOverEnterNameScreen gameOverEnterNameScreen = Instantiate(sceneManager.GameOverEnterNameScreenPrefab) as GameOverEnterNameScreen;
			gameOverEnterNameScreen.Initialize(mode, score, blockManager);
			sceneManager.OverlayLayer.TransitionToScreen(gameOverEnterNameScreen);
		}
		else
		{
			// Clear the current game's data
			blockManager.DeleteGame();
			
			var sm = SceneManager.Instance;
			HighScoreScreen screen = Instantiate(sm.HighScoreScreenPrefab) as HighScoreScreen;
			// Passes null where the name screen passes the updated table, since this score was not
			// added; the callback returns the main layer to the title screen.
			screen.Initialize(mode, null, score,delegate()
			{
				SceneScreen titleScreen = Instantiate(sm.TitleScreenPrefab) as SceneScreen;
				sm.MainLayer.TransitionToScreen(titleScreen);
			});
			
			sm.OverlayLayer.TransitionToScreen(screen);
		}
	}
}
