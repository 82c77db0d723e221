/*
 * Title screen hosting a demo BlockManager. Awake spawns it in demo mode, copies a template
 * transform onto it and adds scale pop effects. Update spins the manager about Z and bobs it up
 * and down. Entering the screen switches to the perspective cameras and menu music, and Cleanup
 * switches back to the ortho cameras.
 */
using UnityEngine;

public class TitleScreen : SceneScreen
{
	public tk2dSprite		SoundOnOffButtonSprite;
	public AutoSizingText 	WithLoveText;
	public tk2dTextMesh		WithLoveTextShadow;
	public Transform		BlockManagerTransformTemplate;
	public float			RotationSpeed	= -3f;
	public float			BobAmount		= 1f;
	public float			BobSpeed;
	
	protected BlockManager	blockManager;
	protected Vector3		currentRotation;
	protected Vector3		basePosition;
	protected float 		currentBob;
	
	#region Unity Hooks
	protected void Awake()
	{
		blockManager = Instantiate( SceneManager.Instance.BlockManagerPrefab ) as BlockManager;
		blockManager.Initialize( GameMode.ModeDemo, true, new InputControllerDemo( blockManager ) );
		blockManager.transform.parent		= transform;
		blockManager.transform.localRotation = BlockManagerTransformTemplate.localRotation;
		// These copies are kept because Update rebuilds the rotation and position from them every
		// frame, replacing whatever the transform holds.
		currentRotation						= BlockManagerTransformTemplate.localRotation.eulerAngles;
		blockManager.transform.localPosition	= BlockManagerTransformTemplate.localPosition;
		basePosition						= BlockManagerTransformTemplate.localPosition;
		blockManager.transform.localScale		= BlockManagerTransformTemplate.localScale;
				
		AnimateInLocalScaleBack inEffect	= blockManager.gameObject.AddComponent( typeof( AnimateInLocalScaleBack) ) as AnimateInLocalScaleBack;
		inEffect.Overshoot	= 2.64f;
		inEffect.InDelay 	= 0.85f;
		
		AnimateOutLocalScaleBack outEffect	= blockManager.gameObject.AddComponent( typeof( AnimateOutLocalScaleBack ) ) as AnimateOutLocalScaleBack;
		outEffect.Overshoot	= 2.64f;
		outEffect.OutDelay 	= 0.85f;
		
		// Without a giver name, both the message and its shadow are hidden. With a name, SetText
		// sizes the message to fit.
		if( Personalization.HasGiftGiversName )
		{
			WithLoveText.SetText( "With Love\nFrom: " + Personalization.GiftGiversName );
		}
		else
		{
			WithLoveText.gameObject.SetActive( false );
			
			WithLoveTextShadow.gameObject.SetActive( false );
		}
	}
	
	public override void EnterScreen( SceneLayer.OnCompleteDel onComplete )
	{
		UpdateSoundOnOffSprite();
		
		SceneManager.Instance.OrthoCameras.SetActive( false );
		SceneManager.Instance.PerspectiveCameras.SetActive( true );
		
		AudioManager.Instance.PlayMusic( AudioManager.Instance.MenuMusic );
		
		base.EnterScreen( onComplete );
	}

	protected override void Cleanup ()
	{
		base.Cleanup ();
		
		SceneManager.Instance.OrthoCameras.SetActive( true );
		SceneManager.Instance.PerspectiveCameras.SetActive( false );
	}
	
	protected void Update()
	{
		// The angle is in degrees per second and keeps accumulating without wrapping: -3 turns the
		// manager 3 degrees clockwise each second.
		currentRotation.z += RotationSpeed * Time.deltaTime;
		blockManager.transform.localRotation = Quaternion.Euler( currentRotation );
		
		currentBob += BobSpeed * Time.deltaTime;
		Vector3 pos = basePosition;
		// Example: with BobAmount 1 and BobSpeed 2, the height swings between -1 and +1 around the
		// template height, one cycle about every 3.14 s.
		pos.y = basePosition.y + BobAmount * Mathf.Sin( currentBob );
		blockManager.transform.localPosition = pos;
		
		// Escape quits only when neither the scene blocker nor the overlay's back-side blocker has
		// its collider enabled.
		if( Input.GetKeyUp( KeyCode.Escape ) && 
			SceneManager.Instance.Blocker.collider.enabled == false &&
			SceneManager.Instance.OverlayLayer.BackSideBlocker.collider.enabled == false )
		{
			Debug.Log( "Application quit" );
			Application.Quit();
		}
	}
	#endregion
	
	#region Button Messages
	public void OnPlay()
	{
		SceneManager sceneManager	= SceneManager.Instance;
		
		// The tutorial comes first whenever the key is absent. Only its presence is checked, never
		// its value.
		if( PlayerPrefs.HasKey( HowToPlayScreen.HAS_SEEN_TUTORIAL_KEY ) == false )
		{
			HowToPlayScreen screen	= Instantiate( sceneManager.HowToPlayScreenPrefab ) as HowToPlayScreen;
			screen.Initialize( true );
			sceneManager.MainLayer.TransitionToScreen( screen, null );
		}
		else
		{
			SceneScreen screen	= Instantiate( sceneManager.GameSelectScreenPrefab ) as SceneScreen;
			sceneManager.MainLayer.TransitionToScreen( screen, null );
		}
	}
	
	public void OnPersonalize()
	{
		SceneManager sceneManager	= SceneManager.Instance;
		
		PersonalizeScreen screen = Instantiate( sceneManager.PersonalizeScreenPrefab ) as PersonalizeScreen;
		screen.Initialize( true );
		
		sceneManager.OverlayLayer.TransitionToScreen( screen, null );
	}
	
	public void OnSoundOnOff()
	{
		AudioManager.Instance.ToggleSound();
		
		UpdateSoundOnOffSprite();
	}

	protected void UpdateSoundOnOffSprite()
	{
		// Runs on entering the screen and after each toggle, so the icon follows the audio
		// manager's state.
		if( AudioManager.Instance.SoundEnabled() )
		{
			SoundOnOffButtonSprite.SetSprite( "SoundButton_on" );
		}
		else
		{
			SoundOnOffButtonSprite.SetSprite( "SoundButton_off" );
		}
	}
	#endregion
}
