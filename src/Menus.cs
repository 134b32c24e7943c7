/*
 * Drives the game's menu screens. Awake stores this instance in a static reference, and the static
 * methods UpdateModeText, ConfigureOptionsMenu, PlayCredits and SetScreenshotImage reach the
 * inspector-wired widgets through it, so they need Awake to have run first. UI callbacks write the
 * player's choices into GameManager's static fields and into PlayerPrefs, including control type,
 * sensitivity and the highscore-platform switch. The volume sliders also keep their last values in
 * statics so the options menu can restore them. Credits start from an Animator trigger: three taps
 * fast-forward time and mark them canceled, and CreditsFinished restores normal time and, after a
 * cancel, the music.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class Menus : MonoBehaviour {

	public static Menus singleton;

	public Text adMenuPositiveText;
	
	public GameObject mainMenuTopScorePanelObject;
	public Text mainMenuTopScoreColorText;
	public Text mainMenuTopScoreText;
	public Text mainMenuModeText;

	public Toggle tapControlToggle;
	public Toggle swipeControlToggle;
	public Toggle velocityControlToggle;
	public Toggle reverseControlToggle;

	public RawImage screenshotImage;

	public GameObject achievementsButtonPanel;
	
	public Slider movementSensitivitySlider;
	public Text movementSensitivityText;

	public Text unlockText;
	public GameObject playIcon;
	public GameObject lockIcon;

	private Animator animator;

	public InputField feedbackInput;
	public InputField emailInput;

	public Slider musicSlider;
	public Slider effectSlider;
	/// <summary>
	/// Static, so the last chosen volumes outlive this component; they start at 1, so the options
	/// menu shows full volume until a slider is moved.
	/// </summary>
	private static float musicVolume = 1;
	private static float sfxVolume = 1;

	/// <summary>
	/// Holds 0, 1 or 2, set by whichever of the three Start toggles was last switched on.
	/// </summary>
	public int start = 0;

	[HideInInspector]
	public bool creditsArePlaying = false;

	private bool creditsAreCanceled;
	private int creditsTapCount;
	public Button creditBackgroundButton;

	public GameObject heartImage;

	public GameObject googlePlayOptionsButton;
	public GameObject doneOptionsButton;
	public Text googlePlayOptionsButtonText;
	

	// Static Methods

	public static void SetScreenshotImage(Texture2D texture) {
		singleton.screenshotImage.texture = texture;
	}

	void Awake() {
		singleton = this;
		animator = GetComponent<Animator>();
	}

	void Start () {
		// The heart image stays visible only on the first menu after launch; StartMenuShowComplete
		// also hides it once the start menu has finished showing.
		if (!GameManager.didJustLaunch) {
			heartImage.SetActive(false);
		}

		// Only a menu whose top-score widgets are wired refreshes the mode text; UpdateModeText
		// reads them through the static reference that Awake has just set.
		if (mainMenuTopScoreColorText != null) {
			UpdateModeText();
		}

		googlePlayOptionsButton.SetActive(true);
		doneOptionsButton.SetActive(false);

		UpdateGooglePlayButtonText();
	}

	public static void UpdateModeText() {
		singleton.mainMenuModeText.text = GameManager.GetModeName(GameManager.gameMode);

		// A locked mode shows its unlock hint instead of a description, hides the best-score panel
		// and swaps the play icon for the lock icon.
		if (!GameManager.IsModeUnlocked(GameManager.gameMode)) {
			singleton.unlockText.text = GameManager.GetModeUnlockText(GameManager.gameMode);
			singleton.mainMenuTopScorePanelObject.SetActive(false);
			singleton.playIcon.SetActive(false);
			singleton.lockIcon.SetActive(true);
		} else {
			singleton.unlockText.text = GameManager.GetModeDescription(GameManager.gameMode);
			singleton.playIcon.SetActive(true);
			singleton.lockIcon.SetActive(false);

			// Best colour and best time are stored per mode under keys GameManager builds, and
			// both default to 0 when missing.
			int bestColorIndex = PlayerPrefs.GetInt(GameManager.GetBestColorPrefsString(GameManager.gameMode), 0);
			float bestTime = PlayerPrefs.GetFloat(GameManager.GetBestScorePrefsString(GameManager.gameMode), 0f);

			// A best time of 0 means no recorded run, so the panel stays hidden; otherwise the
			// time is floored before formatting, so 83.7 is shown as 83.
			if (bestTime > 0) {
				singleton.mainMenuTopScoreColorText.text = GameManager.singleton.ringManager.ColorNameForIndex(bestColorIndex);
				singleton.mainMenuTopScoreText.text = GameManager.FormatTime(Mathf.FloorToInt(bestTime));
				singleton.mainMenuTopScoreColorText.color = GameManager.singleton.ringManager.TextColorForIndex(bestColorIndex);
				singleton.mainMenuTopScoreText.color = GameManager.singleton.ringManager.TextColorForIndex(bestColorIndex);

				singleton.mainMenuTopScorePanelObject.SetActive(true);
			} else {
				singleton.mainMenuTopScorePanelObject.SetActive(false);
			}
		}
	}

	// Feedback Menu

	public void RemoveAdsButtonPressed() {

	}

	public void SendFeedbackButtonPressed() {
		SoundEffectManager.PlayMenuIconPressedSound();

		// Popup.ShowPopup does nothing while another popup is open, so in that case neither this
		// warning nor the result message appears.
		if (feedbackInput.text.Length == 0) {
			Popup.ShowPopup("You haven't entered any feedback!", "Ok");
		} else {
			// An empty email is sent as "Unknown"; when the result popup is dismissed, the
			// feedback menu closes whether sending succeeded or failed.
			WebServer.SendFeedback(feedbackInput.text, emailInput.text.Length > 0 ? emailInput.text : "Unknown", delegate(WebServer.Result result) {
				Popup.ShowPopup(
					result == WebServer.Result.Ok ? "Your feedback has been sent.\nMany thanks!" : "There was an error sending your feedback. Sorry about this. Please try again later.",
					"Ok",
					null,
					delegate(Popup.Result result2) {
						GameManager.singleton.DismissFeedbackMenu();
				}
				);
			});
		}
	}

	public void DismissFeedbackButtonPressed() {
		SoundEffectManager.PlayMenuIconPressedSound();
		GameManager.singleton.DismissFeedbackMenu();
	}

	// Option Menu
	public void MusicSliderChanged(float value) {
		musicVolume = value;
		GameManager.SetMusicVolume(value);
	}

	public void SoundEffectSliderChanged(float value) {
		sfxVolume = value;
		GameManager.SetEffectVolume(value);
	}

	public static void ConfigureOptionsMenu() {
		// Assigning Slider.value raises the slider's onValueChanged event, so any change handler
		// wired to these sliders runs again with the same value.
		singleton.musicSlider.value = musicVolume;
		singleton.effectSlider.value = sfxVolume;
		singleton.movementSensitivitySlider.value = GameManager.controlSensitivity;
		// Sensitivity is shown with two decimals, for example 1.5 becomes "Movement Sensitivity
		// (1.50)".
		singleton.movementSensitivityText.text = "Movement Sensitivity (" + GameManager.controlSensitivity.ToString("F2") + ")";
	}

	public void ShareScoreButtonPressed() {
		SoundEffectManager.PlayMenuIconPressedSound();
		SocialManager.ShareScore(GameManager.CurrentScoreColorName() + " (" + GameManager.FormatTime(GameManager.CurrentScore()) + ")", ScreenshotManager.screenshotTexture, null);
	}

	// Events

	public void TapControlMethodValueChanged(bool on) {
		// Each control handler acts only when its toggle turns on, so the off event from the
		// previously selected toggle changes nothing; the choice is saved under "Control Type".
		if (on) {
			GameManager.controlType = GameManager.ControlType.Tap;
			PlayerPrefs.SetString("Control Type", "tap");
		}
	}

	public void SwipeControlMethodValueChanged(bool on) {
		if (on) {
			GameManager.controlType = GameManager.ControlType.VelocityAndSwipe;
			PlayerPrefs.SetString("Control Type", "swipe");
		}
	}

	public void VelocityControlMethodValueChanged(bool on) {
		if (on) {
			GameManager.controlType = GameManager.ControlType.Velocity;
			PlayerPrefs.SetString("Control Type", "velocity");
		}
	}

	public void ReverseControlMethodValueChanged(bool on) {
		if (on) {
			// The reverse toggle selects ScreenVelocityAndSwipe and saves it as "screen".
			GameManager.controlType = GameManager.ControlType.ScreenVelocityAndSwipe;
			PlayerPrefs.SetString("Control Type", "screen");
		}
	}

	public void Track1ValueChanged(bool on) {
		if (on) {
			// MusicManager.SetTrack returns early when the index is already current, so selecting
			// the same track does not restart it.
			MusicManager.SetTrack(1);
		}
	}

	public void Track2ValueChanged(bool on) {
		if (on) {
			MusicManager.SetTrack(2);
		}
	}

	public void Start1ValueChanged(bool on) {
		if (on) {
			start = 0;
		}
	}

	public void Start2ValueChanged(bool on) {
		if (on) {
			start = 1;
		}
	}

	public void Start3ValueChanged(bool on) {
		if (on) {
			start = 2;
		}
	}

	public void HighscoreButtonPressed() {
		SoundEffectManager.PlayMenuIconPressedSound();
		SocialManager.ShowLeaderboardUI();
	}

	public void AchievementsButtonPressed() {
		SoundEffectManager.PlayMenuIconPressedSound();
		SocialManager.ShowAchievementsUI();
	}

	public void SensitivitySliderChanged(float value) {
		GameManager.controlSensitivity = value;
		// The new value is saved under "sensitivity" at once and the label is rebuilt with the
		// same two-decimal format used by ConfigureOptionsMenu.
		PlayerPrefs.SetFloat("sensitivity", GameManager.controlSensitivity);
		movementSensitivityText.text = "Movement Sensitivity (" + GameManager.controlSensitivity.ToString("F2") + ")";
	}

	public void ModeNormalValueChanged(bool on) {
		if (on) {
			GameManager.playgroundDebugMode = false;
		}
	}

	public void ModePlaygroundValueChanged(bool on) {
		if (on) {
			GameManager.playgroundDebugMode = true;
		}
	}

	// Credits

	public static void PlayCredits() {
		// Tap count and cancel flag are reset at every start, so taps from an earlier run do not
		// count toward skipping.
		singleton.creditsTapCount = 0;
		singleton.creditsArePlaying = true;
		singleton.creditsAreCanceled = false;
		singleton.animator.SetTrigger("PlayCredits");
	}

	public void CreditsFinished() {
		creditsArePlaying = false;
		// Resets the 15x time scale that CancelCredits sets; after a cancel, the credits track is
		// stopped and the current music track is restarted.
		Time.timeScale = 1;

		if (creditsAreCanceled) {
			MusicManager.CancelCreditsTrack();
		}
	}

	public void CreditsButtonDown() {
		creditsTapCount++;
		SoundEffectManager.PlaySkipCreditsSound();
		// Equality rather than >= means only the third tap cancels; later taps play the skip sound
		// but do not cancel again.
		if (creditsTapCount == 3) {
			CancelCredits();
		}
	}

	public void CancelCredits() {
		creditsAreCanceled = true;
		// A time scale of 15 runs the credits animation out quickly instead of stopping it, so
		// CreditsFinished still takes its usual path.
		Time.timeScale = 15;
	}

	public void CreditsButtonUp() {
	}

	public void StartMenuShowComplete() {
		heartImage.SetActive(false);
		GameManager.StartMenuDidShow();
	}

	public void TitleMenuShowComplete() {
		GameManager.TitleDidShow();
	}

	public void DisableGooglePlayButtonPressed() {
		GameManager.isHighscorePlatformEnabled = !GameManager.isHighscorePlatformEnabled;

		// The switch is persisted as the strings "true" or "false", and the button label is
		// refreshed to offer the opposite action.
		PlayerPrefs.SetString("HighscoreEnabled", GameManager.isHighscorePlatformEnabled ? "true" : "false");

		UpdateGooglePlayButtonText();

		// Sign-in is attempted only when the platform is being turned on; turning it off makes no
		// sign-out call here.
		if (GameManager.isHighscorePlatformEnabled) {
			SocialManager.AuthenticateSocialPlatform(null);
		}
	}

	void UpdateGooglePlayButtonText() {
		googlePlayOptionsButtonText.text = GameManager.isHighscorePlatformEnabled ? "Disable Google Play Games" : "Enable Google Play Games";
	}

	

	
}
