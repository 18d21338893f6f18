/*
 * Builds the template's single-scene flow on hand-made view and popup objects and checks which
 * state and views result. Every scene object hangs off one GameComponents, shared through a
 * ComponentsProvider or passed directly, and the flow is built on that same container. Objects are
 * created inactive and switched on only after their fields are set. Run frames and the log handler
 * test that an initializer in a scene that never becomes active fails silently rather than
 * throwing.
 */
using System.Collections.Generic;
using AppTemplateMaxi;
using GarraVel;
using GarraVel.SFX;
using Stories.Tests.Media;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Stories.Tests.Framework
{
	public class TemplateFlowTests : EngineTest
	{
		/// <summary>A view manager with its loader and the named views, on an object left inactive for the test to finish.</summary>
		static SimpleViewManager InactiveViews(params string[] names)
		{
			var scene = new GameObject("Views");
			// Components added to an inactive object do not run their start-up until it is
			// switched on, so the views and loader fields set below are in place first.
			scene.SetActive(false);
			var views = scene.AddComponent<SimpleViewManager>();
			views.loader = new GameObject("Loader");
			views.views = new List<GameObject>();
			foreach (string name in names)
				views.views.Add(new GameObject(name));
			return views;
		}

		[Fact]
		public void SingleSceneFlowPassesThroughItsInitStatesToTheMainMenu()
		{
			var views = InactiveViews("MainMenu", "LevelSelector");
			views.gameObject.SetActive(true);
			var components = new GameComponents();
			components.Register(views, typeof(IViewManager));
			components.Register(new EventDispatcher("app"), typeof(IEventDispatcher));
			components.Register(MediaScene.Sounds(), typeof(SoundManager));

			var flow = new SingleSceneApplicationFlow(components);
			flow.Enter();

			// Entering the flow is expected to run all its init states in that same call, ending
			// with only the first view shown and the loader hidden.
			Assert.Same(flow.mainmenu, flow.CurrentState);
			Assert.True(views.views[0].activeSelf);
			Assert.False(views.views[1].activeSelf);
			Assert.False(views.loader.activeSelf);
		}

		[Fact]
		public void PlayInTheLevelInfoPopupTakesTheLevelSelectorToGameplay()
		{
			var views = InactiveViews("MainMenu", "LevelSelector", "Gameplay");
			var scene = views.gameObject;
			// The provider carries a single GameComponents, which the level selector, popup, HUD
			// and flow all read.
			var provider = ScriptableObject.CreateInstance<ComponentsProvider>();
			provider.components = new GameComponents();
			var levels = scene.AddComponent<LevelSelectorManager>();
			levels.componentProvider = provider;
			levels.buttonPrefab = new GameObject("Level").AddComponent<LevelSelectorButton>();
			levels.scrollListContent = views.views[1].transform;
			var popup = new GameObject("LevelInfo");
			// The popup stays inactive until the flow has reached the level selector, so it starts
			// up in that state.
			popup.SetActive(false);
			var info = popup.AddComponent<LevelInfoPopup>();
			info.componentsProvider = provider;
			info.playButton = popup.AddComponent<Button>();
			var dispatcher = new EventDispatcher("app");
			provider.components.Register(views, typeof(IViewManager));
			provider.components.Register(dispatcher, typeof(IEventDispatcher));
			provider.components.Register(MediaScene.Sounds(), typeof(SoundManager));
			provider.components.Register(new SessionData());
			provider.components.Register(new RAMDataStore(), typeof(IDataStore));
			provider.components.Register(scene.AddComponent<PopupManager>());
			provider.components.Register(scene.AddComponent<PopupFactory>());
			var hud = scene.AddComponent<GameplayHUD>();
			hud.componentProvider = provider;
			hud.levelNumber = new GameObject("Level", typeof(Text), typeof(I2.Loc.LocalizationParamsManager)).GetComponent<Text>();
			scene.SetActive(true);
			var flow = new SingleSceneApplicationFlow(provider.components);
			// The flow is registered in the same container the popup reads, as StateMachine.
			provider.components.Register(flow, typeof(StateMachine));
			flow.Enter();
			dispatcher.Dispatch("goToLevelSelector");
			Assert.Same(flow.levelselector, flow.CurrentState);

			popup.SetActive(true);
			info.playButton.onClick.Invoke();

			Assert.Same(flow.gameplay, flow.CurrentState);
		}

		[Fact]
		public void ScrollMapInitializerInASceneThatIsNotActiveWaitsQuietly()
		{
			var provider = ScriptableObject.CreateInstance<ComponentsProvider>();
			provider.components = new GameComponents();
			var initializer = new GameObject("ScrollMap").AddComponent<ScrollMapStateInitializer>();
			initializer.componentProvider = provider;
			var errors = new List<string>();
			// Only entries of type Exception count. The test fails if the initializer logs any
			// while it waits in a scene that is not active, or while it is destroyed.
			Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Exception) errors.Add(message); };

			EngineHost.Run(3);
			Object.Destroy(initializer.gameObject);
			EngineHost.Run(1);

			Assert.Empty(errors);
		}
	}
}
