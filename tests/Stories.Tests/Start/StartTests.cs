using AppTemplateMaxi;
using GarraVel;
using Xunit;

namespace Stories.Tests.Start
{
	public class StartTests : StartTest
	{
		[Fact]
		public void BootAssemblesServicesAndStartsTheFlowOnceThePublisherIsReady()
		{
			bool ready = false;
			Boot();
			BasicComponentsInitializer.onSpilSDKInitialized += () => ready = true;
			Assert.NotNull(components.TryGet<StateMachineTicker>());
			Assert.Null(flow.CurrentState);

			Assert.Equal("initBookViewer", RunToRoute());

			Assert.True(ready && BasicComponentsInitializer.spilSDKInitialized);
			Assert.NotNull(components.Get<GameConfig>().soundMap["forest"]);
			Assert.Equal(20, components.Get<PlayerWallet>().diamonds);
			Assert.Equal(2, components.Get<PlayerInventory>().keys);
			Assert.Equal(1, components.Get<GameStateDataSynchronizer>().data.loginCount);
			Assert.False(components.Get<SessionData>().showDailyLogin);
		}

		/// <summary>A publisher data file that does not parse; a remote config without the game config.</summary>
		[Theory]
		[InlineData("{ not json", null)]
		[InlineData(null, "\"\"")]
		public void WithoutAGameConfigTheFlowDoesNotStart(string dataFile, string gameConfig)
		{
			if (gameConfig != null)
				WriteSpilData(gameConfig);
			else
				System.IO.File.WriteAllText(SpilGames.Unity.Spil.DataFilePath, dataFile);
			Boot();

			UnityEngine.EngineHost.Run(30);

			Assert.Null(components.TryGet<GameConfig>());
			Assert.Null(flow.CurrentState);
		}

		/// <summary>Each failed start shows its error popup (popups after the first one in the run too); Retry
		/// with good data starts the flow.</summary>
		[Fact]
		public void RetryAfterAFailedStartShowsTheNextErrorAndStartsOnceTheDataIsGood()
		{
			SpilGames.Unity.Spil.DataFilePath = System.IO.Path.Combine(dataFolder, "Unreadable.json");
			System.IO.File.WriteAllText(SpilGames.Unity.Spil.DataFilePath, "{ not json");
			Boot();
			InitializationErrorPopup first = ShownErrorPopup();

			first.OnRetry();
			InitializationErrorPopup second = ShownErrorPopup(first);

			WriteSpilData(Config);
			second.OnRetry();
			Assert.Equal("initBookViewer", RunToRoute());
		}

		/// <summary>Runs until an init-error popup other than the previous one is shown, and returns it.</summary>
		InitializationErrorPopup ShownErrorPopup(InitializationErrorPopup previous = null)
		{
			PopupManager popups = components.Get<PopupManager>();
			InitializationErrorPopup popup = null;
			Assert.True(UnityEngine.EngineHost.RunUntil(() => (popup = popups.CurrentPopup as InitializationErrorPopup) != null && popup != previous && popup.popupState == PopupState.Showed, 120));
			return popup;
		}

		/// <summary>An empty game config shows the error popup and the start waits; Retry with a config starts the flow.</summary>
		[Fact]
		public void EmptyGameConfigShowsTheErrorPopupAndRetryWithAConfigStarts()
		{
			WriteSpilData("\"\"");
			SpilGames.Unity.Spil.DataFilePath = System.IO.Path.Combine(dataFolder, "EmptyConfig.json");
			System.IO.File.Copy(System.IO.Path.Combine(dataFolder, "SpilGameData.json"), SpilGames.Unity.Spil.DataFilePath);
			Boot();
			InitializationErrorPopup popup = ShownErrorPopup();
			Assert.False(BasicComponentsInitializer.spilSDKInitialized);

			WriteSpilData(Config);
			popup.OnRetry();
			Assert.Equal("initBookViewer", RunToRoute());
		}

		/// <summary>With the scene's bundle config kept (no rebuild from the game config), the config update that
		/// arrives again after a retry uses the registered bundle manager and the start goes on.</summary>
		[Fact]
		public void KeptBundleConfigStartsAfterARetryThatDeliversTheConfigAgain()
		{
			firstSceneExtras = root => root.GetComponent<Bootstrap>().recreateBundleConfigFromGameConfig = false;
			SpilGames.Unity.Spil.DataFilePath = System.IO.Path.Combine(dataFolder, "Unreadable.json");
			System.IO.File.WriteAllText(SpilGames.Unity.Spil.DataFilePath, "{ not json");
			Boot();
			InitializationErrorPopup popup = ShownErrorPopup();

			WriteSpilData(Config);
			popup.OnRetry();
			Assert.Equal("initBookViewer", RunToRoute());
		}

		[Fact]
		public void GameConfigInitSortsChaptersAndMapsSoundsByLastPathPart()
		{
			GameConfig config = UnityEngine.JsonUtility.FromJson<GameConfig>(Config);
			config.Init();

			Assert.Equal(new[] { 1, 2 }, System.Array.ConvertAll(config.GetBook("book1").chapters, c => c.chapterNumber));
			Assert.Equal("sounds/forest", config.soundMap["forest"].bundleId);
			Assert.Equal(1, config.GetDefaultAutoSpeed().speedID);
		}

		/// <summary>Saved screens: 2 = CHAPTER_VIEWER, 3 = GAMEPLAY.</summary>
		[Theory]
		[InlineData("", "initBookViewer", null)]
		[InlineData("{\"currentScreenData\":{\"currentScreen\":2,\"bookId\":\"book1\"}}", "returnToBookViewer", "CHAPTER_VIEWER_DATA")]
		[InlineData("{\"currentScreenData\":{\"currentScreen\":2,\"bookId\":\"book2\"}}", "initBookViewer", null)]
		[InlineData("{\"currentScreenData\":{\"currentScreen\":3,\"bookId\":\"book1\",\"chapter\":1}}", "returnToBookViewer", "CHAPTER_VIEWER_DATA")]
		[InlineData("{\"currentScreenData\":{\"currentScreen\":3,\"bookId\":\"book1\",\"chapter\":1},\"startedBooks\":[{\"bookId\":\"book1\",\"chapters\":[{\"chapterId\":1,\"currentNode\":\"n1\"}]}]}", "initGameplay", "GAMEPLAY_DATA")]
		public void GuestLoginRoutesBySavedScreen(string saved, string expectedState, string handedOver)
		{
			SaveGameState(saved);
			Boot();

			Assert.Equal(expectedState, RunToRoute());

			if (handedOver != null)
				Assert.NotNull(flow.GetObject<object>(handedOver));
			Assert.False(components.Get<SessionData>().isFBLogged);
		}

		/// <summary>A stored state that parses to no data starts a new player; the stored state stays as it was.</summary>
		[Fact]
		public void UnreadableSavedStateStartsANewPlayerAndIsNotOverwritten()
		{
			SaveGameState("null");
			Boot();

			Assert.Equal("initBookViewer", RunToRoute());
			UnityEngine.EngineHost.Run(120);
			Assert.Equal("null", SpilGames.Unity.Spil.Instance.GetPrivateGameState());
		}

		/// <summary>Book 3's chapter 0 is patched at content version 5645903964082220; this save has no bookmark.</summary>
		[Fact]
		public void PatchedFinishedChapterOfASaveWithoutABookmarkIsKeptAndMarkedPatched()
		{
			SaveGameState("{\"startedBooks\":[{\"bookId\":\"book3\",\"chapters\":[{\"chapterId\":0,\"isFinished\":true}]}]}");
			Boot();

			Assert.Equal("initBookViewer", RunToRoute());
			Assert.Contains("\"contentVersion\":5645903964082220", SpilGames.Unity.Spil.Instance.GetPrivateGameState());
		}

		[Theory]
		[InlineData(false, "initTutorialChooseBook")]
		[InlineData(true, "initBookViewer")]
		public void ConfiguredTutorialBookComesFirstUntilItsScreenWasSeen(bool seen, string expectedState)
		{
			WriteSpilData(Config.Replace("\"tutorialBooks\": []", "\"tutorialBooks\": [ { \"bookId\": \"book1\" } ]"));
			SaveGameState("{\"tutorialData\":{\"bookTuturialScreen\":" + (seen ? "true" : "false") + "}}");
			Boot();

			Assert.Equal(expectedState, RunToRoute());
		}
	}
}
