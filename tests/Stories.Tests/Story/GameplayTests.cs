/*
 * Boots the app from a saved game and reaches a chapter by building scene content in code. The
 * constructor writes the game config and hooks scene loading. OnSceneLoaded fills LoadingScene and
 * Gameplay with the objects their scenes would hold, and keeps the narrator label, click area and
 * HUD amount in fields for the tests. ServeBundle writes the bundle manifest and the chapter
 * bundle into the local bundles folder. ResumeIntoTheChapter chains save, boot, bundle and popups
 * in that order, then runs frames until the first line shows. TapUntil then moves the story on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppTemplateMaxi;
using GarraVel;
using GarraVel.AssetBundles;
using Stories.Tests.Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Stories.Tests.Story
{
	/// <summary>
	/// Reading a chapter as the flow joins it: a saved player resumes into gameplay, the loading
	/// scene loads the Gameplay scene (its objects made as the scene holds them), the chapter
	/// bundle comes from a local folder, and taps lead to the chapter end and its reward.
	/// </summary>
	public class GameplayTests : StartTest
	{
		/// <summary>Book 1: chapter 1 (with a reward token) in bundle c_book1_ch1, and a chapter 2.</summary>
		const string GameplayConfig = @"{ ""autoPlaySpeed"": [ { ""speedID"": 0, ""charactersPerSecond"": 30 }, { ""speedID"": 1, ""charactersPerSecond"": 30 } ], ""tutorialBooks"": [], ""soundList"": [],
			""books"": [ { ""bookId"": ""book1"", ""bookName"": ""B1"", ""category"": ""other"", ""isReleased"": true, ""isRemote"": true, ""loadingScreens"": [ ""l1"" ],
				""tokensConfig"": [], ""customziationData"": [],
				""chapters"": [ { ""chapterNumber"": 1, ""chapterName"": ""One"", ""chapterRewardToken"": ""reward1"", ""chapterBundle"": { ""bundleId"": ""c_book1_ch1"", ""fileSize"": 1 }, ""requiredBundles"": [ ""c_book1_ch1"" ] },
					{ ""chapterNumber"": 2, ""chapterBundle"": { ""bundleId"": ""c_book1_ch2"" } } ] } ] }";

		/// <summary>Saved screen 3 = GAMEPLAY on book 1 chapter 1, the chapter started.</summary>
		const string Saved = @"{ ""currentScreenData"": { ""currentScreen"": 3, ""bookId"": ""book1"", ""chapter"": 1 },
			""startedBooks"": [ { ""bookId"": ""book1"", ""chapters"": [ { ""chapterId"": 1, ""isStarted"": true, ""variables"": [], ""currentSpeakers"": [], ""hiddenSpeakers"": [], ""customizationData"": [], ""sessionTokens"": [], ""bgState"": {}, ""splitBgState"": {} } ],
				""collectedTokens"": [], ""tokenCharactersMet"": [], ""pinned"": true } ] }";

		/// <summary>
		/// These are set only when the Gameplay scene loads and BuildGameplayScene runs, so they
		/// are null until then.
		/// </summary>
		GameObject clickArea;
		Text narratorText;
		Text hudCurrencyText;

		public GameplayTests()
		{
			// Every test starts from this config. Tests that need another config write it again
			// before they boot.
			WriteSpilData(GameplayConfig);
			// Every scene load passes through OnSceneLoaded. Only the two scene names it checks
			// get objects built.
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			if (scene.name == "LoadingScene")
			{
				GameObject go = Inactive("LoadingProgressScreen", scene);
				LoadingProgressScreen loading = go.AddComponent<LoadingProgressScreen>();
				loading.componentProvider = provider;
				loading.loadingImage = go.AddComponent<Image>();
				loading.loadingText = Child("Text", go).AddComponent<Text>();
				loading.downloadingText = Child("Downloading", go).AddComponent<Text>();
				loading.tipText = Child("Tip", go).AddComponent<Text>();
				loading.loadingSlider = go.AddComponent<Slider>();
				// The loading screen is activated only after all its fields are set, so its
				// start-up sees them filled.
				go.SetActive(true);
			}
			else if (scene.name == "Gameplay")
				BuildGameplayScene(scene);
		}

		void BuildGameplayScene(Scene scene)
		{
			// The root stays inactive until the end of this method, so none of these components
			// start before their fields and the registration below are done.
			GameObject root = Inactive("Gameplay", scene);
			GameplayStateInitializer initializer = root.AddComponent<GameplayStateInitializer>();
			initializer.componentsProvider = provider;
			StoriesTraverser traverser = root.AddComponent<StoriesTraverser>();
			traverser.provider = provider;

			clickArea = Child("ClickArea", root);
			UIClickArea area = clickArea.AddComponent<UIClickArea>();
			area.componentsProvider = provider;
			clickArea.AddComponent<UISwipeImage>();
			// The click area's Button forwards clicks to area.OnClick. ExecuteEvents.Click in
			// TapUntil reaches it through this Button.
			clickArea.AddComponent<Button>().onClick.AddListener(area.OnClick);

			UIDialogBoxesManager boxes = root.AddComponent<UIDialogBoxesManager>();
			boxes.componentsProvider = provider;
			boxes.hazeColors = new UIDialogBoxesManager.ColorDictionary();
			boxes.boxAnimations = new UIDialogBoxesManager.AnimationDictionary();
			UISimpleDialogBox narrator = SimpleBox("Narrator", root);
			// Tests read this typewriter label to tell which line of the chapter is showing.
			narratorText = narrator.boxText.label;
			boxes.narratorDialogBox = narrator;
			boxes.playerDialogBox = SimpleBox("Player", root);
			boxes.playerThougtBox = SimpleBox("Thought", root);
			boxes.npcDialogBox = SimpleBox("Npc", root);
			boxes.npcDialogBoxLeft = SimpleBox("NpcLeft", root);
			boxes.establishShotBox = SimpleBox("EstablishShot", root);
			boxes.bgCharacterDialogBox = SimpleBox("BgCharacter", root);
			boxes.optionDialogBox = Box<UIOptionDialogBox>("Options", root);
			boxes.narratorOptionDialogBox = Box<UIOptionDialogBox>("NarratorOptions", root);
			boxes.establishShotOptionDialogBox = Box<UIOptionDialogBox>("EstablishShotOptions", root);
			boxes.incommingCallDialogBox = Box<UIIncommingCallDIalogBox>("Call", root);
			boxes.customizationBox = Box<UICustomizationBox>("Customization", root);
			boxes.confirmCustomizationBox = Box<UIConfirmCustomizationBox>("Confirm", root);
			boxes.customizeNameBox = Box<UICustomizeNameBox>("Name", root);
			UITutorialDialogBox tutorial = boxes.tutorialDialogBox = Box<UITutorialDialogBox>("Tutorial", root);
			// The tutorial box is not built by SimpleBox, so its header, text and show tween are
			// added one by one here.
			tutorial.headerText = Child("Title", tutorial.gameObject).AddComponent<Text>();
			tutorial.header = tutorial.headerText.gameObject;
			tutorial.boxText = Typewriter(tutorial.gameObject);
			tutorial.showAnimation = ShowTween(tutorial.gameObject);
			tutorial.premiumDecoration = Child("Premium", tutorial.gameObject);
			boxes.itemCloseupBox = Box<UIItemCloseupBox>("Closeup", root);
			boxes.itemChoiceDialogBox = Box<UIItemChooseDialogBox>("ItemChoice", root);
			// The item choice box shows its text through a simple box of its own.
			boxes.itemChoiceDialogBox.dialogBox = SimpleBox("ItemChoiceText", root);
			// The balance shown by the boxes that sell with diamonds.
			boxes.optionDialogBox.currencyText = Child("Balance", boxes.optionDialogBox.gameObject).AddComponent<Text>();
			boxes.customizationBox.currencyText = Child("Balance", boxes.customizationBox.gameObject).AddComponent<Text>();
			boxes.itemChoiceDialogBox.diamondsText = Child("Balance", boxes.itemChoiceDialogBox.gameObject).AddComponent<Text>();
			// These parts are kept inactive, as the shown chapters do not use them.
			boxes.messanger = Unused<UIMessanger>("Messanger", root);
			boxes.messanger.options = Unused<UIMessangerOptions>("Options", root);
			boxes.chirrup = Unused<UIChirrup>("Chirrup", root);

			UICharacterManager characters = root.AddComponent<UICharacterManager>();
			characters.componentsProvider = provider;
			characters.leftUICharacter = Container("Left", root);
			characters.rightUICharacter = Container("Right", root);
			characters.middleUICharacter = Container("Middle", root);
			UIBackgroundManager backgrounds = root.AddComponent<UIBackgroundManager>();
			backgrounds.componentsProvider = provider;
			backgrounds.backgroundTransitionEffect = Unused<UIBackgroundFadeTransition>("Fade", root);
			backgrounds.backgroundDreamTransitionEffect = Unused<UIBackgroundDreamEffectTransition>("Dream", root);
			backgrounds.splitScreenComponents = new MonoBehaviour[0];
			backgrounds.mainBgContainerMask = root.AddComponent<MaskEffect>();
			UITapToContinue tap = root.AddComponent<UITapToContinue>();
			GameObject tapMessage = Child("TapToContinue", root);
			tapMessage.AddComponent<CanvasGroup>();
			tapMessage.AddComponent<TweenScale>();
			tapMessage.AddComponent<TweenCanvasGroupAlpha>();
			Framework.Fields.Set(tap, "componentsProvider", provider);
			Framework.Fields.Set(tap, "tapToContinueGO", tapMessage);
			GameplaySoundsManager sounds = root.AddComponent<GameplaySoundsManager>();
			sounds.componentsProvider = provider;
			root.AddComponent<UICurrencyGainAnimation>().componentsProvider = provider;

			UIGameplayTopHUD hud = Child("TopHUD", root).AddComponent<UIGameplayTopHUD>();
			hud.componentsProvider = provider;
			hud.bookNameText = Child("BookName", hud.gameObject).AddComponent<Text>();
			// Both tween arrays are the same empty array, so the HUD has no tweens to run on
			// clicks or on context changes.
			hud.clickTweens = hud.contextualTweens = new TweenBase[0];
			hud.contextualCurrencyContainer = new GameObject("ContextualCurrency", typeof(RectTransform)).GetComponent<RectTransform>();
			hud.contextualCurrencyContainer.SetParent(hud.transform, false);
			hud.contextualCurrencyImage = Child("Icon", hud.contextualCurrencyContainer.gameObject).AddComponent<Image>();
			// The currency test reads this amount to follow the count-up in the top bar.
			hudCurrencyText = hud.contextualCurrencyText = Child("Amount", hud.contextualCurrencyContainer.gameObject).AddComponent<Text>();

			// The scene's components are passed to Registerer while the root is still inactive.
			// The root is activated only after that.
			Registerer(root, traverser, area, boxes, characters, backgrounds, tap, sounds,
				root.AddComponent<UIRenderTextureManager>(), Unused<Stories.Store.UIStoreViewer>("Store", root));
			root.SetActive(true);
		}

		/// <summary>A dialogue box as the scene holds it: a UI object with no haze images.</summary>
		static T Box<T>(string name, GameObject parent) where T : UIDialogBoxBase
		{
			T box = Rect(name, parent).gameObject.AddComponent<T>();
			// The box gets an empty array, not null, so it has no haze images to work with.
			box.hazeEffects = new Image[0];
			return box;
		}

		/// <summary>A line box with the parts its prefab gives it.</summary>
		static UISimpleDialogBox SimpleBox(string name, GameObject parent)
		{
			UISimpleDialogBox box = Box<UISimpleDialogBox>(name, parent);
			GameObject go = box.gameObject;
			box.speakerName = Child("Speaker", go).AddComponent<Text>();
			// The speaker name's object doubles as the header the box shows or hides.
			box.header = box.speakerName.gameObject;
			box.boxText = Typewriter(go);
			box.bgSizeController = go.AddComponent<GarraVel.UI.ContentSizeController>();
			box.showAnimation = ShowTween(go);
			box.animationContainer = Rect("Animation", go);
			box.frameCharacterContainer = Child("Frame", go);
			box.framedCharacterView = Rect("FramedCharacter", box.frameCharacterContainer);
			return box;
		}

		/// <summary>A box's scale-in tween with its curves, as the serialized prefab holds them.</summary>
		static TweenScale ShowTween(GameObject box)
		{
			TweenScale tween = box.AddComponent<TweenScale>();
			// In and out share one linear curve object, scaling between 0 and endScale 1.
			tween.animationIn = tween.animationOut = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			tween.endScale = Vector3.one;
			return tween;
		}

		static RectTransform Rect(string name, GameObject parent)
		{
			RectTransform rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
			// Passing false keeps the new rect's local values rather than its world position.
			rect.SetParent(parent.transform, false);
			return rect;
		}

		static TextTypewriteEffect Typewriter(GameObject box)
		{
			TextTypewriteEffect text = Child("Text", box).AddComponent<TextTypewriteEffect>();
			text.label = text.gameObject.AddComponent<Text>();
			return text;
		}

		/// <summary>A part this chapter does not show: it stays inactive, as the scene keeps it until used.</summary>
		static T Unused<T>(string name, GameObject parent) where T : Component
		{
			GameObject go = Child(name, parent);
			go.SetActive(false);
			return go.AddComponent<T>();
		}

		/// <summary>A character slot with no character in it.</summary>
		static UICharacterContainer Container(string name, GameObject parent)
		{
			UICharacterContainer container = Unused<UICharacterContainer>(name, parent);
			container.tweenPosition = container.gameObject.AddComponent<TweenPosition>();
			return container;
		}

		/// <summary>The chapter bundle's assets: a two-line chapter.</summary>
		static string[] TwoLineChapter(int chapterInBundle = 1)
		{
			// Returns an asset path followed by its JSON, so index 1 is the book text alone. The
			// lines run L1 "Hello" to L2 "Goodbye" to CH. With chapterInBundle 2, the saved
			// chapter 1 is not found in the bundle.
			return new[] { "Assets/Books/book1_ch1.json", Book.Of("", Book.Chapter(chapterInBundle, "L1"), Book.Line("L1", "Hello", "L2"), Book.Line("L2", "Goodbye", "CH")) };
		}

		/// <summary>
		/// The bundles live under the data folder, then the app version, then android.
		/// </summary>
		string bundlesFolder { get { return Path.Combine(dataFolder, "AssetBundles", Application.version, "android"); } }
		/// <summary>Another bundle the manifest lists, if any.</summary>
		string otherBundle;

		/// <summary>Serves the chapter bundle from the local bundles folder, listed in the manifest.</summary>
		void ServeBundle(params string[] assetsAndTexts)
		{
			// assetsAndTexts alternates asset paths and their contents. The manifest goes into a
			// bundle named android. It always lists c_book1_ch1, and lists otherBundle too when
			// that is set. For example, with otherBundle "sounds/forest" a second entry is added
			// before the closing braces.
			WriteBundle(Path.Combine(bundlesFolder, "android"), "AssetBundleManifest", "{\"bundles\": {\"c_book1_ch1\": {\"hash\": \"0123456789abcdef0123456789abcdef\", \"dependencies\": []}"
				+ (otherBundle == null ? "" : ", \"" + otherBundle + "\": {\"hash\": \"00112233445566778899aabbccddeeff\", \"dependencies\": []}") + "}}");
			WriteBundle(Path.Combine(bundlesFolder, "c_book1_ch1"), assetsAndTexts);
		}

		/// <summary>The gameplay popups of the first scene's popup factory, with the parts their code uses.</summary>
		void AddPopups()
		{
			// The factory comes from the first scene's components, so the popups must be added
			// after Boot.
			PopupFactory factory = components.Get<PopupFactory>();
			ChapterRewardPopup reward = PopupPrefab<ChapterRewardPopup>(factory);
			reward.diamond = Child("Diamond", reward.gameObject);
			reward.adButton = Child("AdButton", reward.gameObject);
			reward.claimButton = new GameObject("ClaimButton", typeof(RectTransform)).GetComponent<RectTransform>();
			reward.claimButton.SetParent(reward.transform, false);
			ContextualCurrencyPopup explained = PopupPrefab<ContextualCurrencyPopup>(factory);
			foreach (string image in new[] { "currencyIconTop", "currencyIconChoice" })
				Framework.Fields.Set(explained, image, Child(image, explained.gameObject).AddComponent<Image>());
			foreach (string text in new[] { "messageTextTitle", "messageTextTop", "messageTextMiddle", "messageTextBottom" })
				Framework.Fields.Set(explained, text, Child(text, explained.gameObject).AddComponent<Text>());
		}

		/// <summary>A popup prefab (an asset: scene loads leave it), listed in the factory under its class name.</summary>
		static T PopupPrefab<T>(PopupFactory factory) where T : Popup
		{
			GameObject prefab = new GameObject(typeof(T).Name, typeof(RectTransform));
			prefab.SetActive(false);
			// The prefab is inactive, so its own components never start. DontDestroyOnLoad keeps
			// it through the Gameplay scene load.
			UnityEngine.Object.DontDestroyOnLoad(prefab);
			factory.Register(typeof(T).Name, prefab);
			return prefab.AddComponent<T>();
		}

		/// <summary>Boots the saved player into chapter 1 (served in a bundle of these assets) and runs frames until its first line shows.</summary>
		void ResumeIntoTheChapter(string saved, params string[] chapterBundle)
		{
			// The save is written before Boot so the boot reads the saved gameplay screen. Bundle
			// and popups come after Boot, which the factory lookup needs. The frame limits of 600
			// and 300 turn a stalled flow into a failed assertion.
			SaveGameState(saved);
			Boot();
			ServeBundle(chapterBundle);
			AddPopups();
			Assert.Equal("initGameplay", RunToRoute());
			Assert.True(EngineHost.RunUntil(() => flow.CurrentStateName == "Gameplay", 600), "gameplay did not start: " + flow.CurrentStateName);
			Assert.True(EngineHost.RunUntil(() => narratorText.text == "Hello", 300));
		}

		/// <summary>The first line plays the sound "forest" of the bundle "sounds/forest", built in a folder.</summary>
		[Fact]
		public void ChapterWhoseSoundBundleIsInAFolderOpensAndPlaysTheSound()
		{
			WriteSpilData(GameplayConfig.Replace("\"soundList\": []", "\"soundList\": [ { \"bundleId\": \"sounds/forest\" } ]"));
			// otherBundle must be set before ServeBundle writes the manifest, or the sound bundle
			// is not listed.
			otherBundle = "sounds/forest";
			WriteBundle(Path.Combine(bundlesFolder, "sounds", "forest"), "Assets/Sounds/forest.wav", "not decoded");

			// The Sounds enum maps forest to 2, so the node's PlaySound value Sound_1: 2 names the
			// forest sound.
			ResumeIntoTheChapter(Saved, "Assets/Books/book1_ch1.json", Book.WithEnums("", "{\"Class\":\"Enum\",\"Type\":\"Sounds\",\"Values\":{\"NONE\":1,\"forest\":2}}", Book.Chapter(1, "L1"),
				Book.Node("SimpleDialogue", "L1", "Hello", "", "", "{\"DialogueData\":{},\"CharacterAnimation\":{},\"PlaySound\":{\"Sound_1\":2}}", "CH")));

			Assert.Contains(components.Get<GarraVel.SFX.SoundManager>().GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "forest");
		}

		/// <summary>The chapter's bundle and the sound bundle "sounds/forest" are loaded by the bundle manager while the flow waits to open the chapter.</summary>
		[Fact]
		public void ChapterWhoseBundlesAreAlreadyLoadedStillPlaysTheSoundOfItsSoundBundle()
		{
			WriteSpilData(GameplayConfig.Replace("\"soundList\": []", "\"soundList\": [ { \"bundleId\": \"sounds/forest\" } ]"));
			otherBundle = "sounds/forest";
			WriteBundle(Path.Combine(bundlesFolder, "sounds", "forest"), "Assets/Sounds/forest.wav", "not decoded");
			SaveGameState(Saved);
			Boot();
			ServeBundle("Assets/Books/book1_ch1.json", Book.WithEnums("", "{\"Class\":\"Enum\",\"Type\":\"Sounds\",\"Values\":{\"NONE\":1,\"forest\":2}}", Book.Chapter(1, "L1"),
				Book.Node("SimpleDialogue", "L1", "Hello", "", "", "{\"DialogueData\":{},\"CharacterAnimation\":{},\"PlaySound\":{\"Sound_1\":2}}", "CH")));
			Assert.Equal("initGameplay", RunToRoute());
			// The flow waits (its ticker stopped) while the bundle manager loads both bundles, as when an earlier screen left them loaded.
			StateMachineTicker ticker = components.Get<StateMachineTicker>();
			ticker.enabled = false;
			IAssetBundleManager bundles = components.Get<IAssetBundleManager>();
			// The bundle list has to be loaded before LoadBundle is called. Both bundles must be
			// loaded before the ticker runs the flow again.
			Assert.True(EngineHost.RunUntil(() => bundles.IsInitialized, 120), "the bundle list was not loaded");
			bundles.LoadBundle("c_book1_ch1");
			bundles.LoadBundle("sounds/forest");
			Assert.True(EngineHost.RunUntil(() => bundles.IsBundleLoaded("c_book1_ch1") && bundles.IsBundleLoaded("sounds/forest"), 120), "the bundles were not loaded");
			ticker.enabled = true;

			// The null check covers the frames before the Gameplay scene has loaded and set
			// narratorText.
			Assert.True(EngineHost.RunUntil(() => narratorText != null && narratorText.text == "Hello", 600), "the chapter did not open");
			Assert.Contains(components.Get<GarraVel.SFX.SoundManager>().GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "forest");
		}

		[Fact]
		public void SavedPlayerResumesIntoTheChapterAndItsEndCreditsTheChapterReward()
		{
			ResumeIntoTheChapter(Saved, TwoLineChapter());
			PopupManager popups = components.Get<PopupManager>();

			// Tapping first shows the second line, then reaches CH. The end of the chapter should
			// show the reward popup and credit a balance of 25 to currency 100015.
			Assert.True(TapUntil(() => narratorText.text == "Goodbye"), "the second line was not shown");
			Assert.True(TapUntil(() => popups.CurrentPopup is ChapterRewardPopup), "the chapter reward was not shown");
			Assert.Equal(25, SpilGames.Unity.Spil.PlayerData.GetCurrencyBalance(100015));
			// Listening starts before the claim closes the popup, so the diamonds update it raises
			// is captured. Its last total should be 25.
			List<GarraVel.Event> shown = Listen(DiamondsEvent.DIAMONDS_UPDATED);
			popups.CurrentPopup.Close(); // its claim button
			Assert.True(EngineHost.RunUntil(() => flow.CurrentStateName != "Gameplay", 300), "the chapter was not left");

			Assert.Equal("initGameplayChapterOverview", flow.CurrentStateName);
			Assert.Equal(25, ((DiamondsEvent)shown[shown.Count - 1]).total);
			GameStateDataSynchronizer sync = components.Get<GameStateDataSynchronizer>();
			Assert.True(sync.data.GetBook("book1").GetChapterData(1).isFinished);
			Assert.Equal(GameScreen.CHAPTER_VIEWER, sync.data.currentScreenData.currentScreen);
			// The saved game state is polled until it contains the finished chapter, for up to 120
			// frames.
			Assert.True(EngineHost.RunUntil(() => SpilGames.Unity.Spil.Instance.GetPrivateGameState().Contains("\"isFinished\":true"), 120), "the finished chapter was not saved");
		}

		[Fact]
		public void ChapterWhoseAssetIsInAFolderWithADotOpens()
		{
			// The folder name holds a dot, and the assertions inside ResumeIntoTheChapter are the
			// whole check.
			ResumeIntoTheChapter(Saved, "Assets/Books.v2/book1_ch1.json", TwoLineChapter()[1]);
		}

		/// <summary>A resumed middle character hidden on the right (side 3), with no one in the middle, is saved again as it was.</summary>
		[Fact]
		public void HiddenMiddleCharacterIsSavedWithItsOwnSide()
		{
			// The save resumes at L1 with C1 hidden on side 3. Tapping on to L2 makes the chapter
			// data change, and its one hidden entry must keep C1 and MIDDLE_RIGHT.
			ResumeIntoTheChapter(Saved.Replace("\"hiddenSpeakers\": []", "\"currentNode\": \"L1\", \"hiddenSpeakers\": [ { \"characterId\": \"C1\", \"side\": 3 } ]"),
				"Assets/Books/book1_ch1.json", Book.Of("", Book.Chapter(1, "L1"),
					"{\"Type\":\"Character\",\"Properties\":{\"Id\":\"C1\",\"TechnicalName\":\"C1\",\"DisplayName\":\"Anna\"},\"Template\":{\"Character\":{\"CharacterDefaultName\":\"Anna\"}}}",
					Book.Line("L1", "Hello", "L2"), Book.Line("L2", "Goodbye", "CH")));

			Assert.True(TapUntil(() => narratorText.text == "Goodbye"), "the second line was not shown");

			HiddenCharacterGameStateData hidden = Assert.Single(components.Get<GameStateDataSynchronizer>().data.GetBook("book1").GetChapterData(1).hiddenSpeakers);
			Assert.Equal("C1", hidden.characterId);
			Assert.Equal(CharacterSide.MIDDLE_RIGHT, hidden.side);
		}

		/// <summary>The settings slider at its fastest level with auto-play on: the boxes type at that level's speed.</summary>
		[Fact]
		public void AutoPlayAtTheFastestLevelTypesTheLinesAtThatLevelsSpeed()
		{
			// A third speed entry, speedID 2 at 60 characters per second, is added after the two
			// at 30.
			WriteSpilData(GameplayConfig.Replace(@"""charactersPerSecond"": 30 } ],", @"""charactersPerSecond"": 30 }, { ""speedID"": 2, ""charactersPerSecond"": 60 } ],"));
			ResumeIntoTheChapter(Saved, TwoLineChapter());
			GameStateDataSynchronizer sync = components.Get<GameStateDataSynchronizer>();
			UIDialogBoxesManager boxes = UnityEngine.Object.FindObjectOfType<UIDialogBoxesManager>();
			// The typewriters of the boxes this chapter does not show.
			foreach (UIOptionDialogBox options in new[] { boxes.optionDialogBox, boxes.narratorOptionDialogBox, boxes.establishShotOptionDialogBox })
				options.boxText = Typewriter(options.gameObject);
			boxes.customizationBox.boxText = Typewriter(boxes.customizationBox.gameObject);

			sync.SetAutoPlayState(true);
			// Speed 2 is expected to select the speedID 2 entry, so the narrator box types at 60.
			sync.SetAutoPlaySpeed(2f);

			Assert.Equal(60f, boxes.narratorDialogBox.textCharsPerSecond);
		}

		/// <summary>Taps the gameplay area every few frames until the condition holds.</summary>
		bool TapUntil(Func<bool> condition)
		{
			// Taps up to 20 times, 10 frames apart, for at most 200 frames. A condition that
			// already holds means no tap at all. The result is the condition's final value.
			for (int i = 0; i < 20 && !condition(); i++)
			{
				ExecuteEvents.Click(clickArea);
				EngineHost.Run(10);
			}
			return condition();
		}

		[Fact]
		public void ContextualCurrencyGainedInTheChapterCountsUpInTheTopBarAndIsExplainedOnce()
		{
			// The book's contextual currency is set to the story variable stars.
			WriteSpilData(GameplayConfig.Replace(@"""bookName""", @"""contextualCurrency"": ""stars"", ""bookName"""));
			// The save holds 1 star. Nodes L1 and L2 carry the scripts +2 and +3, and the expected
			// counts are 3 when "Two" shows and 6 when "Goodbye" shows. The icon asset has empty
			// contents.
			ResumeIntoTheChapter(Saved.Replace(@"""variables"": []", @"""variables"": [ { ""name"": ""stars"", ""value"": ""1"" } ]"),
				"Assets/Books/book1_ch1.json", Book.Of(Book.Var("stars", "Integer", "0"), Book.Chapter(1, "L1"),
					Book.Node("SimpleDialogue", "L1", "Hello", "", "B1.stars=B1.stars+2;", null, "L2"),
					Book.Node("SimpleDialogue", "L2", "Two", "", "B1.stars=B1.stars+3;", null, "L3"),
					Book.Line("L3", "Goodbye", "CH")),
				"Assets/Books/contextualCurrencyIconGameplay.png", "");
			PopupManager popups = components.Get<PopupManager>();
			HashSet<ContextualCurrencyPopup> explained = new HashSet<ContextualCurrencyPopup>();
			// Every change to the popup list adds the ContextualCurrencyPopup instances in the
			// layer, inactive ones included. The HashSet keeps one entry per instance, so Single
			// below means the currency was explained once.
			popups.onPopupsListChange += () => explained.UnionWith(popups.popupsLayer.GetComponentsInChildren<ContextualCurrencyPopup>(true));
			Assert.Equal("1", hudCurrencyText.text);

			Assert.True(TapUntil(() => narratorText.text == "Two"));
			// Right after "Two" shows, the top bar has not yet reached 3. It should get there once
			// the explanation popup has appeared.
			Assert.NotEqual("3", hudCurrencyText.text);
			Assert.True(EngineHost.RunUntil(() => explained.Count > 0, 120), "the currency was not explained");
			Assert.Equal("3", hudCurrencyText.text);
			Assert.True(TapUntil(() => narratorText.text == "Goodbye"));
			Assert.True(EngineHost.RunUntil(() => hudCurrencyText.text == "6", 120), "the top bar did not count to 6");
			// Ten extra frames give a second explanation time to appear, if one were to be shown.
			EngineHost.Run(10);

			Assert.Single(explained);
		}

		/// <summary>The parts of the choice box its prefab gives it, with a prefab for options priced in the book's own currency.</summary>
		static void ChoiceBoxParts(UIOptionDialogBox box)
		{
			GameObject go = box.gameObject;
			box.boxText = Typewriter(go);
			box.boxText.gameObject.AddComponent<ContentSizeFitter>();
			box.showAnimation = ShowTween(go);
			// The box content and the options group are one rect, so options are added where the
			// test looks for them.
			box.boxContent = box.optionsGroup = Rect("Options", go);
			box.bg = go.AddComponent<Image>();
			box.timeIcon = Child("Time", go);
			box.timeText = Child("Seconds", go).AddComponent<Text>();
			box.currencyIcon = Rect("Currency", go).gameObject;
			TweenPosition slide = box.currencyIcon.AddComponent<TweenPosition>();
			slide.animationIn = slide.animationOut = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			box.currencyDiamond = Child("Icon", box.currencyIcon).AddComponent<Image>();
			UIOptionDialogBoxOptionContextualCurrency option = new GameObject("ContextualOption", typeof(RectTransform)).AddComponent<UIOptionDialogBoxOptionContextualCurrency>();
			// The option prefab is kept across scene loads, like the popup prefabs.
			UnityEngine.Object.DontDestroyOnLoad(option.gameObject);
			option.text = Child("Text", option.gameObject).AddComponent<Text>();
			option.currencyIcon = Child("Icon", option.gameObject).AddComponent<Image>();
			option.requiredAmountText = Child("Price", option.gameObject).AddComponent<Text>();
			box.contextualCurrencyPrefab = option;
		}

		/// <summary>3 stars saved; "Pick" offers an option for 5 stars (locked) and one for 2 stars.</summary>
		[Fact]
		public void OptionPricedInTheBooksCurrencyIsChosenWhenAffordableAndNotWhenLocked()
		{
			// With 3 stars saved, O1 at 5 stars is out of reach and O2 at 2 stars is affordable.
			WriteSpilData(GameplayConfig.Replace(@"""bookName""", @"""contextualCurrency"": ""stars"", ""bookName"""));
			ResumeIntoTheChapter(Saved.Replace(@"""variables"": []", @"""variables"": [ { ""name"": ""stars"", ""value"": ""3"" } ]"),
				"Assets/Books/book1_ch1.json", Book.Of(Book.Var("stars", "Integer", "0"), Book.Chapter(1, "L1"),
					Book.Line("L1", "Hello", "L2"),
					Book.Line("L2", "Pick", "O1", "O2"),
					Book.Option("O1", "Dear", "", "\"ContextualCurrency\":5", "LEFT"),
					Book.Option("O2", "Cheap", "", "\"ContextualCurrency\":2", "RIGHT"),
					Book.Line("LEFT", "Went left", "CH"),
					Book.Line("RIGHT", "Went right", "CH")),
				"Assets/Books/contextualCurrencyIconGameplay.png", "");
			// The flag is set before the choice is reached so no tutorial shows first.
			components.Get<GameStateDataSynchronizer>().data.tutorialData.regularChoice = true; // the choice tutorial was seen
			UIOptionDialogBox box = UnityEngine.Object.FindObjectOfType<UIDialogBoxesManager>().optionDialogBox;
			// The parts are added after the scene was built but before the choice appears, since
			// the shared Box helper gives the choice box none.
			ChoiceBoxParts(box);
			Assert.True(TapUntil(() => box.gameObject.activeSelf), "the choice was not shown");
			Assert.True(EngineHost.RunUntil(() => !box.IsAnimating(), 120), "the choice box kept animating");
			UIOptionDialogBoxOptionContextualCurrency[] options = box.optionsGroup.GetComponentsInChildren<UIOptionDialogBoxOptionContextualCurrency>();
			Assert.Equal(new[] { "Dear", "Cheap" }, Array.ConvertAll(options, o => o.text.text));

			// Ten frames after the locked option is pressed, the box must still be open. The
			// affordable option then lets the story continue to "Went right".
			options[0].StartPressAnimation();
			EngineHost.Run(10);
			Assert.True(box.gameObject.activeSelf, "the locked option was chosen");
			options[1].StartPressAnimation();

			Assert.True(TapUntil(() => narratorText.text == "Went right"), "the story did not go on behind the option");
		}

		[Fact]
		public void ChapterMissingFromItsBundleShowsTheLoadErrorAndGoesBackToTheChapterList()
		{
			SaveGameState(Saved);
			Boot();
			// The bundle holds chapter 2 while the save asks for chapter 1, so loading fails with
			// the message checked below.
			ServeBundle(TwoLineChapter(2));
			Assert.Equal("initGameplay", RunToRoute());

			PopupManager popups = components.Get<PopupManager>();
			Assert.True(EngineHost.RunUntil(() => popups.CurrentPopup is ErrorLoadingChapterPopup, 300), "no load error shown");
			Assert.Equal("Chapter 1 not found in book book1", ((ErrorLoadingChapterPopup)popups.CurrentPopup).errorMessage.text);
			// Past the loading scene's 2 s minimum (and before the offline connection check at 3 s closes every popup).
			EngineHost.RunUntil(() => Time.time >= 2.5f, 300);
			// While the error shows, the flow stays in initGameplay.
			Assert.Equal("initGameplay", flow.CurrentStateName);

			((ErrorLoadingChapterPopup)popups.CurrentPopup).OnCancel();
			Assert.True(EngineHost.RunUntil(() => flow.CurrentStateName != "initGameplay", 120));

			// Cancelling is expected to lead to returnToBookViewer with the viewer data set to
			// book1.
			Assert.Equal("returnToBookViewer", flow.CurrentStateName);
			Assert.Equal("book1", flow.GetObject<ChapterViewerStateData>("CHAPTER_VIEWER_DATA").bookId);
		}

		/// <summary>The chapter's bundle holds only an image, no book.</summary>
		[Fact]
		public void ChapterBundleWithoutTheBookShowsTheLoadErrorAndStopsThere()
		{
			List<string> exceptions = new List<string>();
			// Exceptions logged while the error shows are collected, and the test expects none.
			Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message); };
			SaveGameState(Saved);
			Boot();
			ServeBundle("Assets/Books/cover.png", "");
			Assert.Equal("initGameplay", RunToRoute());

			PopupManager popups = components.Get<PopupManager>();
			Assert.True(EngineHost.RunUntil(() => popups.CurrentPopup is ErrorLoadingChapterPopup, 300), "no load error shown");
			// Thirty more frames check that the popup and its message stay as they are.
			EngineHost.Run(30);

			Assert.Equal("No Book JSON found among loaded data!", ((ErrorLoadingChapterPopup)popups.CurrentPopup).errorMessage.text);
			Assert.Empty(exceptions);
		}

		/// <summary>The Gameplay scene opened on its own, its initializer given a debug book and started as the scene's starter does, before the flow has entered a state.</summary>
		[Fact]
		public void GameplaySceneStartedOnItsOwnWithADebugBookFinishesItsSetUpOnce()
		{
			Boot();
			ServeBundle(TwoLineChapter());
			RunToRoute();
			// The flow is exited before the scene load, so the initializer runs with no flow state
			// entered.
			flow.Exit(); // no state entered, no chapter chosen
			SceneManager.LoadScene("Gameplay");
			// One frame lets the scene load and OnSceneLoaded build its objects, including the
			// initializer found next.
			EngineHost.Run(1);
			GameplayStateInitializer initializer = UnityEngine.Object.FindObjectOfType<GameplayStateInitializer>();
			// The debug book is the same two-line chapter text served in the bundle.
			initializer.debugBook = new TextAsset(TwoLineChapter()[1]);
			initializer.debugBookName = "book1";
			initializer.debugChapter = 1;
			int finished = 0;
			initializer.onFinish += () => finished++;

			initializer.StartInitialization();
			Assert.True(EngineHost.RunUntil(() => finished > 0, 300), "the set-up did not finish");
			// Thirty more frames after the first finish would show a second onFinish if one
			// happened.
			EngineHost.Run(30);

			Assert.Equal(1, finished);
		}
	}
}
