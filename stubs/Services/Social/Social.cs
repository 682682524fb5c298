// Stands in for the engine's UnityEngine.Social and UnityEngine.SocialPlatforms: the platform (the engine's Local one, or Google Play Games once activated) never signs in; sign-in answers false and leaderboard scores answer false on the next frame; achievement progress is recorded in StandInLog and answers false on the next frame, as a signed-out platform does.
using System;

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		public static ISocialPlatform Active = new Local();

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			Active.LoadAchievements(callback);
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void LoadAchievements(Action<IAchievement[]> callback);
		void ShowAchievementsUI();
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
	}

	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; }
	}

	public class Local : ISocialPlatform, ILocalUser
	{
		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get { return false; } }

		public void Authenticate(Action<bool> callback)
		{
			StandInFrame.Later(() => callback(false));
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			StandInFrame.Later(() => callback(new IAchievement[0]));
		}

		public void ShowAchievementsUI() { }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			StandInLog.Add("Social.ReportProgress", achievementID, progress);
			StandInFrame.Later(() => callback(false));
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			StandInFrame.Later(() => callback(false));
		}
	}
}
