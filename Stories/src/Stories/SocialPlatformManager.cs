/*
 * Wraps Google Play Games sign-in and achievement reporting behind Unity's Social API. The
 * constructor activates the Play Games platform, so later Social calls go to it. Autheniticate
 * starts sign-in, and ProcessAuthentication handles the result: it loads achievements on success
 * and dispatches AUTHORIZATION_COMPLETE either way. ReportAchievementProgress sends a
 * BasicAchievement's state, and the GOOGLE_PLAY_LOGOUT_START event signs the user out.
 */
using System;
using GarraVel;
using UnityEngine;
using GooglePlayGames.BasicApi;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

namespace Stories
{
	public class SocialPlatformManager
	{
		private bool isAuthenticated;
		private GameComponents gameComponents;
		private IEventDispatcher eventDispatcher;
		private GameStateDataSynchronizer dataSynchronizer;

		public bool initialized { get; protected set; }

		private bool socialAuthenticationAttempted = false;
		/// <summary>
		/// ShowAchievements sets this when it has to sign in first, so that ProcessAuthentication
		/// opens the achievements UI after a successful sign-in.
		/// </summary>
		private bool authenticationFromAchievements = false;

		public SocialPlatformManager(GameComponents components)
		{
			gameComponents = components;
			eventDispatcher = gameComponents.Get<IEventDispatcher>();
			dataSynchronizer = gameComponents.Get<GameStateDataSynchronizer>();

			PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
			PlayGamesPlatform.InitializeInstance(config);
			// Debug
			PlayGamesPlatform.DebugLogEnabled = true;
			PlayGamesPlatform.Activate();
			Debug.Log("PlayGamesPlatform Activated");
		}

		public void Autheniticate()
		{
			Debug.Log("Attempting to Authenticate!");
			Social.localUser.Authenticate(ProcessAuthentication);
		}

		public void AttemptAutomaticAuthentication()
		{
			// Runs only while the saved data shows no automatic login; SaveAutomaticSocial is
			// called right after sign-in is requested, before its result arrives.
			if (!dataSynchronizer.data.wasAutomaticSocialLogin)
			{
				Autheniticate();
				dataSynchronizer.SaveAutomaticSocial();
			}
		}

		public bool IsUserAuthenticated()
		{
			return isAuthenticated;
		}

		public void ProcessAuthentication(bool isSuccess)
		{
			if (isSuccess)
			{
				// initialized stays true after a later logout, while OnGoogleLogout clears
				// isAuthenticated.
				initialized = true;
				Debug.Log("Authenticated, checking achievements");
				isAuthenticated = true;

				eventDispatcher.Register("GOOGLE_PLAY_LOGOUT_START", OnGoogleLogout);

				// Loaded achievements go to ProcessLoadedAchievements; the descriptions are only
				// logged.
				Social.LoadAchievements(ProcessLoadedAchievements);
				Social.LoadAchievementDescriptions((IAchievementDescription[] descriptions) => {
					if (descriptions.Length > 0)
					{
						Debug.Log("Got " + descriptions.Length + " achievement descriptions");
						string output = "Achievement Descriptions:\n";
						foreach (IAchievementDescription anc in descriptions)
							output += "\t" + anc.id + " " + anc.title + " " + anc.unachievedDescription + "\n";
						Debug.Log(output);
					}
					else
					{
						Debug.Log("Failed to load achievement descriptions");
					}
				});
				if (authenticationFromAchievements)
					Social.ShowAchievementsUI();
			}
			else
			{
				Debug.Log("Failed to authenticate");
			}
			eventDispatcher.Dispatch(new SocialPlatformEvent("AUTHORIZATION_COMPLETE", isSuccess, false, false));
		}

		public void ProcessLoadedAchievements(IAchievement[] achievements)
		{
			if (achievements.Length == 0)
				Debug.Log("Error: no achievements found");
			else
				Debug.Log("Got " + achievements.Length + " achievements");

			// Recovery is skipped when no AchievementManager is registered in the game components.
			if (gameComponents.TryGet<AchievementManager>() != null)
				gameComponents.TryGet<AchievementManager>().RecoverAchievements();
		}

        //Report to Google for achievements
        public void ReportAchievementProgress(BasicAchievement achievement, Action<bool> onReportComplete)
        {            
            // Social.ReportProgress takes a percentage, so 100 unlocks the achievement outright;
            // this is used for single-unlock achievements and for step-based ones whose local
            // progress has met the target.
            if (achievement.isIncremental)
            {
                if (achievement.CurrentProgress >= achievement.config.value)
                {
                    Social.ReportProgress(achievement.config.achievementGoogleID, 100, onReportComplete);                
                }
                else
                {
                    Achievement gpgAchievement = PlayGamesPlatform.Instance.GetAchievement(achievement.config.achievementGoogleID);                

                    if (gpgAchievement != null)
                    {
                        // Only the difference from the server's steps is sent: local 7 and server
                        // 4 give an increment of 3. When the difference is 0 or the achievement is
                        // not found, nothing is sent and onReportComplete is never called.
                        int stepsToIncrement = achievement.CurrentProgress - gpgAchievement.CurrentSteps;
                        Debug.Log("Achievement " + achievement.config.achievementID + " steps to increment : " + stepsToIncrement);
                        if (stepsToIncrement != 0)
                            PlayGamesPlatform.Instance.IncrementAchievement(achievement.config.achievementGoogleID, stepsToIncrement, onReportComplete);
                    }
                }
            } 
            else
            {
                Social.ReportProgress(achievement.config.achievementGoogleID, 100, onReportComplete);                
                
            }            
        }

		private void OnGoogleLogout(GarraVel.Event obj)
		{
			PlayGamesPlatform.Instance.SignOut();
			isAuthenticated = false;
		}

		public void ShowAchievements()
		{
			if (isAuthenticated)
			{
				Social.ShowAchievementsUI();
			}
			else
			{
				authenticationFromAchievements = true;
				Autheniticate();
			}          
        }
	}
}
