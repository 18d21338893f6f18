/*
 * Story tests that load small generated book exports into the traverser, start a chapter and drive
 * it with taps, option choices and dispatched events. Shown lines and options are observed through
 * UI box events and checked with the book's variables, wallet, inventory and saved progress. The
 * constructor starts the services and subscribes the recorder before each test loads a chapter, so
 * everything shown from the first node on is captured. Three tests instead drive standalone UI
 * components frame by frame through the engine host.
 */
using System.Collections.Generic;
using BranoVex.Unity;
using Stories.Tests.Framework;
using Stories.Tests.Media;
using UnityEngine;
using Xunit;

namespace Stories.Tests.Story
{
	public class StoryTests : StoryTest
	{
		/// <summary>
		/// Text of every UI box shown, in order; tests compare it with the expected walk.
		/// </summary>
		readonly List<string> lines = new List<string>();
		/// <summary>
		/// Options of the most recent box only; each show replaces it, so it holds the options of
		/// the last choice reached.
		/// </summary>
		List<BoxDialogOption> options;

		public StoryTests()
		{
			StartServices();
			Listen(UIBoxEvent.SHOW_UI_BOX, e =>
			{
				lines.Add((e as UIBoxEvent).boxDefaultText);
				options = (e as UIBoxEvent).dialogOptions;
			});
		}

		[Fact]
		public void InitParsesVariablesEnumsAndChaptersOfTheExport()
		{
			// The enum maps Mood value 1 to HAPPY, so the node's DialogueData Mood of 1 must come
			// back as Mood.HAPPY.
			LoadChapter(Book.WithEnums(Book.Var("C001trust", "Integer", "3") + "," + Book.Var("C001met", "Boolean", "True"),
				"{\"Class\":\"Enum\",\"Type\":\"Mood\",\"Values\":{\"NORMAL\":0,\"HAPPY\":1}}",
				Book.Chapter(1, "L1"),
				Book.Node("SimpleDialogue", "L1", "Hello", "", "", "{\"DialogueData\":{\"Mood\":1}}", "CH")));

			Assert.Equal("B1", traverser.bookData.bookName);
			Assert.Equal(3, traverser.GetVariable("B1.C001trust").GetIntValue());
			Assert.True(traverser.GetVariable("B1.C001met").GetBoolValue());
			Assert.Equal(1, traverser.bookData.GetCurrentChapter().chapterNumber);
			var line = traverser.bookData.objects["L1"] as ArticySimpleDialog;
			Assert.Equal(Mood.HAPPY, line.mood);
			// The localisation key joins the book name and node id: "B1" and "L1" give "B1_L1".
			Assert.Equal("B1_L1", line.textLocKey);
		}

		[Fact]
		public void WalkRunsExitActionsAndFollowsTheExitWhoseConditionHolds()
		{
			// Trust starts at 0 and L1's exit action adds 2, so only HIGH's condition "trust >= 2"
			// holds and LOW is skipped.
			LoadChapter(Book.Of(Book.Var("C001trust", "Integer", "0"),
				Book.Chapter(1, "L1"),
				Book.Node("SimpleDialogue", "L1", "Start", "", "B1.C001trust=B1.C001trust+2;", null, "L2"),
				Book.Line("L2", "Middle", "LOW", "HIGH"),
				Book.Node("SimpleDialogue", "LOW", "Low", "B1.C001trust < 2", "", null, "CH"),
				Book.Node("SimpleDialogue", "HIGH", "High", "B1.C001trust >= 2", "", null, "CH")));
			bool ended = false;
			traverser.onChapterEnded += () => ended = true;

			// Starting shows "Start"; the first tap runs the exit action and shows "Middle", the
			// second shows "High", and the third leaves through CH and ends the chapter.
			traverser.StartChapter(1);
			Tap();
			Tap();
			Tap();

			Assert.Equal(new[] { "Start", "Middle", "High" }, lines);
			Assert.Equal(2, traverser.GetVariable("C001trust").GetIntValue());
			Assert.True(ended);
		}

		/// <summary>L1 offers two options; the first leads to LEFT, the second to RIGHT; each sets C001side.</summary>
		void LoadChoice(string dialogueData, string firstOption, string secondOption)
		{
			LoadChapter(Book.Of(Book.Var("C001side", "Integer", "0"),
				Book.Chapter(1, "L1"),
				Book.Node("SimpleDialogue", "L1", "Pick", "", "", "{\"DialogueData\":{\"SignificantTarget\":\"0x0\"" + dialogueData + "}}", "O1", "O2"),
				Book.Option("O1", "Left", "B1.C001side=1", firstOption, "LEFT"),
				Book.Option("O2", "Right", "B1.C001side=2", secondOption, "RIGHT"),
				Book.Line("LEFT", "Went left", "CH"),
				Book.Line("RIGHT", "Went right", "CH")));
			traverser.StartChapter(1);
		}

		[Fact]
		public void ChoosingAnOptionRunsItsActionsAndContinuesBehindIt()
		{
			LoadChoice("", "", "");
			Assert.Equal(new[] { "Left", "Right" }, options.ConvertAll(o => o.text));

			// Choosing the second option runs its action (side = 2) and continues to RIGHT.
			Tap(options[1]);

			Assert.Equal(new[] { "Pick", "Went right" }, lines);
			Assert.Equal(2, traverser.GetVariable("C001side").GetIntValue());
		}

		[Fact]
		public void TimedChoiceTakesTheDefaultOptionWhenTimeRunsOut()
		{
			// Each shown box is answered with UI_BOX_SHOWN, and a default-choice event is answered
			// by tapping that option, as the UI would do.
			Listen(UIBoxEvent.SHOW_UI_BOX, e => events.Dispatch(new UIBoxEvent(UIBoxEvent.UI_BOX_SHOWN)));
			Listen(StoryFlowEvent.DEFAULT_CHOICE_SELECTED, e => Tap((e as StoryFlowEvent).dialogOptionSelected));
			// Only the second option is the time default, so when time runs out the walk must
			// continue to RIGHT.
			LoadChoice(",\"TimedChoice\":true", "\"TimeDefaultChoice\":false", "\"TimeDefaultChoice\":true");

			// Waits at most 120 frames for the second line.
			Assert.True(EngineHost.RunUntil(() => lines.Count == 2, 120));
			Assert.Equal("Went right", lines[1]);
		}

		[Theory]
		[InlineData(0, true)]
		[InlineData(10, false)]
		public void PremiumChoiceIsBoughtWithDiamondsOrRefusedWithoutThem(int spentBefore, bool bought)
		{
			// With nothing spent the option's cost of 15 leaves 5, which implies a balance of 20;
			// after spending 10 only 10 are left, which is less than 15, so the purchase is
			// refused and the balance stays at 10.
			if (spentBefore > 0)
				wallet.SpentDiamonds(spentBefore, PlayerWallet.SpentCurrencyReason.CHEAT_COMMAND, "test", null);
			LoadChoice("", "\"PremiumPurchaseName\":\"b1_premium\"", "");
			Assert.Equal(15, options[0].cost);

			Tap(options[0]);
			EngineHost.Run(3);

			Assert.Equal(bought ? 5 : 10, wallet.diamonds);
			// The currency balance read back from the player data must match the wallet in both
			// cases.
			Assert.Equal(bought ? 5 : 10, SpilGames.Unity.Spil.PlayerData.GetCurrencyBalance(100015));
			Assert.Equal(bought, inventory.IsPremiumChoiceAvaiable("b1_premium"));
			// A refused purchase leaves the story on the choice, so only "Pick" has been shown.
			Assert.Equal(bought ? new[] { "Pick", "Went left" } : new[] { "Pick" }, lines);
		}

		[Fact]
		public void BackgroundChangeCommandCompletesBeforeTheNextLineIsShown()
		{
			var backgrounds = new List<string>();
			Listen(BackgroundEvent.CHANGE_BACKGROUND, e => backgrounds.Add((e as BackgroundEvent).bgId));
			// Backgrounds value 4 is "park", so the node's Backgrounds 4 must be dispatched by
			// that name.
			LoadChapter(Book.WithEnums("", "{\"Class\":\"Enum\",\"Type\":\"Backgrounds\",\"Values\":{\"NONE\":0,\"park\":4}}",
				Book.Chapter(1, "BG"),
				Book.Node("BackgroundChange", "BG", "", "", "", "{\"BackgroundChange\":{\"Backgrounds\":4,\"BackgroundPart\":1}}", "L1"),
				Book.Line("L1", "In the park", "CH")));

			traverser.StartChapter(1);
			Assert.Equal(new[] { "park" }, backgrounds);
			Assert.Empty(lines);
			// A tap while the background change is running must not move the story on.
			Tap();
			Assert.Empty(lines);

			// Only the end event of the change lets the story show L1.
			events.Dispatch(new BackgroundEvent(BackgroundEvent.BACKGROUND_CHANGE_ENDED, "park", 1f, true));

			Assert.Equal(new[] { "In the park" }, lines);
		}

		[Fact]
		public void ProgressDataCountsTheLongestWayToTheEndAndIsSavedWhileReading()
		{
			// The longest way is L1, B, B2, L3, end, against L1, A, L3, end for the short way.
			LoadChapter(Book.Of("",
				Book.Chapter(1, "L1"),
				Book.Line("L1", "Start", "A", "B"),
				Book.Line("A", "Short way", "L3"),
				Book.Line("B", "Long way", "B2"),
				Book.Line("B2", "Still long", "L3"),
				Book.Line("L3", "End", "CH")));

			// The chapter counts 5 and L1 counts 4 on the longest way, not on the short one.
			Assert.Equal(5, traverser.bookData.GetCurrentChapter().nodesUntilEnd);
			Assert.Equal(4, (traverser.bookData.objects["L1"] as ArticyFlowObject).nodesUntilEnd);
			traverser.StartChapter(1);
			Tap();

			Assert.Equal("A", sync.currentChapter.currentNode);
			// The progress 0.6 is 3 of the chapter's 5, saved while the reader stands on A.
			Assert.Equal(0.6f, sync.currentChapter.chapterProgress, 3);
		}

		[Fact]
		public void NameOnlyCustomizationIsTitledWithTheNamePromptNotTheClothesText()
		{
			// The localization started with translations of both customization titles.
			Fields.SetStatic(typeof(Zallezo), "started", true);
			Fields.SetStatic(typeof(Zallezo), "strings", new Dictionary<string, string> { { "GAMEPLAY_CUSTOMIZATION_CLOTHS", "Choose your outfit" }, { "GAMEPLAY_CUSTOMIZATION_NAME", "What is your name?" } });
			try
			{
				LoadChapter(Book.Of("",
					Book.Chapter(1, "C1"),
					Book.Node("CharacterCustomization", "C1", "", "", "", "{\"CharacterCustomization\":{\"CustomizeName\":true}}", "CH")));
			}
			finally
			{
				MediaScene.RestartZallezo();
			}

			// A node that customizes only the name takes the GAMEPLAY_CUSTOMIZATION_NAME text, not
			// the clothes text.
			Assert.Equal("What is your name?", (traverser.bookData.objects["C1"] as ArticyCharacterCustomization).text);
		}

		[Fact]
		public void InitKeepsTheVariablesOfEveryGlobalVariableSet()
		{
			string book = Book.Of(Book.Var("C001trust", "Integer", "3"), Book.Chapter(1, "L1"), Book.Line("L1", "Hello", "CH"));
			// Inserts a second variable set, "Shared", just before ObjectDefinitions; this relies
			// on Book.Of writing exactly that closing text, and if it doesn't, Replace changes
			// nothing and the Shared lookup fails.
			LoadChapter(book.Replace("]}],\"ObjectDefinitions\"", "]},{\"Namespace\":\"Shared\",\"Variables\":[" + Book.Var("C002met", "Boolean", "True") + "]}],\"ObjectDefinitions\""));

			Assert.Equal(3, traverser.GetVariable("B1.C001trust").GetIntValue());
			Assert.True(traverser.GetVariable("Shared.C002met").GetBoolValue());
		}

		[Fact]
		public void ProgressDataOfAChapterWithALoopBackIsFilled()
		{
			// L2 can lead back to L1 (ask again) or on to the end.
			string book = Book.Of("", Book.Chapter(1, "L1"), Book.Line("L1", "Ask", "L2"), Book.Line("L2", "Again?", "L1", "CH"));

			// The load runs on a task with a 10 second limit, so a progress count that loops
			// forever on the L2-to-L1 edge fails the test instead of hanging it.
			Assert.True(System.Threading.Tasks.Task.Run(() => LoadChapter(book)).Wait(System.TimeSpan.FromSeconds(10)));
			Assert.True(traverser.bookData.GetCurrentChapter().nodesUntilEnd > 0);
		}

		[Fact]
		public void BookmarkBoughtAndPlacedIsRestoredAfterReadingOn()
		{
			LoadChapter(Book.Of(Book.Var("C001trust", "Integer", "0"),
				Book.Chapter(1, "L1"),
				Book.Node("SimpleDialogue", "L1", "One", "", "B1.C001trust=1", null, "L2"),
				Book.Node("SimpleDialogue", "L2", "Two", "", "B1.C001trust=2", null, "L3"),
				Book.Line("L3", "Three", "CH")));
			traverser.StartChapter(1);
			Tap();
			// What the bookmark popup's buy button does.
			shop.BuyItem(shop.BOOKMARK_ITEM_ID, StoriesShop.BundleBoughtReason.ItemBought, "Bookmark bought", "B001");
			sync.PlaceBookmark();
			inventory.UseBookmarks(1, PlayerInventory.UseItemReason.ItemUsed, "Bookmark used", "B001");
			Tap();
			Assert.Equal("L3", sync.currentChapter.currentNode);

			// Resetting goes back to L2 with the variables saved there, so trust returns to 1
			// although L2's action later set it to 2.
			sync.currentBook.ResetToBookmark();

			Assert.Equal("L2", sync.currentChapter.currentNode);
			Assert.Equal("1", sync.currentChapter.variables.Find(v => v.name == "C001trust").value);
			// If the wallet starts with the 20 diamonds the premium test implies, the bookmark
			// cost 10, and resetting must not refund it or the used bookmark.
			Assert.Equal(10, wallet.diamonds);
			Assert.Equal(0, inventory.bookmarks);
		}

		[Fact]
		public void CharacterTokenRewardOfALineGoesToTheInventoryOnce()
		{
			var claimed = new List<string>();
			Listen("TOKEN_CLAIMED", e => claimed.Add((e as TokenEvent).tokenId));
			string reward = "{\"DialogueData\":{\"SignificantTarget\":\"0x0\",\"RewardType\":1,\"rewardName\":\"rose_001\"}}";
			LoadChapter(Book.WithEnums(Book.Var("C001rose", "Boolean", "False"), "{\"Class\":\"Enum\",\"Type\":\"RewardType\",\"Values\":{\"NONE\":0,\"CHARACTER_TOKEN\":1}}",
				Book.Chapter(1, "L1"),
				Book.Node("SimpleDialogue", "L1", "A rose", "", "B1.C001rose=true", reward, "L2"),
				Book.Line("L2", "Again", "L3"),
				Book.Line("L3", "End", "CH")));
			traverser.StartChapter(1);
			Tap();
			EngineHost.Run(2);
			Assert.Equal(1, inventory.GetTokenCount("rose"));
			// Jumping back replays L1 and its reward a second time.
			traverser.JumpTo("L1");
			Tap();
			EngineHost.Run(2);

			// The claim event fires on both visits, but the inventory and the book's collected
			// tokens count rose_001 only once.
			Assert.Equal(new[] { "rose_001", "rose_001" }, claimed);
			Assert.Equal(1, inventory.GetTokenCount("rose"));
			Assert.Equal(new[] { "rose_001" }, sync.currentBook.collectedTokens);
		}

		[Fact]
		public void BackgroundPanWithAForegroundReportsItsEndOnce()
		{
			var bg = new GameObject("park", typeof(RectTransform)).AddComponent<UIBackground>();
			// Part 0 sits at x 0 and part 1 at x -800, so moving to part 1 must end at -800 for
			// the background and its foreground alike.
			bg.positions = new[] { 0f, -800f };
			bg.foreground = new GameObject("trees", typeof(RectTransform));
			int ended = 0;
			bg.onChangePartAnimationComplete += () => ended++;

			bg.SetBackgroundPart(1f, true, 0.2f);
			// 30 frames give the 0.2 second pan room to finish, and the end must still be reported
			// once, not once per moving layer.
			EngineHost.Run(30);

			Assert.Equal(-800f, ((RectTransform)bg.transform).anchoredPosition.x);
			Assert.Equal(-800f, ((RectTransform)bg.foreground.transform).anchoredPosition.x);
			Assert.Equal(1, ended);
		}

		/// <summary>
		/// Builds one child part of a token award; the Image, Text or CanvasGroup that a colour or
		/// alpha tween drives is added before the tween itself. Tweens get linear curves of 0.1
		/// seconds each way so runs stay short.
		/// </summary>
		static T TokenPart<T>(GameObject token, string name) where T : Component
		{
			var go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(token.transform, false);
			if (typeof(T) == typeof(TweenImageColor)) go.AddComponent<UnityEngine.UI.Image>();
			if (typeof(T) == typeof(TweenTextColor)) go.AddComponent<UnityEngine.UI.Text>();
			if (typeof(T) == typeof(TweenCanvasGroupAlpha)) go.AddComponent<CanvasGroup>();
			T part = go.AddComponent<T>();
			if (part is TweenBase tween)
			{
				tween.animationIn = tween.animationOut = AnimationCurve.Linear(0f, 0f, 1f, 1f);
				tween.inDuration = tween.outDuration = 0.1f;
			}
			return part;
		}

		/// <summary>The pooled token award of a line (its prefab's parts), reused for a second token.</summary>
		[Fact]
		public void ReusedTokenAwardShowsAnUnknownTokenGreyAndCanBeCleared()
		{
			var go = new GameObject("TokenAward", typeof(RectTransform));
			// The object stays inactive while its fields are wired, so Unity delays Awake and
			// OnEnable of the added components until SetActive(true).
			go.SetActive(false);
			var award = go.AddComponent<UITokenAwardAnimation>();
			award.tweenPosition = TokenPart<TweenPosition>(go, "Rise");
			award.tweenHorizontalPosition = TokenPart<TweenPosition>(go, "Centre");
			award.tweenBounceInScale = TokenPart<TweenScale>(go, "Bounce");
			award.tweenInAlpha = TokenPart<TweenCanvasGroupAlpha>(go, "FadeIn");
			award.tweenOutScale = TokenPart<TweenScale>(go, "ScaleOut");
			award.glowAlphaTween = TokenPart<TweenImageColor>(go, "Glow");
			award.tokenAlphaTween = TokenPart<TweenImageColor>(go, "TokenFade");
			award.textAlpha = TokenPart<TweenTextColor>(go, "TextFade");
			award.textScale = TokenPart<TweenScale>(go, "TextScale");
			award.textPosition = TokenPart<TweenPosition>(go, "TextRise");
			award.tokenImage = TokenPart<UnityEngine.UI.Image>(go, "Token");
			award.text = TokenPart<UnityEngine.UI.Text>(go, "Name");
			var texture = new Texture2D(4, 4);
			Sprite grey = award.tokenImage.sprite = Sprite.Create(texture, new Rect(0f, 0f, 4f, 4f), Vector2.zero);
			// The blue sprite uses a smaller rect only so it differs from the grey one held in the
			// image.
			award.blueSprite = Sprite.Create(texture, new Rect(0f, 0f, 2f, 2f), Vector2.zero);
			go.SetActive(true);
			int scaledOut = 0, completed = 0;
			award.tweenOutScale.onComplete = () => scaledOut++;
			award.onComplete = a => completed++;

			award.SetTokenColor(UITokenColor.BLUE);
			award.Show();
			Assert.True(EngineHost.RunUntil(() => completed == 1, 300), "the first award did not end");
			award.SetTokenColor(UITokenColor.GREY);
			// After the blue award, switching to grey must put back the image's original sprite.
			Assert.Same(grey, award.tokenImage.sprite);

			award.Show();
			Assert.True(EngineHost.RunUntil(() => award.tweenPosition.isPlaying, 60), "the second award did not bounce in");
			// Clearing the second award mid-animation must stop it without a second scale-out or
			// onComplete.
			award.Clear();
			EngineHost.Run(180);

			Assert.Equal(1, scaledOut);
			Assert.Equal(1, completed);
		}

		[Theory]
		[InlineData(1, "b", "CHb")]
		[InlineData(1, "c", "CH")]
		[InlineData(3, "", null)]
		public void ChapterVariantFallsBackToTheDefaultAndAMissingChapterIsReported(int chapter, string variant, string expected)
		{
			LoadChapter(Book.Of("",
				Book.Chapter(1, "L1"),
				Book.Chapter(1, "L2", "CHb", "b"),
				Book.Line("L1", "Default", "CH"),
				Book.Line("L2", "Variant b", "CHb")));

			// Variant "b" picks CHb, the unknown "c" falls back to the default CH, and chapter 3
			// does not exist, so no chapter is current, validation fails and no line is shown.
			traverser.SetCurrentVariant(chapter, variant);
			traverser.StartChapter(chapter);

			Assert.Equal(expected, traverser.bookData.GetCurrentChapter()?.id);
			Assert.Equal(expected != null, traverser.ValidateCurrentChapter());
			Assert.Equal(expected == null ? 0 : 1, lines.Count);
		}
	}
}
