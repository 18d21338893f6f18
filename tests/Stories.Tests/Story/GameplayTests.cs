using System;
using System.IO;
using AppTemplateMaxi;
using GarraVel;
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
	/// bundle comes from a local folder, and taps lead to the chapter end and its reward claim.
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

		GameObject clickArea;
		Text narratorText;

		public GameplayTests()
		{
			WriteSpilData(GameplayConfig);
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
				go.SetActive(true);
			}
			else if (scene.name == "Gameplay")
				BuildGameplayScene(scene);
		}

		void BuildGameplayScene(Scene scene)
		{
			GameObject root = Inactive("Gameplay", scene);
			GameplayStateInitializer initializer = root.AddComponent<GameplayStateInitializer>();
			initializer.componentsProvider = provider;
			StoriesTraverser traverser = root.AddComponent<StoriesTraverser>();
			traverser.provider = provider;

			clickArea = Child("ClickArea", root);
			UIClickArea area = clickArea.AddComponent<UIClickArea>();
			area.componentsProvider = provider;
			clickArea.AddComponent<UISwipeImage>();
			clickArea.AddComponent<Button>().onClick.AddListener(area.OnClick);

			UIDialogBoxesManager boxes = root.AddComponent<UIDialogBoxesManager>();
			boxes.componentsProvider = provider;
			boxes.hazeColors = new UIDialogBoxesManager.ColorDictionary();
			boxes.boxAnimations = new UIDialogBoxesManager.AnimationDictionary();
			UISimpleDialogBox narrator = SimpleBox("Narrator", root);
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
			tutorial.headerText = Child("Title", tutorial.gameObject).AddComponent<Text>();
			tutorial.header = tutorial.headerText.gameObject;
			tutorial.boxText = Typewriter(tutorial.gameObject);
			tutorial.showAnimation = ShowTween(tutorial.gameObject);
			tutorial.premiumDecoration = Child("Premium", tutorial.gameObject);
			boxes.itemCloseupBox = Box<UIItemCloseupBox>("Closeup", root);
			boxes.itemChoiceDialogBox = Box<UIItemChooseDialogBox>("ItemChoice", root);
			boxes.itemChoiceDialogBox.dialogBox = SimpleBox("ItemChoiceText", root);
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

			Registerer(root, traverser, area, boxes, characters, backgrounds, tap, sounds,
				root.AddComponent<UIRenderTextureManager>(), Unused<Stories.Store.UIStoreViewer>("Store", root));
			root.SetActive(true);
		}

		/// <summary>A dialogue box as the scene holds it: a UI object with no haze images.</summary>
		static T Box<T>(string name, GameObject parent) where T : UIDialogBoxBase
		{
			T box = Rect(name, parent).gameObject.AddComponent<T>();
			box.hazeEffects = new Image[0];
			return box;
		}

		/// <summary>A line box with the parts its prefab gives it.</summary>
		static UISimpleDialogBox SimpleBox(string name, GameObject parent)
		{
			UISimpleDialogBox box = Box<UISimpleDialogBox>(name, parent);
			GameObject go = box.gameObject;
			box.speakerName = Child("Speaker", go).AddComponent<Text>();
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
			tween.animationIn = tween.animationOut = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			tween.endScale = Vector3.one;
			return tween;
		}

		static RectTransform Rect(string name, GameObject parent)
		{
			RectTransform rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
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

		string bundlesFolder { get { return Path.Combine(dataFolder, "AssetBundles", Application.version, "android"); } }

		/// <summary>Serves the chapter bundle (by default a two-line chapter) from the local bundles folder, listed in the manifest with the other bundle named.</summary>
		void ServeChapter(int chapterInBundle = 1, string book = null, string otherBundle = null)
		{
			WriteBundle(Path.Combine(bundlesFolder, "android"), "AssetBundleManifest", "{\"bundles\": {\"c_book1_ch1\": {\"hash\": \"0123456789abcdef0123456789abcdef\", \"dependencies\": []}"
				+ (otherBundle == null ? "" : ", \"" + otherBundle + "\": {\"hash\": \"00112233445566778899aabbccddeeff\", \"dependencies\": []}") + "}}");
			WriteBundle(Path.Combine(bundlesFolder, "c_book1_ch1"), "Assets/Books/book1_ch1.json",
				book ?? Book.Of("", Book.Chapter(chapterInBundle, "L1"), Book.Line("L1", "Hello", "L2"), Book.Line("L2", "Goodbye", "CH")));
		}

		/// <summary>The first line plays the sound "forest" of the bundle "sounds/forest", built in a folder.</summary>
		[Fact]
		public void ChapterWhoseSoundBundleIsInAFolderOpensAndPlaysTheSound()
		{
			WriteSpilData(GameplayConfig.Replace("\"soundList\": []", "\"soundList\": [ { \"bundleId\": \"sounds/forest\" } ]"));
			SaveGameState(Saved);
			Boot();
			ServeChapter(1, Book.WithEnums("", "{\"Class\":\"Enum\",\"Type\":\"Sounds\",\"Values\":{\"NONE\":1,\"forest\":2}}", Book.Chapter(1, "L1"),
				Book.Node("SimpleDialogue", "L1", "Hello", "", "", "{\"DialogueData\":{},\"CharacterAnimation\":{},\"PlaySound\":{\"Sound_1\":2}}", "CH")), "sounds/forest");
			WriteBundle(Path.Combine(bundlesFolder, "sounds", "forest"), "Assets/Sounds/forest.wav", "not decoded");

			Assert.True(EngineHost.RunUntil(() => flow.CurrentStateName == "Gameplay", 600), "gameplay did not start: " + flow.CurrentStateName);
			Assert.True(EngineHost.RunUntil(() => narratorText.text == "Hello", 300));
			Assert.Contains(components.Get<GarraVel.SFX.SoundManager>().GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "forest");
		}

		[Fact]
		public void SavedPlayerResumesIntoTheChapterAndTapsThroughToItsEnd()
		{
			SaveGameState(Saved);
			Boot();
			ServeChapter();
			Assert.Equal("initGameplay", RunToRoute());

			Assert.True(EngineHost.RunUntil(() => flow.CurrentStateName == "Gameplay", 600), "gameplay did not start: " + flow.CurrentStateName);
			Assert.True(EngineHost.RunUntil(() => narratorText.text == "Hello", 300));
			string claimFailed = null;
			SpilGames.Unity.Spil.Instance.OnRewardTokenClaimFailed += (type, error) => claimFailed = type;

			Assert.True(TapUntil(() => narratorText.text == "Goodbye"), "the second line was not shown");
			Assert.True(TapUntil(() => flow.CurrentStateName != "Gameplay"), "the chapter did not end");

			Assert.Equal("initGameplayChapterOverview", flow.CurrentStateName);
			Assert.Equal("deeplink", claimFailed);
			GameStateDataSynchronizer sync = components.Get<GameStateDataSynchronizer>();
			Assert.True(sync.data.GetBook("book1").GetChapterData(1).isFinished);
			Assert.Equal(GameScreen.CHAPTER_VIEWER, sync.data.currentScreenData.currentScreen);
			Assert.True(EngineHost.RunUntil(() => SpilGames.Unity.Spil.Instance.GetPrivateGameState().Contains("\"isFinished\":true"), 120), "the finished chapter was not saved");
		}

		/// <summary>Taps the gameplay area every few frames until the condition holds.</summary>
		bool TapUntil(Func<bool> condition)
		{
			for (int i = 0; i < 20 && !condition(); i++)
			{
				ExecuteEvents.Click(clickArea);
				EngineHost.Run(10);
			}
			return condition();
		}

		[Fact]
		public void ChapterMissingFromItsBundleShowsTheLoadErrorAndGoesBackToTheChapterList()
		{
			SaveGameState(Saved);
			Boot();
			ServeChapter(2);
			Assert.Equal("initGameplay", RunToRoute());

			PopupManager popups = components.Get<PopupManager>();
			Assert.True(EngineHost.RunUntil(() => popups.CurrentPopup is ErrorLoadingChapterPopup, 300), "no load error shown");
			Assert.Equal("Chapter 1 not found in book book1", ((ErrorLoadingChapterPopup)popups.CurrentPopup).errorMessage.text);
			// Past the loading scene's 2 s minimum (and before the offline connection check at 3 s closes every popup).
			EngineHost.RunUntil(() => Time.time >= 2.5f, 300);
			Assert.Equal("initGameplay", flow.CurrentStateName);

			((ErrorLoadingChapterPopup)popups.CurrentPopup).OnCancel();
			Assert.True(EngineHost.RunUntil(() => flow.CurrentStateName != "initGameplay", 120));

			Assert.Equal("returnToBookViewer", flow.CurrentStateName);
			Assert.Equal("book1", flow.GetObject<ChapterViewerStateData>("CHAPTER_VIEWER_DATA").bookId);
		}
	}
}
