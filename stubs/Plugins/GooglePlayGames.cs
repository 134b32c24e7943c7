// Stand-in for the Google Play Games plug-in: signs in at once, keeps and prints scores and achievements.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {

	public class PlayGamesPlatform : ISocialPlatform {
		static PlayGamesPlatform instance;

		Dictionary<string, long> scores = new Dictionary<string, long>();
		Dictionary<string, double> achievements = new Dictionary<string, double>();
		LocalUser user = new LocalUser();

		public ILocalUser localUser { get { return user; } }

		public static PlayGamesPlatform Activate() {
			if (instance == null) {
				instance = new PlayGamesPlatform();
			}
			Social.Active = instance;
			return instance;
		}

		/// <summary>
		/// Overwrites the board's score, higher or not, in memory and calls back true at once; the
		/// plug-in sends it to the Play Games service.
		/// </summary>
		public void ReportScore(long score, string board, Action<bool> callback) {
			scores[board] = score;
			Debug.Log("Play Games: score " + score + " on " + board);
			if (callback != null) {
				callback(true);
			}
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			achievements[achievementID] = progress;
			Debug.Log("Play Games: achievement " + achievementID + " at " + progress + "%");
			if (callback != null) {
				callback(true);
			}
		}

		public void ShowLeaderboardUI() {
			Debug.Log("Play Games leaderboards: " + (scores.Count == 0 ? "none" : string.Join(", ", scores)));
		}

		public void ShowAchievementsUI() {
			Debug.Log("Play Games achievements: " + (achievements.Count == 0 ? "none" : string.Join(", ", achievements)));
		}

		class LocalUser : ILocalUser {
			public bool authenticated { get; private set; }

			public void Authenticate(Action<bool> callback) {
				authenticated = true;
				Debug.Log("Play Games: signed in");
				if (callback != null) {
					callback(true);
				}
			}
		}
	}
}

// The game only imports this namespace; a namespace needs a type to exist in the assembly.
namespace GooglePlayGames.BasicApi {
	class Placeholder { }
}
