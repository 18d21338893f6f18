/*
 * Builds a UIChapterOverview by hand under a canvas in the booted game, then fills it through Init
 * with book1's config and saved data. The config gives book1 the contextual currency "gems", and
 * chapter 1 two important choices and two tokens. The save has chapter 1 finished with C001love
 * set to 2, C001hate set to 0, gems set to 5, and one token collected. The assertions check which
 * choice slots stay visible, the tokens text and the currency value.
 */
using GarraVel;
using GarraVel.AssetBundles;
using Stories.Tests.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Stories.Tests.Story
{
	/// <summary>The chapter overview filled from a played chapter's saved data, in the booted game.</summary>
	public class ChapterOverviewTests : StartTest
	{
		/// <summary>
		/// This two-argument generic helper is an overload beside the base's Child(name, parent),
		/// with the parameters in the other order. It creates the child and returns the component
		/// added to it.
		/// </summary>
		static T Child<T>(GameObject parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go.AddComponent<T>();
		}

		[Fact]
		public void OverviewShowsTheChosenImportantChoiceTokensAndCurrencyOfTheChapter()
		{
			// The first Replace adds the currency only to book1. The second adds the choices and
			// tokens to chapter 1, which is listed second in Config.
			WriteSpilData(Config.Replace("\"bookId\": \"book1\",", "\"bookId\": \"book1\", \"contextualCurrency\": \"gems\",")
				.Replace("{ \"chapterNumber\": 1,", "{ \"chapterNumber\": 1, \"importantChoices\": [ { \"choiceId\": \"C001love\" }, { \"choiceId\": \"C001hate\" } ], \"chapterTokens\": [ \"rose_001\", \"rose_002\" ],"));
			SaveGameState("{\"startedBooks\":[{\"bookId\":\"book1\",\"collectedTokens\":[\"rose_001\"],\"chapters\":[{\"chapterId\":1,\"isFinished\":true,"
				+ "\"variables\":[{\"name\":\"C001love\",\"value\":\"2\"},{\"name\":\"C001hate\",\"value\":\"0\"},{\"name\":\"gems\",\"value\":\"5\"}],\"sessionTokens\":[\"rose_001\"]}]}]}");
			Boot();
			RunToRoute();
			GameObject canvas = new GameObject("Canvas");
			canvas.AddComponent<Canvas>();
			UIChapterOverview ui = Child<UIChapterOverview>(canvas, "ChapterOverview");
			// Each choice Text sits under its own Choice object, so a hidden choice shows as its
			// parent being inactive.
			ui.choiceTexts = new[] { Child<Text>(Child<RectTransform>(ui.gameObject, "Choice1").gameObject, "Text"), Child<Text>(Child<RectTransform>(ui.gameObject, "Choice2").gameObject, "Text") };
			ui.chapterImage = Child<Image>(ui.gameObject, "Image");
			ui.chapterImage.sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
			ui.tokensCollectedText = Child<Text>(ui.gameObject, "Tokens");
			ui.tokensCollectedText.gameObject.AddComponent<TweenPosition>();
			ui.chapterLoadingImage = new GameObject("Loading");
			ui.characterTokenSlots = new UICharacterTokensSlot[0];
			ui.characterTokensAnimation = Child<TweenPosition>(ui.gameObject, "TokensAnimation");
			ui.contextualCurrencyAnimation = Child<TweenPosition>(ui.gameObject, "CurrencyAnimation");
			ui.chapterChoicesContainer = Child<RectTransform>(ui.gameObject, "Choices");
			ui.contextualCurrencyGO = new GameObject("Currency");
			// The currency object starts inactive, so the later activeSelf check shows that Init
			// switched it on.
			ui.contextualCurrencyGO.SetActive(false);
			ui.currencyText = Child<Text>(ui.contextualCurrencyGO, "Text");
			ui.currencyValueText = Child<Text>(ui.contextualCurrencyGO, "Value");
			ui.currencyImage = Child<Image>(ui.contextualCurrencyGO, "Icon");

			// What InitGameplayChapterOverviewState.FinishLoading hands the overview after the chapter's end.
			GameConfigBookDefinition book = components.Get<GameConfig>().GetBook("book1");
			BookGameStateData saved = components.Get<GameStateDataSynchronizer>().data.GetBook("book1");
			// The two arguments after the currency id are the literal 5 and the saved gems
			// variable of chapter 1, which is also 5.
			ui.Init(book, book.GetChapterConfig(1), saved, saved.GetChapterData(1), components, true, book.contextualCurrency, 5, saved.GetLastChapterData().GetVariableInt("gems"), null);

			Assert.Equal("book1_C001love_B", ui.choiceTexts[0].text);
			// C001hate's saved value is 0, and its slot is expected to be hidden.
			Assert.False(ui.choiceTexts[1].transform.parent.gameObject.activeSelf);
			// The tokens text is expected to be the raw key.
			Assert.Equal("CHAPTEROVERVIEW_TOKENS_COLLECTED", ui.tokensCollectedText.text);
			Assert.True(ui.contextualCurrencyGO.activeSelf);
			Assert.Equal("5", ui.currencyValueText.text);
		}
	}
}
