// Stand-in for the Google Play Games plug-in (GooglePlayGames), a sign-in service: configuring and activating the
// platform works, but no player is ever signed in, so achievement reads answer nothing and updates answer false.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;

        readonly PlayGamesClientConfiguration configuration;

        PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration)); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            Log("activated");
            return Instance;
        }

        /// <summary>Nobody is signed in, so no achievement can be read.</summary>
        public Achievement GetAchievement(string achievementId)
        {
            Log("GetAchievement " + achievementId + ": not signed in");
            return null;
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            Log("IncrementAchievement " + achievementID + " refused: not signed in");
            if (callback != null) callback(false);
        }

        public void SignOut()
        {
            Log("signed out");
        }

        static void Log(string message)
        {
            if (DebugLogEnabled) Debug.Log("[Play Games] " + message);
        }
    }

    /// <summary>A player's public profile.</summary>
    public class PlayGamesUserProfile
    {
        protected PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
        {
            userName = displayName;
            id = playerId;
            AvatarURL = avatarUrl;
        }

        public string userName { get; private set; }
        public string id { get; private set; }
        public string AvatarURL { get; private set; }
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>An achievement as the service holds it for the player.</summary>
    public class Achievement
    {
        public int CurrentSteps { get; }
    }

    /// <summary>Result codes of service calls; positive codes are successes.</summary>
    public enum ResponseStatus
    {
        Success = 1,
        SuccessWithStale = 2,
        LicenseCheckFailed = -1,
        InternalError = -2,
        NotAuthorized = -3,
        VersionUpdateRequired = -4,
        Timeout = -5,
    }

    /// <summary>Client settings of the platform (the defaults are all that is used).</summary>
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
