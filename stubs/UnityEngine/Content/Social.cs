// Stand-in for the Unity engine (UnityEngine.SocialPlatforms, .GameCenter): the platform's social
// service with no account: the local user is not signed in, sign-in is refused, progress reports
// fail and lists come back empty. Callbacks answer on a later frame.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
	}

	public interface IAchievementDescription
	{
		string id { get; set; }
		string title { get; }
		string achievedDescription { get; }
		string unachievedDescription { get; }
	}

	class LocalUser : ILocalUser
	{
		public string userName { get { return string.Empty; } }
		public string id { get { return "0"; } }
		public bool authenticated { get { return false; } }

		/// <summary>There is no account to sign in to: the answer is false.</summary>
		public void Authenticate(Action<bool> callback)
		{
			Debug.Log("Social: no platform account, sign-in refused.");
			if (callback != null) EngineHost.OnNextFrame(() => callback(false));
		}
	}

	public static class Social
	{
		static readonly LocalUser user = new LocalUser();

		public static ILocalUser localUser { get { return user; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null) EngineHost.OnNextFrame(() => callback(false));
		}

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			if (callback != null) EngineHost.OnNextFrame(() => callback(new IAchievement[0]));
		}

		public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
		{
			if (callback != null) EngineHost.OnNextFrame(() => callback(new IAchievementDescription[0]));
		}

		public static void ShowAchievementsUI()
		{
			Debug.Log("Social: achievements UI is not available.");
		}
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	/// <summary>Apple's Game Center platform; only its namespace is imported.</summary>
	public class GameCenterPlatform
	{
	}
}
