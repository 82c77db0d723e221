/*
 * Fills a game-mode selection panel from a GameMode and any saved game for it, then opens the game
 * screen or the high-score overlay for that mode. With saved data, the time or ring count shows
 * what remains, suffixed " Left", and the play button reads Continue; otherwise the mode's full
 * limit is shown. Initialize must run before either button handler, since both use mode.
 */
using System;
using UnityEngine;

public class GameModeView : MonoBehaviour
{
	#region Fields
	
	public tk2dTextMesh PlayContinueTextMesh;
	public tk2dTextMesh RingsTextMesh;
	public tk2dBaseSprite GameModeSprite;
	
	#endregion
	
	#region Protected Fields
	
	protected GameMode mode;
	
	#endregion
	
	#region Methods
	
	public void Initialize(GameMode theMode)
	{
		mode = theMode;

		string errorString = null;
		GameSaveData data = GameSaveData.GetGameSaveData(theMode, out errorString);

		if (!mode.InfiniteTime)
		{
			// Saved time is rounded to whole seconds; e.g. 125.6 becomes 126, shown as "2:06
			// Left". Minutes are not wrapped at an hour, so 3600 s shows "60:00".
			TimeSpan timeSpan = new TimeSpan(0, 0, data != null ? Mathf.RoundToInt((float)data.TimeRemaining) : mode.TimeLimit);
			
			string text = string.Format("{0}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
			
			if (data != null)
			{
				text += " Left";
			}

			RingsTextMesh.text = text;
		}
		else if (mode.InfiniteRings)
		{
			RingsTextMesh.text = "Infinite Rings";
		}
		else
		{
			string text = data != null ? data.RingsRemaining + "" : mode.TotalRings + "";
			text += " Rings";
			
			if (data != null)
			{
				text += " Left";
			}

			RingsTextMesh.text = text;
		}
		
		if (data != null)
		{
			PlayContinueTextMesh.text = "Continue";
		}
		
		// Modes other than these three keep the sprite set on the prefab.
		if (mode == GameMode.Mode1)
		{
			GameModeSprite.SetSprite("GameSelectMode1");
		}
		else if (mode == GameMode.Mode2)
		{
			GameModeSprite.SetSprite("GameSelectMode2");
		}
		else if (mode == GameMode.Mode3)
		{
			GameModeSprite.SetSprite("GameSelectMode3");
		}
	}
	
	public void OnPlayContinue()
	{
		GameScreen screen = Instantiate(SceneManager.Instance.GameScreenPrefab) as GameScreen;
		screen.Initialize(mode);
		SceneManager.Instance.MainLayer.TransitionToScreen(screen, null);
	}
	
	public void OnHighScores()
	{
		SceneManager sceneManager = SceneManager.Instance;
		HighScoreScreen screen = Instantiate(sceneManager.HighScoreScreenPrefab) as HighScoreScreen;
		screen.Initialize(mode, null);
		sceneManager.OverlayLayer.TransitionToScreen(screen, null);
	}
	
	#endregion
}
