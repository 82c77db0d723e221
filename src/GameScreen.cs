/*
 * Runs the in-game screen. Initialize builds a BlockManager and its InputController from the
 * chosen GameMode, places it under this screen using the template transform, and chooses which
 * remaining counter and best-score button to show. While enabled, the screen listens to static
 * GameEvents and turns score, combo, ring, time, countdown and ring-selection events into text,
 * tween and sound updates. Its button handlers save and return to game select, open the high-score
 * or game-over overlays, or step the selection in or out through the shared InputController.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

public class GameScreen : SceneScreen
{
	public NumberText ScoreText;
	public NumberText AccumulatingScoreText;
	public BouncyNumberText AccumulatingComboText;
	public tk2dTextMesh RemainingSubtitle;
	public BouncyNumberText RingsRemainingText;
	public tk2dTextMesh TimeRemainingText;
	public AutoSizingText HighScoreButtonText;
	public GameObject HighScoreButton;
	
	public Transform BlockManagerTransformTemplate;
	public GameObject[] TouchOnlyObjects;
	
	public Congrats CongratsObject;
	public TimeModeCountDown CountDownObject;
	public BackButtonClickSimulator BackButton;
	public GameObject MoveOutButton;
	public GameObject MoveInButton;
	
	protected BlockManager blockManager;
	protected InputController inController;
	
	// fun with Unity-isms
	protected bool callOnEnable;
	/// <summary>
	/// Unity can call OnEnable before Initialize has created blockManager. In that case OnEnable
	/// only sets callOnEnable, and Initialize later sets hasInited and replays OnEnable, so the
	/// subscriptions happen once the manager exists.
	/// </summary>
	protected bool hasInited;
	
	public void Initialize(GameMode mode)
	{
		MoveInButton.SetActive(false);
		MoveOutButton.SetActive(false);
		
		CongratsObject.Initialize(mode.NumRings);
		
		// Each screen creates its own BlockManager. Initialize must run before the screen is used,
		// because OnEnable and several handlers read blockManager or inController.
		blockManager = Instantiate(SceneManager.Instance.BlockManagerPrefab) as BlockManager;
		inController = new InputController(blockManager, true, true, false);
		blockManager.Initialize(mode, true, inController);
		blockManager.transform.parent = transform;
		blockManager.transform.localRotation = BlockManagerTransformTemplate.localRotation;
		blockManager.transform.localPosition = BlockManagerTransformTemplate.localPosition;
		blockManager.transform.localScale = BlockManagerTransformTemplate.localScale;
		
		// Scale-in starts at once and scale-out waits 0.4 s; both overshoot by 2.64.
		AnimateInLocalScaleBack animIn = blockManager.gameObject.AddComponent(typeof(AnimateInLocalScaleBack)) as AnimateInLocalScaleBack;
		animIn.Overshoot = 2.64f;
		animIn.InDelay = 0f;
		AnimateOutLocalScaleBack animOut = blockManager.gameObject.AddComponent(typeof(AnimateOutLocalScaleBack)) as AnimateOutLocalScaleBack;
		animOut.Overshoot = 2.64f;
		animOut.OutDelay = 0.4f;
		
		// Finite time takes precedence over finite rings, so a mode with both limits shows only
		// the timer. With neither limit, the whole remaining-counter block is hidden.
		if (!mode.InfiniteTime)
		{
			RemainingSubtitle.text = "Time Left:";
			RingsRemainingText.gameObject.SetActive(false);
			TimeRemainingText.gameObject.SetActive(true);
		}
		else if (!mode.InfiniteRings)
		{
			RemainingSubtitle.text = "Rings Left:";
			RingsRemainingText.gameObject.SetActive(true);
			TimeRemainingText.gameObject.SetActive(false);
		}
		else // infinite time and rings
		{
			RemainingSubtitle.gameObject.SetActive(false);
			RingsRemainingText.gameObject.SetActive(false);
			TimeRemainingText.gameObject.SetActive(false);
		}

		// Only the first entry of the mode's table is read. A null there hides the best-score
		// button; otherwise the button reads, for example, "Best" then "1200" on the next line.
		Score top = HighScores.GetHighScores(mode).Scores[0];
		if (top != null)
		{
			HighScoreButtonText.SetText("Best\n"+top.Value);
		}
		else
		{
			HighScoreButton.SetActive(false);
		}

		hasInited = true;
		if (callOnEnable)
			OnEnable();

		AudioManager.Instance.StopMusic();
	}
	
	protected virtual void OnEnable()
	{
		if (hasInited)
		{
			// The score is set without animation to the manager's current value.
			// SendStateToListeners is called after the subscriptions so that whatever it sends
			// reaches these handlers.
			ScoreText.SetNumber(blockManager.score.Value, false);
			GameEvents.OnScoreChanged += OnScoreChanged;
			GameEvents.OnComboUpdated += OnComboUpdated;
			GameEvents.OnRingAdded += OnRingAdded;
			GameEvents.OnTimeTickedDown += OnTimeTickedDown;
			GameEvents.OnCowndownTick += OnCountdownTick;
			GameEvents.OnTimeUp += OnTimeUp;
			GameEvents.OnNoMovesLeft += OnNoMovesLeft;
			GameEvents.OnSelectedRing += OnSelectedRing;
			blockManager.SendStateToListeners();
			BackButton.OnBackButtonPress += OnBackButtonClick;
		}
		else
		{
			callOnEnable = true;
		}
	}
	
	/// <summary>
	/// Reverses every subscription made in OnEnable, so a disabled screen stops reacting to
	/// GameEvents and the back button.
	/// </summary>
	protected virtual void OnDisable()
	{
		GameEvents.OnScoreChanged -= OnScoreChanged;
		GameEvents.OnComboUpdated -= OnComboUpdated;
		GameEvents.OnRingAdded -= OnRingAdded;
		GameEvents.OnTimeTickedDown -= OnTimeTickedDown;
		GameEvents.OnCowndownTick -= OnCountdownTick;
		GameEvents.OnTimeUp -= OnTimeUp;
		GameEvents.OnNoMovesLeft -= OnNoMovesLeft;
		GameEvents.OnSelectedRing -= OnSelectedRing;
		BackButton.OnBackButtonPress -= OnBackButtonClick;
	}
	
	// event handlers
	protected virtual void OnScoreChanged(int newScore, int delta)
	{
		ScoreText.SetNumber(newScore, true);
	}
	
	protected virtual void OnComboUpdated(int accumulatedBaseScore, int combo)
	{
		// A zero accumulated score leaves the previous number on screen.
		if (accumulatedBaseScore > 0)
		{
			AccumulatingScoreText.SetNumber(accumulatedBaseScore, true);
		}
		// A combo above 1 right-anchors the score at x 0.05 so the combo number has room beside
		// it. Otherwise the score is centred at x 0 and the combo text is faded out at once.
		if (combo > 1)
		{
			AccumulatingScoreText.TextMesh.anchor = TextAnchor.MiddleRight;
			
			Vector3 rpos = AccumulatingScoreText.transform.localPosition;
			rpos.x = 0.05f;
			AccumulatingScoreText.transform.localPosition = rpos;
			AccumulatingComboText.SetNumber(combo, true);
		}
		else
		{
			AccumulatingScoreText.TextMesh.anchor = TextAnchor.MiddleCenter;
			
			Vector3 rpos = AccumulatingScoreText.transform.localPosition;
			rpos.x = 0f;
			AccumulatingScoreText.transform.localPosition = rpos;
			AccumulatingComboText.FadeImmediate();
		}
	}
	
	protected virtual void OnRingAdded(bool infinite, int ringsRemaining)
	{
		if (!infinite)
		{
			RingsRemainingText.SetNumber(ringsRemaining, true);
		}
	}
	
	protected virtual void OnTimeTickedDown(int newTime)
	{
		// Whole minutes and zero-padded seconds: 75 gives "1:15", 5 gives "0:05", and 600 gives
		// "10:00".
		TimeSpan span = new TimeSpan(0,0,newTime);
		string timeString = string.Format("{0}:{1:00}", (int)span.TotalMinutes, span.Seconds);
		TimeRemainingText.text = timeString;
		
		// From 10 seconds down, each tick bounces the timer. It scales up to the rings counter's
		// Overshoot over half its BounceDuration, then the completion callback scales it back to
		// one over the other half.
		if (newTime <= 10)
		{
			TweenParms overshootParms = new TweenParms().Prop("localScale", new PlugVector3(Vector3.one * RingsRemainingText.Overshoot)).Ease(EaseType.EaseOutSine);
			overshootParms.OnComplete(delegate() {
				// return to orig scale
				TweenParms parms = new TweenParms().Prop("localScale", new PlugVector3(Vector3.one)).Ease(EaseType.EaseInSine);
				HOTween.To(TimeRemainingText.transform, RingsRemainingText.BounceDuration / 2, parms);
			});
			HOTween.To(TimeRemainingText.transform, RingsRemainingText.BounceDuration / 2, overshootParms);
		}
	}
	
	protected virtual void OnEndGameClick()
	{
		SceneManager manager = SceneManager.Instance;
		GameOverUserActionScreen screen = Instantiate(manager.GameOverUserActionScreenPrefab) as GameOverUserActionScreen;
		screen.Initialize(blockManager, blockManager.Mode);
		manager.OverlayLayer.TransitionToScreen(screen, null);
	}
	
	protected virtual void OnBackButtonClick()
	{
		// The game is saved before the screen is replaced, so leaving through the back button
		// keeps progress.
		blockManager.SaveGame(true);
		SceneManager manager = SceneManager.Instance;
		SceneScreen screen = Instantiate(manager.GameSelectScreenPrefab) as SceneScreen;
		manager.MainLayer.TransitionToScreen(screen, null);
	}

	protected virtual void OnMoveInClick()
	{
		inController.ChangeSelectionIn(1);
	}

	protected virtual void OnMoveOutClick()
	{
		inController.ChangeSelectionOut(1);
	}

	protected virtual void OnHighScoreClick()
	{
		SceneManager manager = SceneManager.Instance;
		HighScoreScreen screen = Instantiate(manager.HighScoreScreenPrefab) as HighScoreScreen;
		screen.Initialize(blockManager.Mode, null);
		
		manager.OverlayLayer.TransitionToScreen(screen, null);
	}

	protected virtual void OnTimeUp()
	{
		CountDownObject.ShowTimeUp();
	}
	
	protected virtual void OnNoMovesLeft()
	{
		CountDownObject.ShowFinished();
	}

	protected virtual void OnCountdownTick(int secondsLeft)
	{
		CountDownObject.ShowCountdown(secondsLeft);
	}

	void OnSelectedRing(int ringIndex)
	{
		// Ring indices 0 to 6 each play their own selection sound; any other index plays nothing.
		switch (ringIndex)
		{
			case 0:
				AudioManager.Instance.Play(AudioManager.Instance.Select1);
				break;
			case 1:
				AudioManager.Instance.Play(AudioManager.Instance.Select2);
				break;
			case 2:
				AudioManager.Instance.Play(AudioManager.Instance.Select3);
				break;
			case 3:
				AudioManager.Instance.Play(AudioManager.Instance.Select4);
				break;
			case 4:
				AudioManager.Instance.Play(AudioManager.Instance.Select5);
				break;
			case 5:
				AudioManager.Instance.Play(AudioManager.Instance.Select6);
				break;
			case 6:
				AudioManager.Instance.Play(AudioManager.Instance.Select7);
				break;
		}
	}
}
