using System;
using System.IO;
using UnityEngine;

// Runs MainScene in this test process for the rule tests that need the wired game. The engine is global
// static state: every class that uses this helper, or the engine at all, belongs to [Collection("engine")].
public static class RuleScene {
	public const float FrameTime = 1f / 60f;
	static bool started;
	static string prefsPath;

	// Builds the scene the first time, then reloads it (LoadLevel) so each test gets fresh objects; the
	// statics and PlayerPrefs stay, so tests set the ones they read. PlayerPrefs go to a temp file.
	public static void Load() {
		Time.timeScale = 1;
		GameManager.gameMode = GameManager.GameMode.Normal;
		GameManager.playgroundDebugMode = false;
		Popup.isShowing = false;
		if (!started) {
			started = true;
			prefsPath = Path.Combine(Path.GetTempPath(), "rule-prefs-" + Guid.NewGuid() + ".txt");
			Environment.SetEnvironmentVariable("GAME_PREFS", prefsPath);
			AppDomain.CurrentDomain.ProcessExit += (s, e) => File.Delete(prefsPath);
			EngineHost.Start(MainScene.Build);
		} else {
			Application.LoadLevel(0);
			EngineHost.Frame(FrameTime);
		}
		Wait(0.1f);
	}

	public static string PrefsFile {
		get { return File.Exists(prefsPath) ? File.ReadAllText(prefsPath) : ""; }
	}

	public static void Wait(float seconds) {
		for (float t = 0; t < seconds; t += FrameTime) {
			EngineHost.Frame(FrameTime);
		}
	}

	// What the game printed (Debug.Log) while the action ran.
	public static string Capture(Action action) {
		TextWriter old = Console.Out;
		StringWriter writer = new StringWriter();
		Console.SetOut(writer);
		try {
			action();
		} finally {
			Console.SetOut(old);
		}
		return writer.ToString();
	}
}
