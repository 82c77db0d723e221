/*
 * Runs an interactive how-to-play tutorial. Awake builds a live BlockManager board in how-to-play
 * mode, and a numbered state machine steps through text messages that scale in and out and through
 * scripted finger demonstrations. The Next button calls OnNext, which raises advanceState and
 * disables the button; Update then calls TryImmidiateAdvanceState, which shows the next message or
 * starts a demo coroutine. Demo coroutines drive the board by feeding synthetic touch commands to
 * the InputController, and either call OnNext themselves or loop until the player presses Next.
 * OnBack records the tutorial as seen and moves to the game select screen.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;
using Holoville.HOTween.Core;

using Debug = System.Diagnostics.Debug;

public class HowToPlayScreen : SceneScreen
{
	/// <summary>
	/// PlayerPrefs key that OnBack sets to 1 when the tutorial is left and that DeleteHasSeenKey
	/// removes.
	/// </summary>
	public static readonly string HAS_SEEN_TUTORIAL_KEY = "HAS_SEEN_TUTORIAL_KEY";

	/// <summary>
	/// Editor context-menu action that clears the seen flag and writes PlayerPrefs to storage
	/// straight away.
	/// </summary>
	[ContextMenu("Delete Has Seen Key")]
	public void DeleteHasSeenKey()
	{
		PlayerPrefs.DeleteKey(HAS_SEEN_TUTORIAL_KEY);
		PlayerPrefs.Save();
	}

	public GameObject SkipText;
	public GameObject BackGraphic;
	public BackButtonClickSimulator BackButton;
	public tk2dUIItem NextButton;
	public tk2dTextMesh NextButtonText;
	public Transform GameContainer;
	public NumberText AccumulatingScoreText;
	public BouncyNumberText AccumulatingComboText;
	public tk2dUIItem InButton;
	public tk2dUIItem OutButton;
	public FingerTouchView FingerTouch;
	/// <summary>
	/// Overshoot passed to both the EaseInBack shrink and the EaseOutBack grow in ChangeToMessage.
	/// MessageFadeDuration is the length of each half, so a message swap takes twice that: 1.0 s
	/// with the defaults.
	/// </summary>
	public float MessageBackOvershoot = 1.5f;
	public float MessageFadeDuration = 0.5f;
	/// <summary>
	/// How long a simulated tap is held in the looping demos before it is released.
	/// </summary>
	public float TapTime = 0.45f;
	public float PauseBetweenActions = 0.75f;
	public float PauseBetweenTaps = 0.25f;
	/// <summary>
	/// The looping demos wait this out in four quarter slices and check advanceState between them.
	/// With 1.0 s, a Next press is noticed after at most 0.25 s of this pause.
	/// </summary>
	public float PauseBetweenRepeats = 1.0f;
	/// <summary>
	/// Final waits before OnNext at the end of the State3, State6 and State8 coroutines, in that
	/// order.
	/// </summary>
	public float duration40 = 1.0f;
	public float duration110 = 1.0f;
	public float duration150 = 1.0f;
	public Transform MessageBase;
	public tk2dTextMesh[] Messages;
	protected BlockManager blockManager;
	protected InputController inController;

	private bool firstTimeFromTitleScreen;
	/// <summary>
	/// True while the Next button accepts clicks. SetNextButtonText checks it to decide whether to
	/// change the label now or queue it.
	/// </summary>
	protected bool isNextEnabled;
	/// <summary>
	/// Set by OnNext and polled by Update each frame. The looping demo coroutines also poll it to
	/// stop; in states 13, 15 and 17 it stays set until the coroutine finishes its pass.
	/// </summary>
	protected bool advanceState;
	/// <summary>
	/// Tutorial step, starting at 0. Past 8 the values do not run in order; see the transitions in
	/// TryImmidiateAdvanceState.
	/// </summary>
	private int currentState;
	/// <summary>
	/// Index into Messages of the message on screen, starting at 0, so Messages[0] is taken to be
	/// the one visible at first. It changes only midway through a ChangeToMessage tween.
	/// </summary>
	private int currentMessage;
	/// <summary>
	/// Label waiting to be applied when Next is re-enabled; an empty string means nothing is
	/// queued.
	/// </summary>
	protected string queuedNextText = string.Empty;

	public void Awake()
	{
		// The InputController is handed to the BlockManager before the board is parented under
		// GameContainer with an identity local transform.
		blockManager = Instantiate(SceneManager.Instance.BlockManagerPrefab) as BlockManager;
		inController = new InputController(blockManager, false, false, true);
		blockManager.Initialize(GameMode.ModeHowToPlay, true, inController);

		blockManager.transform.parent = GameContainer.transform;
		blockManager.transform.localScale = Vector3.one;
		blockManager.transform.localPosition = Vector3.zero;
		blockManager.transform.localRotation = Quaternion.identity;
		// Read only after the board is parented and zeroed, so the finger gets the board's final
		// world position.
		FingerTouch.CartesianOrigin = blockManager.transform.position;

		// The in/out buttons cannot be pressed here. Their colliders are turned on only at the
		// try-it steps.
		OutButton.collider.enabled = false;
		InButton.collider.enabled = false;
	}

	public void Initialize(bool firstTimeFromTitleScreen)
	{
		this.firstTimeFromTitleScreen = firstTimeFromTitleScreen;

		// With true, the tutorial stays at state 0 and shows the skip text. Otherwise it jumps
		// straight to state 2, showing message 2 with a Show Me button and skipping the first two
		// messages.
		if (firstTimeFromTitleScreen)
		{
			SkipText.SetActive(true);
			BackGraphic.SetActive(false);
		}
		else
		{
			SkipText.SetActive(false);
			BackGraphic.SetActive(true);
			
			currentState = 2;
			ChangeToMessage(2, null);
			EnableNext();
			SetNextButtonText(NextButtonTextType.ShowMe);
		}
		// Both paths end with Next enabled. In the second branch this repeats the call above and
		// changes nothing.
		EnableNext();
	}

	protected virtual void OnEnable()
	{
		// Each subscription here is removed in OnDisable, so a disabled screen receives no game
		// events.
		GameEvents.OnComboUpdated += OnComboUpdated;
		GameEvents.OnSelectedRing += OnSelectedRing;
		// Runs after the subscriptions above, so the newly registered handlers receive the board's
		// current state. It relies on blockManager from Awake, which Unity calls before OnEnable.
		blockManager.SendStateToListeners();
		BackButton.OnBackButtonPress += OnBack;
	}
	
	protected virtual void OnDisable()
	{
		GameEvents.OnComboUpdated -= OnComboUpdated;
		GameEvents.OnSelectedRing -= OnSelectedRing;
		BackButton.OnBackButtonPress -= OnBack;
	}

	protected virtual void Update()
	{
		// The step is not changed directly in OnNext; it changes on the next frame here. In states
		// 13, 15 and 17 this call does nothing because it passes false, and the running demo
		// coroutine makes the advance itself.
		if (advanceState)
		{
			TryImmidiateAdvanceState(false);
		}
	}

	/// <summary>
	/// Moves currentState one step and starts the matching message or demo. Message steps pass
	/// EnableNext as the completion callback, so the button returns only after the message has
	/// scaled in. From state 0 the path is 0, 1, 2, 3, 4, 5, 6, 7, 8, 21, 18, 9, 19, 20. States 3,
	/// 6 and 8 run one-shot demos that call OnNext themselves.
	/// </summary>
	private void TryImmidiateAdvanceState(bool animationSaysItsOK)
	{
		switch (currentState)
		{
		case 0:
			currentState = 1;
			ChangeToMessage(1, delegate()
			{
				EnableNext();
			});
			
			// Next is disabled at this point by OnNext, so this label is queued and appears when
			// the message finishes.
			SetNextButtonText(NextButtonTextType.Next);
			advanceState = false;
			break;
		case 1:
			currentState = 2;
			ChangeToMessage(2, delegate()
			{
				EnableNext();
			});
			
			SetNextButtonText(NextButtonTextType.ShowMe);
			advanceState = false;
			break;
		case 2:
			currentState = 3;
			// No EnableNext here: the demo ends with its own OnNext, which moves to state 4
			// without player input.
			StartCoroutine(State3AnimationCoroutine());
			
			SetNextButtonText(NextButtonTextType.Next);
			advanceState = false;
			break;
		case 3:
			currentState = 4;
			ChangeToMessage(3, delegate()
			{
				EnableNext();
			});
			
			SetNextButtonText(NextButtonTextType.Next);
			advanceState = false;
			break;
		case 4:
			currentState = 5;
			ChangeToMessage(4, delegate()
			{
				EnableNext();
			});
			
			SetNextButtonText(NextButtonTextType.ShowMe);
			advanceState = false;
			break;
		case 5:
			currentState = 6;
			StartCoroutine(State6AnimationCoroutine());
			
			SetNextButtonText(NextButtonTextType.Next);
			advanceState = false;
			break;
		case 6:
			currentState = 7;
			ChangeToMessage(5, delegate()
			{
				EnableNext();
			});
			
			SetNextButtonText(NextButtonTextType.ShowMe);
			advanceState = false;
			break;
		case 7:
			currentState = 8;
			StartCoroutine(State8AnimationCoroutine());
			
			SetNextButtonText(NextButtonTextType.Next);
			advanceState = false;
			break;
		case 8:
			// After the last scripted demo, player input on the board and on the in/out buttons is
			// switched on, and the step jumps to state 21.
			currentState = 21;
			ChangeToMessage(15, delegate()
			{
				EnableNext();
			});
			
			SetNextButtonText(NextButtonTextType.Next);
			inController.acceptMouse = true;
			inController.acceptTouch = true;
			InButton.collider.enabled = true;
			OutButton.collider.enabled = true;
			advanceState = false;
			break;

		case 9:
			currentState = 19;
			ChangeToMessage(13, delegate()
			{
				EnableNext();
			});
			
			SetNextButtonText(NextButtonTextType.Next);
			advanceState = false;
			break;
		case 10:
			currentState = 11;
			ChangeToMessage(8, delegate()
			{
				EnableNext();
			});
			
			SetNextButtonText(NextButtonTextType.Next);
			advanceState = false;
			break;
		case 11:
			currentState = 12;
			ChangeToMessage(9, delegate()
			{
				EnableNext();
			});
			
			SetNextButtonText(NextButtonTextType.ShowMe);
			advanceState = false;
			break;
		case 12:
			currentState = 13;
			advanceState = false;
			StartCoroutine(State13AnimationCoroutine());
			
			SetNextButtonText(NextButtonTextType.Next);
			break;
		case 13:
			// Only the demo coroutine, passing true after its loop ends, can leave this state.
			// Update's call with false falls through and leaves advanceState set.
			if (animationSaysItsOK)
			{
				currentState = 14;
				ChangeToMessage(10, delegate()
				{
					EnableNext();
				});
				
				SetNextButtonText(NextButtonTextType.ShowMe);
				advanceState = false;
			}
			break;
		case 14:
			currentState = 15;
			advanceState = false;
			StartCoroutine(State15AnimationCoroutine());
			
			SetNextButtonText(NextButtonTextType.Next);
			break;
		case 15:
			if (animationSaysItsOK)
			{
				currentState = 16;
				ChangeToMessage(11, delegate()
				{
					EnableNext();
				});
				
				SetNextButtonText(NextButtonTextType.ShowMe);
				advanceState = false;
			}
			break;
		case 16:
			currentState = 17;
			advanceState = false;
			StartCoroutine(State17AnimationCoroutine());
			
			SetNextButtonText(NextButtonTextType.TryIt);
			break;
		case 17:
			if (animationSaysItsOK)
			{
				currentState = 18;
				ChangeToMessage(12, delegate()
				{
					EnableNext();
				});
				
				SetNextButtonText(NextButtonTextType.Next);
				inController.acceptMouse = true;
				inController.acceptTouch = true;
				InButton.collider.enabled = true;
				OutButton.collider.enabled = true;
				advanceState = false;
			}
			break;
		case 18:
			currentState = 9;
			ChangeToMessage(6, delegate()
			{
				EnableNext();
			});
			
			SetNextButtonText(NextButtonTextType.Next);
			advanceState = false;
			break;
		case 19:
			currentState = 20;
			ChangeToMessage(14, delegate()
			{
				EnableNext();
			});
			
			// The label is written directly while Next is disabled. With nothing queued,
			// EnableNext keeps it when message 14 finishes.
			NextButtonText.text = "Done";
			advanceState = false;
			break;
		case 20:
			advanceState = false;
			// The final press leaves the tutorial the same way the back button does.
			OnBack();
			break;
		case 21:
			currentState = 18;
			ChangeToMessage(16, delegate()
			{
				EnableNext();
			});
			
			SetNextButtonText(NextButtonTextType.Next);
			advanceState = false;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Turning the collider off stops clicks, and the half-alpha label shows the disabled state.
	/// </summary>
	protected void DisableNext()
	{
		isNextEnabled = false;
		NextButton.collider.enabled = false;
		Color newColor = NextButtonText.color;
		newColor.a = 0.5f;
		NextButtonText.color = newColor;
	}

	protected void EnableNext()
	{
		// A queued label is applied only on the change from disabled to enabled. Repeated calls
		// from the looping demos just restore the enabled look.
		if (!isNextEnabled && queuedNextText != string.Empty)
		{
			NextButtonText.text = queuedNextText;
			queuedNextText = string.Empty;
		}

		isNextEnabled = true;
		NextButton.collider.enabled = true;
		Color newColor = NextButtonText.color;
		newColor.a = 1.0f;
		NextButtonText.color = newColor;
	}

	protected void SetNextButtonText(NextButtonTextType newType)
	{
		string newText;
		switch (newType)
		{
		case NextButtonTextType.Next:
			newText = "Next";
			break;
		case NextButtonTextType.ShowMe:
			newText = "Show Me";
			break;
		// Any unlisted value falls through to the Try It label.
		default:
		case NextButtonTextType.TryIt:
			newText = "Try It";
			break;
		}
		
		// While Next is disabled the label is held back, so the text changes together with the
		// re-enable.
		if (isNextEnabled)
			NextButtonText.text = newText;
		else
			queuedNextText = newText;
	}

	/// <summary>
	/// Scripted single drag. The finger is shown and moved, then TouchStart is sent at its world
	/// position. A drag follows, then TouchEnd, and OnNext triggers the next step. Move and
	/// MovePolar return their durations, which are waited out so each command lands after the
	/// finger arrives.
	/// </summary>
	protected IEnumerator State3AnimationCoroutine()
	{
		FingerTouch.Show();
		yield return new WaitForSeconds(FingerTouch.FadeInOutDuration);
		
		Vector2 movePosition;
		if ( PlatformSupport.MouseOnly() )
		{
			movePosition = new Vector2(0.1f, -1.4f);
		}
		else
		{
			movePosition = new Vector2(0.1f, -1.4f);
		}
		
		yield return new WaitForSeconds(FingerTouch.Move(movePosition));
		yield return new WaitForSeconds(PauseBetweenTaps);
		
		FingerTouch.Touch();

		InputController.AutomationCommand command = new InputController.AutomationCommand() {
			worldPosition = FingerTouch.transform.position,
			type = InputController.AutomationCommandType.TouchStart,
		};
		
		inController.AcceptAutomationCommand(command);

		yield return new WaitForSeconds(PauseBetweenActions);

		if ( PlatformSupport.MouseOnly() )
		{
			movePosition = new Vector2(1.3f, -0.4f);
		}
		else
		{
			movePosition = new Vector2(1.3f, -0.4f);
		}

		// MovePolar calls this delegate with each new position while it animates, so the board
		// receives a continuous drag instead of a jump. The captured command variable is
		// reassigned on every call.
		float duration = FingerTouch.MovePolar(movePosition,
			delegate(Vector3 newPosition)
			{	
				command = new InputController.AutomationCommand() {
					worldPosition = newPosition,
						type = InputController.AutomationCommandType.TouchMove,
				};
				
				inController.AcceptAutomationCommand(command);
			});
		
		yield return new WaitForSeconds(duration);
		yield return new WaitForSeconds(PauseBetweenActions);

		FingerTouch.Release();

		// TouchEnd carries no position; only the type is set.
		command = new InputController.AutomationCommand() {
			type = InputController.AutomationCommandType.TouchEnd,
		};
		
		inController.AcceptAutomationCommand(command);

		yield return new WaitForSeconds(duration40);
		OnNext();
	}

	/// <summary>
	/// Two drags in a row, using smaller offsets when PlatformSupport reports mouse-only input. The
	/// finger is then parked at (1.3, -0.4) before OnNext. It is not shown again here; it is still
	/// visible from State3's Show.
	/// </summary>
	protected IEnumerator State6AnimationCoroutine()
	{ 
		Vector2 movePosition;
		if ( PlatformSupport.MouseOnly() )
		{
			movePosition = new Vector2(-0.3f, -0.7f);
		}
		else
		{
			movePosition = new Vector2(-0.6f, -1.2f);
		}
		
		yield return new WaitForSeconds(FingerTouch.Move(movePosition));
		yield return new WaitForSeconds(PauseBetweenTaps);

		FingerTouch.Touch();
		
		InputController.AutomationCommand command = new InputController.AutomationCommand() {
			worldPosition = FingerTouch.transform.position,
			type = InputController.AutomationCommandType.TouchStart,
		};
		
		inController.AcceptAutomationCommand(command);
		
		yield return new WaitForSeconds(PauseBetweenActions);
		
		if ( PlatformSupport.MouseOnly() )
		{
			movePosition = new Vector2(-0.6f, -0.4f);
		}
		else
		{
			movePosition = new Vector2(-1.2f, -0.6f);
		}
		
		float duration = FingerTouch.MovePolar(movePosition,
			delegate(Vector3 newPosition)
			{	
				command = new InputController.AutomationCommand() {
					worldPosition = newPosition,
						type = InputController.AutomationCommandType.TouchMove,
				};
				
				inController.AcceptAutomationCommand(command);
			});
		
		yield return new WaitForSeconds(duration);
		yield return new WaitForSeconds(PauseBetweenActions);
		
		FingerTouch.Release();
		
		command = new InputController.AutomationCommand() {
			type = InputController.AutomationCommandType.TouchEnd,
		};
		
		inController.AcceptAutomationCommand(command);
		
		yield return new WaitForSeconds(PauseBetweenActions);
		
		if ( PlatformSupport.MouseOnly() )
		{
			movePosition = new Vector2(0.6f, -0.7f);
		}
		else
		{
			movePosition = new Vector2(0.9f, -1.2f);
		}
		
		yield return new WaitForSeconds(FingerTouch.Move(movePosition));
		yield return new WaitForSeconds(PauseBetweenTaps);
		
		FingerTouch.Touch();
		
		command = new InputController.AutomationCommand() {
			worldPosition = FingerTouch.transform.position,
			type = InputController.AutomationCommandType.TouchStart,
		};
		
		inController.AcceptAutomationCommand(command);
		
		yield return new WaitForSeconds(PauseBetweenActions);
		
		if ( PlatformSupport.MouseOnly() )
		{
			movePosition = new Vector2(-0.7f, -0.5f);
		}
		else
		{
			movePosition = new Vector2(-1.4f, -0.6f);
		}
		
		duration = FingerTouch.MovePolar(movePosition,
			delegate(Vector3 newPosition)
			{	
				command = new InputController.AutomationCommand() {
					worldPosition = newPosition,
					type = InputController.AutomationCommandType.TouchMove,
				};
				
				inController.AcceptAutomationCommand(command);
			});
		
		yield return new WaitForSeconds(duration);
		yield return new WaitForSeconds(PauseBetweenActions);
		
		FingerTouch.Release();
		
		command = new InputController.AutomationCommand() {
			type = InputController.AutomationCommandType.TouchEnd,
		};
		
		inController.AcceptAutomationCommand(command);
		
		yield return new WaitForSeconds(PauseBetweenActions);
		
		yield return new WaitForSeconds(FingerTouch.Move(new Vector2(1.3f, -0.4f)));
		yield return new WaitForSeconds(duration110);

		OnNext();
	}

	/// <summary>
	/// One drag, then the finger is parked, waits duration150, is hidden, and OnNext is called.
	/// This is the last one-shot demo before the player gets control in state 8's transition.
	/// </summary>
	protected IEnumerator State8AnimationCoroutine()
	{
		Vector2 movePosition;
		if ( PlatformSupport.MouseOnly() )
		{
			movePosition = new Vector2(0.2f, -0.5f);
		}
		else
		{
			movePosition = new Vector2(0.8f, -1.2f);
		}
		
		yield return new WaitForSeconds(FingerTouch.Move(movePosition));
		yield return new WaitForSeconds(PauseBetweenTaps);
		
		FingerTouch.Touch();
		
		InputController.AutomationCommand command = new InputController.AutomationCommand() {
			worldPosition = FingerTouch.transform.position,
			type = InputController.AutomationCommandType.TouchStart,
		};
		
		inController.AcceptAutomationCommand(command);
		
		yield return new WaitForSeconds(PauseBetweenActions);
		
		if ( PlatformSupport.MouseOnly() )
		{
			movePosition = new Vector2(-0.2f, 0.2f);
		}
		else
		{
			movePosition = new Vector2(-0.8f, 1.0f);
		}
		
		float duration = FingerTouch.MovePolar(movePosition,
			delegate(Vector3 newPosition)
			{	
				command = new InputController.AutomationCommand() {
					worldPosition = newPosition,
					type = InputController.AutomationCommandType.TouchMove,
				};
				
				inController.AcceptAutomationCommand(command);
			});
		
		yield return new WaitForSeconds(duration);
		yield return new WaitForSeconds(PauseBetweenActions);
		
		FingerTouch.Release();
		
		command = new InputController.AutomationCommand() {
			type = InputController.AutomationCommandType.TouchEnd,
		};
		
		inController.AcceptAutomationCommand(command);
		
		yield return new WaitForSeconds(PauseBetweenActions);
		
		yield return new WaitForSeconds(FingerTouch.Move(new Vector2(1.3f, -0.4f)));
		yield return new WaitForSeconds(duration150);

		FingerTouch.Hide();
		OnNext();
	}

	/// <summary>
	/// Repeats until Next is pressed: two presses of OutButton, then two of InButton, simulated
	/// directly on the tk2d items instead of through the InputController. Each pass ends with
	/// EnableNext and a repeat pause split into four. On exit it advances with true, the only way
	/// out of state 13.
	/// </summary>
	protected IEnumerator State13AnimationCoroutine()
	{
		while (!advanceState)
		{
			yield return new WaitForSeconds(FingerTouch.Move(new Vector2(1.4f, -1.7f)));
			if (advanceState) break;
			yield return new WaitForSeconds(PauseBetweenTaps);
			if (advanceState) break;
			for (int i = 0; i < 2; i++)
			{
				FingerTouch.Touch();
				OutButton.Press(new tk2dUITouch(TouchPhase.Began, 0, Vector2.zero, Vector2.zero, 0));
				
				yield return new WaitForSeconds(TapTime);
				
				FingerTouch.Release();
				OutButton.Release();
				
				yield return new WaitForSeconds(PauseBetweenTaps);
			}
			
			yield return new WaitForSeconds(FingerTouch.Move(new Vector2(-1.4f, -1.7f)));
			yield return new WaitForSeconds(PauseBetweenTaps);
			for (int i = 0; i < 2; i++)
			{
				FingerTouch.Touch();
				InButton.Press(new tk2dUITouch(TouchPhase.Began, 0, Vector2.zero, Vector2.zero, 0));
				
				yield return new WaitForSeconds(TapTime);
				
				FingerTouch.Release();
				InButton.Release();
				
				// No pause after the second In tap; the repeat pause follows instead.
				if (i != 1) yield return new WaitForSeconds(PauseBetweenTaps);
			}
			
			EnableNext();
			if (advanceState) break;
			yield return new WaitForSeconds(PauseBetweenRepeats / 4.0f);
			if (advanceState) break;
			yield return new WaitForSeconds(PauseBetweenRepeats / 4.0f);
			if (advanceState) break;
			yield return new WaitForSeconds(PauseBetweenRepeats / 4.0f);
			if (advanceState) break;
			yield return new WaitForSeconds(PauseBetweenRepeats / 4.0f);
		}
		TryImmidiateAdvanceState(true);
	}

	/// <summary>
	/// Same loop pattern as State13, with two taps, each sent to the InputController as a command
	/// holding only a world position. The type field keeps its default value.
	/// </summary>
	protected IEnumerator State15AnimationCoroutine()
	{
		while (!advanceState)
		{
			yield return new WaitForSeconds(FingerTouch.Move(new Vector2(1.3f, -0.3f)));
			if (advanceState) break;
			yield return new WaitForSeconds(PauseBetweenTaps);
			if (advanceState) break;
			FingerTouch.Touch();
			yield return new WaitForSeconds(TapTime);
			FingerTouch.Release();
			InputController.AutomationCommand command = new InputController.AutomationCommand() {
				worldPosition = FingerTouch.transform.position,
			};
			inController.AcceptAutomationCommand(command);

			yield return new WaitForSeconds(PauseBetweenActions);
			yield return new WaitForSeconds(FingerTouch.Move(new Vector2(0.4f, -0.2f)));
			yield return new WaitForSeconds(PauseBetweenTaps);
			FingerTouch.Touch();
			yield return new WaitForSeconds(TapTime);
			FingerTouch.Release();
			command = new InputController.AutomationCommand() {
				worldPosition = FingerTouch.transform.position,
			};
			inController.AcceptAutomationCommand(command);
			
			EnableNext();
			if (advanceState) break;
			yield return new WaitForSeconds(PauseBetweenRepeats / 4.0f);
			if (advanceState) break;
			yield return new WaitForSeconds(PauseBetweenRepeats / 4.0f);
			if (advanceState) break;
			yield return new WaitForSeconds(PauseBetweenRepeats / 4.0f);
			if (advanceState) break;
			yield return new WaitForSeconds(PauseBetweenRepeats / 4.0f);
		}
		TryImmidiateAdvanceState(true);
	}

	/// <summary>
	/// Moves once, then loops a pair of drags, MovePolar to (0.8, 0.9) and then to (1.4, -0.6),
	/// until Next is pressed. The finger is hidden before the final advance, which switches on
	/// player input in state 17's transition.
	/// </summary>
	protected IEnumerator State17AnimationCoroutine()
	{
		yield return new WaitForSeconds(FingerTouch.Move(new Vector2(1.4f, -0.6f)));
		yield return new WaitForSeconds(PauseBetweenTaps);
		while (!advanceState)
		{
			FingerTouch.Touch();
			
			InputController.AutomationCommand command = new InputController.AutomationCommand() {
				worldPosition = FingerTouch.transform.position,
				type = InputController.AutomationCommandType.TouchStart,
			};
			
			inController.AcceptAutomationCommand(command);

			yield return new WaitForSeconds(PauseBetweenActions);

			float duration = FingerTouch.MovePolar(new Vector2(0.8f, 0.9f),
				delegate(Vector3 newPosition)
				{	
					command = new InputController.AutomationCommand() {
						worldPosition = newPosition,
						type = InputController.AutomationCommandType.TouchMove,
					};
					
					inController.AcceptAutomationCommand(command);
				});

			yield return new WaitForSeconds(duration);
			yield return new WaitForSeconds(PauseBetweenActions);

			FingerTouch.Release();

			command = new InputController.AutomationCommand() {
				type = InputController.AutomationCommandType.TouchEnd,
			};
			
			inController.AcceptAutomationCommand(command);

			yield return new WaitForSeconds(PauseBetweenActions);
			// These checks after the first drag let a Next press end the loop halfway through a
			// pass.
			if (advanceState) break;
			yield return new WaitForSeconds(PauseBetweenActions);
			if (advanceState) break;
			FingerTouch.Touch();

			command = new InputController.AutomationCommand() {
				worldPosition = FingerTouch.transform.position,
				type = InputController.AutomationCommandType.TouchStart,
			};
			
			inController.AcceptAutomationCommand(command);

			yield return new WaitForSeconds(PauseBetweenActions);

			duration = FingerTouch.MovePolar(new Vector2(1.4f, -0.6f),
				delegate(Vector3 newPosition)
				{	
					command = new InputController.AutomationCommand() {
						worldPosition = newPosition,
						type = InputController.AutomationCommandType.TouchMove,
					};
					
					inController.AcceptAutomationCommand(command);
				});

			yield return new WaitForSeconds(duration);
			yield return new WaitForSeconds(PauseBetweenActions);

			FingerTouch.Release();

			command = new InputController.AutomationCommand() {
				type = InputController.AutomationCommandType.TouchEnd,
			};
			
			inController.AcceptAutomationCommand(command);
			
			EnableNext();
			if (advanceState) break;
			yield return new WaitForSeconds(PauseBetweenRepeats / 4.0f);
			if (advanceState) break;
			yield return new WaitForSeconds(PauseBetweenRepeats / 4.0f);
			if (advanceState) break;
			yield return new WaitForSeconds(PauseBetweenRepeats / 4.0f);
			if (advanceState) break;
			yield return new WaitForSeconds(PauseBetweenRepeats / 4.0f);
		}
		FingerTouch.Hide();
		TryImmidiateAdvanceState(true);
	}

	/// <summary>
	/// The score is updated only when it is positive. With a combo above 1, say 3, the score is
	/// right-anchored at local x 0.05 and the combo number is set. Otherwise the score is centered
	/// at x 0 and the combo text is faded out at once.
	/// </summary>
	protected virtual void OnComboUpdated(int accumulatedBaseScore, int combo)
	{
		if (accumulatedBaseScore > 0) AccumulatingScoreText.SetNumber(accumulatedBaseScore, true);
		if (combo > 1) 
		{
			AccumulatingScoreText.TextMesh.anchor = TextAnchor.MiddleRight;
			Vector3 localPos = AccumulatingScoreText.transform.localPosition;
			localPos.x = 0.05f;
			AccumulatingScoreText.transform.localPosition = localPos;

			AccumulatingComboText.SetNumber(combo, true);
		}
		else
		{
			AccumulatingScoreText.TextMesh.anchor = TextAnchor.MiddleCenter;
			Vector3 localPos = AccumulatingScoreText.transform.localPosition;
			localPos.x = 0.0f;
			AccumulatingScoreText.transform.localPosition = localPos;

			AccumulatingComboText.FadeImmediate();
		}
	}

	/// <summary>
	/// Plays the selection sound for ring index 0 to 6, Select1 to Select7. Any other index plays
	/// nothing.
	/// </summary>
	private void OnSelectedRing(int ringIndex)
	{
		switch (ringIndex)
		{
		case 0:
			AudioManager.Instance.Play( AudioManager.Instance.Select1 );
			break;
		case 1:
			AudioManager.Instance.Play( AudioManager.Instance.Select2 );
			break;
		case 2:
			AudioManager.Instance.Play( AudioManager.Instance.Select3 );
			break;
		case 3:
			AudioManager.Instance.Play( AudioManager.Instance.Select4 );
			break;
		case 4:
			AudioManager.Instance.Play( AudioManager.Instance.Select5 );
			break;
		case 5:
			AudioManager.Instance.Play( AudioManager.Instance.Select6 );
			break;
		case 6:
			AudioManager.Instance.Play( AudioManager.Instance.Select7 );
			break;
		}
	}

	/// <summary>
	/// Hides the finger, stores the seen flag as 1, and swaps this screen for a newly created game
	/// select screen through the main layer.
	/// </summary>
	public void OnBack()
	{
		FingerTouch.Hide();
		
		PlayerPrefs.SetInt(HAS_SEEN_TUTORIAL_KEY, 1);
		
		SceneScreen gameSelectScreen = Instantiate(SceneManager.Instance.GameSelectScreenPrefab) as SceneScreen;
		SceneManager.Instance.MainLayer.TransitionToScreen(gameSelectScreen, null);
	}

	/// <summary>
	/// Both the Next button and the one-shot demos end here. The step change itself waits for
	/// Update.
	/// </summary>
	public void OnNext()
	{
		advanceState = true;
		DisableNext();
	}

	protected virtual void OnMoveInClick()
	{
		inController.ChangeSelectionIn(1);
	}

	protected virtual void OnMoveOutClick()
	{
		inController.ChangeSelectionOut(1);
	}

	/// <summary>
	/// Shrinks MessageBase to zero with EaseInBack, swaps which Messages entry is active at the
	/// smallest point, grows it back to one with EaseOutBack, then calls onComplete. Asking for the
	/// message already shown skips the animation and calls onComplete at once.
	/// </summary>
	protected void ChangeToMessage(int newMessage, VoidDel onComplete)
	{
		if (newMessage != currentMessage)
		{
			TweenParms tweenParams = new TweenParms()
				.Prop("localScale", new PlugVector3(Vector3.zero))
				.Ease(EaseType.EaseInBack, MessageBackOvershoot)
				.OnComplete(delegate()
				{
					Messages[currentMessage].gameObject.SetActive(false);
					currentMessage = newMessage;
					Messages[currentMessage].gameObject.SetActive(true);
					// The captured tweenParams is rebuilt for the grow tween, which starts only
					// once the shrink has finished.
					tweenParams = new TweenParms()
						.Prop("localScale", new PlugVector3(Vector3.one))
						.Ease(EaseType.EaseOutBack, MessageBackOvershoot)
						.OnComplete(delegate()
						{
							if (onComplete != null) onComplete();
						});
					HOTween.To(MessageBase, MessageFadeDuration, tweenParams);
				});
			HOTween.To(MessageBase, MessageFadeDuration, tweenParams);
		}
		else if (onComplete != null) onComplete();
	}
	
	protected enum NextButtonTextType
	{
		Next = 0,
		ShowMe = 1,
		TryIt = 2,
	}
	
	/// <summary>
	/// Completion callback type used by ChangeToMessage.
	/// </summary>
	protected delegate void VoidDel();
}
