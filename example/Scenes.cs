/*
 * Builds each scene's object tree in code. Small helpers create an object under a parent at a
 * local position, attach components and run a setup callback on each before returning it. Larger
 * builders compose these into buttons, sliding panels, input blockers and cameras. Splash makes a
 * camera, a fader and a Preloader wired to a background and two credit prefabs. Game makes the
 * cameras, fader and audio, then a SceneManager whose setup builds and stores the board prefab and
 * every screen prefab below. Many setup callbacks create the very children they assign, so a field
 * and its object come into existence together.
 */
using System;
using UnityEngine;

/// <summary>
/// The game's two scenes, built in code as the engine would load them: scene 0 the splash, scene 1
/// the game, with the screens and prefabs that the scripts look up. Art is blank placeholders.
/// </summary>
public static class Scenes
{
	#region Helpers
	/// <summary>
	/// With a parent, the object is attached before its position is set, so x, y and z are relative
	/// to that parent; with null it sits at the scene root and the position is in world units.
	/// </summary>
	static GameObject Obj(string name, GameObject parent, float x, float y, float z = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// Setup runs on the new component immediately, before it is returned, so it cannot rely on
	/// components the caller adds to the object afterwards.
	/// </summary>
	static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
	{
		T c = go.AddComponent<T>();
		if (setup != null)
		{
			setup(c);
		}
		return c;
	}

	/// <summary>
	/// Creates a child object that carries a tk2dSprite showing the named sprite definition.
	/// </summary>
	static tk2dSprite Sprite(GameObject parent, string name, string sprite, float x, float y, float z = 0)
	{
		tk2dSprite s = Add<tk2dSprite>(Obj(name, parent, x, y, z));
		s.SetSprite(sprite);
		return s;
	}

	/// <summary>
	/// Text is always white; alpha sets only its opacity, so 0 leaves it invisible until something
	/// else raises it.
	/// </summary>
	static tk2dTextMesh Text(GameObject parent, string name, string text, float x, float y, float alpha = 1)
	{
		return Add<tk2dTextMesh>(Obj(name, parent, x, y), t => { t.text = text; t.color = new Color(1, 1, 1, alpha); });
	}

	static T Number<T>(GameObject parent, string name, float x, float y, Action<T> setup = null) where T : NumberText
	{
		// The mesh starts with empty text. The NumberText component goes on the same object and
		// gets TextMesh linked before the caller's setup runs, so that setup can already use it.
		tk2dTextMesh mesh = Text(parent, name, "", x, y);
		return Add<T>(mesh.gameObject, n => { n.TextMesh = mesh; if (setup != null) setup(n); });
	}

	// The banked points of a combo, fading when idle, and the combo count, fading with them.
	static BouncyNumberText ComboTexts(GameObject screen, float y, out BouncyNumberText combo)
	{
		// The points text must exist first, because the combo count names it as FadeMaster. The
		// count sits 0.4 units to its right on the same line and shows an "x" prefix.
		BouncyNumberText points = Number<BouncyNumberText>(screen, "ComboScore", 0, y, b => { b.Fade = true; b.FadeAfterSeconds = 2; b.FadeDuration = 0.5f; b.BounceDuration = 0.3f; b.Overshoot = 1.3f; });
		combo = Number<BouncyNumberText>(screen, "Combo", 0.4f, y, b => { b.Fade = true; b.FadeMaster = points; b.NumberPrefix = "x"; b.BounceDuration = 0.3f; b.Overshoot = 1.3f; b.FadeDuration = 0.5f; });
		return points;
	}

	static AutoSizingText Sizing(tk2dTextMesh mesh, float width, float height, tk2dTextMesh shadow = null)
	{
		// The fitting box is width by height centred at zero. The optional shadow mesh is handed
		// over together with the main text.
		return Add<AutoSizingText>(mesh.gameObject, a => { a.TextMesh = mesh; a.Bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0)); a.ShadowTextMesh = shadow; });
	}

	// A button: a collider, a UI item that sends its method to the target, a sprite, the click
	// sound and the tint while held.
	static tk2dUIItem Button(GameObject parent, string name, GameObject target, string method, float x, float y)
	{
		// The button sits 0.1 units toward the camera, which is at negative z, relative to the
		// parent it is placed on.
		GameObject go = Obj(name, parent, x, y, -0.1f);
		// The collider is the touch area: 1.1 wide, 0.45 high and flat.
		Add<BoxCollider>(go, b => b.size = new Vector3(1.1f, 0.45f, 0));
		// The sprite name is "Button" followed by the object's name; for example, the Play button
		// uses "ButtonPlay".
		Add<tk2dSprite>(go).SetSprite("Button" + name);
		// On click, the UI item sends method by name to target. That target is usually the screen
		// root whose script defines the method, but in GameSelectScreen it is the mode card.
		tk2dUIItem item = Add<tk2dUIItem>(go, i => { i.sendMessageTarget = target; i.SendMessageOnClickMethodName = method; });
		Add<DefaultButton>(go);
		// While the button is pressed, its own UI item drives the tween to a 60% grey tint.
		Add<tk2dUIColorTweenItem>(go, t => { t.uiItem = item; t.onDownColor = new Color(0.6f, 0.6f, 0.6f, 1); });
		return item;
	}

	static BackButtonClickSimulator Back(GameObject parent, string name, GameObject target, string method, float x, float y)
	{
		// Builds an ordinary Button and adds a BackButtonClickSimulator to the same object. The
		// simulator is returned in place of the UI item, so callers that need the item fetch it
		// with GetComponent.
		return Add<BackButtonClickSimulator>(Button(parent, name, target, method, x, y).gameObject);
	}

	static void InOut<TIn, TOut>(Component c, Action<TIn> setupIn = null) where TIn : AnimateInBase where TOut : AnimateOutBase
	{
		// In and out animations both default to 0.3 s. setupIn runs after the default, so it can
		// change the duration or set targets such as TargetPosition or TargetRotationZ.
		Add<TIn>(c.gameObject, a => { a.InDuration = 0.3f; if (setupIn != null) setupIn(a); });
		Add<TOut>(c.gameObject, a => a.OutDuration = 0.3f);
	}

	// An overlay's content sits on a panel that slides down in and up out.
	static GameObject Panel(GameObject screen)
	{
		// Overlay content is parented to the returned panel, so it slides with it.
		tk2dSprite panel = Sprite(screen, "Panel", "OverlayPanel", 0, 0);
		InOut<AnimateInLocalPositionBack, AnimateOutLocalPositionBack>(panel);
		return panel.gameObject;
	}

	static InputBlocker Blocker(GameObject parent, string name, float z)
	{
		GameObject go = Obj(name, parent, 0, 0, z);
		// A 40 by 40 flat collider, centred on the parent's origin at depth z.
		Add<BoxCollider>(go, b => b.size = new Vector3(40, 40, 0));
		return Add<InputBlocker>(go);
	}

	static Camera MainCamera()
	{
		GameObject go = Obj("MainCamera", null, 0, 0, -10);
		// The tag is what lets Camera.main find this camera; Session converts every world point to
		// a screen point through Camera.main.
		go.tag = "MainCamera";
		Camera cam = Add<Camera>(go, c => c.backgroundColor = new Color(0.1f, 0.1f, 0.2f, 1));
		Add<tk2dCamera>(go);
		return cam;
	}

	static void Fader()
	{
		// Each scene builds its own fader. The GUITexture and SceneFadeInOut share one object, and
		// the fade takes 0.5 s.
		GameObject go = Obj("Fader", null, 0, 0);
		go.tag = "Fader";
		Add<GUITexture>(go);
		Add<SceneFadeInOut>(go, f => f.duration = 0.5f);
	}
	#endregion

	#region Scene 0
	// A credit text prefab, transparent until the splash fades it in.
	static tk2dTextMesh Credit(string name, string text, float y)
	{
		// The prefab is placed at height y, 0.1 units toward the camera. Its white text has alpha
		// 0, so it stays hidden until it is faded in.
		GameObject prefab = Host.Prefab(name);
		prefab.transform.localPosition = new Vector3(0, y, -0.1f);
		return Add<tk2dTextMesh>(prefab, t => { t.text = text; t.color = new Color(1, 1, 1, 0); });
	}

	public static void Splash()
	{
		MainCamera();
		Fader();
		// The game credit sits 0.4 above centre and the music credit 0.4 below it.
		tk2dTextMesh gameCredit = Credit("GameCredit", "Game credit", 0.4f);
		tk2dTextMesh musicCredit = Credit("MusicCredit", "Music credit", -0.4f);
		Add<Preloader>(Obj("Preloader", null, 0, 0), p => {
			// StartColor and EndColor are opaque black, and PreloadScreenColor is fully
			// transparent black.
			p.StartColor = new Color(0, 0, 0, 1);
			p.PreloadScreenColor = new Color(0, 0, 0, 0);
			p.EndColor = new Color(0, 0, 0, 1);
			p.BackgroundSpritePrefab = Host.Prefab("SplashBackground");
			// The background prefab receives its sprite here, inside the preloader's setup, right
			// after it is created.
			Add<tk2dSprite>(p.BackgroundSpritePrefab).SetSprite("SplashBackground");
			p.LeftRightTextPrefab = gameCredit;
			p.MusicTextPrefab = musicCredit;
			p.FadeDuration = 0.5f;
			p.LeftRightDelay = 0.3f;
			p.MusicDelay = 0.3f;
			p.FadeFinishHold = 1.5f;
		});
	}
	#endregion

	#region Scene 1
	public static void Game()
	{
		Camera cam = MainCamera();
		// The flash and the input recorder sit on the main camera's object. The SceneManager setup
		// below reads ScreenFlash back from it with GetComponent, so it has to be added first.
		Add<ScreenFlash>(cam.gameObject, f => { f.FlashColor = Color.white; f.fadeTime = 0.5f; f.fadeDelay = 0.1f; });
		Add<InputRecorder>(cam.gameObject);
		GameObject ortho = Obj("OrthoCameras", null, 0, 0);
		Add<Camera>(Obj("UICamera", ortho, 0, 0, -10));
		GameObject perspective = Obj("PerspectiveCameras", null, 0, 0);
		// Both perspective cameras share one parent, and that parent is deactivated, so the
		// cameras start inactive. The SceneManager receives both the parent and the array.
		Camera[] perspectiveCameras = { Add<Camera>(Obj("BoardCamera", perspective, 0, 0, -5)), Add<Camera>(Obj("BackdropCamera", perspective, 0, 0, -5)) };
		perspective.SetActive(false);
		Fader();

		Add<AudioManager>(Obj("AudioManager", null, 0, 0), a => {
			// Each clip is a bare AudioClip that carries only a name; the name is what Session's
			// show prints for the music.
			Func<string, AudioClip> clip = name => new AudioClip { name = name };
			a.MenuMusic = clip("MenuMusic");
			a.ButtonClick = clip("ButtonClick");
			a.Select1 = clip("Select1");
			a.Select2 = clip("Select2");
			a.Select3 = clip("Select3");
			a.Select4 = clip("Select4");
			a.Select5 = clip("Select5");
			a.Select6 = clip("Select6");
			a.Select7 = clip("Select7");
			a.MusicFadeTime = 1f;
			a.AudioDisableFadeTime = 0.5f;
		});

		GameObject managerObject = Obj("SceneManager", null, 0, 0);
		// The main layer is at z 10, so its back-side blocker at local z 95 lands at world z 105,
		// which is 115 units from the camera at z -10.
		GameObject mainLayer = Obj("MainLayer", managerObject, 0, 0, 10);
		GameObject overlayLayer = Obj("OverlayLayer", managerObject, 0, 0, 0);
		Add<SceneManager>(managerObject, m => {
			// The main layer's back side lies beyond the 100-unit ray of a touch start.
			m.MainLayer = Add<SceneLayer>(mainLayer, l => l.BackSideBlocker = Blocker(mainLayer, "MainBackSide", 95));
			// The overlay layer is at z 0, nearer the camera than the main layer; its back-side
			// blocker lies 1 unit behind it.
			m.OverlayLayer = Add<SceneLayer>(overlayLayer, l => l.BackSideBlocker = Blocker(overlayLayer, "OverlayBackSide", 1));
			// A third blocker at z -5 lies in front of both layers and is held by the manager
			// itself.
			m.Blocker = Blocker(managerObject, "Blocker", -5);
			m.MainCamera = cam.GetComponent<tk2dCamera>();
			m.OrthoCameras = ortho;
			m.PerspectiveCameras = perspective;
			m.AllPerspectiveCameras = perspectiveCameras;
			m.ScreenFlash = cam.GetComponent<ScreenFlash>();
			// Every prefab builder runs inside this setup, so all prefabs exist before the
			// SceneManager component is returned.
			m.BlockManagerPrefab = BlockManagerPrefab();
			m.TitleScreenPrefab = TitleScreen();
			m.PersonalizeScreenPrefab = PersonalizeScreen();
			m.PersonalizeScreenEnterNamePrefab = EnterNameScreen();
			m.HighScoreScreenPrefab = HighScoreScreen();
			m.GameSelectScreenPrefab = GameSelectScreen();
			m.GameOverCompleteScreenPrefab = GameOverCompleteScreen();
			m.GameOverEnterNameScreenPrefab = GameOverEnterNameScreen();
			m.GameOverUserActionScreenPrefab = GameOverUserActionScreen();
			m.GameScreenPrefab = GameScreen();
			m.HowToPlayScreenPrefab = HowToPlayScreen();
		});
	}

	static BlockManager BlockManagerPrefab()
	{
		GameObject number = Host.Prefab("ScoreNumber");
		// BaseSprite is a tk2dSprite added to the same prefab object.
		SmallScoreNumber scoreNumber = Add<SmallScoreNumber>(number, s => s.BaseSprite = Add<tk2dSprite>(number));
		GameObject block = Host.Prefab("Block");
		Add<tk2dSprite>(block).SetSprite("Block");
		Add<BlockModel>(block);
		GameObject ring = Host.Prefab("Ring");
		Add<MeshRenderer>(ring);
		// The highlight ring is a child renderer placed 0.01 units toward the camera, just in
		// front of the ring.
		RingView view = Add<RingView>(ring, r => r.highlightRing = Add<MeshRenderer>(Obj("Highlight", ring, 0, 0, -0.01f)));
		GameObject ringCollider = Host.Prefab("RingCollider");
		// This is layer 14, which Session registers as "GameCollider".
		ringCollider.layer = 14;

		GameObject root = Host.Prefab("BlockManager");
		return Add<BlockManager>(root, m => {
			// Score numbers live under the board root, 0.2 units toward the camera.
			m.ScoreNumberCacheComponent = Add<ScoreNumberCache>(Obj("ScoreNumbers", root, 0, 0, -0.2f), c => {
				c.ScoreNumber = scoreNumber;
				// Both score tables have twelve entries.
				c.DefaultScores = new int[] { 5, 5, 5, 5, 5, 5, 5, 5, 10, 10, 10, 10 };
				c.DefaultSmallScores = new int[] { 5, 5, 5, 5, 10, 10, 10, 10, 15, 15, 20, 20 };
				c.scaleInTime = 0.2f;
				c.scaleInBackOvershoot = 2f;
				c.fadeTime = 0.6f;
				c.fadeDelay = 0.4f;
				c.translateDistance = new Vector3(0, 0.4f, 0);
				c.translateDelay = 0.2f;
			});
			m.afterTimeUpPause = 2f;
			m.targetWidth = 2f;
			// BlockModel places a block at radius baseHeight + (ring + 0.5) × blockHeight, so a
			// ring 0 block sits at 0.3 + 0.5 × blockHeight.
			m.baseHeight = 0.3f;
			m.topHeight = 0.1f;
			m.blockPrefab = block;
			// BlockModel reapplies this scale every frame to any block that is not being
			// destroyed.
			m.blockScale = new Vector2(1, 1);
			// BlockModel indexes this array by its colour index, and Session's board picture turns
			// indices 0, 1 and 2 into R, G and B. Those letters have to grow along with this
			// array.
			m.colours = new Color32[] { new Color32(230, 60, 60, 255), new Color32(60, 200, 90, 255), new Color32(70, 110, 230, 255) };
			// BlockModel's destroy sequence grows the block to 1.3 times its scale over 0.15 s,
			// then shrinks it to zero over 0.25 s. That makes 0.4 s after its delay before the
			// block is removed.
			m.DestoryInTime = 0.15f;
			m.DestoryOutTime = 0.25f;
			m.DestoryOvershoot = 1.3f;
			m.TimeBetweenBlocks = 0.1f;
			m.IntialSolvePause = 0.2f;
			// BlockModel closes 30% of the remaining gap each frame and snaps once it is within
			// 0.01. A one-unit move therefore takes 13 frames, since 0.7^12 ≈ 0.0138 but 0.7^13 ≈
			// 0.0097.
			m.lerpSpeed = 0.3f;
			m.ringLerpSpeed = 0.3f;
			m.snapThreshold = 0.01f;
			m.HoldToMoveTimeThreshold = 0.3f;
			m.HoldToMoveDistanceThreshold = 0.15f;
			m.ringPrefab = view;
			m.ringColliderPrefab = Add<RingCollider>(ringCollider);
			m.ringColour = new Color32(255, 255, 255, 80);
			m.highlightRingColour = new Color32(255, 220, 0, 255);
			m.bgCircleColour = new Color32(40, 40, 60, 255);
		});
	}

	static TitleScreen TitleScreen()
	{
		GameObject screen = Host.Prefab("TitleScreen");
		// The logo slides in and out, while the Play button scales in and out.
		InOut<AnimateInLocalPositionBack, AnimateOutLocalPositionBack>(Sprite(screen, "Logo", "Logo", 0, 3.2f));
		InOut<AnimateInLocalScaleBack, AnimateOutLocalScaleBack>(Button(screen, "Play", screen, "OnPlay", 0, -2.5f));
		tk2dUIItem personalize = Button(screen, "Personalize", screen, "OnPersonalize", -1.3f, -3.4f);
		personalize.GetComponent<tk2dUIColorTweenItem>().InternalSetUseOnReleaseInsteadOfOnUp(true);
		InOut<AnimateInFadeSprite, AnimateOutFadeSprite>(personalize);
		tk2dUIItem sound = Button(screen, "Sound", screen, "OnSoundOnOff", 1.3f, -3.4f);
		sound.GetComponent<tk2dUIColorTweenItem>().canButtonBeHeldDown = false;
		// The sound button animates in by rotating to 180 degrees and out by scaling.
		InOut<AnimateInLocalRotationBackInOut, AnimateOutLocalScaleBack>(sound, a => a.TargetRotationZ = 180);
		// The shadow is offset 0.02 right and 0.02 down and drawn in half-opaque black. It is
		// handed to Sizing alongside the text it shadows.
		tk2dTextMesh shadow = Text(screen, "WithLoveShadow", "", 0.02f, 2.18f);
		shadow.color = new Color(0, 0, 0, 0.5f);
		tk2dTextMesh withLove = Text(screen, "WithLove", "", 0, 2.2f);
		InOut<AnimateInFadeText, AnimateOutFadeText>(withLove);
		Add<TitleScreen>(screen, t => {
			t.SoundOnOffButtonSprite = sound.GetComponent<tk2dSprite>();
			t.WithLoveText = Sizing(withLove, 3.6f, 0.6f, shadow);
			t.WithLoveTextShadow = shadow;
			// The board template sits 0.2 up and is scaled to 0.8.
			t.BlockManagerTransformTemplate = Obj("BoardTemplate", screen, 0, 0.2f).transform;
			t.BlockManagerTransformTemplate.localScale = new Vector3(0.8f, 0.8f, 1);
			t.BobAmount = 0.1f;
			t.BobSpeed = 1.5f;
		});
		return screen.GetComponent<TitleScreen>();
	}

	static PersonalizeScreen PersonalizeScreen()
	{
		GameObject screen = Host.Prefab("PersonalizeScreen");
		GameObject panel = Panel(screen);
		Text(panel, "Question", "Is this game a gift?", 0, 1);
		Button(panel, "NotAGift", screen, "NotAGift", 0, 0);
		Button(panel, "EnterName", screen, "ShowEnterName", 0, -0.7f);
		// The back button sits at (-1.9, 3.6), the same corner used by the back buttons of the
		// game select, game and how-to-play screens.
		BackButtonClickSimulator back = Back(panel, "Back", screen, "OnBack", -1.9f, 3.6f);
		Add<PersonalizeScreen>(screen, p => { p.BackButton = back.GetComponent<tk2dUIItem>(); p.BackButtonSimulator = back; });
		return screen.GetComponent<PersonalizeScreen>();
	}

	static PersonalizeScreenEnterName EnterNameScreen()
	{
		GameObject screen = Host.Prefab("PersonalizeScreenEnterName");
		GameObject panel = Panel(screen);
		Text(panel, "Prompt", "From whom?", 0, 1.2f);
		// The input's collider, 2.4 wide, makes the field touchable.
		tk2dUITextInput input = Add<tk2dUITextInput>(Obj("NameInput", panel, 0, 0.4f));
		Add<BoxCollider>(input.gameObject, b => b.size = new Vector3(2.4f, 0.45f, 0));
		tk2dUIItem ok = Button(panel, "OK", screen, "OK", 0.7f, -0.6f);
		tk2dTextMesh okText = Text(ok.gameObject, "OKLabel", "OK", 0, 0);
		BackButtonClickSimulator cancel = Back(panel, "Cancel", screen, "Cancel", -0.7f, -0.6f);
		Add<PersonalizeScreenEnterName>(screen, p => {
			p.TextInput = input;
			p.OKButton = ok;
			p.OKButtonText = okText;
			p.CancelButton = cancel;
			// NormalLocalPosition matches the input's built position at y 0.4; UpLocalPosition is
			// 1.2 higher.
			p.InputAnimator = Add<AnimateInput>(input.gameObject, a => { a.Duration = 0.3f; a.UpLocalPosition = new Vector3(0, 1.6f, 0); a.NormalLocalPosition = new Vector3(0, 0.4f, 0); });
		});
		return screen.GetComponent<PersonalizeScreenEnterName>();
	}

	static HighScoreScreen HighScoreScreen()
	{
		// In the row prefab, rank, name, score and max sit at x -2, -1.1, 0.6 and 1.7. The "your
		// score" text shares the name's position.
		GameObject row = Host.Prefab("ScoreItem");
		tk2dSprite bar = Sprite(row, "Bar", "ScoreBar", 0, 0);
		bar.color = new Color(0.3f, 0.3f, 0.4f, 1);
		Add<ScoreItem>(row, s => {
			s.BackgroundBarSprite = bar;
			s.RankTextMesh = Text(row, "Rank", "", -2f, 0);
			s.NameTextMesh = Text(row, "Name", "", -1.1f, 0);
			// Name fitting boxes are 1.4 wide, score and max boxes 0.9 wide, and all are 0.3 high.
			s.NameSizingText = Sizing(s.NameTextMesh, 1.4f, 0.3f);
			s.ScoreTextMesh = Text(row, "Score", "", 0.6f, 0);
			s.ScoreSizingText = Sizing(s.ScoreTextMesh, 0.9f, 0.3f);
			s.MaxTextMesh = Text(row, "Max", "", 1.7f, 0);
			s.MaxSizingText = Sizing(s.MaxTextMesh, 0.9f, 0.3f);
			s.YourScoreTextMesh = Text(row, "YourScore", "your score", -1.1f, 0);
			s.HighlightColor = new Color(1, 0.85f, 0.2f, 1);
			// The bold font is a bare font data object that carries only a name.
			s.BoldFont = new tk2dFontData { name = "BoldFont" };
		});

		GameObject screen = Host.Prefab("HighScoreScreen");
		GameObject panel = Panel(screen);
		Add<HighScoreScreen>(screen, h => {
			h.ScoreItemPrefab = row.GetComponent<ScoreItem>();
			h.ScoreList = Obj("ScoreList", panel, 0, 2.6f).transform;
			h.GameModeSprite = Sprite(panel, "ModeSprite", "GameSelectMode1", 0, 3.3f);
			// Close is a back-style button that sends OnBackButtonClicked to the screen.
			h.CloseButton = Back(panel, "Close", screen, "OnBackButtonClicked", 0, -3.4f);
		});
		return screen.GetComponent<HighScoreScreen>();
	}

	static GameSelectScreen GameSelectScreen()
	{
		GameObject card = Host.Prefab("GameModeView");
		card.transform.localPosition = new Vector3(0, 1.8f, 0);
		// The card sits 1.8 up. Its in and out animations are given a TargetPosition of (6, 0, 0)
		// through the in-setup.
		InOut<AnimateInLocalPositionBack, AnimateOutLocalPositionBack>(Add<GameModeView>(card, v => {
			v.GameModeSprite = Sprite(card, "ModeSprite", "GameSelectModeBlank", -1.4f, 0);
			v.RingsTextMesh = Text(card, "Rings", "", 0, 0.3f);
			v.PlayContinueTextMesh = Text(card, "PlayText", "Play", 1.4f, 0.3f);
		}), a => a.TargetPosition = new Vector3(6, 0, 0));
		// These two buttons target the card rather than the screen, so OnPlayContinue and
		// OnHighScores are sent to the GameModeView's object.
		Button(card, "PlayContinue", card, "OnPlayContinue", 1.4f, -0.3f);
		Button(card, "HighScores", card, "OnHighScores", 0, -0.3f);

		GameObject screen = Host.Prefab("GameSelectScreen");
		InOut<AnimateInFadeText, AnimateOutFadeText>(Text(screen, "Heading", "Choose a game", 0, 3.1f));
		Button(screen, "HowToPlay", screen, "OnHowToPlay", 0, -3.3f);
		Add<GameSelectScreen>(screen, s => { s.GameModePrefab = card.GetComponent<GameModeView>(); s.BackButton = Back(screen, "Back", screen, "OnBack", -1.9f, 3.6f); });
		return screen.GetComponent<GameSelectScreen>();
	}

	static GameScreen GameScreen()
	{
		GameObject screen = Host.Prefab("GameScreen");
		tk2dUIItem best = Button(screen, "Best", screen, "OnHighScoreClick", 1.8f, 3.6f);
		Add<GameScreen>(screen, g => {
			g.ScoreText = Number<AccumulatingNumberText>(screen, "Score", 0, 3.5f, a => { a.ScrollSpeed = 0.02f; a.DebugNumber = 40; });
			// ComboTexts returns the points text and fills the combo count straight into the
			// GameScreen field through the out parameter.
			g.AccumulatingScoreText = ComboTexts(screen, 2.9f, out g.AccumulatingComboText);
			g.RemainingSubtitle = Text(screen, "RemainingLabel", "", -1.4f, -3.1f);
			// The rings-left number and the time-left text share one position.
			g.RingsRemainingText = Number<BouncyNumberText>(screen, "RingsLeft", -1.4f, -3.5f, b => { b.BounceDuration = 0.3f; b.Overshoot = 1.3f; });
			g.TimeRemainingText = Text(screen, "TimeLeft", "", -1.4f, -3.5f);
			g.HighScoreButton = best.gameObject;
			g.HighScoreButtonText = Sizing(Text(best.gameObject, "BestText", "", 0, 0), 1f, 0.45f);
			g.BlockManagerTransformTemplate = Obj("BoardTemplate", screen, 0, -0.4f).transform;
			// The array of touch-only objects is empty.
			g.TouchOnlyObjects = new GameObject[0];
			g.CongratsObject = Add<Congrats>(Obj("Congrats", screen, 0, 0));
			// The countdown sprite starts as "Countdown3" and sits 1 unit toward the camera, in
			// front of the board template.
			g.CountDownObject = Add<TimeModeCountDown>(Sprite(screen, "Countdown", "Countdown3", 0, -0.4f, -1).gameObject, c => {
				c.scaleInTime = 0.3f;
				c.scaleInBackOvershoot = 1.5f;
				c.GoFadeTime = 0.5f;
				c.GoFadeDelay = 0.5f;
				c.TimeUpFadeTime = 0.5f;
				c.TimeUpDelay = 1.5f;
			});
			g.BackButton = Back(screen, "Back", screen, "OnBackButtonClick", -1.9f, 3.6f);
			g.MoveInButton = Button(screen, "MoveIn", screen, "OnMoveInClick", -1.9f, -2.6f).gameObject;
			g.MoveOutButton = Button(screen, "MoveOut", screen, "OnMoveOutClick", 1.9f, -2.6f).gameObject;
		});
		// The EndGame button is added to the screen root after the GameScreen component.
		InOut<AnimateInLocalScaleBack, AnimateOutLocalScaleBack>(Button(screen, "EndGame", screen, "OnEndGameClick", 1.4f, -3.4f));
		return screen.GetComponent<GameScreen>();
	}

	static GameOverUserActionScreen GameOverUserActionScreen()
	{
		GameObject screen = Host.Prefab("GameOverUserActionScreen");
		GameObject panel = Panel(screen);
		Text(panel, "Question", "End this game?", 0, 1.2f);
		tk2dTextMesh message = Text(panel, "Message", "", 0, 0.6f);
		// Finished and Cancel send OnFinishedClick and OnCancelClick to the screen root.
		Button(panel, "Finished", screen, "OnFinishedClick", 0.7f, -0.4f);
		BackButtonClickSimulator cancel = Back(panel, "Cancel", screen, "OnCancelClick", -0.7f, -0.4f);
		Add<GameOverUserActionScreen>(screen, s => { s.MessageText = message; s.CancelButton = cancel; });
		return screen.GetComponent<GameOverUserActionScreen>();
	}

	static GameOverCompleteScreen GameOverCompleteScreen()
	{
		GameObject screen = Host.Prefab("GameOverCompleteScreen");
		GameObject panel = Panel(screen);
		Text(panel, "Heading", "Game Over", 0, 1.8f);
		Add<GameOverCompleteScreen>(screen, s => {
			s.MessageText = Text(panel, "Message", "", 0, 1.1f);
			s.YourScoreText = Text(panel, "YourScore", "", 0, 0.4f);
			// Both buttons sit at (0, -0.6) and send the same OnContineClick message.
			s.ViewHighScoresButton = Button(panel, "ViewHighScores", screen, "OnContineClick", 0, -0.6f).gameObject;
			s.EnterNameButton = Button(panel, "EnterName", screen, "OnContineClick", 0, -0.6f).gameObject;
		});
		return screen.GetComponent<GameOverCompleteScreen>();
	}

	static GameOverEnterNameScreen GameOverEnterNameScreen()
	{
		GameObject screen = Host.Prefab("GameOverEnterNameScreen");
		GameObject panel = Panel(screen);
		Text(panel, "Prompt", "Your name", 0, 1.2f);
		tk2dUIItem ok = Button(panel, "OK", screen, "OnOKClick", 0, -0.6f);
		Add<GameOverEnterNameScreen>(screen, s => {
			// The name input here has no collider of its own, unlike the one on the personalize
			// screen.
			s.TextInput = Add<tk2dUITextInput>(Obj("NameInput", panel, 0, 0.4f));
			s.OKButton = ok;
			s.OKButtonText = Text(ok.gameObject, "OKLabel", "OK", 0, 0);
		});
		return screen.GetComponent<GameOverEnterNameScreen>();
	}

	static HowToPlayScreen HowToPlayScreen()
	{
		GameObject screen = Host.Prefab("HowToPlayScreen");
		GameObject container = Obj("GameContainer", screen, 0, -0.5f);
		GameObject messageBase = Obj("MessageBase", screen, 0, 2.7f);
		// Seventeen message texts are stacked at the MessageBase origin, each reading "Message"
		// plus its index. Only the first starts active.
		var messages = new tk2dTextMesh[17];
		for (int i = 0; i < messages.Length; i++)
		{
			messages[i] = Text(messageBase, "Message" + i, "Message " + i, 0, 0);
			messages[i].gameObject.SetActive(i == 0);
		}
		tk2dUIItem next = Button(screen, "Next", screen, "OnNext", 1.6f, -3.5f);
		InOut<AnimateInLocalScaleBack, AnimateOutLocalScaleBack>(next);
		Add<HowToPlayScreen>(screen, h => {
			h.SkipText = Text(screen, "SkipText", "Back skips the tutorial", -0.6f, -3.0f).gameObject;
			h.BackGraphic = Sprite(screen, "BackGraphic", "BackArrow", -1.9f, 3.1f).gameObject;
			h.BackButton = Back(screen, "Back", screen, "OnBack", -1.9f, 3.6f);
			h.NextButton = next;
			h.NextButtonText = Text(next.gameObject, "NextLabel", "Next", 0, 0);
			h.GameContainer = container.transform;
			h.AccumulatingScoreText = ComboTexts(screen, 3.4f, out h.AccumulatingComboText);
			// The In and Out buttons are children of the game container, so they move with it, but
			// they send their clicks to the screen root.
			h.InButton = Button(container, "In", screen, "OnMoveInClick", -1.4f, -1.7f);
			h.OutButton = Button(container, "Out", screen, "OnMoveOutClick", 1.4f, -1.7f);
			h.FingerTouch = Add<FingerTouchView>(Sprite(screen, "Finger", "Finger", 1.9f, -3.0f, -1).gameObject);
			h.MessageBase = messageBase.transform;
			h.Messages = messages;
			h.PauseBetweenActions = 0.5f;
			h.PauseBetweenTaps = 0.2f;
			h.duration40 = 0.5f;
			h.duration110 = 0.5f;
			h.duration150 = 0.5f;
		});
		return screen.GetComponent<HowToPlayScreen>();
	}
	#endregion
}
