/*
 * Collects a player name for a new high score and keeps the OK button disabled and dimmed while
 * the input is blank or whitespace. On OK it remembers the name in PlayerPrefs and puts it on the
 * score. It then adds the score to the mode's table, saves the table and deletes the finished
 * game. Finally it shows the updated high-score list, which leads back to the title screen.
 */
using UnityEngine;

public class GameOverEnterNameScreen : SceneScreen 
{
	public static readonly string LAST_HIGH_SCORE_NAME_KEY = "LastHighScoreName";
	
	public tk2dUITextInput TextInput;
	public tk2dUIItem OKButton;
	public tk2dTextMesh OKButtonText;
	
	protected Score score;
	protected GameMode mode;
	protected BlockManager blockManager;
	protected bool isEnabled;
	
	internal void Initialize(GameMode theMode, Score theScore, BlockManager manager)
	{
		score = theScore;
		mode = theMode;
		blockManager = manager;
		// Offers the name stored last time, so a returning player can press OK at once.
		TextInput.Text = PlayerPrefs.GetString(LAST_HIGH_SCORE_NAME_KEY, string.Empty);

		// OK starts disabled, and the next Update enables it if the prefilled name is not blank.
		DisableText();
	}

	protected void Update()
	{
		// The button is toggled only when the state changes, so the collider and colour are not
		// rewritten every frame.
		if (TextInput.Text.Trim() == string.Empty)
		{
			if (isEnabled)
			{
				DisableText();
			}
		}
		else
		{
			if (!isEnabled)
			{
				EnableText();
			}
		}
	}
	
	protected void DisableText()
	{
		isEnabled = false;
		OKButton.collider.enabled = false;
		
		Color c = OKButtonText.color;
		c.a = 0.5f;
		OKButtonText.color = c;
	}
	
	protected void EnableText()
	{
		isEnabled = true;
		OKButton.collider.enabled = true;
		
		Color c = OKButtonText.color;
		c.a = 1f;
		OKButtonText.color = c;
	}
	
	public void OnOKClick()
	{
		string nameSubmitted = TextInput.Text.Trim();
		// The trimmed text is checked again so that a blank name is never stored, even if OK is
		// pressed before Update disables it.
		if (nameSubmitted != string.Empty)
		{
			PlayerPrefs.SetString(LAST_HIGH_SCORE_NAME_KEY, nameSubmitted);
			score.Name = nameSubmitted;
			HighScores highScores = HighScores.GetHighScores(mode);
			highScores.AddScore(score);
			HighScores.SaveHighScores(highScores, true);
			
			// Clear the current game's data
			blockManager.DeleteGame();
			
			var sm = SceneManager.Instance;
			HighScoreScreen screen = Instantiate(sm.HighScoreScreenPrefab) as HighScoreScreen;
			screen.Initialize(mode, highScores, score,delegate()
			{
				SceneScreen titleScreen = Instantiate(sm.TitleScreenPrefab) as SceneScreen;
				sm.MainLayer.TransitionToScreen(titleScreen);
			});
			
			sm.OverlayLayer.TransitionToScreen(screen);
		}
	}
}
