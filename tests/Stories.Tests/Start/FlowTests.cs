/*
 * Builds, through a SceneManager.sceneLoaded handler, the objects that the LoadingScene and
 * BookViewer scenes would contain, at the moment each scene loads. The tests then drive the booted
 * flow into the library, the chapter list, a chapter start, or a push reward. The handler keeps
 * the views, the chapter list, the diamond counter and the loading screen in fields so that the
 * tests can inspect them. Part fills a UI component's public fields by reflection with child
 * objects, recursing into fields of types from the same assembly as their owner. Objects that must
 * survive scene loads are made with Prefab.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using AppTemplateMaxi;
using GarraVel;
using Stories.BookViewer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Stories.Tests.Start
{
	/// <summary>
	/// The screen flow from the start to the library: the loading scene, the library scene loaded
	/// additively, its view switched on, or the chapter list of a saved book. The scenes' objects are
	/// made as the scenes would hold them.
	/// </summary>
	public class FlowTests : StartTest
	{
		/// <summary>
		/// These fields stay null until OnSceneLoaded has seen the matching scene.
		/// </summary>
		GameObject bookViewerView, chapterViewerView;
		UIChapterViewer chapterList;
		UIDiamondCounter diamondCounter;
		LoadingProgressScreen loadingScreen;
		/// <summary>
		/// Scene names in load order, compared exactly by the library test.
		/// </summary>
		readonly List<string> loadedScenes = new List<string>();

		/// <summary>
		/// The subscription is made in the constructor, so it is in place before any test calls
		/// Boot.
		/// </summary>
		public FlowTests()
		{
			// The library lists no book: its shelves stay empty.
			WriteSpilData(Config.Replace("\"isReleased\": true,", "\"hideInBookViewer\": true,"));
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		/// <summary>
		/// Every object is created inactive and activated only after its fields are set, so the
		/// components' Awake and OnEnable see complete references.
		/// </summary>
		void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			loadedScenes.Add(scene.name);
			if (scene.name == "LoadingScene")
			{
				// Text, Downloading, Tip and Slider are separate inactive scene roots. Only this
				// LoadingProgressScreen object is switched on at the end.
				GameObject go = Inactive("LoadingProgressScreen", scene);
				loadingScreen = go.AddComponent<LoadingProgressScreen>();
				loadingScreen.componentProvider = provider;
				loadingScreen.loadingImage = go.AddComponent<Image>();
				loadingScreen.loadingText = Inactive("Text", scene).AddComponent<Text>();
				loadingScreen.downloadingText = Inactive("Downloading", scene).AddComponent<Text>();
				loadingScreen.tipText = Inactive("Tip", scene).AddComponent<Text>();
				loadingScreen.loadingSlider = Inactive("Slider", scene).AddComponent<Slider>();
				go.SetActive(true);
			}
			else if (scene.name == "BookViewer")
			{
				// Views stays inactive until the SetActive call at the end, so that ViewManager,
				// UIBookViewer and the registerer start with their lists and providers assigned.
				GameObject root = Inactive("Views", scene);
				root.AddComponent<Canvas>();
				bookViewerView = Child("BookViewer", root);
				chapterViewerView = Child("ChapterViewer", root);
				ViewManager views = root.AddComponent<ViewManager>();
				views.views = new List<GameObject> { bookViewerView, chapterViewerView };
				// The loader's LoadingProgressScreen gets its Image, Text and Slider fields filled
				// by Part.
				views.loader = Part<LoadingProgressScreen>(root, "Loader").gameObject;

				UIBookViewer library = bookViewerView.AddComponent<UIBookViewer>();
				library.componentsProvider = provider;
				library.standardLayout = Layout("Standard", bookViewerView);
				library.bookCoverLayout = Layout("BookCover", bookViewerView);

				// Part builds the chapterImage child because its type comes from the same assembly
				// as UIChapterViewer. That is why chapterImage.image already exists here.
				chapterList = Part<UIChapterViewer>(chapterViewerView, "ChapterList");
				chapterList.chapterImage.image.sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
				// chapterScrollRect is a ScrollRect from another assembly, so Part adds it bare
				// and its viewport is set here by hand.
				chapterList.chapterScrollRect.viewport = chapterList.paginationContainer;
				chapterList.chapterPaginationPrefab = Part<UIChapterPaginatorDot>(Prefab("Dot"), "Dot");

				diamondCounter = Part<UIDiamondCounter>(root, "Diamonds");
				root.AddComponent<UICurrencyGainAnimation>().componentsProvider = provider;

				// The registerer puts views, library and chapterList into the shared provider.
				// When the root activates, the flow can then find them through components.
				GameComponentRegisterer registerer = root.AddComponent<GameComponentRegisterer>();
				registerer.componentProvider = provider;
				registerer.components = new MonoBehaviour[] { views, library, chapterList };
				root.SetActive(true);
			}
		}

		/// <summary>
		/// Builds one library layout, used for both the standard and the book-cover slot.
		/// Categories go under the layout's own transform, and the slot prefabs are
		/// DontDestroyOnLoad roots.
		/// </summary>
		UIBookViewerStandardLayout Layout(string name, GameObject parent)
		{
			UIBookViewerStandardLayout layout = Child(name, parent).AddComponent<UIBookViewerStandardLayout>();
			layout.categoryContainer = layout.transform;
			layout.categorySlotPrefab = Prefab("CategorySlot").AddComponent<UICategorySlot>();
			layout.bookSlotPrefab = Prefab("BookSlot").AddComponent<UIBookSlot>();
			layout.promoContainer = Child("Promos", layout.gameObject).AddComponent<UIPromoContainer>();
			layout.promoContainer.componentsProvider = provider;
			layout.promoContainer.loadingImage = layout.promoContainer.gameObject.AddComponent<Image>();
			layout.promoContainer.uiPromoImage = layout.promoContainer.gameObject.AddComponent<UISwipeImage>();
			return layout;
		}

		/// <summary>A part of a scene's UI: every unset object field given a child of its type, the project's own parts built the same way one level down.</summary>
		T Part<T>(GameObject parent, string name) where T : Component
		{
			return (T)Part(typeof(T), parent, name);
		}

		/// <summary>
		/// When inner is false, only the component is added and its fields are left as they are.
		/// This is used for types from another assembly than the owner.
		/// </summary>
		Component Part(System.Type type, GameObject parent, string name, bool inner = true)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent.transform, false);
			// A Transform type reuses the new object's RectTransform instead of adding a second
			// transform.
			Component part = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
			if (!inner)
				return part;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				// The check uses Unity's != null, so a reference to a destroyed object counts as
				// unset and is rebuilt. Non-Unity fields such as strings and numbers are never
				// touched.
				if (field.GetValue(part) is UnityEngine.Object set && set != null)
					continue;
				// GameObject fields get a bare child, ComponentsProvider fields get the test's
				// provider, arrays get a zero-length array, and concrete Component fields get a
				// child part named after the field. Abstract component types are left unset.
				if (field.FieldType == typeof(GameObject))
					field.SetValue(part, Child(field.Name, go));
				else if (field.FieldType == typeof(ComponentsProvider))
					field.SetValue(part, provider);
				else if (field.FieldType.IsArray)
					field.SetValue(part, System.Array.CreateInstance(field.FieldType.GetElementType(), 0));
				else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract)
					field.SetValue(part, Part(field.FieldType, go, field.Name, field.FieldType.Assembly == type.Assembly));
			}
			return part;
		}

		/// <summary>An asset, not a scene object: scene loads leave it.</summary>
		static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			// DontDestroyOnLoad keeps prefabs alive when LoadingScene is unloaded, as the first
			// test asserts.
			Object.DontDestroyOnLoad(go);
			return go;
		}

		[Fact]
		public void NewPlayerGoesThroughTheLoadingSceneToTheLibraryView()
		{
			Boot();
			Assert.Equal("initBookViewer", RunToRoute());

			// Allows up to 600 frames for the loading scene to finish and the flow to reach the
			// library.
			Assert.True(EngineHost.RunUntil(() => flow.CurrentStateName == "Book Viewer", 600));

			// Exactly these two scenes are loaded, in this order.
			Assert.Equal(new[] { "LoadingScene", "BookViewer" }, loadedScenes);
			Assert.False(SceneManager.GetSceneByName("LoadingScene").IsValid());
			// The library state is reached no earlier than two seconds of game time.
			Assert.True(Time.time >= 2f);
			Assert.Equal(1f, loadingScreen.loadingSlider.value);
			Assert.True(bookViewerView.activeSelf);
			Assert.False(chapterViewerView.activeSelf);
			Assert.Equal(GameScreen.BOOK_VIEWER, components.Get<GameStateDataSynchronizer>().data.currentScreenData.currentScreen);
		}
	
		[Fact]
		public void LibraryAsksForASplashScreenTwoSecondsInWhenNoDailyBonusIsOffered()
		{
			// A value of -1 means the splash request has not come yet, since Time.time is never
			// negative.
			float askedAt = -1f;
			Boot();
			SpilGames.Unity.Spil.Instance.OnSplashScreenNotAvailable += () => askedAt = Time.time;
			Assert.True(EngineHost.RunUntil(() => flow.CurrentStateName == "Book Viewer", 600));
			float shownAt = Time.time;

			Assert.True(EngineHost.RunUntil(() => askedAt >= 0f, 300));

			Assert.False(components.Get<SessionData>().showDailyLogin);
			// A worked case: shown at t = 5.0 s and asked at 7.05 s gives 2.05, which is inside
			// the 2.0 to 2.1 window that leaves room for frame steps.
			Assert.InRange(askedAt - shownAt, 2f, 2.1f);
			Assert.Equal("Book Viewer", flow.CurrentStateName);
		}

		/// <summary>A saved player on book 1's chapter list (banner1, served by the image host) starts there.</summary>
		void BootToTheChapterList(string config)
		{
			// Only book1's bookId text is matched, so only book1 gains the banner id.
			WriteSpilData(config.Replace("\"bookId\": \"book1\",", "\"bookId\": \"book1\", \"bookBannerId\": \"banner1\","));
			// currentScreen 2 is the chapter viewer for book1, which routes the login to
			// returnToBookViewer.
			SaveGameState("{\"currentScreenData\":{\"currentScreen\":2,\"bookId\":\"book1\"}}");
			// Connectivity checks and banner downloads go to the local server, so the chapter list
			// can get its banner.
			ServeOutsideHosts();
			Boot();
			Assert.Equal("returnToBookViewer", RunToRoute());
			Assert.True(Media.MediaScene.StepUntil(() => flow.CurrentStateName == "ChapterViewer"), "the chapter list did not open: " + flow.CurrentStateName);
		}

		[Fact]
		public void ChapterListOpensOnceItsBannerArrivesFromTheImageHost()
		{
			BootToTheChapterList(Config);

			// The banner is looked up by the same full URL that the game builds from the book and
			// banner ids.
			Assert.NotNull(components.Get<ImageLoader>().GetLoadedImage("https://storage.googleapis.com/assets.stories.example/books/chapterImages/book1/hd/banner1.png"));
			Assert.True(chapterViewerView.activeSelf);
		}

		/// <summary>Book 1's chapter 1 costs the 2 tickets a new player has.</summary>
		[Fact]
		public void PlayOnTheChapterListSpendsTheChapterTicketsAndStartsIt()
		{
			// Chapter 1 is made released with a play cost of 2, which matches the 2 Tickets that
			// GameData gives a new player.
			BootToTheChapterList(Config.Replace("{ \"chapterNumber\": 1,", "{ \"chapterNumber\": 1, \"isReleased\": true, \"playCost\": 2,"));

			chapterList.OnPlayChapterClicked();
			EngineHost.Run(2);

			Assert.Equal("initGameplay", flow.CurrentStateName);
			// Two tickets minus a cost of 2 leaves 0 keys.
			Assert.Equal(0, components.Get<PlayerInventory>().keys);
			GameplayStateData started = flow.GetObject<GameplayStateData>("GAMEPLAY_DATA");
			// The handed-over gameplay data names book1, chapter 1, and a fresh start rather than
			// a restart.
			Assert.True(started.bookId == "book1" && started.chapter == 1 && !started.restart);
		}

		/// <summary>A push reward of 13 diamonds arrives while the library is shown.</summary>
		[Fact]
		public void PushRewardInTheLibraryIsInTheGameWalletAndTheCounterEndsThere()
		{
			firstSceneExtras = root =>
			{
				// The prefab is made inactive before its component is added, so the prefab itself
				// never runs Awake. Only the popups created from it do.
				GameObject prefab = Prefab("PushNotificationRewardPopup");
				prefab.SetActive(false);
				PushNotificationRewardPopup popup = prefab.AddComponent<PushNotificationRewardPopup>();
				popup.headerText = Child("Header", prefab).AddComponent<Text>();
				popup.rewardAmountText = Child("Amount", prefab).AddComponent<Text>();
				popup.descriptionText = Child("Description", prefab).AddComponent<Text>();
				popup.diamond = Child("Diamond", prefab);
				// The true argument lets GetComponentInChildren find the PopupFactory under the
				// still-inactive first-scene root.
				root.GetComponentInChildren<PopupFactory>(true).popupPrefabs.Add(new PopupFactory.StringGameObjectPair { Key = "PushNotificationRewardPopup", Value = prefab });
			};
			Boot();
			Assert.True(EngineHost.RunUntil(() => flow.CurrentStateName == "Book Viewer", 600));
			PopupManager popups = components.Get<PopupManager>();
			// The listener is registered before the push arrives, so the animation's end event is
			// counted.
			List<GarraVel.Event> done = Listen("POPUP_DIAMOND_ANIMATION_COMPLETE");

			SpilGames.Unity.Spil.Instance.ReceivePushNotification(@"{ ""data"": { ""eventData"": { ""currencyId"": 100015, ""currencyName"": ""Diamonds"", ""reward"": 13 } } }");
			EngineHost.Step(); // the SDK hands it on in the next frame

			// The starting balance of 20 diamonds plus the reward of 13 gives 33, both in the
			// SDK's balance and in the game's wallet.
			Assert.Equal(33, SpilGames.Unity.Spil.PlayerData.GetCurrencyBalance(100015));
			Assert.Equal(33, components.Get<PlayerWallet>().diamonds);
			Assert.True(EngineHost.RunUntil(() => popups.CurrentPopup is PushNotificationRewardPopup && popups.CurrentPopup.popupState == PopupState.Showed, 120));
			popups.CurrentPopup.Close();
			// The popup is closed first, and the counter is then checked once the diamond
			// animation event has fired.
			Assert.True(EngineHost.RunUntil(() => done.Count == 1, 120), "the diamond animation did not end");
			Assert.Equal("33", diamondCounter.amountText.text);
		}
	}
}
