using System;
using System.Diagnostics;
using System.IO;

// Runs the Player program with typed commands and a fresh PlayerPrefs file, and returns what it printed.
public static class PlayerRun {
	public static string Run(string commands, string feedbackUrl = null) {
		string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
		ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll")) {
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false
		};
		info.Environment["GAME_PREFS"] = prefs;
		if (feedbackUrl != null) {
			info.Environment["FEEDBACK_URL"] = feedbackUrl;
		}
		try {
			using (Process p = Process.Start(info)) {
				p.StandardInput.Write(commands.Replace("; ", "\n"));
				p.StandardInput.Close();
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return output;
			}
		} finally {
			File.Delete(prefs);
		}
	}
}
