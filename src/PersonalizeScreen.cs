/*
 * Overlay screen for the gift choice. "Not a gift" clears the giver's name, marks the choice as
 * made and returns the main layer to the title screen. The other buttons either open the
 * name-entry overlay or close the overlay.
 */
using UnityEngine;

public class PersonalizeScreen : SceneScreen
{
	public tk2dUIItem				BackButton;
	public BackButtonClickSimulator	BackButtonSimulator;

	#region Public Methods
	/// <summary>
	/// Passing false hides the back button, but the Escape subscription in OnEnable still stays
	/// active.
	/// </summary>
	public void Initialize( bool showBackButton )
	{
		if( showBackButton )
		{
			BackButton.gameObject.SetActive( true );
		}
		else
		{
			BackButton.gameObject.SetActive( false );
		}
	}
	
	/// <summary>
	/// Pairing this with OnDisable keeps the handler attached only while the screen is enabled, so
	/// re-enabling does not add it twice.
	/// </summary>
	protected void OnEnable()
	{
		BackButtonSimulator.OnBackButtonPress += OnBack;
	}
	
	protected void OnDisable()
	{
		BackButtonSimulator.OnBackButtonPress -= OnBack;
	}
	
	#endregion
	
	#region Button Messages
	
	public void NotAGift()
	{
		Personalization.SetHasChosenPersonalizeOption();
		
		Personalization.GiftGiversName = string.Empty;
		
		SceneManager sceneManager	= SceneManager.Instance;
		
		SceneScreen screen	= Instantiate( sceneManager.TitleScreenPrefab ) as SceneScreen;
		sceneManager.MainLayer.TransitionToScreen( screen, null );
		
		// The overlay layer is moved to no screen, so this overlay goes away as the title screen
		// comes in.
		sceneManager.OverlayLayer.TransitionToScreen( null, null );
	}
	
	public void ShowEnterName()
	{
		SceneManager sceneManager	= SceneManager.Instance;
		
		SceneScreen screen = Instantiate( sceneManager.PersonalizeScreenEnterNamePrefab ) as SceneScreen;
		
		sceneManager.OverlayLayer.TransitionToScreen( screen, null );
	}
	
	public void OnBack()
	{
		SceneManager sceneManager	= SceneManager.Instance;
		
		sceneManager.OverlayLayer.TransitionToScreen( null, null );
	}
	#endregion
}
