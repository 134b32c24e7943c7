/*
 * Runs the separate Player program through PlayerRun once per test, with a typed command script
 * and a saved prefs text, then checks what it printed. Screens cuts the output into the blocks
 * printed by each "screen" command, and Count reads a number such as the obstacle count from one
 * block. Assertions look for texts, animator flags, sounds, music positions and platform lines,
 * either in those blocks or in the whole output. Most scripts begin with Launch to get past the
 * intro and pass TutorialSeen or ModesUnlocked so the run starts from a known saved state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

// One test a job of shared/jobs.md, each driving the Player with the job's typed commands.
public class JobTests {
	/// <summary>
	/// Turns on playground mode before starting. The tests below show that this mode never starts
	/// spawning by itself and saves no best time.
	/// </summary>
	const string Playground = "click Menus.ModePlaygroundValueChanged true; click GameManager.StartTheGame; wait 1; ";
	// Five swipes take the dot out of the circle; eight take it clear of the quads coming at the centre, and a
	// second round ends the game when a quad pushed the dot back in.
	static readonly string LeaveCircle = Swipes(8, "100 640 700 640") + "wait 1.5; " + Swipes(8, "100 640 700 640");

	/// <summary>
	/// Repeats one drag command count times, each followed by the separator that PlayerRun turns
	/// into a newline.
	/// </summary>
	static string Swipes(int count, string path) {
		return string.Concat(Enumerable.Repeat("drag " + path + " 0.3; ", count));
	}

	static string[] Screens(string output) {
		// Text before the first marker is dropped. Each block is cut at its "== end ==", so a
		// block without one makes Substring throw.
		return output.Split("== screen ==").Skip(1).Select(s => s.Substring(0, s.IndexOf("== end =="))).ToArray();
	}

	static int Count(string screen, string what) {
		// Reads the number after "what ". With no match the group is empty and int.Parse throws,
		// which fails the test.
		return int.Parse(Regex.Match(screen, what + " (\\d+)").Groups[1].Value);
	}

	[Fact]
	public void Launch() {
		// The two waits add up to twelve seconds, like Launch. At 3 s only the intro credits show;
		// by 12 s the title, the start menu and the menu music are up.
		string[] s = Screens(PlayerRun.Run("wait 3; screen; wait 9; screen"));
		Assert.Contains("text Intro Credits Text", s[0]);
		Assert.DoesNotContain("Mode Text", s[0]);
		Assert.Contains("text Mode Text: Standard", s[1]);
		Assert.Contains("isTitleShowing, isStartMenuShowing | trigger IntroTitle", s[1]);
		Assert.Contains("menu intro", s[1]);
		Assert.Contains("introVoiceSound", s[1]);
		Assert.DoesNotContain("Top Score", s[1]);

		// A saved best of 75.9 s shows as 01:15 with the fraction dropped, and saved colour 3
		// shows as Red.
		s = Screens(PlayerRun.Run(PlayerRun.Launch + "screen", PlayerRun.TutorialSeen + "Sta Time\tf\t75.9\nSta Col\ti\t3\n"));
		Assert.Contains("text Top Score Time: 01:15", s[0]);
		Assert.Contains("text Top Score Colour: Red", s[0]);
	}

	[Fact]
	public void ChangeMode() {
		string saved = PlayerRun.TutorialSeen + "Vam Unlock\ti\t1\nVam Time\tf\t42.5\nVam Col\ti\t12\n";
		// Two Next presses go from Standard to Vampire to Bomb. Three Previous presses with no
		// wait between them end on Standard, with two mode-change sounds in that last screen.
		string[] s = Screens(PlayerRun.Run(PlayerRun.Launch + "click GameManager.NextModeButtonPressed; wait 0.5; screen; " +
			"click GameManager.NextModeButtonPressed; wait 0.5; screen; click GameManager.PreviousModeButtonPressed; " +
			"click GameManager.PreviousModeButtonPressed; click GameManager.PreviousModeButtonPressed; wait 0.5; screen", saved));
		Assert.Contains("text Mode Text: Vampire", s[0]);
		Assert.Contains("text Unlock Text: Darkness lingers", s[0]);
		Assert.Contains("text Top Score Time: 00:42", s[0]);
		// Saved colour 12 is colour 2 of the second loop, so it gets one plus sign: Pink+.
		Assert.Contains("text Top Score Colour: Pink+", s[0]);
		Assert.Contains("animator Rings: Teeth", s[0]);
		Assert.Contains("modeChangedSound", s[0]);
		Assert.Contains("text Mode Text: Bomb", s[1]);
		// Bomb is locked in this save, so the screen shows how to unlock it and no best score.
		Assert.Contains("text Unlock Text: Reach 'Yellow' in any other mode to unlock", s[1]);
		Assert.DoesNotContain("Top Score", s[1]);
		Assert.Contains("animator Rings: Spikes", s[1]);
		Assert.Contains("text Mode Text: Standard", s[2]);
		Assert.Equal(2, Regex.Matches(s[2], "modeChangedSound").Count);
	}

	[Fact]
	public void StartAGame() {
		// Nothing is saved, so Vampire is locked and the tutorial is unseen. Starting after Next
		// is denied. After going back to Standard, Start opens the tutorial, three Next presses
		// reach its fourth page and a fourth press finishes it.
		string output = PlayerRun.Run(PlayerRun.Launch + "click GameManager.NextModeButtonPressed; click GameManager.StartTheGame; wait 0.5; screen; " +
			"click GameManager.PreviousModeButtonPressed; click GameManager.StartTheGame; wait 1; screen; " +
			"click TutorialAnimationManager.NextScreen; wait 0.5; click TutorialAnimationManager.NextScreen; wait 0.5; click TutorialAnimationManager.NextScreen; wait 0.5; screen; " +
			"click TutorialAnimationManager.NextScreen; wait 3; screen");
		string[] s = Screens(output);
		Assert.Contains("menuDeniedSound", s[0]);
		Assert.DoesNotContain("gameStartSound", s[0]);
		Assert.Contains("text Tutorial Text 1", s[1]);
		Assert.Contains("text Previous Button Text: Skip", s[1]);
		Assert.Contains("text Next Button Text: Next", s[1]);
		// Searches only the output before the screen that follows the first tutorial text, so
		// spawning must not begin while the tutorial shows.
		Assert.DoesNotContain("StartSpawning", output.Substring(0, output.IndexOf("== screen ==", output.IndexOf("Tutorial Text 1"))));
		Assert.Contains("text Tutorial Text 4", s[2]);
		Assert.Contains("text Previous Button Text: Back", s[2]);
		Assert.Contains("text Next Button Text: Done", s[2]);
		Assert.DoesNotContain("Tutorial Text", s[3]);
		Assert.Contains("StartSpawning", output);
		Assert.Contains("standard intro", s[1]);
		Assert.True(Count(s[3], "obstacles") > 0);

		// With the tutorial marked seen, the same Start goes straight to play.
		s = Screens(PlayerRun.Run(PlayerRun.Launch + "click GameManager.StartTheGame; wait 3; screen", PlayerRun.TutorialSeen));
		Assert.DoesNotContain("Tutorial Text", s[0]);
		Assert.True(Count(s[0], "obstacles") > 0);
	}

	[Fact]
	public void TutorialFromTheMenu() {
		// From page 2, Back returns to page 1, where the same button reads Skip and closes the
		// tutorial. Opening it again starts at page 1.
		string output = PlayerRun.Run(PlayerRun.Launch + "click GameManager.PlayTutorialButtonPressed; wait 0.5; screen; " +
			"click TutorialAnimationManager.NextScreen; wait 0.5; screen; click TutorialAnimationManager.PreviousScreen; wait 0.5; " +
			"click TutorialAnimationManager.PreviousScreen; wait 0.5; screen; click GameManager.PlayTutorialButtonPressed; wait 0.5; screen", PlayerRun.TutorialSeen);
		string[] s = Screens(output);
		Assert.Contains("text Tutorial Text 1", s[0]);
		Assert.Contains("text Tutorial Text 2", s[1]);
		Assert.Contains("text Previous Button Text: Back", s[1]);
		Assert.DoesNotContain("Tutorial Text", s[2]);
		Assert.Contains("text Tutorial Text 1", s[3]);
		Assert.Contains("text Previous Button Text: Skip", s[3]);
		// A tutorial opened from the menu never starts a game.
		Assert.DoesNotContain("StartGame", output);
	}

	[Fact]
	public void Play() {
		// The saved best of 3 s is passed during the 11 s of play, which gives the mid-game
		// high-score sound. The drag sets off a boost.
		string output = PlayerRun.Run(PlayerRun.Launch + Playground + "drag 360 640 420 700 0.1; wait 11; screen", PlayerRun.TutorialSeen + "Sta Time\tf\t3\n");
		string s = Screens(output)[0];
		Assert.Contains("playerBoostSound", s);
		Assert.Contains("highScoreMidGameSound", s);
		Assert.Contains("newColorSound", s);
		Assert.Contains("animator Rings:  | trigger ColorChanged", s);
		Assert.Contains("Difficulty up: 1, 1", output);
	}

	[Fact]
	public void LeaveTheCircle() {
		// Five swipes out raise the alert without ending the game. Game over follows within the
		// next second, with the low-pass filter at 1000.
		string[] s = Screens(PlayerRun.Run(PlayerRun.Launch + Playground + Swipes(5, "100 640 700 640") + "screen; wait 1; screen", PlayerRun.TutorialSeen));
		Assert.Contains("alertSound", s[0]);
		Assert.DoesNotContain("gameOverSound", s[0]);
		Assert.Contains("gameOverSound", s[1]);
		Assert.Contains("LowpassFreq 1000", s[1]);

		// In Vampire mode, five swipes out and five back bring the dot home in time. The return
		// sound plays, the filter goes back to 22000 and the game goes on.
		string output = PlayerRun.Run(PlayerRun.Launch + "click GameManager.NextModeButtonPressed; " + Playground + Swipes(5, "100 640 700 640") + Swipes(5, "700 640 100 640") + "wait 2; screen", PlayerRun.ModesUnlocked);
		Assert.Contains("returnToCircleSound", Screens(output)[0]);
		Assert.Contains("LowpassFreq 22000", Screens(output)[0]);
		Assert.DoesNotContain("Game Over", output);
	}

	[Fact]
	public void GameOver() {
		// The saved best of 0.5 s is beaten, so the end screen shows New Best Time!, a 560 by 560
		// screenshot, and a score sent to the standard leaderboard.
		string output = PlayerRun.Run(PlayerRun.Launch + "click GameManager.StartTheGame; " + LeaveCircle + "wait 2; screen", PlayerRun.TutorialSeen + "Sta Time\tf\t0.5\n");
		string s = Screens(output)[0];
		Assert.Matches("text Score Time: 00:0\\d", s);
		Assert.Contains("text Best Time: ", s);
		Assert.Contains("text Score Colour: Grey", s);
		Assert.Contains("text Score Description: New Best Time!", s);
		Assert.Contains("image Screenshot: 560x560", s);
		Assert.Contains("highScoreEndGameSound", s);
		Assert.Contains("Play Games: score", output);
		Assert.Contains("on LEADERBOARD_STANDARD_ID", output);

		// With the high-score platform disabled, the same game shows no score description, plays
		// the plain game-over sound and reports nothing.
		output = PlayerRun.Run(PlayerRun.Launch + "click GameManager.StartTheGame; " + LeaveCircle + "wait 2; screen", PlayerRun.TutorialSeen + "HighscoreEnabled\ts\tfalse\n");
		s = Screens(output)[0];
		Assert.DoesNotContain("Score Description", s);
		Assert.Contains("gameOverSound", s);
		Assert.DoesNotContain("Play Games: score", output);
	}

	[Fact]
	public void HomeAndRestart() {
		// Game over, then Restart, then game over again, then Escape back to the title. Two games
		// start, so spawning starts twice.
		string output = PlayerRun.Run(PlayerRun.Launch + "click GameManager.StartTheGame; " + LeaveCircle + "wait 2; " +
			"click GameManager.Restart; wait 2; screen; " + LeaveCircle + "wait 2; key Escape; wait 2; screen", PlayerRun.TutorialSeen);
		string[] s = Screens(output);
		Assert.Equal(3, Regex.Matches(output, "gameMode: Normal").Count);
		Assert.Equal(2, Regex.Matches(output, "StartSpawning").Count);
		Assert.DoesNotContain("Mode Text", s[0]);
		Assert.Contains("text Mode Text: Standard", s[1]);
		Assert.Contains("trigger ShowTitle", s[1]);
		Assert.Contains("menu intro", s[1]);
	}

	[Fact]
	public void Vampire() {
		// In Vampire mode the same five swipes out start the siren without ending the game at
		// once; six seconds later the game is over.
		string output = PlayerRun.Run(PlayerRun.Launch + "click GameManager.NextModeButtonPressed; " + Playground + Swipes(5, "100 640 700 640") + "screen; wait 6; screen", PlayerRun.ModesUnlocked);
		string[] s = Screens(output);
		Assert.Contains("vampire intro", s[0]);
		Assert.Contains("vampireNoiseSound, vampireSirenIntroSound, vampireSirenLoopSound at", s[0]);
		Assert.Contains("VampSirenPitch", s[0]);
		Assert.DoesNotContain("gameOverSound", s[0]);
		Assert.Contains("gameOverSound", s[1]);

		// Pickups appear while the dot is out of the circle in Vampire mode.
		s = Screens(PlayerRun.Run(PlayerRun.Launch + "click GameManager.NextModeButtonPressed; click GameManager.StartTheGame; wait 1; " + LeaveCircle + "wait 0.5; screen", PlayerRun.ModesUnlocked));
		Assert.True(Count(s[0], "pickups") > 0);
	}

	[Fact]
	public void Bomb() {
		// Thirty screens half a second apart cover fifteen seconds. Bombs and an explosion need
		// only show on one of them.
		string watch = string.Concat(Enumerable.Repeat("wait 0.5; screen; ", 30));
		string output = PlayerRun.Run(PlayerRun.Launch + "click GameManager.NextModeButtonPressed; click GameManager.NextModeButtonPressed; click GameManager.StartTheGame; " + watch, PlayerRun.ModesUnlocked);
		string[] s = Screens(output);
		Assert.Contains("bomb intro", s[0]);
		Assert.Contains(s, screen => Count(screen, "bombs") > 0);
		Assert.Contains(s, screen => screen.Contains("trigger Explode"));
		// A Bomb game is logged at its start with game type Exp.
		Assert.Contains("Analytics (stand-in): gameStart gameType=Exp", output);
	}

	[Fact]
	public void Boss() {
		// Thirty bomb hits a quarter second apart, after eight seconds for the boss to arrive.
		string hits = string.Concat(Enumerable.Repeat("click GameManager.HitBossWithBomb; wait 0.25; ", 30));
		string output = PlayerRun.Run(PlayerRun.Launch + Playground + "click PlaygroundMenu.SpawnBossButtonPressed; wait 8; screen; " + hits + "screen", PlayerRun.TutorialSeen);
		string[] s = Screens(output);
		Assert.Contains("bosses 1", s[0]);
		Assert.Contains("animator Boss(Clone): Front Form", s[1]);
		Assert.Contains("Arms Half Out", s[1]);
		Assert.Contains("trigger Hurt", s[1]);
	}

	[Fact]
	public void Options() {
		// The music slider at 0.5 reads -6.02, which is 20·log10(0.5), and the sound effects at 0
		// read -80. Escape closes the menu. The last argument appends the saved prefs, where the
		// new sensitivity and tap control must appear.
		string output = PlayerRun.Run(PlayerRun.Launch + "click GameManager.ShowOptionsMenu; wait 0.5; screen; click Menus.MusicSliderChanged 0.5; " +
			"click Menus.SoundEffectSliderChanged 0; click Menus.SensitivitySliderChanged 0.5; click Menus.SwipeControlMethodValueChanged false; " +
			"click Menus.TapControlMethodValueChanged true; click Menus.Start3ValueChanged true; screen; key Escape; wait 0.5; screen", PlayerRun.TutorialSeen, null, true);
		string[] s = Screens(output);
		Assert.Contains("isOptionMenuShowing", s[0]);
		Assert.Contains("text Sensitivity Text: Movement Sensitivity (0.00)", s[0]);
		Assert.Contains("MusicVol -6.02", s[1]);
		Assert.Contains("SFXVol -80", s[1]);
		Assert.Contains("text Sensitivity Text: Movement Sensitivity (0.50)", s[1]);
		Assert.DoesNotContain("isOptionMenuShowing", s[2]);
		Assert.Contains("sensitivity\tf\t0.5", output);
		Assert.Contains("Control Type\ts\ttap", output);
	}

	[Fact]
	public void GooglePlayButton() {
		// The save has the platform disabled, so there is no sign-in at launch and the button
		// offers Enable. Pressing it signs in, relabels the button to Disable and saves the
		// setting as true.
		string output = PlayerRun.Run(PlayerRun.Launch + "click GameManager.ShowOptionsMenu; wait 0.5; screen; click Menus.DisableGooglePlayButtonPressed; screen; " +
			"click GameManager.DismissOptionsMenuButtonPressed", PlayerRun.TutorialSeen + "HighscoreEnabled\ts\tfalse\n", null, true);
		string[] s = Screens(output);
		// Only the output before the button press is searched, so a sign-in at launch fails the
		// test.
		Assert.DoesNotContain("Authenticating", output.Substring(0, output.IndexOf("DisableGooglePlayButtonPressed")));
		Assert.Contains("text Google Play Button Text: Enable Google Play Games", s[0]);
		Assert.Contains("text Google Play Button Text: Disable Google Play Games", s[1]);
		Assert.Contains("Play Games: signed in", output.Substring(output.IndexOf("DisableGooglePlayButtonPressed")));
		Assert.Contains("HighscoreEnabled\ts\ttrue", output.Substring(output.IndexOf("== prefs ==")));
	}

	[Fact]
	public void LeaderboardsAndAchievements() {
		// After a game, both buttons open the platform's lists, and the leaderboards include the
		// standard board.
		string output = PlayerRun.Run(PlayerRun.Launch + "click GameManager.StartTheGame; " + LeaveCircle + "wait 2; " +
			"click Menus.HighscoreButtonPressed; click Menus.AchievementsButtonPressed", PlayerRun.TutorialSeen);
		Assert.Matches("Play Games leaderboards: .*LEADERBOARD_STANDARD_ID", output);
		Assert.Contains("Play Games achievements:", output);

		output = PlayerRun.Run(PlayerRun.Launch + "click Menus.HighscoreButtonPressed", PlayerRun.TutorialSeen + "HighscoreEnabled\ts\tfalse\n");
		// With the platform disabled, the leaderboard button must sign in before it shows
		// anything.
		Assert.True(output.IndexOf("Play Games: signed in") < output.IndexOf("Play Games leaderboards"));
		Assert.Contains("Play Games: signed in", output);
	}

	[Fact]
	public void ResetHighscores() {
		string saved = PlayerRun.ModesUnlocked + "Sta Time\tf\t30\nSta Col\ti\t2\nVam Time\tf\t20\n";
		// Reset asks in a popup. Cancel keeps the scores, and so does Escape while the popup
		// shows. Ok clears them and removes the saved best from the prefs.
		string output = PlayerRun.Run(PlayerRun.Launch + "click GameManager.ResetHighscores; wait 0.3; screen; click Popup.CancelPressed; wait 0.3; screen; " +
			"click GameManager.ResetHighscores; wait 0.3; key Escape; wait 0.3; screen; click GameManager.ResetHighscores; click Popup.OkPressed; wait 0.3; screen", saved, showPrefs: true);
		string[] s = Screens(output);
		Assert.Contains("text Popup Message: Are you sure you want to reset all of your highscores?", s[0]);
		Assert.Contains("text Ok Button Text: Reset", s[0]);
		Assert.Contains("text Top Score Time: 00:30", s[1]);
		Assert.DoesNotContain("Popup Message", s[1]);
		Assert.Contains("text Top Score Time: 00:30", s[2]);
		Assert.DoesNotContain("Top Score", s[3]);
		Assert.DoesNotContain("Sta Time\tf\t30", output);
	}

	[Fact]
	public void Credits() {
		// Credits play with their own track. Two button-downs leave them on; a third, plus a wait,
		// returns to the menu music. Escape also ends them.
		string[] s = Screens(PlayerRun.Run(PlayerRun.Launch + "click GameManager.PlayCredits; wait 1; screen; click Menus.CreditsButtonDown; click Menus.CreditsButtonDown; " +
			"screen; click Menus.CreditsButtonDown; wait 3; screen; click GameManager.PlayCredits; wait 1; key Escape; wait 3; screen", PlayerRun.TutorialSeen));
		Assert.Contains("text Credits Text", s[0]);
		Assert.Contains("credits track", s[0]);
		Assert.Contains("text Credits Text", s[1]);
		Assert.DoesNotContain("Credits Text", s[2]);
		Assert.Contains("menu intro", s[2]);
		Assert.DoesNotContain("Credits Text", s[3]);
	}

	[Fact]
	public void Feedback() {
		// Binding to port 0 takes a free port. Stopping at once leaves nothing listening there, so
		// the first run's send fails.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		string url = "http://127.0.0.1:" + port + "/";
		// Sending with no feedback first gives a popup. After Ok, the typed text and address are
		// sent.
		string commands = PlayerRun.Launch + "click GameManager.ShowFeedbackMenu; click Menus.SendFeedbackButtonPressed; wait 0.3; screen; click Popup.OkPressed; " +
			"type Menus.feedbackInput More rings please; type Menus.emailInput me@example.com; click Menus.SendFeedbackButtonPressed; wait 1; screen; " +
			"click Popup.OkPressed; wait 0.3; screen";

		string[] s = Screens(PlayerRun.Run(commands, PlayerRun.TutorialSeen, url));
		Assert.Contains("text Popup Message: You haven't entered any feedback!", s[0]);
		Assert.Contains("text Popup Message: There was an error sending your feedback.", s[1]);

		ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "FeedbackServer.dll") + " " + port) {
			RedirectStandardOutput = true,
			UseShellExecute = false
		};
		using (Process server = Process.Start(info)) {
			try {
				// Waits for the server's first line so that it is accepting before the Player
				// sends.
				Assert.StartsWith("listening", server.StandardOutput.ReadLine());
				// The script ends in "screen", so the extra commands begin with the separator.
				// After a successful send, Escape closes the feedback menu.
				s = Screens(PlayerRun.Run(commands + "; key Escape; wait 0.5; screen", PlayerRun.TutorialSeen, url));
				Assert.Contains("text Popup Message: Your feedback has been sent. / Many thanks!", s[1]);
				Assert.Contains("isFeedbackMenuShowing", s[1]);
				Assert.DoesNotContain("isFeedbackMenuShowing", s[2]);
				Assert.Equal("Feedback from me@example.com: More rings please", server.StandardOutput.ReadLine());
			} finally {
				// Killed in finally so the server never outlives the test, even when an assert
				// fails.
				server.Kill();
			}
		}
	}

	[Fact]
	public void Share() {
		string output = PlayerRun.Run(PlayerRun.Launch + "click GameManager.StartTheGame; " + LeaveCircle + "wait 2; click Menus.ShareScoreButtonPressed", PlayerRun.TutorialSeen);
		// The share text names the colour and time reached and carries a 560 by 560 image. The
		// share result reads CLOSED.
		Assert.Matches("Share: I just reached Grey \\(00:0\\d\\) .*\\| image 560 x 560", output);
		Assert.Contains("result: CLOSED", output);
	}

	[Fact]
	public void PlaygroundMode() {
		// In playground mode nothing spawns until Spawn1 is pressed. Fast forward plus the boss
		// button bring a boss.
		string output = PlayerRun.Run(PlayerRun.Launch + Playground + "screen; click PlaygroundMenu.Spawn1ButtonPressed; wait 1; screen; click PlaygroundMenu.FastForwardButtonPressed; " +
			"click PlaygroundMenu.SpawnBossButtonPressed; wait 0.5; screen", PlayerRun.TutorialSeen);
		string[] s = Screens(output);
		Assert.Contains("text Fast Forward Button Text", s[0]);
		Assert.Equal(0, Count(s[0], "obstacles"));
		Assert.DoesNotContain("StartSpawning", output);
		Assert.True(Count(s[1], "obstacles") > 0);
		Assert.Contains("bosses 1", s[2]);

		// A playground game over still ends the game but saves no best time.
		output = PlayerRun.Run(PlayerRun.Launch + Playground + LeaveCircle + "wait 2", PlayerRun.TutorialSeen, null, true);
		Assert.Contains("Game Over", output);
		Assert.DoesNotContain("Sta Time", output.Substring(output.IndexOf("== prefs ==")));
	}

	[Fact]
	public void Music() {
		string output = PlayerRun.Run(PlayerRun.Launch + "screen; click GameManager.StartTheGame; wait 22; screen", PlayerRun.TutorialSeen);
		string[] s = Screens(output);
		// The menu loop starts four seconds after the menu intro.
		Assert.Contains("menu intro at 4.33, menu loop at 8.33", s[0]);
		double intro = double.Parse(Regex.Match(s[1], "standard intro at ([\\d.]+)").Groups[1].Value);
		MatchCollection loops = Regex.Matches(s[1], "standard loop at ([\\d.]+)");
		// The standard loop starts 5 s after its intro and again 16 s later, compared to two
		// decimals.
		Assert.Equal(intro + 5, double.Parse(loops[0].Groups[1].Value), 2);
		Assert.Equal(intro + 21, double.Parse(loops[1].Groups[1].Value), 2);
	}
}
