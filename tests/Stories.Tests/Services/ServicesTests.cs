/*
 * Boots the whole game through StartTest and reaches the platform and publisher services through
 * components. Some tests write a saved game state or a changed Spil config before booting. Others
 * add objects to the first scene or restart the app. Effects are checked through
 * GameStateDataSynchronizer's saved data, Spil's player data, events caught with Listen, and
 * PlayerPrefs.
 */
using System.Collections.Generic;
using GarraVel;
using GarraVel.SFX;
using SpilGames.Unity;
using Stories.Tests.Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Stories.Tests.Services
{
	/// <summary>The platform and publisher services, as the start assembles them (see StartTest).</summary>
	public class ServicesTests : StartTest
	{
		/// <summary>
		/// This is a JSON fragment inserted into the config. NO_SUCH_TYPE is a type the game does
		/// not know.
		/// </summary>
		const string Achievements = @"""achievements"": [ { ""achievementID"": ""bookmarks"", ""achievementType"": ""PLACE_BOOKMARK"", ""value"": 3 },
			{ ""achievementID"": ""premium"", ""achievementType"": ""PREMIUM_CHOICE"", ""value"": 1 },
			{ ""achievementID"": ""tokens"", ""achievementType"": ""COLLECT_TOKEN"", ""value"": 2 },
			{ ""achievementID"": ""odd"", ""achievementType"": ""NO_SUCH_TYPE"", ""value"": 1 } ], ";

		void BootToRoute(string saved = null)
		{
			// The saved state is written before Boot so that the game loads it at start.
			if (saved != null)
				SaveGameState(saved);
			Boot();
			RunToRoute();
		}

		/// <summary>
		/// The synchronizer is fetched from components again on each access.
		/// </summary>
		GameStateDataSynchronizer sync { get { return components.Get<GameStateDataSynchronizer>(); } }

		int SavedProgress(string id)
		{
			AchievementGameStateData saved = sync.data.achievementProgress.Find(a => a.achievementID == id);
			// -1 means there is no saved record for that achievement.
			return saved == null ? -1 : saved.progress;
		}

		[Fact]
		public void AchievementsCountGameEventsToTheirGoalAndSkipCompletedOnes()
		{
			// The insertion happens only if Config contains the text "{ \"autoPlaySpeed\""
			// exactly. Otherwise the config stays unchanged.
			WriteSpilData(Config.Replace("{ \"autoPlaySpeed\"", "{ " + Achievements + "\"autoPlaySpeed\""));
			BootToRoute("{\"achievementProgress\":[{\"achievementID\":\"bookmarks\",\"progress\":1},{\"achievementID\":\"tokens\",\"progress\":2}]}");
			AchievementManager achievements = components.Get<AchievementManager>();
			// "tokens" already stands at its goal of 2 and "odd" has an unknown type, so only
			// bookmarks (at 1 of 3) and premium are active.
			Assert.Equal(new[] { "bookmarks", "premium" }, achievements.currentAchievements.ConvertAll(a => a.config.achievementID));
			IEventDispatcher events = components.Get<IEventDispatcher>();

			events.Dispatch(StoriesEvents.BOOKMARK_PLACED);
			// Each BOOKMARK_PLACED event adds one to the saved progress, here 1 to 2.
			Assert.Equal(2, SavedProgress("bookmarks"));
			events.Dispatch(StoriesEvents.BOOKMARK_PLACED);
			events.Dispatch(StoriesEvents.BOOKMARK_PLACED);
			events.Dispatch(StoriesEvents.PREMIUM_CHOICE_SELECTED);

			// Three events on top of 1 would make 4, but progress stays at the goal of 3, and
			// premium reaches its goal of 1.
			Assert.Equal(3, SavedProgress("bookmarks"));
			Assert.Equal(1, SavedProgress("premium"));
			// An achievement that reaches its goal is removed from the active list.
			Assert.Empty(achievements.currentAchievements);
		}

		[Fact]
		public void SocialSignInIsRefusedAndTriedAutomaticallyOnlyOnce()
		{
			BootToRoute();
			EngineHost.Run(2);
			SocialPlatformManager social = components.Get<SocialPlatformManager>();
			List<Event> results = Listen(StoriesEvents.AUTHORIZATION_COMPLETE);

			// An automatic attempt dispatches no result. ShowAchievements then tries to sign in,
			// which is refused with isLogged false.
			social.AttemptAutomaticAuthentication();
			Assert.Empty(results);
			social.ShowAchievements();
			EngineHost.Run(2);

			Assert.False(((SocialPlatformEvent)Assert.Single(results)).isLogged);
			Assert.False(social.IsUserAuthenticated());
			Assert.True(sync.data.wasAutomaticSocialLogin);
		}

		const string PushReward = @"{ ""data"": { ""eventData"": { ""currencyId"": 100015, ""currencyName"": ""Diamonds"", ""reward"": 5 } } }";

		[Fact]
		public void PushRewardIsCreditedWhileNotificationsAreSwitchedOn()
		{
			BootToRoute();
			PushNotificationsManager push = components.Get<PushNotificationsManager>();

			// Only this first push is credited; the second arrives after listening is switched
			// off. Switching off also stores 0 in PlayerPrefs.
			Spil.Instance.ReceivePushNotification(PushReward);
			EngineHost.Step();
			push.SetNotificationListening(false);
			Spil.Instance.ReceivePushNotification(PushReward);
			EngineHost.Step();

			Assert.Equal(25, Spil.PlayerData.GetCurrencyBalance(100015));
			Assert.Equal(0, PlayerPrefs.GetInt(PushNotificationsManager.PUSH_NOTIFICATIONS));
		}

		[Fact]
		public void DeepLinkRewardIsCreditedOnceAndItsTokenThenRefused()
		{
			BootToRoute();
			string claimFailed = null;
			Spil.Instance.OnRewardTokenClaimFailed += (type, error) => claimFailed = error.message;

			// The same token is sent twice. The first claim credits the reward and the second
			// fails with the already-claimed message.
			Spil.Instance.OpenDeepLink("stories://reward?token=reward1");
			EngineHost.Run(3);
			Spil.Instance.OpenDeepLink("stories://reward?token=reward1");
			EngineHost.Run(3);

			// The game's wallet and Spil's currency balance must agree after the single claim.
			Assert.Equal(25, components.Get<PlayerWallet>().diamonds);
			Assert.Equal(25, Spil.PlayerData.GetCurrencyBalance(100015));
			Assert.Equal("Reward token reward1 was already claimed", claimFailed);
		}

		/// <summary>A logout falls back to a guest login; a later logout does not run the earlier command again.</summary>
		[Fact]
		public void SecondLogoutLeavesTheFirstLogoutCommandAlone()
		{
			BootToRoute();
			int first = 0, second = 0;
			LoginProcessCommand logout = new LoginProcessCommand(components);
			logout.onLoginCompleted += fb => first++;
			// The first command's completions are counted, so a later logout re-running it would
			// show up as an extra count.
			logout.LogoutFromFacebook();
			EngineHost.Run(5);
			int firstDone = first;

			LoginProcessCommand again = new LoginProcessCommand(components);
			again.onLoginCompleted += fb => second++;
			again.LogoutFromFacebook();
			EngineHost.Run(5);

			// The second logout leaves the first command's count unchanged and completes as many
			// times as the first did.
			Assert.Equal(firstDone, first);
			Assert.Equal(firstDone, second);
		}

		[Fact]
		public void RewardedVideoIsNotFilledAndShowingOneFails()
		{
			BootToRoute();
			VideoAdsManager ads = components.Get<VideoAdsManager>();
			List<Event> finished = Listen(VideoAdsEvent.AD_FINISHED_FAIL);

			// No ad is filled here, so ShowAds fails within one step and dispatches
			// AD_FINISHED_FAIL.
			ads.ShowAds("chapterReward", "diamonds");
			EngineHost.Step();

			Assert.Single(finished);
			Assert.False(ads.AdsAvaialble);
		}

		[Fact]
		public void AutoPlaySpeedIsSavedAndAnnouncedWithItsTypingSpeed()
		{
			BootToRoute();
			List<Event> changed = Listen(AutoPlayEvent.AUTOPLAY_LEVEL_CHANGED);

			// Level 2 is announced with typing speed 60 and level 9 with 30. Only the last level,
			// 9, stays saved.
			sync.SetAutoPlaySpeed(2f);
			sync.SetAutoPlaySpeed(9f);

			Assert.Equal(9, sync.data.autoPlayData.autoPlaySpeedLevel);
			Assert.Equal(new[] { 60, 30 }, changed.ConvertAll(e => ((AutoPlayEvent)e).autoPlayLevel));
		}

		[Fact]
		public void SoundToggleMutesSoundsAndTheSettingIsRestoredOnTheNextStart()
		{
			Boot();
			// These objects are made after Boot, and the Step wakes them before the volume is
			// read.
			GameObject settings = new GameObject("Settings");
			settings.AddComponent<SoundsSettingsLocalSaver>();
			GameObject toggle = new GameObject("SoundToggle");
			toggle.AddComponent<Image>();
			toggle.AddComponent<Button>();
			toggle.AddComponent<SoundToggleButton>().channel = SoundToggleButton.Channel.SOUNDS;
			EngineHost.Step();
			float before = SoundManager.instance.soundVolumeNormalized;

			// Invoking the button mutes the sounds channel at once.
			toggle.GetComponent<Button>().onClick.Invoke();

			Assert.NotEqual(0f, before);
			Assert.Equal(0f, SoundManager.instance.soundVolumeNormalized);
			// After a restart the volume is back to its default until a new saver wakes and
			// restores the saved muted setting.
			Restart();
			Assert.Equal(before, SoundManager.instance.soundVolumeNormalized);
			new GameObject("Settings").AddComponent<SoundsSettingsLocalSaver>();
			EngineHost.Step();
			Assert.Equal(0f, SoundManager.instance.soundVolumeNormalized);
		}
	
		[Fact]
		public void TicketsFullReminderIsScheduledAndReplacedWhenTicketsAreSpent()
		{
			// MAX_KEY_COUNT is set to 5 and inserted into the config in the same way as the
			// achievements.
			WriteSpilData(Config.Replace("{ \"autoPlaySpeed\"", "{ \"MAX_KEY_COUNT\": 5, \"autoPlaySpeed\""));
			// The first scene gets a notification manager and initializer, registered as the start
			// registers its own components.
			firstSceneExtras = root =>
			{
				GameObject go = new GameObject("LocalNotifications");
				go.transform.SetParent(root.transform, false);
				LocalNotificationManager manager = go.AddComponent<LocalNotificationManager>();
				LocalNotificationInitializer initializer = go.AddComponent<LocalNotificationInitializer>();
				initializer.componentsProvider = provider;
				Registerer(go, manager, initializer);
			};
			BootToRoute();
			Assert.True(EngineHost.RunUntil(() => LocalNotification.Pending.Count > 0, 10));
			LocalNotification.Scheduled first = Assert.Single(LocalNotification.Pending, n => n.Title == "LOCAL_NOTIFICATION_TICKETS_TITLE");

			// Spending one key replaces the reminder: it gets a new Id and a fire time in the
			// future.
			components.Get<IEventDispatcher>().Dispatch(new KeysEvent("KEYS_USED", 1, 1));

			LocalNotification.Scheduled second = Assert.Single(LocalNotification.Pending, n => n.Title == "LOCAL_NOTIFICATION_TICKETS_TITLE");
			Assert.NotEqual(first.Id, second.Id);
			Assert.True(second.FireTime > System.DateTime.Now);
		}
	}
}
