using System.Collections.Generic;
using System.IO;
using AppTemplateMaxi;
using GarraVel;
using SpilGames.Unity;
using UnityEngine;

namespace Stories.Tests.Story
{
	/// <summary>
	/// Base of the story and economy tests: builds what the start program and the gameplay scene
	/// hold (service registry, event dispatcher, game config, the publisher SDK over a data file
	/// the test writes, wallet, inventory, shop, save synchronizer) and can add a StoriesTraverser.
	/// </summary>
	public abstract class StoryTest : EngineTest
	{
		/// <summary>Diamonds 100015, tickets 100284, bookmarks 100285, a premium choice item and a token item, with bundles.</summary>
		protected const string SpilData = @"{ ""config"": {}, ""gameData"": {
			""currencies"": [ { ""id"": 100015, ""name"": ""Diamonds"", ""initialValue"": 20 } ],
			""items"": [ { ""id"": 100284, ""name"": ""Ticket"", ""initialValue"": 2 }, { ""id"": 100285, ""name"": ""Bookmark"", ""initialValue"": 0 },
				{ ""id"": 100302, ""name"": ""b1_premium"", ""initialValue"": 0 }, { ""id"": 100303, ""name"": ""rose"", ""initialValue"": 0 } ],
			""bundles"": [ { ""id"": 200001, ""name"": ""Bookmark"", ""prices"": [ { ""currencyId"": 100015, ""value"": 10 } ], ""items"": [ { ""id"": 100285, ""amount"": 1 } ] },
				{ ""id"": 200002, ""name"": ""b1_premium"", ""prices"": [ { ""currencyId"": 100015, ""value"": 15 } ], ""items"": [ { ""id"": 100302, ""amount"": 1 } ] } ] },
			""packages"": [ { ""packageId"": ""diamonds_small"", ""items"": [ { ""id"": ""100015"", ""value"": ""50.0"" } ] } ], ""promotions"": [] }";

		protected const string Config = @"{ ""KEY_REGEN_TIME_IN_S"": 600, ""MAX_KEY_COUNT"": 5, ""SYNC_NODE_COUNT"": 1, ""TIMED_CHOICE_TIME"": 0.2,
			""books"": [ { ""bookId"": ""book1"", ""bookName"": ""B1"", ""customziationData"": [], ""tokensConfig"": [ { ""tokenItemName"": ""rose"", ""tokenCount"": 3 } ],
				""chapters"": [ { ""chapterNumber"": 2, ""chapterBundle"": { ""bundleTimeStamp"": 7 } }, { ""chapterNumber"": 1, ""chapterBundle"": { ""bundleTimeStamp"": 7 } } ],
				""characterChapters"": [ { ""chapterNumber"": 101, ""chapterBuyItem"": ""b1_premium"", ""associatedToken"": ""rose"", ""trackingID"": ""1"", ""chapterBundle"": { ""bundleTimeStamp"": 7 } } ] } ] }";

		string spilDataPath;
		protected readonly GameComponents components = new GameComponents();
		protected readonly EventDispatcher events = new EventDispatcher("test");
		protected GameConfig config;
		protected PlayerWallet wallet;
		protected PlayerInventory inventory;
		protected StoriesShop shop;
		protected GameStateDataSynchronizer sync;
		protected StoriesTraverser traverser;

		protected StoryTest()
		{
			spilDataPath = Spil.DataFilePath;
			Spil.DataFilePath = Path.Combine(dataFolder, "SpilGameData.json");
			Directory.CreateDirectory(dataFolder);
			File.WriteAllText(Spil.DataFilePath, SpilData);
			// The SDK object starts a fresh SDK instance once an earlier one is destroyed.
			Object.DestroyImmediate(new GameObject("old sdk").AddComponent<Spil>().gameObject);
			new GameObject("Spil").AddComponent<Spil>();
			var sounds = new GameObject("SoundManager");
			sounds.SetActive(false);
			sounds.AddComponent<GarraVel.SFX.SoundManager>().masterMixer = new UnityEngine.Audio.AudioMixer();
			sounds.SetActive(true);
		}

		public override void Dispose()
		{
			base.Dispose();
			Spil.DataFilePath = spilDataPath;
		}

		/// <summary>Registers the services as the start program does (Bootstrap, BasicComponentsInitializer).</summary>
		protected void StartServices()
		{
			config = JsonUtility.FromJson<GameConfig>(Config);
			config.Init();
			components.Register(events, typeof(IEventDispatcher));
			components.Register(config);
			wallet = new PlayerWallet();
			inventory = new PlayerInventory();
			shop = new StoriesShop();
			sync = new GameStateDataSynchronizer();
			components.Register(wallet);
			components.Register(inventory);
			components.Register(shop);
			components.Register(sync);
			wallet.Init(events);
			inventory.Init(events);
			shop.Init(events);
			shop.CacheBundles();
			sync.Init(components);
			var premium = new PremiumChoicesProvider();
			premium.Init(components);
			components.Register(premium);
		}

		/// <summary>Loads a chapter into a StoriesTraverser as GameplayStateInitializer and GameplayState.StartBook do.</summary>
		protected void LoadChapter(string bookJson, int chapter = 1)
		{
			var provider = ScriptableObject.CreateInstance<ComponentsProvider>();
			provider.components = components;
			var go = new GameObject("traverser");
			go.SetActive(false);
			traverser = go.AddComponent<StoriesTraverser>();
			traverser.provider = provider;
			go.SetActive(true);
			traverser.Init(bookJson);
			traverser.SetCurrentVariant(chapter, "");
			traverser.FillProgressData(chapter);
			traverser.InitializePremiumProvider();
			var seen = sync.data.tutorialData;
			seen.regularChoice = seen.timedChoice = seen.premiumChoice = seen.bookmark = seen.tokenGained = true;
			sync.BindTraverser(traverser);
			sync.SetCurrentChapter("book1", chapter);
		}

		protected void Listen(string name, System.Action<GarraVel.Event> handler)
		{
			events.Register(name, handler);
		}

		/// <summary>Plays the dialogue UI's part: reports the box shown and taps or picks an option.</summary>
		protected void Tap(BoxDialogOption option = null)
		{
			events.Dispatch(new StoryFlowEvent(StoryFlowEvent.CONTINUE_STORY, option));
		}
	}

	/// <summary>Writes small chapters in the exported story format (see the traverser's parser).</summary>
	public static class Book
	{
		public static string Of(string variables, params string[] models)
		{
			return WithEnums(variables, "", models);
		}

		public static string WithEnums(string variables, string enums, params string[] models)
		{
			return "{\"GlobalVariables\":[{\"Namespace\":\"B1\",\"Variables\":[" + variables + "]}],\"ObjectDefinitions\":[" + enums + "],\"Packages\":[{\"Models\":[" + string.Join(",", models) + "]}]}";
		}

		public static string Var(string name, string type, string value)
		{
			return "{\"Variable\":\"" + name + "\",\"Type\":\"" + type + "\",\"Value\":\"" + value + "\"}";
		}

		public static string Chapter(int number, string first, string id = "CH", string variant = "")
		{
			return "{\"Type\":\"Chapter\",\"Properties\":{\"Id\":\"" + id + "\",\"TechnicalName\":\"Chp" + number + "\",\"InputPins\":[{\"Id\":\"" + id + "-in\",\"Connections\":[" + To(first) + "]}],\"OutputPins\":[{\"Id\":\"" + id + "-out\",\"Connections\":[]}]},\"Template\":{\"Chapter\":{\"chapterNumber\":" + number + ",\"Variant\":\"" + variant + "\"}}}";
		}

		/// <summary>A flow node whose input pin holds a condition and whose output pin holds actions and leads to the targets ("CH" is the chapter's end).</summary>
		public static string Node(string type, string id, string text, string condition, string actions, string template, params string[] targets)
		{
			var connections = new List<string>();
			foreach (string t in targets)
				connections.Add(To(t));
			return "{\"Type\":\"" + type + "\",\"Properties\":{\"Id\":\"" + id + "\",\"TechnicalName\":\"" + id + "\",\"Parent\":\"CH\",\"Text\":\"" + text + "\",\"InputPins\":[{\"Id\":\"" + id + "-in\",\"Text\":\"" + condition + "\",\"Connections\":[]}],\"OutputPins\":[{\"Id\":\"" + id + "-out\",\"Text\":\"" + actions + "\",\"Connections\":[" + string.Join(",", connections) + "]}]}" + (template == null ? "" : ",\"Template\":" + template) + "}";
		}

		public static string Line(string id, string text, params string[] targets)
		{
			return Node("SimpleDialogue", id, text, "", "", null, targets);
		}

		public static string Option(string id, string text, string actions, string optionTemplate, params string[] targets)
		{
			return Node("DialogueOption", id, text, "", actions, "{\"DialogueOption\":{" + optionTemplate + "}}", targets);
		}

		static string To(string target)
		{
			return "{\"Target\":\"" + target + "\",\"TargetPin\":\"" + target + (target.StartsWith("CH") ? "-out" : "-in") + "\"}";
		}
	}
}
