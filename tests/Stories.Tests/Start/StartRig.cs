using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using AppTemplateMaxi;
using GarraVel;
using SpilGames.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Stories.Tests.Start
{
	/// <summary>
	/// Base of the start tests: the first scene built as the start program (Host/Program.cs) builds
	/// it, over a publisher data file and an asset-bundle manifest the test writes.
	/// </summary>
	public abstract class StartTest : EngineTest
	{
		/// <summary>A game config with chapters out of order and a sound bundle in a folder.</summary>
		protected const string Config = @"{ ""autoPlaySpeed"": [ { ""speedID"": 0, ""charactersPerSecond"": 20 }, { ""speedID"": 1, ""charactersPerSecond"": 30 }, { ""speedID"": 2, ""charactersPerSecond"": 60 } ], ""tutorialBooks"": [],
			""soundList"": [ { ""bundleId"": ""sounds/forest"" } ],
			""books"": [ { ""bookId"": ""book1"", ""category"": ""other"", ""isReleased"": true, ""isRemote"": true, ""loadingScreens"": [ ""l1"" ],
				""tokensConfig"": [], ""customziationData"": [],
				""chapters"": [ { ""chapterNumber"": 2, ""chapterBundle"": { ""bundleId"": ""c2"" } }, { ""chapterNumber"": 1, ""chapterBundle"": { ""bundleId"": ""c1"" } } ] },
				{ ""bookId"": ""book2"", ""category"": ""other"", ""hideInBookViewer"": true, ""tokensConfig"": [], ""customziationData"": [], ""chapters"": [] } ] }";

		protected const string GameData = @"""gameData"": { ""currencies"": [ { ""id"": 100015, ""name"": ""Diamonds"", ""initialValue"": 20 } ],
			""items"": [ { ""id"": 100284, ""name"": ""Ticket"", ""initialValue"": 2 }, { ""id"": 100285, ""name"": ""Bookmark"", ""initialValue"": 0 } ], ""bundles"": [] },
			""packages"": [ { ""packageId"": ""diamonds_small"", ""items"": [ { ""id"": ""100015"", ""value"": ""50.0"" } ] } ], ""promotions"": [],
			""rewardTokens"": { ""reward1"": [ { ""id"": ""100015"", ""amount"": 5 } ] }";

		protected ComponentsProvider provider;
		/// <summary>More objects for the first scene (under the inactive Bootstrap root), made before it starts.</summary>
		protected Action<GameObject> firstSceneExtras;
		protected Bootstrap bootstrap;
		readonly string spilDataPath = Spil.DataFilePath;
		LocalServer.Server server;

		protected StartTest()
		{
			Application.version = "1.0.0";
			ResetStatics(typeof(BasicComponentsInitializer));
			// A new SDK object starts a fresh SDK instance once an earlier one is destroyed.
			UnityEngine.Object.DestroyImmediate(new GameObject("old sdk").AddComponent<Spil>().gameObject);
			WriteSpilData(Config);
		}

		public override void Dispose()
		{
			base.Dispose();
			Spil.DataFilePath = spilDataPath;
			if (server != null)
				server.Dispose();
			ResetStatics(typeof(BasicComponentsInitializer));
		}

		protected GameComponents components { get { return provider.components; } }

		protected StoriesPlatformAppFlow flow { get { return components.TryGet<StoriesPlatformAppFlow>(); } }

		/// <summary>The publisher's data file: remote config "GameConfig" (raw text), game data and packages.</summary>
		protected void WriteSpilData(string gameConfig)
		{
			Directory.CreateDirectory(dataFolder);
			Spil.DataFilePath = Path.Combine(dataFolder, "SpilGameData.json");
			File.WriteAllText(Spil.DataFilePath, "{ \"config\": { \"GameConfig\": " + gameConfig + " }, " + GameData + " }");
		}

		/// <summary>The replacement server (stubs/LocalServer) on a free port, and a host map that sends the connectivity
		/// check's and the image host's names there.</summary>
		protected void ServeOutsideHosts()
		{
			server = LocalServer.Server.Start(Path.Combine(AppContext.BaseDirectory, "LocalServer"), 0);
			string address = "\"127.0.0.1:" + server.Port + "\"";
			Directory.CreateDirectory(Path.Combine(Application.dataPath, "Data"));
			File.WriteAllText(Path.Combine(Application.dataPath, "Data", "NetworkHosts.json"),
				"{ \"clients3.google.com\": " + address + ", \"storage.googleapis.com\": " + address + " }");
		}

		/// <summary>The player's saved game state, as the SDK keeps it.</summary>
		protected void SaveGameState(string json)
		{
			Spil.Instance.SetPrivateGameState(json);
		}

		/// <summary>Builds the first scene with the start program's own code (Program.FirstScene), adds the
		/// test's extras under the inactive Bootstrap root and activates it in scene order.</summary>
		protected void Boot()
		{
			string bundles = Path.Combine(dataFolder, "AssetBundles");
			WriteBundle(Path.Combine(bundles, Application.version, "android", "android"), "AssetBundleManifest", "{\"bundles\": {}}");

			List<GameObject> scene = Program.FirstScene(new Uri(bundles).AbsoluteUri);
			bootstrap = scene[0].GetComponent<Bootstrap>();
			provider = bootstrap.componentsProvider;
			if (firstSceneExtras != null)
				firstSceneExtras(scene[0]);
			foreach (GameObject go in scene)
				go.SetActive(true);
		}

		/// <summary>The app started again on the same device: a fresh engine, the saved data kept.</summary>
		protected void Restart()
		{
			PlayerPrefs.Save();
			EngineHost.Reset();
			ResetStatics(typeof(BasicComponentsInitializer));
			UnityEngine.Object.DestroyImmediate(new GameObject("old sdk").AddComponent<Spil>().gameObject);
			Boot();
		}

		/// <summary>Collects the events of that name the game's dispatcher sends.</summary>
		protected List<Event> Listen(string name)
		{
			List<Event> heard = new List<Event>();
			components.Get<IEventDispatcher>().Register(name, heard.Add);
			return heard;
		}

		/// <summary>Runs frames until the publisher handshake has started the flow (the login state has routed on).</summary>
		protected string RunToRoute()
		{
			Xunit.Assert.True(EngineHost.RunUntil(() => flow != null && flow.CurrentState != null && flow.CurrentStateName != "Login", 120), "the flow did not leave the login state");
			return flow.CurrentStateName;
		}

		/// <summary>An asset bundle file: a zip of its assets (asset name, text, asset name, text...).</summary>
		protected static void WriteBundle(string path, params string[] assetsAndTexts)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.Delete(path);
			using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
				for (int i = 0; i < assetsAndTexts.Length; i += 2)
					using (StreamWriter writer = new StreamWriter(zip.CreateEntry(assetsAndTexts[i]).Open()))
						writer.Write(assetsAndTexts[i + 1]);
		}

		/// <summary>An object of a scene being built, inactive until the scene is complete.</summary>
		protected static GameObject Inactive(string name, Scene scene)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			SceneManager.MoveGameObjectToScene(go, scene);
			return go;
		}

		protected static GameObject Child(string name, GameObject parent)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		protected void Registerer(GameObject go, params MonoBehaviour[] list)
		{
			Program.Registerer(go, provider, list);
		}

		/// <summary>The start's static flags and callbacks, as a fresh process has them.</summary>
		static void ResetStatics(Type type)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!field.IsInitOnly && !field.IsLiteral)
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
		}
	}
}
