// Stand-in for the Google Play Games plug-in's platform: Activate puts it behind UnityEngine.Social; the local player
// signs in at once, reported achievement progress is kept for this run and ShowAchievementsUI logs it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	/// <summary>
	/// Unlike the plug-in, Authenticate never shows a sign-in screen or reports failure, and no
	/// progress reaches any server.
	/// </summary>
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		readonly Dictionary<string, double> Progress = new Dictionary<string, double>();

		public static PlayGamesPlatform Activate()
		{
			PlayGamesPlatform Platform = Social.Active as PlayGamesPlatform ?? new PlayGamesPlatform();
			Social.Active = Platform;
			return Platform;
		}

		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> Callback)
		{
			authenticated = true;
			if (Callback != null)
			{
				Callback(true);
			}
		}

		public void ReportProgress(string AchievementId, double Percent, Action<bool> Callback)
		{
			double Old;
			if (authenticated)
			{
				Progress[AchievementId] = Progress.TryGetValue(AchievementId, out Old) ? Math.Max(Old, Percent) : Percent;
			}
			if (Callback != null)
			{
				Callback(authenticated);
			}
		}

		public void LoadAchievements(Action<IAchievement[]> Callback)
		{
			if (Callback != null)
			{
				Callback(Progress.Select(Pair => (IAchievement)new Achievement { id = Pair.Key, percentCompleted = Pair.Value }).ToArray());
			}
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("Achievements: " + string.Join(", ", Progress.Select(Pair => Pair.Key + " " + Pair.Value + "%")));
		}

		class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
		}
	}
}
