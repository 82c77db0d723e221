/*
 * Confirms a player's request to end the game early, warning about remaining moves or remaining
 * time depending on the mode.
 */
using UnityEngine;

public class GameOverUserActionScreen : SceneScreen 
{
	public tk2dTextMesh MessageText;
	public BackButtonClickSimulator CancelButton;
	protected BlockManager blockManager;
	
	public void Initialize(BlockManager manager, GameMode mode)
	{
		blockManager = manager;
		
		if (mode.InfiniteTime)
		{
			MessageText.text = "You might still have moves left.";
		}
		else
		{
			MessageText.text = "You still have time remaining.";
		}
	}
	
	/// <summary>
	/// Subscribing in OnEnable and unsubscribing in OnDisable ties the back-button handler to the
	/// screen only while it is active.
	/// </summary>
	protected void OnEnable()
	{
		CancelButton.OnBackButtonPress += OnCancelClick;
	}
	
	protected void OnDisable()
	{
		CancelButton.OnBackButtonPress -= OnCancelClick;
	}
	
	protected void OnFinishedClick()
	{
		// The game is set over only after the overlay has finished transitioning away.
		SceneManager.Instance.OverlayLayer.TransitionToScreen(null, delegate() {
			blockManager.SetGameOver(GameOverReason.UserChoice);
		});
	}
	
	protected void OnCancelClick()
	{
		SceneManager.Instance.OverlayLayer.TransitionToScreen(null, null);
	}
}
