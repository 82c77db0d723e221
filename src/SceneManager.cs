/*
 * Central scene controller reached through a static Instance that is set in Awake. It holds the
 * two screen layers, the shared input blocker, the cameras and the prefabs that other screens
 * instantiate. At start it fades from white, then shows the title screen if a gift option was
 * chosen before, or otherwise the personalize flow on the overlay layer. Each frame it
 * reconfigures the perspective cameras against the main camera. Two context-menu commands erase or
 * log the stored PlayerPrefs data.
 */
using UnityEngine;

public class SceneManager : MonoBehaviour
{
	public static readonly string hasChosenGiftOptionString = "HasChosenGiftOption";	// Whether we've chosen a gift option yet
	
	/// <summary>
	/// Instance is set in Awake and stays null until this object has awoken.
	/// </summary>
	public static SceneManager Instance { get; protected set; }
	
	public SceneLayer MainLayer;
	public SceneLayer OverlayLayer;

	public InputBlocker Blocker;
	
	public tk2dCamera MainCamera;
	public GameObject OrthoCameras;
	public GameObject PerspectiveCameras;
	public Camera[] AllPerspectiveCameras;
	
	public ScreenFlash ScreenFlash;
	
	public TitleScreen TitleScreenPrefab;
	public PersonalizeScreen PersonalizeScreenPrefab;
	public PersonalizeScreenEnterName PersonalizeScreenEnterNamePrefab;
	public HighScoreScreen HighScoreScreenPrefab;
	public GameSelectScreen GameSelectScreenPrefab;
	public GameOverCompleteScreen GameOverCompleteScreenPrefab;
	public GameOverEnterNameScreen GameOverEnterNameScreenPrefab;
	public GameOverUserActionScreen GameOverUserActionScreenPrefab;
	public GameScreen GameScreenPrefab;
	public HowToPlayScreen HowToPlayScreenPrefab;
	
	public BlockManager BlockManagerPrefab;
	
	void Awake()
    {
		// Hook ourselves into the global point of access
		Instance = this;
		
		PlatformSupport.ConfigureForCurrentPlatform();
	}
	
	void Start()
    {
        var go = GameObject.FindGameObjectWithTag("Fader");
        SceneFadeInOut fader = go.GetComponent(typeof (SceneFadeInOut)) as SceneFadeInOut;
		// The fade runs from opaque white to transparent white, and the first screen is chosen
		// only once the fade finishes.
		fader.Fade(new Color(1,1,1,1), new Color(1,1,1,0), true, delegate()
		{
			// Make the title screen
			if (PlayerPrefs.GetInt(hasChosenGiftOptionString, 0) != 0)
			{
				// They've personalized at least once, show the title screen
				SceneScreen titleScreen = Instantiate(TitleScreenPrefab) as SceneScreen;
				MainLayer.TransitionToScreen(titleScreen);
			}
			else
			{
				// They've never personalized, show that flow
				PersonalizeScreen initialPersonalize = Instantiate(PersonalizeScreenPrefab) as PersonalizeScreen;
				initialPersonalize.Initialize(false);
				OverlayLayer.TransitionToScreen(initialPersonalize);
			}
		});
		
		// Menu music starts right away instead of waiting for the fade callback.
		AudioManager.Instance.PlayMusic(AudioManager.Instance.MenuMusic);
	}
	
	protected void Update()
	{
		PlatformSupport.ConfigurePerspectiveCameras(MainCamera, AllPerspectiveCameras);
	}
	
	[ContextMenu("Delete all save data")]
	public void DeleteAllSaveData()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
	}
	
	[ContextMenu("Print all save data")]
	public void PrintSaveData()
	{
		// Logs the high-score key and the saved-game key for each of the three modes.
		DebugPrintPlayerPrefsKey(HighScores.GetKeyForGameMode(GameMode.Mode1));
		DebugPrintPlayerPrefsKey(HighScores.GetKeyForGameMode(GameMode.Mode2));
		DebugPrintPlayerPrefsKey(HighScores.GetKeyForGameMode(GameMode.Mode3));
		
		DebugPrintPlayerPrefsKey(GameSaveData.GetKeyForGameMode(GameMode.Mode1));
		DebugPrintPlayerPrefsKey(GameSaveData.GetKeyForGameMode(GameMode.Mode2));
		DebugPrintPlayerPrefsKey(GameSaveData.GetKeyForGameMode(GameMode.Mode3));
	}
	
	public void DebugPrintPlayerPrefsKey(string key)
	{
		// A missing key prints as (No key), which tells it apart from an empty stored string.
		Debug.Log("Key: " + key + " Value: " + (PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : "(No key)"));
	}
}
