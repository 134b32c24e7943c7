/*
 * Builds the game's object graph in code and wires components together by assigning their fields
 * directly. Build calls MakeAssets first, which fills the static mixer, mixer groups and prefab
 * fields on the first call only. Build then creates, in this order, the camera, the GameManager
 * with its spawn manager and pools, the rings, the player, the canvas screens, and the screenshot,
 * fade, feedback, music, sound and social objects. Screens are shown and hidden by switches and
 * clips registered on Animators, not by code here. Group reads the static mixer, so the mixer must
 * exist before any group is made.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code: every object, component and inspector value the scene held, with
/// blank placeholders for the missing clips, sprites and textures. Build is the game's start; the
/// engine calls it again when the level reloads. Assets (mixer, clips, prefabs) are made once and
/// reused, as the objects kept across loads still point at them.
/// </summary>
public static class MainScene {

	/// <summary>
	/// Set on the first MakeAssets call and never cleared, so every later Build reuses the same
	/// mixer, groups and prefabs instead of making new ones.
	/// </summary>
	static bool assetsMade;
	/// <summary>
	/// Group stamps each new group with this mixer, so MakeAssets assigns it before the Music and
	/// SFX groups are made; the per-track and sound-field groups made in Build use it too.
	/// </summary>
	static AudioMixer mixer;
	static AudioMixerGroup musicGroup, sfxGroup;
	/// <summary>
	/// Prefab templates made once in MakeAssets; each Build hands these same objects to its new
	/// pools and spawn manager.
	/// </summary>
	static GameObject obstaclePrefab, bombPrefab, pickupPrefab, smallPickupPrefab, bossPrefab;

	/// <summary>
	/// Parallel to colors: colorNames[i] names colors[i], ten entries each, and the bold, pale and
	/// hard arrays built in Build keep the same index order.
	/// </summary>
	static readonly string[] colorNames = { "Grey", "Purple", "Pink", "Red", "Orange", "Yellow", "Green", "Light Blue", "Blue", "White" };
	static readonly Color[] colors = {
		new Color(0.6f, 0.6f, 0.6f), new Color(0.6f, 0.35f, 0.8f), new Color(0.95f, 0.45f, 0.7f), new Color(0.9f, 0.2f, 0.2f), new Color(0.95f, 0.55f, 0.15f),
		new Color(0.95f, 0.85f, 0.2f), new Color(0.3f, 0.8f, 0.35f), new Color(0.4f, 0.75f, 0.95f), new Color(0.2f, 0.35f, 0.9f), new Color(1f, 1f, 1f)
	};

	/// <summary>
	/// Read fresh on every get: a non-empty FEEDBACK_URL wins, and an unset or empty variable falls
	/// back to the fixed local address. Build reads it once and copies it into the WebServer's url.
	/// </summary>
	public static string FeedbackUrl {
		get {
			string url = Environment.GetEnvironmentVariable("FEEDBACK_URL");
			return string.IsNullOrEmpty(url) ? "http://127.0.0.1:5080/" : url;
		}
	}

	/// <summary>
	/// Makes a fresh copy of every scene object on each call; only the assets from MakeAssets are
	/// shared between calls. Each component is added and then given its references and values, so
	/// any field not set here keeps its default.
	/// </summary>
	public static void Build() {
		// Must come first: the pools, the spawn manager's boss prefab and the mixer fields below
		// read the static asset fields, which stay null until MakeAssets has run once.
		MakeAssets();

		// The camera comes first: the spawn managers read Camera.main in Awake.
		GameObject cameraObject = new GameObject("Main Camera");
		// Camera.main is found by this tag, not by the object's name.
		cameraObject.tag = "MainCamera";
		// At z = -10 the camera looks towards the z = 0 plane where the scene objects are made.
		// Orthographic size 5 is half the view height, so the view is 10 world units tall.
		cameraObject.transform.position = new Vector3(0, 0, -10);
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographicSize = 5;
		BackgroundColorTweener background = cameraObject.AddComponent<BackgroundColorTweener>();
		// A second camera with the same size, handed to the ScreenshotManager further down.
		GameObject screenshotCameraObject = new GameObject("Screenshot Camera");
		Camera screenshotCamera = screenshotCameraObject.AddComponent<Camera>();
		screenshotCamera.orthographicSize = 5;

		// Game manager, spawn manager and pools
		GameObject managerObject = new GameObject("GameManager");
		GameManager gameManager = managerObject.AddComponent<GameManager>();
		StandardSpawnManager spawnManager = managerObject.AddComponent<StandardSpawnManager>();
		spawnManager.rectPadding = 1;
		spawnManager.bossPrefab = bossPrefab;
		// Each pool is a child of the GameManager object and gets one prefab and a size: 20
		// obstacles, 4 bombs, 2 pickups and 4 small pickups.
		spawnManager.obstaclePool = Pool("Obstacle Pool", managerObject.transform, obstaclePrefab, 20);
		spawnManager.bombPool = Pool("Bomb Pool", managerObject.transform, bombPrefab, 4);
		spawnManager.pickupPool = Pool("Pickup Pool", managerObject.transform, pickupPrefab, 2);
		spawnManager.smallPickupPool = Pool("Small Pickup Pool", managerObject.transform, smallPickupPrefab, 4);
		gameManager.mixer = mixer;
		gameManager.gameOverDuration = 1;

		// Rings
		GameObject ringObject = new GameObject("Rings");
		RingManager ringManager = ringObject.AddComponent<RingManager>();
		Animator ringAnimator = ringObject.AddComponent<Animator>();
		ringManager.cameraBackground = background;
		ringManager.colors = colors;
		// Multiplying a Color by a float scales all four channels, alpha included. Red (0.9, 0.2,
		// 0.2, 1) becomes (0.765, 0.17, 0.17, 0.85), so every bold colour is partly transparent.
		ringManager.boldColors = Array.ConvertAll(colors, c => c * 0.85f);
		// Moves 80% of the way to white with alpha kept at 1, so Red becomes (0.98, 0.84, 0.84).
		// ConvertAll keeps index order, so these stay aligned with colorNames.
		ringManager.paleColors = Array.ConvertAll(colors, c => Color.Lerp(c, Color.white, 0.8f));
		// Moves 60% of the way to black with alpha kept at 1, so Red becomes (0.36, 0.08, 0.08).
		ringManager.hardColors = Array.ConvertAll(colors, c => Color.Lerp(c, Color.black, 0.6f));
		ringManager.colorNames = colorNames;
		ringManager.finalTextColor = new Color(0.5f, 0.5f, 0.5f);
		ringManager.blackColor = new Color(0.05f, 0.05f, 0.05f);
		// The main ring carries the renderer, the Ring, a circle collider of radius 1.8 and the
		// Circle that the GameManager gets below. Because the collider is a trigger, it reports
		// overlaps without pushing bodies apart.
		GameObject mainRing = Obj("Main Ring", ringObject.transform);
		mainRing.AddComponent<SpriteRenderer>();
		ringManager.mainRing = mainRing.AddComponent<Ring>();
		CircleCollider2D circleCollider = mainRing.AddComponent<CircleCollider2D>();
		circleCollider.radius = 1.8f;
		circleCollider.isTrigger = true;
		Circle circle = mainRing.AddComponent<Circle>();
		circle.badColor = new Color(0.2f, 0.2f, 0.2f);
		ringManager.outerRings = new Ring[5];
		for (int i = 0; i < 5; i++) {
			GameObject outer = Obj("Outer Ring " + (i + 1), ringObject.transform);
			// Scales grow by 0.2 per ring: i = 0 gives 1.2 and i = 4 gives 2.0. All five rings
			// share the Rings parent.
			outer.transform.localScale = new Vector3(1.2f + 0.2f * i, 1.2f + 0.2f * i, 1);
			outer.AddComponent<SpriteRenderer>();
			ringManager.outerRings[i] = outer.AddComponent<Ring>();
		}
		ringManager.animationRing = Obj("Animation Ring", ringObject.transform).AddComponent<SpriteRenderer>();
		ringManager.centerCircleRenderer = Obj("Centre Circle", ringObject.transform).AddComponent<SpriteRenderer>();
		// The heart sits under the rings, but its object is also handed to Menus as heartImage, so
		// the RingManager's animator field and the Menus field point into the same object.
		GameObject heart = Obj("Heart", ringObject.transform);
		ringManager.heartAnimator = heart.AddComponent<Animator>();

		// Player
		GameObject playerObject = new GameObject("Player");
		// Tagged Player and on layer 8. The prefabs made in MakeAssets take layers 9, 11 and 12,
		// so each kind of body has a layer of its own.
		playerObject.tag = "Player";
		playerObject.layer = 8;
		Player player = playerObject.AddComponent<Player>();
		playerObject.AddComponent<Rigidbody2D>();
		playerObject.AddComponent<SpriteRenderer>().color = new Color(0.2f, 0.2f, 0.2f);
		// The player's collider is not a trigger, so it takes part in physical collisions, unlike
		// the main ring's collider.
		playerObject.AddComponent<CircleCollider2D>().radius = 0.25f;
		player.pootParticleEmitter = Obj("Poot Particles", playerObject.transform).AddComponent<ParticleSystem>();

		gameManager.ringManager = ringManager;
		gameManager.circle = circle;
		gameManager.player = player;

		// Menus: the menu animator switches the screens on and off as its animations did.
		GameObject canvas = Ui("Canvas", null);
		canvas.AddComponent<Canvas>();
		GameObject menusObject = Ui("Menus", canvas.transform);
		Menus menus = menusObject.AddComponent<Menus>();
		Animator menuAnimator = menusObject.AddComponent<Animator>();
		gameManager.menuAnimator = menuAnimator;
		menus.heartImage = heart;

		// Starts inactive; setting the isTitleShowing bool true turns it on and false turns it
		// off, with no delay. The IntroTitle clip has no bool value, so a trigger of that name
		// starts it, and after 1 second it sends TitleMenuShowComplete to the Menus object's
		// scripts.
		GameObject title = Ui("Title", menusObject.transform, false);
		menuAnimator.AddSwitch("isTitleShowing", true, title, true);
		menuAnimator.AddSwitch("isTitleShowing", false, title, false);
		menuAnimator.AddClip("IntroTitle", null, 1f, "TitleMenuShowComplete");

		GameObject startMenu = Ui("Start Menu", menusObject.transform, false);
		gameManager.startMenu = startMenu;
		menuAnimator.AddSwitch("isStartMenuShowing", true, startMenu, true);
		menuAnimator.AddSwitch("isStartMenuShowing", false, startMenu, false);
		// This clip waits for the bool rather than a trigger: setting isStartMenuShowing true both
		// activates the start menu and, 0.5 seconds later, sends StartMenuShowComplete.
		menuAnimator.AddClip("isStartMenuShowing", true, 0.5f, "StartMenuShowComplete");
		menus.mainMenuModeText = Label("Mode Text", startMenu.transform);
		menus.unlockText = Label("Unlock Text", startMenu.transform);
		menus.playIcon = Ui("Play Icon", startMenu.transform);
		// The play icon starts active, while the lock icon and the top-score panel start hidden.
		menus.lockIcon = Ui("Lock Icon", startMenu.transform, false);
		menus.mainMenuTopScorePanelObject = Ui("Top Score Panel", startMenu.transform, false);
		menus.mainMenuTopScoreColorText = Label("Top Score Colour", menus.mainMenuTopScorePanelObject.transform);
		menus.mainMenuTopScoreText = Label("Top Score Time", menus.mainMenuTopScorePanelObject.transform);
		gameManager.nextButton = Ui("Next Mode Button", startMenu.transform).AddComponent<CanvasGroup>();
		gameManager.previousButton = Ui("Previous Mode Button", startMenu.transform).AddComponent<CanvasGroup>();
		menus.achievementsButtonPanel = Ui("Achievements Buttons", startMenu.transform);

		GameObject introCredits = Ui("Intro Credits", menusObject.transform, false);
		Label("Intro Credits Text", introCredits.transform, "A game by the developers");
		gameManager.introCredits = introCredits;

		GameObject endMenu = Ui("Game Over Menu", menusObject.transform, false);
		GameOverMenu gameOverMenu = endMenu.AddComponent<GameOverMenu>();
		gameManager.gameOverMenu = gameOverMenu;
		// Only setting isEndMenuShowing true is wired here, and it activates the game-over menu;
		// no switch on false hides it.
		menuAnimator.AddSwitch("isEndMenuShowing", true, endMenu, true);
		gameOverMenu.scoreText = Label("Score Time", endMenu.transform);
		gameOverMenu.bestScoreText = Label("Best Time", endMenu.transform);
		gameOverMenu.scoreColorText = Label("Score Colour", endMenu.transform);
		gameOverMenu.bestScoreColorText = Label("Best Colour", endMenu.transform);
		gameOverMenu.scoreDescriptionText = Label("Score Description", endMenu.transform);
		// Starts hidden, and setting the Highscore bool true shows it; nothing here hides it
		// again.
		gameOverMenu.scoreDescriptionText.gameObject.SetActive(false);
		menuAnimator.AddSwitch("Highscore", true, gameOverMenu.scoreDescriptionText.gameObject, true);
		gameManager.gameOverText = Label("Game Over Text", endMenu.transform, "Game Over");
		// Nine colour slots, Colour 1 to Colour 9, plus a separate final image.
		gameOverMenu.colorImages = new Image[9];
		for (int i = 0; i < 9; i++) {
			gameOverMenu.colorImages[i] = Ui("Colour " + (i + 1), endMenu.transform).AddComponent<Image>();
		}
		gameOverMenu.finalImage = Ui("Final Colour", endMenu.transform).AddComponent<Image>();
		// The screenshot image is a child of the game-over menu, so it is visible only while that
		// menu is active.
		menus.screenshotImage = Ui("Screenshot", endMenu.transform).AddComponent<RawImage>();

		GameObject optionsMenu = Ui("Options Menu", menusObject.transform, false);
		menuAnimator.AddSwitch("isOptionMenuShowing", true, optionsMenu, true);
		menuAnimator.AddSwitch("isOptionMenuShowing", false, optionsMenu, false);
		menus.musicSlider = Ui("Music Slider", optionsMenu.transform).AddComponent<Slider>();
		menus.effectSlider = Ui("Effect Slider", optionsMenu.transform).AddComponent<Slider>();
		menus.movementSensitivitySlider = Ui("Sensitivity Slider", optionsMenu.transform).AddComponent<Slider>();
		menus.movementSensitivityText = Label("Sensitivity Text", optionsMenu.transform);
		menus.tapControlToggle = Ui("Tap Toggle", optionsMenu.transform).AddComponent<Toggle>();
		menus.swipeControlToggle = Ui("Swipe Toggle", optionsMenu.transform).AddComponent<Toggle>();
		menus.velocityControlToggle = Ui("Velocity Toggle", optionsMenu.transform).AddComponent<Toggle>();
		menus.reverseControlToggle = Ui("Reverse Toggle", optionsMenu.transform).AddComponent<Toggle>();
		menus.googlePlayOptionsButton = Ui("Google Play Button", optionsMenu.transform);
		menus.googlePlayOptionsButtonText = Label("Google Play Button Text", menus.googlePlayOptionsButton.transform);
		menus.doneOptionsButton = Ui("Done Button", optionsMenu.transform);

		GameObject feedbackMenu = Ui("Feedback Menu", menusObject.transform, false);
		menuAnimator.AddSwitch("isFeedbackMenuShowing", true, feedbackMenu, true);
		menuAnimator.AddSwitch("isFeedbackMenuShowing", false, feedbackMenu, false);
		menus.feedbackInput = Ui("Feedback Input", feedbackMenu.transform).AddComponent<InputField>();
		menus.emailInput = Ui("Email Input", feedbackMenu.transform).AddComponent<InputField>();

		GameObject credits = Ui("Credits", menusObject.transform, false);
		Label("Credits Text", credits.transform, "Thanks for playing");
		menus.creditBackgroundButton = credits.AddComponent<Button>();
		// PlayCredits is a trigger: it shows the credits at once, hides them after 30 seconds and,
		// at the same 30 seconds, sends CreditsFinished.
		menuAnimator.AddSwitch("PlayCredits", null, credits, true);
		menuAnimator.AddSwitch("PlayCredits", null, credits, false, 30f);
		menuAnimator.AddClip("PlayCredits", null, 30f, "CreditsFinished");

		// Sits straight under the canvas, outside Menus, so none of the menu animator's switches
		// touch it. It starts inactive and carries only the seven button labels.
		GameObject playground = Ui("Playground Menu", canvas.transform, false);
		playground.AddComponent<PlaygroundMenu>();
		foreach (string button in new string[] { "Fast Forward", "Spawn 1", "Spawn 2", "Spawn 3", "Spawn 4", "Spawn 5", "Spawn Boss" }) {
			Label(button + " Button Text", playground.transform, button);
		}
		gameManager.playgroundMenu = playground;

		// Popup
		GameObject popupObject = Ui("Popup", canvas.transform);
		Popup popup = popupObject.AddComponent<Popup>();
		Animator popupAnimator = popupObject.AddComponent<Animator>();
		GameObject popupPanel = Ui("Popup Panel", popupObject.transform, false);
		// The Show bool alone turns the popup panel on and off; the Popup object itself stays
		// active.
		popupAnimator.AddSwitch("Show", true, popupPanel, true);
		popupAnimator.AddSwitch("Show", false, popupPanel, false);
		popup.messageText = Label("Popup Message", popupPanel.transform);
		popup.okButton = Ui("Ok Button", popupPanel.transform).AddComponent<Button>();
		popup.okButtonText = Label("Ok Button Text", popup.okButton.transform);
		popup.cancelButton = Ui("Cancel Button", popupPanel.transform).AddComponent<Button>();
		popup.cancelButtonText = Label("Cancel Button Text", popup.cancelButton.transform);

		// Timer bars
		GameObject bars = Ui("Timer Bars", canvas.transform);
		TimerBars timerBars = bars.AddComponent<TimerBars>();
		timerBars.bar1 = Ui("Bar 1", bars.transform).AddComponent<Image>();
		timerBars.bar2 = Ui("Bar 2", bars.transform).AddComponent<Image>();
		timerBars.badColor = new Color(0.2f, 0.2f, 0.2f);

		// Tutorial screens
		GameObject tutorialBase = Ui("Tutorial", canvas.transform);
		ShowTutorialManager showTutorial = tutorialBase.AddComponent<ShowTutorialManager>();
		// This animator gets no clips or switches, so a Show bool set on it changes nothing by
		// itself. The tutorial screens appear only through ShowTutorialManager setting
		// tutorialObject active.
		tutorialBase.AddComponent<Animator>();
		GameObject tutorialScreens = Ui("Tutorial Screens", tutorialBase.transform, false);
		showTutorial.tutorialObject = tutorialScreens;
		TutorialAnimationManager tutorial = tutorialScreens.AddComponent<TutorialAnimationManager>();
		// A Fade trigger on the screens' own animator sends AnimationDidHideScreen to the
		// TutorialAnimationManager after 0.3 seconds.
		tutorialScreens.AddComponent<Animator>().AddClip("Fade", null, 0.3f, "AnimationDidHideScreen");
		string[] screenTexts = {
			"Stay inside your circle: time inside it is your score.",
			"Drag anywhere to move. Flick to boost.",
			"Quads will try to push you out. Get back in before the bars run out.",
			"Fill the rings to reach new colours."
		};
		// The screen count follows screenTexts, so adding a text adds a screen and its label.
		tutorial.screens = new GameObject[screenTexts.Length];
		for (int i = 0; i < screenTexts.Length; i++) {
			tutorial.screens[i] = Ui("Tutorial Screen " + (i + 1), tutorialScreens.transform);
			Label("Tutorial Text " + (i + 1), tutorial.screens[i].transform, screenTexts[i]);
		}
		tutorial.nextButtonText = Label("Next Button Text", tutorialScreens.transform);
		GameObject previousButton = Ui("Previous Button", tutorialScreens.transform);
		tutorial.prevButtonText = Label("Previous Button Text", previousButton.transform);
		// The previous button gets an object and a CanvasGroup of its own, while the next button
		// text sits directly under the screens.
		tutorial.prevButtonGroup = previousButton.AddComponent<CanvasGroup>();
		tutorial.baseAnimator = showTutorial;

		// Screenshot
		GameObject screenshotObject = new GameObject("ScreenshotManager");
		ScreenshotManager screenshots = screenshotObject.AddComponent<ScreenshotManager>();
		screenshots.screenshotCamera = screenshotCamera;
		// Starts inactive under the canvas, with two labels for the score time and colour.
		screenshots.scoreObject = Ui("Screenshot Score", canvas.transform, false);
		screenshots.scoreText = Label("Screenshot Score Time", screenshots.scoreObject.transform);
		screenshots.scoreColorText = Label("Screenshot Score Colour", screenshots.scoreObject.transform);

		// Fade overlay, kept across loads
		GameObject fadeObject = Ui("Fade Overlay", null);
		FadeOverlay fade = fadeObject.AddComponent<FadeOverlay>();
		Animator fadeAnimator = fadeObject.AddComponent<Animator>();
		// Setting Fade true sends FadeOutFinished and setting it false sends FadeInFinished, each
		// after 0.5 seconds, to the FadeOverlay on this root object.
		fadeAnimator.AddClip("Fade", true, 0.5f, "FadeOutFinished");
		fadeAnimator.AddClip("Fade", false, 0.5f, "FadeInFinished");
		fade.overlayPanel = Ui("Fade Panel", fadeObject.transform, false);
		// The black Image sits on the fade root itself, while overlayPanel is an inactive child.
		fadeObject.AddComponent<Image>().color = Color.black;

		// Feedback web server
		GameObject webObject = new GameObject("WebServer");
		// The address is fixed when the scene is built; a changed FEEDBACK_URL is picked up only
		// when Build runs again.
		webObject.AddComponent<WebServer>().url = FeedbackUrl;

		// Music and sound
		GameObject musicObject = new GameObject("MusicManager");
		MusicManager music = musicObject.AddComponent<MusicManager>();
		LoopingMusicPlayer looper = musicObject.AddComponent<LoopingMusicPlayer>();
		looper.mixerGroup = musicGroup;
		// The four track names index every music array in parallel: 0 menu, 1 standard, 2 vampire,
		// 3 bomb.
		string[] trackNames = { "menu", "standard", "vampire", "bomb" };
		music.tracks = new AudioClip[4];
		music.intros = new AudioClip[4];
		music.loopTimes = new float[4];
		music.introLengths = new float[4];
		music.mixerGroups = new AudioMixerGroup[4];
		for (int i = 0; i < 4; i++) {
			// Intros last 4 + i seconds (4, 5, 6 and 7) and every loop lasts 16 seconds.
			// introLengths and loopTimes are read back from the clip lengths, so they always match
			// the clips.
			music.intros[i] = Clip(trackNames[i] + " intro", 4 + i);
			music.tracks[i] = Clip(trackNames[i] + " loop", 16);
			music.introLengths[i] = music.intros[i].length;
			music.loopTimes[i] = music.tracks[i].length;
			// Each track gets its own mixer group, named for example "menu music".
			music.mixerGroups[i] = Group(trackNames[i] + " music");
		}
		music.mixer = mixer;
		music.creditsTrack = Clip("credits track", 40);
		music.creditsGroup = musicGroup;
		// A straight line from (0, 0) to (1, 1), run over one second.
		music.lowPassFrequencyCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		music.lowPassCurveDuration = 1;

		GameObject soundObject = new GameObject("SoundEffectManager");
		SoundEffectManager sound = soundObject.AddComponent<SoundEffectManager>();
		sound.mixer = mixer;
		sound.sfxGroup = sfxGroup;
		// Type.GetFields with no flags returns only public fields. A mixer-group field that is
		// still null gets a new group named after the field, so sfxGroup, set just above, is kept.
		// Every AudioClip field is replaced by a new clip of one second, or two seconds when the
		// field name starts with vampireSiren.
		foreach (System.Reflection.FieldInfo f in typeof(SoundEffectManager).GetFields()) {
			if (f.FieldType == typeof(AudioMixerGroup) && f.GetValue(sound) == null) {
				f.SetValue(sound, Group(f.Name));
			} else if (f.FieldType == typeof(AudioClip)) {
				f.SetValue(sound, Clip(f.Name, f.Name.StartsWith("vampireSiren") ? 2 : 1));
			}
		}

		new GameObject("SocialManager").AddComponent<SocialManager>();
	}

	/// <summary>
	/// Sets the flag before any work, so a repeated call returns at once.
	/// </summary>
	static void MakeAssets() {
		if (assetsMade) {
			return;
		}
		assetsMade = true;
		// The mixer must exist before the first Group call, since Group copies it into every
		// group.
		mixer = new AudioMixer { name = "Mixer" };
		musicGroup = Group("Music");
		sfxGroup = Group("SFX");

		// EngineHost.Asset makes an object kept outside the scene; it serves as the template the
		// obstacle pool is given.
		obstaclePrefab = EngineHost.Asset("Obstacle");
		obstaclePrefab.layer = 9;
		Obstacle obstacle = obstaclePrefab.AddComponent<Obstacle>();
		obstaclePrefab.AddComponent<Rigidbody2D>().drag = 1;
		obstaclePrefab.AddComponent<SpriteRenderer>();
		// The 0.32 box matches the force points, which ForcePoints places at its four corners,
		// ±0.16 from the centre.
		obstaclePrefab.AddComponent<BoxCollider2D>().size = new Vector2(0.32f, 0.32f);
		obstacle.forcePoints = ForcePoints(obstaclePrefab.transform);

		bombPrefab = EngineHost.Asset("Bomb");
		bombPrefab.layer = 12;
		Bomb bomb = bombPrefab.AddComponent<Bomb>();
		bombPrefab.AddComponent<Rigidbody2D>().drag = 1;
		bombPrefab.AddComponent<CircleCollider2D>().radius = 0.16f;
		Animator bombAnimator = bombPrefab.AddComponent<Animator>();
		// An Explode trigger moves Bomb.scaleMultiplier linearly from 1 to 4 over 0.5 seconds, so
		// 0.25 seconds in it is 2.5, and then sends ExplosionFinished.
		bombAnimator.AddClip("Explode", null, 0.5f, "ExplosionFinished", typeof(Bomb), "scaleMultiplier", 1, 4);
		bombPrefab.AddComponent<AudioSource>();
		// The bomb's sprite is on a child object, not on the bomb itself.
		Obj("Sprite", bombPrefab.transform).AddComponent<SpriteRenderer>().color = new Color(0.1f, 0.1f, 0.1f);
		bomb.overloadColor = new Color(0.9f, 0.2f, 0.2f);
		bomb.forcePoints = ForcePoints(bombPrefab.transform);

		// A pickup has value 0.5 and radius 0.25; a small pickup has value 0.2 and radius 0.15.
		pickupPrefab = PickupPrefab("Pickup", 0.5f, 0.25f);
		smallPickupPrefab = PickupPrefab("Small Pickup", 0.2f, 0.15f);

		bossPrefab = EngineHost.Asset("Boss");
		bossPrefab.layer = 11;
		Boss boss = bossPrefab.AddComponent<Boss>();
		Rigidbody2D bossBody = bossPrefab.AddComponent<Rigidbody2D>();
		bossBody.drag = 1;
		bossBody.angularDrag = 3;
		bossPrefab.AddComponent<CircleCollider2D>().radius = 0.8f;
		Animator bossAnimator = bossPrefab.AddComponent<Animator>();
		// Setting any of the nine forms true sends TransformAnimationOver after 1 second. Only
		// Front Form and Side Form also answer false, with UnTransformAnimationOver.
		foreach (string form in new string[] { "Front Form", "Arms Half Out", "Arms Full Out", "Side Form", "Side Form Second", "Side Form Third", "Back Form", "Back Form Second", "Back Form Third" }) {
			bossAnimator.AddClip(form, true, 1f, "TransformAnimationOver");
		}
		bossAnimator.AddClip("Front Form", false, 1f, "UnTransformAnimationOver");
		bossAnimator.AddClip("Side Form", false, 1f, "UnTransformAnimationOver");
		// Explode is a trigger clip that sends ExplosionFinished after 1 second.
		bossAnimator.AddClip("Explode", null, 1f, "ExplosionFinished");
		bossPrefab.AddComponent<AudioSource>();
		// Front, half-arm and full-arm guns: 2 each at 0 degrees. Side guns: 4, plus 2 each for
		// the side main and extra side guns, all at 90. Back guns at 180: 1 main, and 2 each for
		// second and third.
		boss.frontGuns = Guns(bossPrefab.transform, "Front Gun", 2, 0);
		boss.halfArmGuns = Guns(bossPrefab.transform, "Half Arm Gun", 2, 0);
		boss.fullArmGuns = Guns(bossPrefab.transform, "Full Arm Gun", 2, 0);
		boss.sideGuns = Guns(bossPrefab.transform, "Side Gun", 4, 90);
		boss.sideMainGuns = Guns(bossPrefab.transform, "Side Main Gun", 2, 90);
		boss.extraSideGuns = Guns(bossPrefab.transform, "Extra Side Gun", 2, 90);
		boss.backMainGuns = Guns(bossPrefab.transform, "Back Main Gun", 1, 180);
		boss.backSecondGuns = Guns(bossPrefab.transform, "Back Second Gun", 2, 180);
		boss.backThirdGuns = Guns(bossPrefab.transform, "Back Third Gun", 2, 180);
	}

	/// <summary>
	/// Serves both pickup sizes: value goes to the Pickup and radius to a trigger circle, and a
	/// Picked Up trigger sends PickedUpAnimationFinished after 0.3 seconds.
	/// </summary>
	static GameObject PickupPrefab(string name, float value, float radius) {
		GameObject prefab = EngineHost.Asset(name);
		Pickup pickup = prefab.AddComponent<Pickup>();
		pickup.value = value;
		prefab.AddComponent<Rigidbody2D>().drag = 1;
		CircleCollider2D collider = prefab.AddComponent<CircleCollider2D>();
		collider.radius = radius;
		collider.isTrigger = true;
		prefab.AddComponent<Animator>().AddClip("Picked Up", null, 0.3f, "PickedUpAnimationFinished");
		prefab.AddComponent<SpriteRenderer>();
		return prefab;
	}

	// Guns sit around the boss, turned so that firing along -up points away from it.
	static BossGun[] Guns(Transform boss, string name, int count, float angle) {
		BossGun[] guns = new BossGun[count];
		for (int i = 0; i < count; i++) {
			GameObject gunObject = Obj(name + " " + (i + 1), boss);
			// Offsets alternate sides and widen every second gun: i = 0 gives -0.4, i = 1 gives
			// 0.4, i = 2 gives -0.6 and i = 3 gives 0.6. A single gun sits at 0.
			float side = count == 1 ? 0 : (i % 2 == 0 ? -1 : 1) * (0.4f + 0.2f * (i / 2));
			// Only at 90 degrees do odd guns turn to -90, which splits the side guns between both
			// sides; angles 0 and 180 are used unchanged for every gun.
			float a = angle == 90 && i % 2 == 1 ? -90 : angle;
			gunObject.transform.localRotation = Quaternion.Euler(0, 0, a);
			// The offset (side, -0.8) is rotated by the gun's angle. At 0, gun 0 sits at (-0.4,
			// -0.8); at 180 the same offset lands at (0.4, 0.8). At 90, gun 0 sits at (0.8, -0.4);
			// at -90, gun 1 sits at (-0.8, -0.4).
			gunObject.transform.localPosition = Quaternion.Euler(0, 0, a) * new Vector3(side, -0.8f, 0);
			gunObject.AddComponent<Animator>();
			gunObject.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.4f);
			BossGun gun = gunObject.AddComponent<BossGun>();
			GameObject spawn = Obj("Spawn Point", gunObject.transform);
			// The spawn point lies 0.3 beyond the gun along the gun's local -y.
			spawn.transform.localPosition = new Vector3(0, -0.3f, 0);
			gun.bulletSpawnTransform = spawn.transform;
			guns[i] = gun;
		}
		return guns;
	}

	static Transform[] ForcePoints(Transform parent) {
		Transform[] points = new Transform[4];
		for (int i = 0; i < 4; i++) {
			points[i] = Obj("Force Point " + (i + 1), parent).transform;
			// i = 0 and 1 take the lower edge and 2 and 3 the upper; even i is on the left. So 0
			// is (-0.16, -0.16), 1 is (0.16, -0.16), 2 is (-0.16, 0.16) and 3 is (0.16, 0.16).
			points[i].localPosition = new Vector3(i % 2 == 0 ? -0.16f : 0.16f, i < 2 ? -0.16f : 0.16f, 0);
		}
		return points;
	}

	static GameObjectPool Pool(string name, Transform parent, GameObject prefab, int size) {
		GameObjectPool pool = Obj(name, parent).AddComponent<GameObjectPool>();
		pool.pooledObject = prefab;
		pool.size = size;
		return pool;
	}

	/// <summary>
	/// Assigning parent keeps the new object's world pose, so it starts at the world origin with no
	/// rotation and its local values absorb the parent's. Callers set local values afterwards where
	/// they need them.
	/// </summary>
	static GameObject Obj(string name, Transform parent) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	/// <summary>
	/// Every UI object gets a RectTransform from the constructor. The active flag is applied after
	/// parenting, so screens can be created hidden.
	/// </summary>
	static GameObject Ui(string name, Transform parent, bool active = true) {
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.parent = parent;
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Labels are always created active; an omitted text leaves them empty.
	/// </summary>
	static Text Label(string name, Transform parent, string text = "") {
		Text label = Ui(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// The clip holds seconds × 44100 samples at 44100 Hz, one channel, so its length comes back as
	/// the seconds given: 4 gives 176400 samples, which is 4 seconds. The int cast drops any
	/// fraction of a sample.
	/// </summary>
	static AudioClip Clip(string name, float seconds) {
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	/// <summary>
	/// Ties the group to whatever mixer is in the static field at the time of the call.
	/// </summary>
	static AudioMixerGroup Group(string name) {
		return new AudioMixerGroup { name = name, audioMixer = mixer };
	}
}
