using System.Collections.Generic;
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
	/// additively, its view switched on. The scenes' objects are made as the scenes would hold them.
	/// </summary>
	public class FlowTests : StartTest
	{
		GameObject bookViewerView, chapterViewerView;
		LoadingProgressScreen loadingScreen;
		readonly List<string> loadedScenes = new List<string>();

		public FlowTests()
		{
			// The library lists no book: its shelves stay empty.
			WriteSpilData(Config.Replace("\"isReleased\": true,", "\"hideInBookViewer\": true,"));
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			loadedScenes.Add(scene.name);
			if (scene.name == "LoadingScene")
			{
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
				GameObject root = Inactive("Views", scene);
				bookViewerView = Child("BookViewer", root);
				chapterViewerView = Child("ChapterViewer", root);
				ViewManager views = root.AddComponent<ViewManager>();
				views.views = new List<GameObject> { bookViewerView, chapterViewerView };

				UIBookViewer library = bookViewerView.AddComponent<UIBookViewer>();
				library.componentsProvider = provider;
				library.standardLayout = Layout("Standard", bookViewerView);
				library.bookCoverLayout = Layout("BookCover", bookViewerView);

				GameComponentRegisterer registerer = root.AddComponent<GameComponentRegisterer>();
				registerer.componentProvider = provider;
				registerer.components = new MonoBehaviour[] { views, library };
				root.SetActive(true);
			}
		}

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

		/// <summary>An asset, not a scene object: scene loads leave it.</summary>
		static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			Object.DontDestroyOnLoad(go);
			return go;
		}

		[Fact]
		public void NewPlayerGoesThroughTheLoadingSceneToTheLibraryView()
		{
			Boot();
			Assert.Equal("initBookViewer", RunToRoute());

			Assert.True(EngineHost.RunUntil(() => flow.CurrentStateName == "Book Viewer", 600));

			Assert.Equal(new[] { "LoadingScene", "BookViewer" }, loadedScenes);
			Assert.False(SceneManager.GetSceneByName("LoadingScene").IsValid());
			Assert.True(Time.time >= 2f);
			Assert.Equal(1f, loadingScreen.loadingSlider.value);
			Assert.True(bookViewerView.activeSelf);
			Assert.False(chapterViewerView.activeSelf);
			Assert.Equal(GameScreen.BOOK_VIEWER, components.Get<GameStateDataSynchronizer>().data.currentScreenData.currentScreen);
		}
	
		[Fact]
		public void LibraryAsksForASplashScreenTwoSecondsInWhenNoDailyBonusIsOffered()
		{
			float askedAt = -1f;
			Boot();
			SpilGames.Unity.Spil.Instance.OnSplashScreenNotAvailable += () => askedAt = Time.time;
			Assert.True(EngineHost.RunUntil(() => flow.CurrentStateName == "Book Viewer", 600));
			float shownAt = Time.time;

			Assert.True(EngineHost.RunUntil(() => askedAt >= 0f, 300));

			Assert.False(components.Get<SessionData>().showDailyLogin);
			Assert.InRange(askedAt - shownAt, 2f, 2.1f);
			Assert.Equal("Book Viewer", flow.CurrentStateName);
		}
	}
}
