/*
 * Runs the splash sequence: fade in from StartColor, fade two text meshes to full opacity one
 * after the other, hold, then fade to EndColor and load scene 1. Each step starts from the
 * completion callback of the one before. After the first fade, a click or a lifted touch jumps to
 * the final fade. isFinishing keeps a skip and the natural end from both running it.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class Preloader : MonoBehaviour {

    public Color StartColor;
    public Color BlackberryColor;
    public Color WinPhoneColor;
    public Color MetroColor;
    public Color PreloadScreenColor;
    public Color EndColor;

    public GameObject BackgroundSpritePrefab;
    public tk2dTextMesh LeftRightTextPrefab;
    public tk2dTextMesh MusicTextPrefab;

    public float FadeDuration;
    public float LeftRightDelay;
    public float MusicDelay;
    public float FadeFinishHold;

    protected tk2dTextMesh LeftRightText;
    protected tk2dTextMesh MusicText;

    protected bool readyToSkip = false;
    protected bool isFinishing = false;
    protected Camera[] otherCams = new Camera[0];

    private void Awake()
    {
        // The platform scale is set before any sprite or text prefab is instantiated.
        PlatformSupport.ConfigureForCurrentPlatform();

        GameObject.Instantiate(BackgroundSpritePrefab);

        LeftRightText = GameObject.Instantiate(LeftRightTextPrefab) as tk2dTextMesh;
        MusicText = GameObject.Instantiate(MusicTextPrefab) as tk2dTextMesh;

        HighScores.PopulateHighScoresIfNecessary();
    }

	// Use this for initialization
	void Start () 
    {
        //Fade in
        GameObject fader = GameObject.FindGameObjectWithTag("Fader");
        SceneFadeInOut faderScript = fader.GetComponent<SceneFadeInOut>();
        // true hides the fader once it reaches PreloadScreenColor, uncovering the texts.
        faderScript.Fade(StartColor, PreloadScreenColor, true, delegate()
            {
                // Skipping is allowed only after this first fade has finished.
                readyToSkip = true;
                Color startColour = LeftRightText.color;
                // The tween keeps the text's colour and raises its alpha to 1, starting after
                // LeftRightDelay and lasting FadeDuration; the music text follows the same
                // pattern.
                TweenParms parms = new TweenParms()
                    .Prop("color", new Holoville.HOTween.Plugins.Core.PlugColor(new Color(startColour.r, startColour.g, startColour.b, 1f)))
                    .Delay(LeftRightDelay)
                    .Ease(EaseType.Linear)
                    .OnComplete(delegate()
                    {
                        Color musicColour = MusicText.color;
                        TweenParms newParms = new TweenParms().Prop("color", new Holoville.HOTween.Plugins.Core.PlugColor(new Color(musicColour.r, musicColour.g, musicColour.b, 1f)))
                                                            .Delay(MusicDelay)
                                                            .Ease(EaseType.Linear)
                                                            .OnComplete(delegate()
                                                            {
                                                                StartCoroutine(Finished());
                                                            }
                        );

                        HOTween.To(MusicText, FadeDuration, newParms);
                    });
                HOTween.To(LeftRightText, FadeDuration, parms);
            }
        );
    }

    /// <summary>
    /// immediate skips the FadeFinishHold wait; the skip input uses it.
    /// </summary>
    protected IEnumerator Finished(bool immediate = false)
    {
        if (!immediate)
        {
            yield return new WaitForSeconds(FadeFinishHold);
        }

        // The guard comes after the wait, so a skip during the hold wins and the delayed call then
        // does nothing.
        if (!isFinishing) // prevent re-entry
        {
            isFinishing = true;

            GameObject fader = GameObject.FindGameObjectWithTag("Fader");
            SceneFadeInOut faderScript = fader.GetComponent<SceneFadeInOut>();
            // false leaves the overlay showing EndColor while the next scene loads.
            faderScript.Fade(PreloadScreenColor, EndColor, false, delegate()
                                                            {
                                                                Application.LoadLevel(1);
                                                            });
        }
    }

    protected void Update()
    {
        // Runs every frame, so a change in screen height refreshes the cached field of view;
        // otherCams starts empty.
        PlatformSupport.ConfigurePerspectiveCameras(Camera.main.GetComponent<tk2dCamera>(), otherCams);

        if (readyToSkip)
        {
            if (Input.GetMouseButtonUp(0))
            {
                StartCoroutine(Finished(true));
            }

            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Ended)
                {
                    StartCoroutine(Finished(true));
                    // One ended touch is enough, and break keeps more coroutines from starting in
                    // the same frame.
                    break;
                }
            }
        }
    }
}
