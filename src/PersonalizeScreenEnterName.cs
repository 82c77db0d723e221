/*
 * Overlay for entering the gift giver's name. Each frame, the OK button is enabled only while the
 * trimmed input is non-empty, and the field rises or falls as it gains or loses focus. OK saves
 * the trimmed name and Cancel leaves the stored name as it is. Both mark the choice as made,
 * return to the title screen and close the overlay.
 */
using UnityEngine;

public class PersonalizeScreenEnterName : SceneScreen
{
	public tk2dUITextInput			TextInput;
	public tk2dUIItem				OKButton;
	public tk2dTextMesh				OKButtonText;
	public BackButtonClickSimulator	CancelButton;
	public AnimateInput				InputAnimator;
	
	protected bool 					textMovedUp		= false;
	protected bool					isEnabled		= false;
	
	#region Unity Hooks
	protected void Awake()
	{
		// OK starts disabled, and the first Update that finds non-empty text turns it on.
		DisableText();
	}
	
	protected void OnEnable()
	{
		CancelButton.OnBackButtonPress += Cancel;
	}
	
	protected void OnDisable()
	{
		CancelButton.OnBackButtonPress -= Cancel;
	}
	
	protected void Update()
	{
		// Whitespace-only input counts as empty, matching the trimmed name OK saves. isEnabled
		// limits button changes to actual transitions.
		if( TextInput.Text.Trim() == string.Empty )
		{
			if( isEnabled )
			{
				DisableText();
			}
		}
		else if( isEnabled == false )
		{
			EnableText();
		}
		
		// The field rises while it has focus and goes back down when focus leaves, once per change.
		if( TextInput.IsFocus != textMovedUp )
		{
			textMovedUp = TextInput.IsFocus;
			
			if( textMovedUp )
			{
				InputAnimator.AnimateUp();
			}
			else
			{
				InputAnimator.AnimateDown();
			}
		}
	}
	#endregion

	#region Protected Methods
	protected void DisableText()
	{
		isEnabled = false;
		
		// Turning off the collider is what blocks taps, and the half alpha on the label only shows
		// that state.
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
	#endregion
	
	#region Button Messages
	public void Cancel()
	{
		Personalization.SetHasChosenPersonalizeOption();
		
		SceneManager sceneManager	= SceneManager.Instance;
		
		SceneScreen screen	= Instantiate( sceneManager.TitleScreenPrefab ) as SceneScreen;
		sceneManager.MainLayer.TransitionToScreen( screen, null );
		
		sceneManager.OverlayLayer.TransitionToScreen( null, null );
	}
	
	public void OK()
	{
		Personalization.SetHasChosenPersonalizeOption();
		
		// Trimming here means that, with OK enabled only for non-blank text, the stored name is
		// never blank.
		Personalization.GiftGiversName = TextInput.Text.Trim();
		
		SceneManager sceneManager	= SceneManager.Instance;
		
		SceneScreen screen	= Instantiate( sceneManager.TitleScreenPrefab ) as SceneScreen;
		sceneManager.MainLayer.TransitionToScreen( screen, null );
		
		sceneManager.OverlayLayer.TransitionToScreen( null, null );
	}
	#endregion
}
