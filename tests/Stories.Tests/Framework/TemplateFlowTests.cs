using System.Collections.Generic;
using AppTemplateMaxi;
using GarraVel;
using GarraVel.SFX;
using Stories.Tests.Media;
using UnityEngine;
using Xunit;

namespace Stories.Tests.Framework
{
	public class TemplateFlowTests : EngineTest
	{
		[Fact]
		public void SingleSceneFlowPassesThroughItsInitStatesToTheMainMenu()
		{
			var scene = new GameObject("Views");
			// The object is kept inactive while its fields are filled, so the manager's Awake sees
			// the loader and views once the object is activated again.
			scene.SetActive(false);
			var views = scene.AddComponent<SimpleViewManager>();
			views.loader = new GameObject("Loader");
			views.views = new List<GameObject> { new GameObject("MainMenu"), new GameObject("LevelSelector") };
			scene.SetActive(true);
			var components = new GameComponents();
			components.Register(views, typeof(IViewManager));
			components.Register(new EventDispatcher("app"), typeof(IEventDispatcher));
			components.Register(MediaScene.Sounds(), typeof(SoundManager));

			var flow = new SingleSceneApplicationFlow(components);
			flow.Enter();

			// Entering passes through the init states to the main menu, where only the first view
			// is shown and the loader is hidden.
			Assert.Same(flow.mainmenu, flow.CurrentState);
			Assert.True(views.views[0].activeSelf);
			Assert.False(views.views[1].activeSelf);
			Assert.False(views.loader.activeSelf);
		}
	}
}
