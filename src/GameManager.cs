using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.Analytics;

public class GameManager : MonoBehaviour {

  public GameObject startMenu;
  public GameObject introCredits;
  public RingManager ringManager;
  public static float timeSpentInCircle;
  public Animator menuAnimator;
  public static bool isFirstTimePlayingGame;
  public static bool hasPlayedTutorial;
  public static SpawnManager[] spawnManagerList;
  public static SpawnManager spawnManager;
  public static float controlSensitivity;

  public enum ControlType {
    Tap, VelocityAndSwipe, Velocity, ScreenVelocityAndSwipe
  }
  public static ControlType controlType;

  public enum GameMode {
    Normal, Stream, Vampire, Bomb, Hard, HardStream, HardVampire, HardBomb
  }
  public static GameMode[] possibleGameModes;

  public static GameMode gameMode;

  public static string GetModeName(GameMode mode) {
    switch (mode) {
      case GameMode.Normal:      return "Standard";
      case GameMode.Stream:      return "Stream";
      case GameMode.Vampire:     return "Vampire";
      case GameMode.Bomb:        return "Bomb";
      case GameMode.Hard:        return "Standard+";
      case GameMode.HardStream:  return "Stream+";
      case GameMode.HardVampire: return "Vampire+";
      case GameMode.HardBomb:    return "Bomb+";
      default: return string.Empty;
    }
  }

  public static string GetModeDescription(GameMode mode) {
    switch (mode) {
      case GameMode.Normal:      return string.Empty;
      case GameMode.Stream:      return "TODO";
      case GameMode.Vampire:     return "Darkness lingers";
      case GameMode.Bomb:        return "Explosions";
      case GameMode.Hard:        return "Speed";
      case GameMode.HardStream:  return "TODO";
      case GameMode.HardVampire: return "Darkness creeps";
      case GameMode.HardBomb:    return "More explosions";
      default: return string.Empty;
    }
  }

  public static string GetModeKeyPrefix(GameMode mode) {
    switch (mode) {
      // INTERNAL NAME FOR KEYS
      case GameMode.Normal:      return "Sta";
      case GameMode.Stream:      return "Str";
      case GameMode.Vampire:     return "Vam";
      case GameMode.Bomb:        return "Exp";
      case GameMode.Hard:        return "Har";
      case GameMode.HardStream:  return "HStr";
      case GameMode.HardVampire: return "HVam";
      case GameMode.HardBomb:    return "HExp";
      default: return string.Empty;
    }
  }

  public static string GetBestScorePrefsString(GameMode mode) {
    // BEST SCORE KEY
    return GetModeKeyPrefix(mode) + " Time";
  }

  public static string GetBestColorPrefsString(GameMode mode) {
    // BEST SCORE COLOR INDEX KEY
    return GetModeKeyPrefix(mode) + " Col";
  }

  public static string GetModeUnlockPrefsString(GameMode mode) {
    // MODE UNLOCK KEY
    return GetModeKeyPrefix(mode) + " Unlock";
  }

  public static bool IsModeUnlocked(GameMode mode) {

    // Standard Mode is always unlocked
    if (mode == GameMode.Normal) {
      return true;
    }

    return PlayerPrefs.GetInt(GetModeUnlockPrefsString(mode), 0) == 1;
  }

  public static bool UnlockMode(GameMode mode) {
    if (!IsModeUnlocked(mode)) {
      PlayerPrefs.SetInt(GetModeUnlockPrefsString(mode), 1);
      PlayerPrefs.Save();
      return true;
    }
    return false;
  }

  public static string GetModeUnlockText(GameMode mode) {
    switch (mode) {
      case GameMode.Normal:      return string.Empty;
      case GameMode.Stream:      return "TODO";
      case GameMode.Vampire:     return "Reach 'Red' in any other mode to unlock";
      case GameMode.Bomb:        return "Reach 'Yellow' in any other mode to unlock";
      case GameMode.Hard:        return "Beat 'Standard' to unlock this mode";
      case GameMode.HardStream:  return "TODO";
      case GameMode.HardVampire: return "Beat 'Vampire' to unlock this mode";
      case GameMode.HardBomb:    return "Beat 'Bomb' to unlock this mode";
      default: return string.Empty;
    }
  }

  public static bool didJustLaunch = true;
  public static bool isHighscorePlatformEnabled = true;
  private static bool shouldStartGameOnAwake = false;

  public static GameManager singleton;

  public static bool isGamePlaying = false;
  public static bool isWaitingForGameToStart = false;

  public static bool playgroundDebugMode = false;

  public GameOverMenu gameOverMenu;

  public ScoreDisplayer scoreDisplayer;

  public Circle circle;

  public Player player;

  public GameObject playgroundMenu;

  public Text debugText;

  private bool isWaitingForTutorial;

  public AudioMixer mixer;

  [HideInInspector]
  public bool isPlayerInCircle;

  private static bool isPastSpecialBossAttackCheckpoint;
  private static bool isSpecialBossAttackBuild;

  public float gameOverDuration = 1f;

  public Text gameOverText;

  private float gameOverTimer;

  public static float gameOverTimeRatio;

  private static IEnumerator gameOverTimerRoutine;

  private bool isVampireDrainPaused;
  private float vampireDrainPauseTimer;

  private float timeToBeat;
  private bool hasPlayedHighscoreSound;

  private bool isInTutorialMode;
  private bool isGameOver;

  private bool isOptionsMenuShowing;
  private bool isFeedbackMenuShowing;

  public CanvasGroup nextButton;
  public CanvasGroup previousButton;

  private void Awake () {
    Application.targetFrameRate = 60;
    Screen.orientation = ScreenOrientation.Portrait;
    QualitySettings.antiAliasing = 0;

    possibleGameModes = new GameMode[] { GameMode.Normal, GameMode.Vampire, GameMode.Bomb, GameMode.Hard, GameMode.HardVampire, GameMode.HardBomb };

    Debug.Log("gameMode: " + gameMode);

    controlType = ControlType.VelocityAndSwipe;
    controlSensitivity = 0f;
    singleton = this;
    isGamePlaying = false;
    isWaitingForGameToStart = true;
    gameOverTimeRatio = 1f;

    previousButton.alpha = 0.2f;

    spawnManagerList = new SpawnManager[] { GetComponent<StandardSpawnManager>() };
    spawnManager = spawnManagerList[0];

    timeSpentInCircle = 0;
    isFirstTimePlayingGame = PlayerPrefs.GetString ("First Play", "true") == "true";
    PlayerPrefs.SetString ("First Play", "false");

    hasPlayedTutorial = PlayerPrefs.GetString ("Played Tut", "false") == "true";

    isHighscorePlatformEnabled = PlayerPrefs.GetString ("HighscoreEnabled", "true") == "true";

    PlayerPrefs.Save();

    Debug.Log ("isFirstTimePlayingGame: " + isFirstTimePlayingGame);
    Debug.Log ("hasPlayedTutorial: " + hasPlayedTutorial);
  }

  private void Start () {
    if (didJustLaunch) {
      ringManager.startWithIntro = true;
    }

    if (!shouldStartGameOnAwake) {
      // Assuming we opened the app and are showing the main menu
      int colorIndex = PlayerPrefs.GetInt(GetBestColorPrefsString(gameMode), 0);
      singleton.ringManager.startingColorIndex = colorIndex;
    }

    MusicManager.EnableLowPass(false);

    previousButton.alpha = currentModeIndex == 0 ? 0.2f : 1f;
    nextButton.alpha = currentModeIndex == possibleGameModes.Length - 1 ? 0.2f : 1f;

    Debug.Log ("Screen size: " + Screen.width + ", " + Screen.height);

    menuAnimator.enabled = false;
    gameOverMenu.gameObject.SetActive(true);
    startMenu.SetActive(true);

    ScreenshotManager.RememberFrame(0f);

    StartCoroutine(FadeInAfterDelayAndSplash(0.2f));
  }

  private void OnEnable () {
    TutorialAnimationManager.OnTutorialOver += TutorialOver;
  }

  private void OnDisable () {
    TutorialAnimationManager.OnTutorialOver -= TutorialOver;
  }

  private void TutorialOver () {
    if (isWaitingForTutorial) {
      isWaitingForTutorial = false;
      StartGame(false);
    }
  }

  private IEnumerator FadeInAfterDelayAndSplash (float delay) {
    while (Application.isShowingSplashScreen) {
      yield return null;
    }
    yield return new WaitForSeconds(delay);

    gameOverMenu.gameObject.SetActive(false);
    startMenu.SetActive(false);
    menuAnimator.enabled = true;

    yield return null;

    if (shouldStartGameOnAwake) {
      StartGame(true);
      FadeOverlay.Fade(false, null);
    } else if (didJustLaunch) {
      introCredits.SetActive(true);
      FadeOverlay.Fade(false, null);
      if (!shouldStartGameOnAwake) {
        yield return new WaitForSeconds(3f);
        FadeOverlay.Fade(true, delegate(int _) {
          introCredits.SetActive(false);
        });
        yield return new WaitForSeconds(1f);
        FadeOverlay.Fade(false, delegate(int _) {
          
        });
        StartCoroutine(PlayIntroVoiceThenMusic());
        ringManager.StartIntroAnimation(delegate(int _) {
          menuAnimator.SetTrigger("IntroTitle");
          menuAnimator.SetBool("isTitleShowing", true);
        });
      }
    } else {
      menuAnimator.SetTrigger("ShowTitle");
      menuAnimator.SetBool("isTitleShowing", true);
      menuAnimator.SetBool("isStartMenuShowing", true);
      menuAnimator.Play("ShowStartMenu", 0, 1f);
      FadeOverlay.Fade(false, null);
    }
  }

  public static void TitleDidShow () {
    singleton.StartCoroutine(singleton.FadeHeartThenShowStartMenu());
  }

  private IEnumerator FadeHeartThenShowStartMenu () {
    ringManager.heartAnimator.SetTrigger("Fade");
    yield return new WaitForSeconds(0.5f);
    menuAnimator.SetBool("isStartMenuShowing", true);
  }

  private IEnumerator PlayIntroVoiceThenMusic () {
    float sec_per_measure = (float)60 / 170 * 4;
    MusicManager.SetTrack(0);
    yield return new WaitForSeconds(3 * sec_per_measure);
    SoundEffectManager.PlayIntroVoiceSound();
  }

  public static void HitBossWithBomb () {
    spawnManager.HurtBoss();
  }

  public static void BossWasHurt (bool dead) {
    singleton.StartCoroutine(singleton.AddTimeInCircleOverTime(singleton.ringManager.timePerRing, 0.5f));
    if (dead) {
      if (isSpecialBossAttackBuild) {
        isPastSpecialBossAttackCheckpoint = false;
        singleton.gameOverText.text = "Congratulations!";
        GameOver();
      } else {
        spawnManager.LeaveBossMode();
      }
    }
  }

  private IEnumerator AddTimeInCircleOverTime (float amountOfTime, float overTime) {
    float step = amountOfTime / overTime;
    float amountAdded = 0;
    float finalAmount = timeSpentInCircle + amountOfTime;

    while (true) {
      float t = step * Time.deltaTime;
      timeSpentInCircle += t;
      amountAdded += t;

      if (amountAdded >= amountOfTime) {
        timeSpentInCircle = finalAmount;
        break;
      }

      yield return null;
    }
  }

  public static void PlayerLeftCircle () {
    if (!isGamePlaying) {
      return;
    }
    gameOverTimerRoutine = GameOverTimer();
    singleton.StartCoroutine(gameOverTimerRoutine);
    singleton.isPlayerInCircle = false;
    singleton.ringManager.Panic(true);
    MusicManager.EnableLowPass(true);

    ScreenshotManager.RememberFrame(0f);

    if (singleton.isInTutorialMode) {
      TutorialManager.PlayerLeftCircle();
    }
  }

  public static void PlayerEnteredCircle () {
    if (!isGamePlaying) {
      return;
    }
    if (gameOverTimerRoutine != null) {
      singleton.StopCoroutine(gameOverTimerRoutine);
    }
    gameOverTimerRoutine = null;
    singleton.isPlayerInCircle = true;
    if (IsInVampireMode()) {
      // for the purposes of this effect, and only when in vampire mode,
      // we want the effect to proceed even when the player is outside
      // the circle, and then to come back from that level as they have it.
      // so we don't reset anything.
    } else {
      gameOverTimeRatio = 1f;
    }
    singleton.ringManager.Panic(false);
    MusicManager.EnableLowPass(false);

    if (singleton.isInTutorialMode) {
      TutorialManager.PlayerEnteredCircle();
    }
  }

  public static bool IsInStandardMode () {
    return gameMode == GameMode.Normal || gameMode == GameMode.Hard;
  }

  public static bool IsInVampireMode () {
    return gameMode == GameMode.Vampire || gameMode == GameMode.HardVampire;
  }

  public static bool IsInBombMode () {
    return gameMode == GameMode.Bomb || gameMode == GameMode.HardBomb;
  }

  public static bool IsInHardMode () {
    return gameMode == GameMode.Hard || gameMode == GameMode.HardBomb || gameMode == GameMode.HardVampire || gameMode == GameMode.HardStream;
  }

  static IEnumerator GameOverTimer () {
    if (!IsInVampireMode()) {
      singleton.gameOverTimer = 0f;
    }
    float target = singleton.gameOverDuration;
    while (true) {
      yield return null;
      if (!IsInVampireMode()) {
        singleton.gameOverTimer += Time.deltaTime;
      } else {
        float distSqu = singleton.player.transform.position.sqrMagnitude;
        singleton.gameOverTimer += Time.deltaTime * Mathf.Min((distSqu/4), 10);
      }
      gameOverTimeRatio = 1 - singleton.gameOverTimer / target;
      if (singleton.gameOverTimer > target) {
        GameOver();
        break;
      }
    }
  }

  public static void PickupWasPickedUp (Pickup pickup) {
    if (!isGamePlaying) {
      return;
    }
    singleton.gameOverTimer = Mathf.Max(
      singleton.gameOverTimer - pickup.value,
      0
    );
    gameOverTimeRatio = Mathf.Clamp(
      1 - singleton.gameOverTimer / singleton.gameOverDuration,
      0f,
      1f
    );

    singleton.isVampireDrainPaused = true;
    singleton.vampireDrainPauseTimer = 0;
  }

  public static void StartGame (bool playSound = true) {
    if (!IsModeUnlocked(gameMode) && !playgroundDebugMode) {
      SoundEffectManager.PlayMenuDeniedSound();
      return;
    }

    if (playSound && !shouldStartGameOnAwake) {
      SoundEffectManager.PlayGameStartSound();
    }
    Analytics.CustomEvent("gameStart", new Dictionary<string, object> {
      { "gameType", GetModeKeyPrefix(gameMode) }
    });
    singleton.timeToBeat = PlayerPrefs.GetFloat(GetBestScorePrefsString(gameMode), 0);
    singleton.hasPlayedHighscoreSound = singleton.timeToBeat <= 0;
    if (!shouldStartGameOnAwake) {
      singleton.ringManager.TransitionColor(0, IsInHardMode());
    }
    Debug.Log ("StartGame");

    if (IsInVampireMode()) {
      // give vampire mode a larger pickup pool
      spawnManager.pickupPool.SetSize(4);
      spawnManager.smallPickupPool.SetSize(8);
    }
    if (IsInBombMode()) {
      // give bomb mode a larger bomb pool
      spawnManager.bombPool.SetSize(10);
    }
    spawnManager.enabled = false;
    switch (gameMode) {
      case GameMode.Vampire: {
        spawnManager = spawnManagerList[0];
        StandardSpawnManager sm = (StandardSpawnManager)spawnManager;
        sm.SetSpeedMutipliers(1f, 1f);
        singleton.gameOverDuration = 5;
        break;
      }
      case GameMode.Bomb: {
        spawnManager = spawnManagerList[0];
        StandardSpawnManager sm = (StandardSpawnManager)spawnManager;
        sm.SetSpeedMutipliers(1f, 1f);
        sm.bombRatio = 0.3f;
        singleton.gameOverDuration = 1f;
        break;
      }
      case GameMode.Normal: {
        spawnManager = spawnManagerList[0];
        StandardSpawnManager sm = (StandardSpawnManager)spawnManager;
        sm.SetSpeedMutipliers(1f, 1f);
        singleton.gameOverDuration = 1f;
        break;
      }
      case GameMode.HardVampire: {
        spawnManager = spawnManagerList[0];
        StandardSpawnManager sm = (StandardSpawnManager)spawnManager;
        sm.SetSpeedMutipliers(1f, 1f);
        singleton.gameOverDuration = 5;
        break;
      }
      case GameMode.HardBomb: {
        spawnManager = spawnManagerList[0];
        StandardSpawnManager sm = (StandardSpawnManager)spawnManager;
        sm.SetSpeedMutipliers(1f, 1f);
        sm.bombRatio = 0.5f;
        singleton.gameOverDuration = 1f;
        break;
      }
      case GameMode.Hard: {
        spawnManager = spawnManagerList[0];
        StandardSpawnManager sm = (StandardSpawnManager)spawnManager;
        sm.SetSpeedMutipliers(1.5f, 1.155f);
        singleton.gameOverDuration = 1f;
        break;
      }
      case GameMode.Stream:
      case GameMode.HardStream: 
        spawnManager = spawnManagerList[1];
        break;
    }

    switch (gameMode) {
      case GameMode.Vampire:
      case GameMode.HardVampire:
        MusicManager.SetTrack(2);
        break;
      case GameMode.Bomb:
      case GameMode.HardBomb:
        MusicManager.SetTrack(3);
        break;
      case GameMode.Normal:
      case GameMode.Hard:
        MusicManager.SetTrack(1);
        break;
      case GameMode.Stream:
      case GameMode.HardStream:
        MusicManager.SetTrack(2);
        break;
    }

    spawnManager.enabled = true;

    SpriteRenderer playerSprite = singleton.player.GetComponent<SpriteRenderer>();
    playerSprite.enabled = true;
    if (!hasPlayedTutorial) {
      singleton.isWaitingForTutorial = true;
      ShowTutorialManager.singleton.Show(true);
      hasPlayedTutorial = true;
      PlayerPrefs.SetString ("Played Tut", "true");
      PlayerPrefs.Save();
      return;
    } else {
      if (isSpecialBossAttackBuild && isPastSpecialBossAttackCheckpoint) {
        EnterBossMode(true);
      }
      if (singleton.isInTutorialMode) {
        Debug.Log ("Tutorial Mode");
        TutorialManager.StartTutorial();
      } else if (!playgroundDebugMode) {
        spawnManager.Enable(true);
      }
      isWaitingForGameToStart = false;
      isGamePlaying = true;
      PlayerEnteredCircle();
      singleton.ringManager.Prepare();

      singleton.menuAnimator.SetBool("isTitleShowing", false);
      singleton.menuAnimator.SetBool("isStartMenuShowing", false);
    }

    if (playgroundDebugMode) {
      singleton.playgroundMenu.SetActive(true);
    }

    didJustLaunch = false;

    shouldStartGameOnAwake = true;
  }

  public void StartTheGame () {
    StartGame();
  }

  public static string CurrentScoreColorName () {
    return singleton.ringManager.ColorNameForIndex(singleton.ringManager.absoluteColorIndex);
  }

  public static int CurrentScore () {
    return Mathf.FloorToInt(timeSpentInCircle);
  }

  public static Color CurrentScoreTextColor () {
    return singleton.ringManager.TextColorForIndex(singleton.ringManager.absoluteColorIndex);
  }

  public static void GameOver () {
    singleton.circle.StopAlert();
    bool isHighScore = false;
    bool isModeUnlocked = false;
    if (playgroundDebugMode) {
      singleton.playgroundMenu.SetActive(false);
    }
    Debug.Log ("Game Over");
    isGamePlaying = false;
    singleton.isGameOver = true;

    if (singleton.isInTutorialMode) {
      TutorialManager.GameOver();
      Analytics.CustomEvent("gameOver", new Dictionary<string, object> {
        { "gameType", "tut"},
      });
    } else {
      ScreenshotManager.BuildScreenshotTexture();
      Menus.SetScreenshotImage(ScreenshotManager.screenshotTexture);
      int colorIndex = singleton.ringManager.absoluteColorIndex;

      int bestColorIndex = PlayerPrefs.GetInt(GetBestColorPrefsString(gameMode), 0);
      float highScore = PlayerPrefs.GetFloat(GetBestScorePrefsString(gameMode), 0);
      if (timeSpentInCircle > highScore && !playgroundDebugMode) {
        isHighScore = highScore > 0;
        highScore = timeSpentInCircle;

        bestColorIndex = colorIndex;
        PlayerPrefs.SetInt(GetBestColorPrefsString(gameMode), bestColorIndex);
        PlayerPrefs.SetFloat(GetBestScorePrefsString(gameMode), highScore);
        PlayerPrefs.Save();
      }

      int seconds = Mathf.FloorToInt(timeSpentInCircle);
      int bestSeconds = Mathf.FloorToInt(highScore);
      if (singleton.gameOverMenu.scoreText != null) {
        singleton.gameOverMenu.scoreText.text = FormatTime(seconds);
        singleton.gameOverMenu.bestScoreText.text = FormatTime(bestSeconds);
        singleton.gameOverMenu.scoreText.color = singleton.ringManager.TextColorForIndex(colorIndex);
        singleton.gameOverMenu.bestScoreText.color = singleton.ringManager.TextColorForIndex(bestColorIndex);
        singleton.gameOverMenu.scoreColorText.text = singleton.ringManager.ColorNameForIndex(colorIndex);
        singleton.gameOverMenu.bestScoreColorText.text = singleton.ringManager.ColorNameForIndex(bestColorIndex);
        singleton.gameOverMenu.scoreColorText.color = singleton.gameOverMenu.scoreText.color;
        singleton.gameOverMenu.bestScoreColorText.color = singleton.gameOverMenu.bestScoreText.color;
        singleton.gameOverMenu.SetColorIndex(singleton.ringManager.ColorIndex());
      }

      Color pcolor = singleton.player.targetColor;
      pcolor.a = 0.2f;
      singleton.player.targetColor = pcolor;
      Color ccolor = singleton.circle.goodColor;
      ccolor.a = 0.2f;
      singleton.circle.badColor = ccolor;

      singleton.StartCoroutine(singleton.ShowEndMenuAfterDelay());

      if (!playgroundDebugMode) {
        
        if (colorIndex >= 3) {
          isModeUnlocked = UnlockMode(GameMode.Vampire) || isModeUnlocked;
        }

        if (colorIndex >= 5) {
          isModeUnlocked = UnlockMode(GameMode.Bomb) || isModeUnlocked;
        }

        Analytics.CustomEvent("gameOver", new Dictionary<string, object> {
          { "gameType", GetModeKeyPrefix(gameMode) },
          { "score", seconds },
          { "level", colorIndex },
          { "best", bestSeconds }
        });

        if (gameMode == GameMode.Normal) {
          
          if (colorIndex >= 9) {
            isModeUnlocked = UnlockMode(GameMode.Hard) || isModeUnlocked;
          }

          SocialManager.ReportScore(seconds, "LEADERBOARD_STANDARD_ID");
          
          if (colorIndex >= 1) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_GREEN_ID");
          }
          if (colorIndex >= 2) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_BLUE_ID");
          }
          if (colorIndex >= 3) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_INDIGO_ID");
          }
          if (colorIndex >= 4) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_VIOLET_ID");
          }
          if (colorIndex >= 5) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_YELLOW_ID");
          }
          if (colorIndex >= 6) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_ORANGE_ID");
          }
          if (colorIndex >= 7) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_RED_ID");
          }
          if (colorIndex >= 8) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_MAGENTA_ID");
          }
          if (colorIndex >= 9) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_PINK_ID");
          }
          

        } else if (gameMode == GameMode.Stream) {
          
          if (colorIndex >= 9) {
            isModeUnlocked = UnlockMode(GameMode.HardStream) || isModeUnlocked;
          }

        } else if (gameMode == GameMode.Hard) {
          
          SocialManager.ReportScore(seconds, "LEADERBOARD_HARD_ID");
          
          if (colorIndex >= 9) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_COMPLETE_STANDARD_ID");
          }

        } else if (gameMode == GameMode.Vampire) {
          
          if (colorIndex >= 9) {
            isModeUnlocked = UnlockMode(GameMode.HardVampire) || isModeUnlocked;
          }

          SocialManager.ReportScore(seconds, "LEADERBOARD_VAMPIRE_ID");
          if (colorIndex >= 1) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_GREEN_VAMPIRE_ID");
          }
          if (colorIndex >= 2) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_BLUE_VAMPIRE_ID");
          }
          if (colorIndex >= 3) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_INDIGO_VAMPIRE_ID");
          }
          if (colorIndex >= 4) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_VIOLET_VAMPIRE_ID");
          }
          if (colorIndex >= 5) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_YELLOW_VAMPIRE_ID");
          }
          if (colorIndex >= 6) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_ORANGE_VAMPIRE_ID");
          }
          if (colorIndex >= 7) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_RED_VAMPIRE_ID");
          }
          if (colorIndex >= 8) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_MAGENTA_VAMPIRE_ID");
          }
          if (colorIndex >= 9) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_PINK_VAMPIRE_ID");
          }

        } else if (gameMode == GameMode.HardStream) {
          
        } else if (gameMode == GameMode.HardBomb) {
          
          SocialManager.ReportScore(seconds, "LEADERBOARD_BOMB_PLUS_ID");
          if (colorIndex >= 9) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_COMPLETE_BOMB_ID");
          }


        } else if (gameMode == GameMode.HardVampire) {
          
          SocialManager.ReportScore(seconds, "LEADERBOARD_VAMPIRE_PLUS_ID");
          if (colorIndex >= 9) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_COMPLETE_VAMPIRE_ID");
          }

        } else if (gameMode == GameMode.Bomb) {
          
          if (colorIndex >= 9) {
            isModeUnlocked = UnlockMode(GameMode.HardBomb) || isModeUnlocked;
          }

          SocialManager.ReportScore(seconds, "LEADERBOARD_BOMB_ID");
          if (colorIndex >= 1) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_GREEN_BOMB_ID");
          }
          if (colorIndex >= 2) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_BLUE_BOMB_ID");
          }
          if (colorIndex >= 3) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_INDIGO_BOMB_ID");
          }
          if (colorIndex >= 4) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_VIOLET_BOMB_ID");
          }
          if (colorIndex >= 5) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_YELLOW_BOMB_ID");
          }
          if (colorIndex >= 6) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_ORANGE_BOMB_ID");
          }
          if (colorIndex >= 7) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_RED_BOMB_ID");
          }
          if (colorIndex >= 8) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_MAGENTA_BOMB_ID");
          }
          if (colorIndex >= 9) {
            SocialManager.ReportAchievementProgress(100f, "ACHIEVEMENT_PINK_BOMB_ID");
          }

        }
      }
    }

    if (isHighScore || isModeUnlocked) {
      singleton.gameOverMenu.scoreDescriptionText.text = isModeUnlocked ? "New Mode Unlocked!" : "New Best Time!";
      singleton.menuAnimator.SetBool("Highscore", true);
    }

    if (isHighScore) {
      SoundEffectManager.PlayEndGameHighScoreSound();
    } else {
      SoundEffectManager.PlayGameOverSound();
    }
  }
  private IEnumerator ShowEndMenuAfterDelay () {
    yield return new WaitForSeconds(0.2f);
    singleton.menuAnimator.SetBool("isEndMenuShowing", true);
  }

  public void Restart () {
    FadeThenRestart();
  }

  public void Home () {
    SoundEffectManager.PlayMenuIconPressedSound();
    Analytics.CustomEvent("home", new Dictionary<string, object> {
      { "gameType", "main" },
    });
    MusicManager.SetTrack(0);
    shouldStartGameOnAwake = false;
    FadeThenRestart();
  }

  void FadeThenRestart () {
    FadeOverlay.Fade(true, delegate (int _) {
      RestartGame();
    });
  }

  public static void RestartGame () {
    Application.LoadLevel(0);
  }

  void Update () {
    if (Input.GetKeyDown(KeyCode.Escape)) {
      if(Popup.isShowing){
        Popup.singleton.CancelPressed();
      }
      else if (isFeedbackMenuShowing) {
        DismissFeedbackMenu();
      } else if (Menus.singleton.creditsArePlaying) {
        Menus.singleton.CancelCredits();
      }else if (isOptionsMenuShowing) {
        DismissOptionsMenu();
      } else if (isGameOver) {
        Home();
      }else if(!isGamePlaying){
#if UNITY_ANDROID
        AndroidJavaObject activirty = new
        AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        activirty.Call<bool>("moveTaskToBack", true);
#endif
      }
    }
    if (!isGamePlaying) {
      return;
    }
    if (gameMode == GameMode.Vampire || gameMode == GameMode.HardVampire) {
      if (isVampireDrainPaused) {
        vampireDrainPauseTimer += Time.deltaTime;
        if (vampireDrainPauseTimer > 1) {
          isVampireDrainPaused = false;
          vampireDrainPauseTimer = 0;
        }
      } else if (gameMode == GameMode.HardVampire) {
        gameOverTimer = Mathf.Min(gameOverTimer + Time.deltaTime * 0.1f, gameOverDuration);
        gameOverTimeRatio = Mathf.Clamp(
          1 - gameOverTimer / gameOverDuration,
          0,
          1
        );
      }
    }
    if (isPlayerInCircle && !singleton.ringManager.isWaitingForPanicToBeOver && !spawnManager.IsInBossMode() && !isInTutorialMode) {
      timeSpentInCircle += Time.deltaTime;
      if (!hasPlayedHighscoreSound && timeSpentInCircle > timeToBeat) {
        hasPlayedHighscoreSound = true;
        SoundEffectManager.PlayMidGameHighScoreSound();
      }
    }
  }

  void LateUpdate () {
    if (IsInVampireMode() && !isPlayerInCircle) {
      float dist = player.playerTransform.position.magnitude - player.radius - circle.GetRadius();
      SoundEffectManager.PlayerIsOutsideCircle(dist);
    }
  }

  public void PlayTutorialButtonPressed () {
    SoundEffectManager.PlayMenuIconPressedSound();
    ShowTutorialManager.singleton.Show(true);
  }

  public void ShowOptionsMenu () {
    SoundEffectManager.PlayMenuIconPressedSound();
    isOptionsMenuShowing = true;
    Menus.ConfigureOptionsMenu();
    menuAnimator.SetBool("isOptionMenuShowing", true);
  }

  public void DismissOptionsMenuButtonPressed () {
    SoundEffectManager.PlayMenuIconPressedSound();
    DismissOptionsMenu();
  }

  public void DismissOptionsMenu () {
    isOptionsMenuShowing = false;
    menuAnimator.SetBool("isOptionMenuShowing", false);
    PlayerPrefs.Save();
  }

  public void ShowFeedbackMenu () {
    SoundEffectManager.PlayMenuIconPressedSound();
    isFeedbackMenuShowing = true;
    menuAnimator.SetBool("isFeedbackMenuShowing", true);
  }

  public void DismissFeedbackMenu () {
    isFeedbackMenuShowing = false;
    menuAnimator.SetBool("isFeedbackMenuShowing", false);
  }

  // used to pass a float to callback animation event sliders
  public static void SetMusicVolume (float volume) {
    singleton.mixer.SetFloat("MusicVol", volume == 0f ? -80f : 20f * Mathf.Log10(volume));
  }

  public static void SetEffectVolume (float volume) {
    singleton.mixer.SetFloat("SFXVol", volume == 0f ? -80f : 20f * Mathf.Log10(volume));
  }

  public static void NewColorReached (bool finalStage) {
    SoundEffectManager.PlayNewColorSound();
    if (finalStage) {
      EnterBossMode();
      isPastSpecialBossAttackCheckpoint = true;
    }
    spawnManager.DifficultyUp();
  }

  static void EnterBossMode (bool startReadyToMove = false) {
    spawnManager.EnterBossMode(startReadyToMove);

    timeSpentInCircle += singleton.ringManager.timePerRing;
  }



  // New code for switching modes in game
  public static int currentModeIndex = 0;

  public void NextModeButtonPressed () {
    if (currentModeIndex == possibleGameModes.Length - 1) {
      return;
    }
    SoundEffectManager.PlayModeChangedSound();
    currentModeIndex++;
    gameMode = possibleGameModes[currentModeIndex];
    if (currentModeIndex == possibleGameModes.Length - 1) {
      nextButton.alpha = 0.2f;
    }
    previousButton.alpha = 1f;
    ModeChanged();
    ringManager.ModeChanged(false, gameMode, currentModeIndex);
  }

  public void PreviousModeButtonPressed () {
    if (currentModeIndex == 0) {
      return;
    }
    SoundEffectManager.PlayModeChangedSound();
    currentModeIndex--;
    gameMode = possibleGameModes[currentModeIndex];
    if (currentModeIndex == 0) {
      previousButton.alpha = 0.2f;
    }
    nextButton.alpha = 1f;
    ModeChanged();
    ringManager.ModeChanged(true, gameMode, currentModeIndex);
  }

  private void ModeChanged () {
    Menus.UpdateModeText();
    int colorIndex = PlayerPrefs.GetInt(GetBestColorPrefsString(gameMode), 0);
    ringManager.TransitionColor(colorIndex, IsInHardMode());
  }

  public static string FormatTime (int seconds) {
    return (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
  }

  public static void ResetForTutorial () {
    FadeOverlay.Fade(true, delegate(int _) {
      Vector3 playerPos = singleton.player.transform.position;
      playerPos.x = 0;
      playerPos.y = 0;
      singleton.player.transform.position = playerPos;
      PlayerEnteredCircle();
      isGamePlaying = true;
      TutorialManager.DidReset();
      FadeOverlay.Fade(false, null);
    });
  }

  public static void LeaveTutorialMode () {
    singleton.isInTutorialMode = false;
    spawnManager.Enable(true);
  }

  public void PlayCredits () {
    SoundEffectManager.PlayMenuIconPressedSound();
    MusicManager.PlayCreditsTrack();
    Menus.PlayCredits();
  }

  public void ResetHighscores () {
    SoundEffectManager.PlayMenuIconPressedSound();
    Popup.ShowPopup("Are you sure you want to reset all of your highscores?", "Reset", "Cancel", delegate(Popup.Result result) {
      if (result == Popup.Result.Ok) {
        // perform the reset
        for (int i = 0; i < possibleGameModes.Length; i++) {
          GameMode mode = possibleGameModes[i];
          PlayerPrefs.SetFloat(GetBestScorePrefsString(mode), 0);
          PlayerPrefs.SetInt(GetBestColorPrefsString(mode), 0);
        }
        Menus.UpdateModeText();
        singleton.ringManager.TransitionColor(0, IsInHardMode());
      }
    });
  }

  public static void StartMenuDidShow () {
  }
}
