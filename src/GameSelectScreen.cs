/*
 * Builds the mode-select menu on Awake by stacking three GameModeView copies and wiring them to
 * GameMode.Mode1, Mode2 and Mode3. The back button returns to the title screen, and menu music
 * starts when the screen enters.
 */
using UnityEngine;

public class GameSelectScreen : SceneScreen 
{
	public GameModeView GameModePrefab;
	public BackButtonClickSimulator BackButton;
	
	protected void Awake()
	{
		int numModes = 3;
		float intraDelay = .1f;
		float inDelay = 0f;
		// In-delays count up while out-delays count down, so the first view comes in first and
		// leaves last: in at 0, 0.1 and 0.2 s, out at 0.5, 0.4 and 0.3 s.
		float outDelay = intraDelay * numModes + .2f;
		float intraSpace = 0f;
		float offsetY = -1.58f;
		
		for (int i = 0; i < numModes; ++i)
		{
			GameModeView view = Instantiate(GameModePrefab) as GameModeView;
			view.transform.parent = transform;
			
			// Each view keeps its prefab's local y and is moved down 1.58 per index, giving
			// offsets of 0, -1.58 and -3.16.
			Vector3 pos = view.transform.localPosition;
			pos.y += intraSpace;
			view.transform.localPosition = pos;
			
			intraSpace += offsetY;
			
			// The prefab must carry AnimateInBase and AnimateOutBase components, because the
			// results are used without a null check.
			AnimateInBase animIn = view.GetComponent<AnimateInBase>();
			animIn.InDelay = inDelay;
			AnimateOutBase animOut = view.GetComponent<AnimateOutBase>();
			animOut.OutDelay = outDelay;
			
			inDelay += intraDelay;
			outDelay -= intraDelay;
			
			switch (i)
			{
				case 0:
					view.Initialize(GameMode.Mode1);
					break;
					
				case 1:
					view.Initialize(GameMode.Mode2);
					break;
					
				case 2:
					view.Initialize(GameMode.Mode3);
					break;
					
				default:
					break;
			}
		}
	}
	
	protected void OnEnable()
	{
		BackButton.OnBackButtonPress += OnBack;
	}
	
	protected void OnDisable()
	{
		BackButton.OnBackButtonPress -= OnBack;
	}
	
	public override void EnterScreen (SceneLayer.OnCompleteDel onComplete)
	{
		base.EnterScreen (onComplete);
		AudioManager.Instance.PlayMusic(AudioManager.Instance.MenuMusic);
	}

	public void OnHowToPlay()
	{
		SceneManager manager = SceneManager.Instance;
		HowToPlayScreen screen = Instantiate(manager.HowToPlayScreenPrefab) as HowToPlayScreen;
		screen.Initialize(false);
		manager.MainLayer.TransitionToScreen(screen, null);
	}
	
	public void OnBack()
	{
		SceneManager manager = SceneManager.Instance;
		SceneScreen screen = Instantiate(manager.TitleScreenPrefab) as SceneScreen;
		manager.MainLayer.TransitionToScreen(screen, null);
	}
}
