/*
 * Checks game rules from GameManager, RingManager, SocialManager and Popup against a loaded rule
 * scene. These cover colour naming, which game-over colours unlock which modes, how unlocks are
 * saved and announced, that a locked mode won't start, how scores reach the social platform, and
 * how a popup handles calls while it is open. The engine-collection tests share static game state
 * and PlayerPrefs, so each test reloads the scene and resets the unlock keys it relies on.
 * GameOverAt sets the game fields by hand so that GameOver can be called without playing a game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Mode = GameManager.GameMode;

/// <summary>
/// FormatTime is a plain static call that needs no scene, so this class stays outside the engine
/// collection.
/// </summary>
public class FormatTimeTests {
	[Fact]
	public void FormatTimeIsTwoDigitMinutesAndSeconds() {
		Assert.Equal("00:00", GameManager.FormatTime(0));
		Assert.Equal("00:09", GameManager.FormatTime(9));
		Assert.Equal("00:59", GameManager.FormatTime(59));
		Assert.Equal("01:00", GameManager.FormatTime(60));
		Assert.Equal("10:05", GameManager.FormatTime(605));
		Assert.Equal("99:59", GameManager.FormatTime(5999));
		// Minutes are not capped at two digits: 6000 s is 100 minutes, so that field widens to
		// three digits.
		Assert.Equal("100:00", GameManager.FormatTime(6000));
	}
}

/// <summary>
/// xUnit runs the tests of one collection one at a time. These tests share GameManager statics and
/// PlayerPrefs.
/// </summary>
[Collection("engine")]
public class GameRuleTests {
	static readonly Mode[] allModes = (Mode[])Enum.GetValues(typeof(Mode));

	/// <summary>
	/// Writes 0 to every mode's unlock key, Normal included. The unlock test still expects Normal
	/// to count as unlocked afterwards.
	/// </summary>
	static void LockAll() {
		foreach (Mode mode in allModes) {
			PlayerPrefs.SetInt(GameManager.GetModeUnlockPrefsString(mode), 0);
		}
	}

	// Ends a game in the given mode at the given (unwrapped) colour, with no time so no high score.
	static string GameOverAt(Mode mode, int colorIndex) {
		GameManager gm = GameManager.singleton;
		GameManager.gameMode = mode;
		GameManager.isGamePlaying = true;
		GameManager.timeSpentInCircle = 0;
		gm.ringManager.absoluteColorIndex = colorIndex;
		// Both are cleared so the return value reflects only this GameOver. A description or bool
		// left from an earlier call would otherwise read as a fresh announcement.
		gm.gameOverMenu.scoreDescriptionText.text = "";
		gm.menuAnimator.SetBool("Highscore", false);
		GameManager.GameOver();
		// The description counts only when the Highscore bool was raised. Otherwise "" stands for
		// no announcement.
		return gm.menuAnimator.GetBool("Highscore") ? gm.gameOverMenu.scoreDescriptionText.text : "";
	}

	[Fact]
	public void RingColourNamesGainAPlusPerLoopAndTheLastUsesTheFinalTextColour() {
		RuleScene.Load();
		RingManager rings = GameManager.singleton.ringManager;
		// Ten colours make one loop: index i names colour i % 10 with i / 10 plus signs. So 23 is
		// colour 3 with two plus signs (Red++), and 31 is colour 1 with three (Purple+++).
		Assert.Equal(10, rings.colors.Length);
		Assert.Equal("Grey", rings.ColorNameForIndex(0));
		// The unlock texts name colour 3 Red and 5 Yellow.
		Assert.Equal("Red", rings.ColorNameForIndex(3));
		Assert.Equal("Yellow", rings.ColorNameForIndex(5));
		Assert.Equal("White", rings.ColorNameForIndex(9));
		Assert.Equal("Grey+", rings.ColorNameForIndex(10));
		Assert.Equal("White+", rings.ColorNameForIndex(19));
		Assert.Equal("Red++", rings.ColorNameForIndex(23));
		Assert.Equal("Purple+++", rings.ColorNameForIndex(31));

		// The two colours must differ; otherwise the loop below could not tell the last colour's
		// text colour from its bold colour.
		Assert.NotEqual(rings.boldColors[9], rings.finalTextColor);
		for (int i = 0; i < 30; i++) {
			// Indices 9, 19 and 29, the last colour of each loop, take finalTextColor for text.
			// ColorForIndex never makes that exception.
			Color expected = i % 10 == 9 ? rings.finalTextColor : rings.boldColors[i % 10];
			Assert.Equal(expected, rings.TextColorForIndex(i));
			Assert.Equal(rings.boldColors[i % 10], rings.ColorForIndex(i));
		}
	}

	[Fact]
	public void GameOverUnlocksModesByModeAndColour() {
		RuleScene.Load();
		// Each row gives the mode played, the colour reached and the modes expected open besides
		// Normal. Red (3) opens Vampire and Yellow (5) opens Bomb from any mode. Colour 9 opens
		// the hard form of the mode played, for example Stream gives HardStream, and a hard mode
		// opens nothing new. Colour 14 shows that colours past the first loop still count.
		var rows = new (Mode mode, int color, Mode[] unlocked)[] {
			(Mode.Normal, 2, new Mode[0]),
			(Mode.Normal, 3, new[] { Mode.Vampire }),
			(Mode.Normal, 5, new[] { Mode.Vampire, Mode.Bomb }),
			(Mode.Normal, 9, new[] { Mode.Vampire, Mode.Bomb, Mode.Hard }),
			(Mode.Normal, 14, new[] { Mode.Vampire, Mode.Bomb, Mode.Hard }),
			(Mode.Vampire, 8, new[] { Mode.Vampire, Mode.Bomb }),
			(Mode.Vampire, 9, new[] { Mode.Vampire, Mode.Bomb, Mode.HardVampire }),
			(Mode.Bomb, 4, new[] { Mode.Vampire }),
			(Mode.Bomb, 9, new[] { Mode.Vampire, Mode.Bomb, Mode.HardBomb }),
			(Mode.Stream, 9, new[] { Mode.Vampire, Mode.Bomb, Mode.HardStream }),
			(Mode.Hard, 9, new[] { Mode.Vampire, Mode.Bomb }),
			(Mode.HardVampire, 9, new[] { Mode.Vampire, Mode.Bomb }),
			(Mode.HardBomb, 9, new[] { Mode.Vampire, Mode.Bomb }),
		};
		foreach (var row in rows) {
			// Locked again before each row, so any unlock seen comes from this row's game over
			// alone.
			LockAll();
			string description = GameOverAt(row.mode, row.color);
			string at = row.mode + " at colour " + row.color + ": ";
			foreach (Mode mode in allModes) {
				bool expected = mode == Mode.Normal || row.unlocked.Contains(mode);
				Assert.True(expected == GameManager.IsModeUnlocked(mode), at + mode + (expected ? " should" : " should not") + " be unlocked");
			}
			// Every row starts fully locked, so any unlock is new and must be announced.
			Assert.Equal(row.unlocked.Length > 0 ? "New Mode Unlocked!" : "", description);
		}
	}

	[Fact]
	public void UnlocksAreSavedAnnouncedOnceAndNeverInPlayground() {
		RuleScene.Load();
		LockAll();
		// Vampire is already open and saved, so colour 5 adds only Bomb, and that still counts as
		// new.
		PlayerPrefs.SetInt(GameManager.GetModeUnlockPrefsString(Mode.Vampire), 1);
		PlayerPrefs.Save();
		Assert.Contains("Exp Unlock\ti\t0", RuleScene.PrefsFile);
		Assert.Equal("New Mode Unlocked!", GameOverAt(Mode.Normal, 5));
		// No Save is called after the game over, yet the Exp Unlock line of the file now reads 1,
		// so GameOver saves the unlock itself.
		Assert.Contains("Exp Unlock\ti\t1", RuleScene.PrefsFile);

		// Both modes this colour unlocks are already open: no new-mode announcement.
		Assert.Equal("", GameOverAt(Mode.Normal, 5));

		LockAll();
		// A playground game must unlock nothing, even at colour 9. The finally clears the static
		// flag so an exception can't leave it set for the tests that follow.
		GameManager.playgroundDebugMode = true;
		try {
			GameOverAt(Mode.Normal, 9);
		} finally {
			GameManager.playgroundDebugMode = false;
		}
		Assert.All(allModes.Where(m => m != Mode.Normal), m => Assert.False(GameManager.IsModeUnlocked(m), m + " unlocked in playground"));
		Assert.True(GameManager.IsModeUnlocked(Mode.Normal));
	}

	[Fact]
	public void LockedModeDoesNotStart() {
		RuleScene.Load();
		LockAll();
		GameManager.hasPlayedTutorial = true;
		GameManager.gameMode = Mode.Bomb;
		// Cleared so the denied sound found below can only come from this StartGame.
		EngineHost.Sounds.Clear();
		GameManager.StartGame();
		Assert.False(GameManager.isGamePlaying);
		Assert.Contains("menuDeniedSound", EngineHost.Sounds);
	}

	[Fact]
	public void ReportScoreScalesByAThousandAndDropsWhenDisabledOrSignedOut() {
		RuleScene.Load();
		SocialManager.AuthenticateSocialPlatform();
		// Authentication must succeed first; otherwise every report below would be dropped for the
		// same reason and the cases could not be told apart.
		Assert.True(SocialManager.isSocialPlatformAuthenticated);
		string output = RuleScene.Capture(() => {
			GameManager.isHighscorePlatformEnabled = true;
			// Scores go out multiplied by a thousand, so 42 is reported as 42000.
			SocialManager.ReportScore(42, "RULE_BOARD_A");
			try {
				// With the high-score platform disabled, both the score and the achievement
				// progress are dropped. The finally turns the platform back on even if a call
				// throws.
				GameManager.isHighscorePlatformEnabled = false;
				SocialManager.ReportScore(7, "RULE_BOARD_B");
				SocialManager.ReportAchievementProgress(100f, "RULE_ACHIEVEMENT_B");
			} finally {
				GameManager.isHighscorePlatformEnabled = true;
			}
			// Being signed out also drops the score.
			SocialManager.isSocialPlatformAuthenticated = false;
			try {
				SocialManager.ReportScore(9, "RULE_BOARD_C");
			} finally {
				SocialManager.isSocialPlatformAuthenticated = true;
			}
			// Dropped, not queued: the platform keeps only the first score.
			Social.ShowLeaderboardUI();
			Social.ShowAchievementsUI();
		});
		// The first line is the report itself. The bracketed pair comes from the leaderboard UI
		// listing what the platform holds.
		Assert.Contains("Play Games: score 42000 on RULE_BOARD_A", output);
		Assert.Contains("[RULE_BOARD_A, 42000]", output);
		Assert.DoesNotContain("RULE_BOARD_B", output);
		Assert.DoesNotContain("RULE_ACHIEVEMENT_B", output);
		Assert.DoesNotContain("RULE_BOARD_C", output);
	}

	[Fact]
	public void PopupDropsASecondCallWhileOpenAndKeepsOneOpenedFromACallback() {
		RuleScene.Load();
		Popup popup = Popup.singleton;
		List<string> calls = new List<string>();
		Popup.ShowPopup("First?", "Reset", "Cancel", r => calls.Add("first " + r));
		// Ignored because a popup is already showing, so the texts checked below are still those
		// of the first popup.
		Popup.ShowPopup("Second?", "Ok", null, r => calls.Add("second " + r));
		Assert.Equal("First?", popup.messageText.text);
		Assert.Equal("Reset", popup.okButtonText.text);
		Assert.True(popup.cancelButton.gameObject.activeSelf);

		// Cancel closes the popup and hands its result to the first callback only.
		popup.CancelPressed();
		Assert.Equal(new[] { "first Cancel" }, calls);
		Assert.False(Popup.isShowing);

		// Closed, a new popup shows; no cancel text hides that button. The dropped one never comes back.
		Popup.ShowPopup("Third?", "Ok", null, r => calls.Add("third " + r));
		Assert.Equal("Third?", popup.messageText.text);
		Assert.False(popup.cancelButton.gameObject.activeSelf);
		popup.OkPressed();
		// The second press finds no popup open and must not call the third callback again.
		popup.OkPressed();
		Assert.Equal(new[] { "first Cancel", "third Ok" }, calls);

		// A popup opened from either button's callback keeps its own callback.
		Popup.ShowPopup("Fourth?", "Ok", "Cancel", r => Popup.ShowPopup("Fifth?", "Ok", "Cancel", r2 => calls.Add("fifth " + r2)));
		popup.OkPressed();
		popup.CancelPressed();
		Popup.ShowPopup("Sixth?", "Ok", "Cancel", r => Popup.ShowPopup("Seventh?", "Ok", null, r2 => calls.Add("seventh " + r2)));
		popup.CancelPressed();
		popup.OkPressed();
		Assert.Equal(new[] { "first Cancel", "third Ok", "fifth Cancel", "seventh Ok" }, calls);
	}
}
