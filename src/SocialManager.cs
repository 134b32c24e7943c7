/*
 * Keeps one persistent component that activates Google Play Games, signs the user in to the social
 * platform, and forwards scores, achievement progress and share requests to it. Sign-in state
 * lives in static fields shared by every method, so score and achievement reports are dropped
 * until ProcessSocialPlatformAuthentication has set the flag. The leaderboard and achievement
 * screens instead start sign-in on demand and open only if it succeeds. Reporting and the start-up
 * sign-in also depend on GameManager.isHighscorePlatformEnabled, while sharing goes through the
 * native sharing plugin and does not need sign-in.
 */
using UnityEngine;
using UnityEngine.Analytics;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using VoxelBusters.NativePlugins;

public class SocialManager : MonoBehaviour
{
	/// <summary>
	/// Public IDs for the ID arguments of ReportScore and ReportAchievementProgress; no method in
	/// this class reads them directly.
	/// </summary>
	public const string StandardlLeaderboardID = "YOUR_STANDARD_LEADERBOARD_ID";
	public const string StandardPluslLeaderboardID = "YOUR_STANDARD_PLUS_LEADERBOARD_ID";
	public const string VampirelLeaderboardID = "YOUR_VAMPIRE_LEADERBOARD_ID";
	public const string VampirelPlusLeaderboardID = "YOUR_VAMPIRE_PLUS_LEADERBOARD_ID";
	public const string BombLeaderboardID = "YOUR_BOMB_LEADERBOARD_ID";
	public const string BombPlusLeaderboardID = "YOUR_BOMB_PLUS_LEADERBOARD_ID";
	public const string StandardPurpleAchievementID = "YOUR_STANDARD_PURPLE_ACHIEVEMENT_ID";
	public const string StandardPinkAchievementID = "YOUR_STANDARD_PINK_ACHIEVEMENT_ID";
	public const string StandardRedAchievementID = "YOUR_STANDARD_RED_ACHIEVEMENT_ID";
	public const string StandardOrangeAchievementID = "YOUR_STANDARD_ORANGE_ACHIEVEMENT_ID";
	public const string StandardYellowAchievementID = "YOUR_STANDARD_YELLOW_ACHIEVEMENT_ID";
	public const string StandardGreenAchievementID = "YOUR_STANDARD_GREEN_ACHIEVEMENT_ID";
	public const string StandardLightBlueAchievementID = "YOUR_STANDARD_LIGHT_BLUE_ACHIEVEMENT_ID";
	public const string StandardBossAchievementID = "YOUR_STANDARD_BOSS_ACHIEVEMENT_ID";
	public const string StandardCompleteAchievementID = "YOUR_STANDARD_COMPLETE_ACHIEVEMENT_ID";
	public const string VampirePurpleAchievementID = "YOUR_VAMPIRE_PURPLE_ACHIEVEMENT_ID";
	public const string VampirePinkAchievementID = "YOUR_VAMPIRE_PINK_ACHIEVEMENT_ID";
	public const string VampireRedAchievementID = "YOUR_VAMPIRE_RED_ACHIEVEMENT_ID";
	public const string VampireOrangeAchievementID = "YOUR_VAMPIRE_ORANGE_ACHIEVEMENT_ID";
	public const string VampireYellowAchievementID = "YOUR_VAMPIRE_YELLOW_ACHIEVEMENT_ID";
	public const string VampireGreenAchievementID = "YOUR_VAMPIRE_GREEN_ACHIEVEMENT_ID";
	public const string VampireLightBlueAchievementID = "YOUR_VAMPIRE_LIGHT_BLUE_ACHIEVEMENT_ID";
	public const string VampireBossAchievementID = "YOUR_VAMPIRE_BOSS_ACHIEVEMENT_ID";
	public const string VampireCompleteAchievementID = "YOUR_VAMPIRE_COMPLETE_ACHIEVEMENT_ID";
	public const string BombPurpleAchievementID = "YOUR_BOMB_PURPLE_ACHIEVEMENT_ID";
	public const string BombPinkAchievementID = "YOUR_BOMB_PINK_ACHIEVEMENT_ID";
	public const string BombRedAchievementID = "YOUR_BOMB_RED_ACHIEVEMENT_ID";
	public const string BombOrangeAchievementID = "YOUR_BOMB_ORANGE_ACHIEVEMENT_ID";
	public const string BombYellowAchievementID = "YOUR_BOMB_YELLOW_ACHIEVEMENT_ID";
	public const string BombGreenAchievementID = "YOUR_BOMB_GREEN_ACHIEVEMENT_ID";
	public const string BombLightBlueAchievementID = "YOUR_BOMB_LIGHT_BLUE_ACHIEVEMENT_ID";
	public const string BombBossAchievementID = "YOUR_BOMB_BOSS_ACHIEVEMENT_ID";
	public const string BombCompleteAchievementID = "YOUR_BOMB_COMPLETE_ACHIEVEMENT_ID";
	public const string StandardPlusCompleteAchievementID = "YOUR_STANDARD_PLUS_COMPLETE_ACHIEVEMENT_ID";
	public const string VampirePlusCompleteAchievementID = "YOUR_VAMPIRE_PLUS_COMPLETE_ACHIEVEMENT_ID";
	public const string BombPlusCompleteAchievementID = "YOUR_BOMB_PLUS_COMPLETE_ACHIEVEMENT_ID";

	/// <summary>
	/// The first instance to run Awake; any later instance destroys its own GameObject.
	/// </summary>
	private static SocialManager singleton = null;

	/// <summary>
	/// Written only by ProcessSocialPlatformAuthentication, and read by the reporting and UI
	/// methods to decide whether to call the platform.
	/// </summary>
	public static bool	isSocialPlatformAuthenticated = false;

	/// <summary>
	/// ShareScore only ever reports Success.
	/// </summary>
	public enum Result
	{
		Success,
		Failed
	}

	/// <summary>
	/// Holds one pending callback, so a second AuthenticateSocialPlatform call before the first
	/// result arrives replaces it, and only the latest caller is notified.
	/// </summary>
	private static System.Action<bool> authenticateSocialPlatformCallback = null;

	void Awake ()
	{
		if (singleton == null) {
			singleton = this;
		} else {
			// Returning here stops the duplicate from activating the platform a second time.
			Destroy (this.gameObject);
			return;
		}

		DontDestroyOnLoad (this.gameObject);

		// Runs in Awake so the platform is active before Start calls
		// Social.localUser.Authenticate.
		GooglePlayGames.PlayGamesPlatform.Activate();
	}

	void Start()
	{
		if (GameManager.isHighscorePlatformEnabled) {
			SocialManager.AuthenticateSocialPlatform();
		}
	}

	/// <summary>
	/// Authenticates the user on the social platform.
	/// If they are already authenticated, nothing happens.
	/// </summary>
	public static void AuthenticateSocialPlatform(System.Action<bool> callback = null)
	{
		// Returns without invoking the callback, so a caller that passes one while already signed
		// in is never called back.
		if (isSocialPlatformAuthenticated) {
			return;
		}

		Debug.Log ("Authenticating social platform");

		authenticateSocialPlatformCallback = callback;

		Social.localUser.Authenticate (ProcessSocialPlatformAuthentication);
	}

	static void ProcessSocialPlatformAuthentication (bool success)
	{
		if (success) {
			Debug.Log ("Authenticated");
			isSocialPlatformAuthenticated = true;
		} else {
			Debug.Log ("Failed to authenticate");
			isSocialPlatformAuthenticated = false;
		}

		if (authenticateSocialPlatformCallback != null) {
			authenticateSocialPlatformCallback (isSocialPlatformAuthenticated);
		}

		// Cleared after use so the next authentication result cannot notify an earlier caller
		// again.
		authenticateSocialPlatformCallback = null;
	}

	public static void ReportScore(long score, string leaderboardID)
	{
		if (!GameManager.isHighscorePlatformEnabled) {
			return;
		}

		// Every reported score is scaled by 1000, and the log shows the scaled value; for example,
		// 42 is sent as 42000.
		score *= 1000;

		// When not signed in, the score is dropped rather than queued.
		if (isSocialPlatformAuthenticated) {
			Debug.Log ("Reporting score " + score + " on leaderboard " + leaderboardID);

			Social.ReportScore (score, leaderboardID, (bool success) => {
				Debug.Log(success ? "Reported score successfully" : "Failed to report score");
			});
		}
	}

	public static void ReportAchievementProgress(float progress, string achievementID)
	{
		if (!GameManager.isHighscorePlatformEnabled) {
			return;
		}

		if (isSocialPlatformAuthenticated) {
			Debug.Log ("Reporting progress " + progress + " on achievement " + achievementID);

			// Progress is passed through unchanged to GKAchievementReporter rather than to
			// Social.ReportProgress.
			UnityEngine.SocialPlatforms.GKAchievementReporter.ReportAchievement(achievementID, progress, true);
		}  
	}

	/// <summary>
	/// Shows the leaderboard UI.
	/// </summary>
	public static void ShowLeaderboardUI()
	{
		if (isSocialPlatformAuthenticated) {
			Social.ShowLeaderboardUI ();
		} else {
			// If sign-in fails, nothing is shown and no error reaches the caller.
			SocialManager.AuthenticateSocialPlatform(authenticated => {
				if (authenticated) {
					Social.ShowLeaderboardUI ();
				}
			});
		}
	}

	public static void ShowAchievementsUI()
	{
		if (isSocialPlatformAuthenticated) {
			Social.ShowAchievementsUI ();
		} else {
			// Same on-demand sign-in as ShowLeaderboardUI; the achievements view opens only on
			// success.
			SocialManager.AuthenticateSocialPlatform(authenticated => {
				if (authenticated) {
					Social.ShowAchievementsUI ();
				}
			});
		}
	}

	public static void ShareScore(string score, Texture2D image, System.Action<Result> callback = null)
	{
		Debug.Log ("Share Score");

		ShareSheet shareSheet = new ShareSheet ();
		// The score arrives already formatted as a string and is inserted into the text as given.
		shareSheet.Text = "I just reached " + score + " in #ILoveMyCircle! Think you can beat me?";
		shareSheet.URL = "http://game.example";
		shareSheet.AttachImage(image);
		// Anchors the share popover at the last touch point before the view is shown.
		NPBinding.UI.SetPopoverPointAtLastTouchPosition();
		NPBinding.Sharing.ShowView (shareSheet, (eShareResult _result) => {
			Debug.Log ("result: " + _result);
			if (callback != null) {
				// Success is sent whatever eShareResult value comes back.
				callback (Result.Success);
			}
			// Nulls the captured callback so that if the plugin calls this handler again, the
			// caller is not notified twice.
			callback = null;
		});
	}
}
