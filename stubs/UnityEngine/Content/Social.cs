// Stand-in for the Unity engine (UnityEngine.SocialPlatforms, .GameCenter): the platform's social
// service with no account: the local user is not signed in, sign-in is refused, progress reports
// fail and lists come back empty. Callbacks answer on a later frame.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
	}

	public interface IAchievementDescription
	{
		string id { get; set; }
		string title { get; }
		string unachievedDescription { get; }
	}

	class LocalUser : ILocalUser
	{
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
