// Stand-in for the Unity engine's Social API, GameKit achievement reporter and Analytics service.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms {

	public interface ILocalUser {
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	public static class GKAchievementReporter {
		public static void ReportAchievement(string id, float percent, bool showsCompletionBanner) {
			if (Social.Active == null) {
				Social.NoPlatform("ReportAchievement", null);
				return;
			}
			Social.Active.ReportProgress(id, percent, null);
		}
	}
}

namespace UnityEngine {

	public static class Social {
		/// <summary>
		/// Null until a plug-in sets it, so the calls below log and fail their callback; Unity
		/// starts with a built-in platform instead.
		/// </summary>
		public static ISocialPlatform Active { get; set; }

		public static ILocalUser localUser {
			get { return Active != null ? Active.localUser : NoLocalUser.instance; }
		}

		public static void ReportScore(long score, string board, Action<bool> callback) {
			if (Active == null) {
				NoPlatform("ReportScore", callback);
				return;
			}
			Active.ReportScore(score, board, callback);
		}

		public static void ShowLeaderboardUI() {
			if (Active == null) {
				NoPlatform("ShowLeaderboardUI", null);
				return;
			}
			Active.ShowLeaderboardUI();
		}

		public static void ShowAchievementsUI() {
			if (Active == null) {
				NoPlatform("ShowAchievementsUI", null);
				return;
			}
			Active.ShowAchievementsUI();
		}

		internal static void NoPlatform(string call, Action<bool> callback) {
			Debug.Log("Social: no social platform (" + call + ")");
			if (callback != null) {
				callback(false);
			}
		}

		class NoLocalUser : ILocalUser {
			public static readonly NoLocalUser instance = new NoLocalUser();

			public bool authenticated { get { return false; } }

			public void Authenticate(Action<bool> callback) {
				NoPlatform("Authenticate", callback);
			}
		}
	}
}

namespace UnityEngine.Analytics {

	public enum AnalyticsResult { Ok }

	public static class Analytics {
		/// <summary>
		/// Only logs and always returns Ok; Unity sends the event to its analytics service.
		/// </summary>
		public static AnalyticsResult CustomEvent(string name, IDictionary<string, object> data) {
			string values = data == null ? "" : string.Join(", ", data.Select(p => p.Key + "=" + p.Value));
			Debug.Log("Analytics (stand-in): " + name + " " + values);
			return AnalyticsResult.Ok;
		}
	}
}
