using System;
using System.Diagnostics;
using System.IO;

// Runs the Player program with typed commands ("; " between them) and a fresh PlayerPrefs file, holding the
// given saved values (one "key type value" a line, tab separated), and returns what it printed, then the
// saved file if asked.
public static class PlayerRun {
	public const string Launch = "wait 12; ";
	public const string TutorialSeen = "Played Tut\ts\ttrue\nFirst Play\ts\tfalse\n";
	public const string ModesUnlocked = TutorialSeen + "Vam Unlock\ti\t1\nExp Unlock\ti\t1\nHar Unlock\ti\t1\n";

	public static string Run(string commands, string saved = "", string feedbackUrl = null, bool showPrefs = false) {
		string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
		File.WriteAllText(prefs, saved);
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
				return showPrefs ? output + "== prefs ==\n" + File.ReadAllText(prefs) : output;
			}
		} finally {
			File.Delete(prefs);
		}
	}
}
