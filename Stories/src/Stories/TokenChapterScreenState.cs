/*
 * Drives the token chapter screen for one book, reading TokenChaptersData from the parent to
 * initialise TokenChaptersScreen and reacting to dispatched navigation events. Starting a chapter
 * spends keys unless it is free, marks it started in saved state, flushes, sends a chapterPlays
 * tracking event and hands a GameplayStateData to gameplay. Buying a chapter spends diamonds
 * through StoriesShop and then starts it. When currency is short, a NotEnoughCurrencyPopup can
 * send the player to the shop, which returns here through the stored origin TokenChapter.
 */
using GarraVel;
using SpilGames.Unity.Base.Implementations.Tracking;
using UnityEngine;

namespace Stories {
	public class TokenChapterScreenState : State {
		public Transition toShop;
		public Transition toSChapterViewer;
		public Transition toGameplay;
		public Transition toBookViewer;

		protected GameComponents gameComponents;
		
		protected IEventDispatcher eventDispatcher;
		protected GameStateDataSynchronizer dataSynchronizer;
		protected PlayerInventory inventory;
		protected PopupFactory popupFactory;
		protected PopupManager popupManager;
		protected StoriesShop storiesShop;
		protected TokenChaptersData data;
		protected TokenChaptersScreen screen;
		protected PlayerWallet playerWallet;
		
		public TokenChapterScreenState( StateMachine machine, string stateName, GameComponents gameComponents ) : base( machine, stateName ) {
			this.gameComponents = gameComponents;
		}
		
		protected override void OnFirstEnter() {
			// The dispatcher is fetched on first entry only; the other services are fetched again
			// on every entry.
			eventDispatcher = gameComponents.TryGet<IEventDispatcher>();
			base.OnFirstEnter();
		}
		
		protected override void OnEnter() {
			base.OnEnter();
			
			eventDispatcher.Register("GO_TO_SHOP", OnGoToShop);
			eventDispatcher.Register("BACK", OnBack);
			eventDispatcher.Register("CHAPTER_START", OnChapterStart);
			eventDispatcher.Register("BUY_CHAPTER", OnBuyChapter);
			eventDispatcher.Register("SHOW_SNIPPET_TUTORIAL", OnShowSnippetTutorial);
			eventDispatcher.Register("GO_TO_LIBRARY", OnGoToLibrary);
			
			data = parent.GetObject<TokenChaptersData>(TokenChaptersData.TOKEN_CHAPTERS_DATA);
			// When data is missing the handlers stay registered and the screen is not initialised
			// for this visit.
			if ( data == null ) {
				Debug.LogError("Token Chapter Screen State Data not found!");
				return;
			}
			
			dataSynchronizer = gameComponents.TryGet<GameStateDataSynchronizer>();
			inventory = gameComponents.TryGet<PlayerInventory>();
			popupFactory = gameComponents.TryGet<PopupFactory>();
			popupManager = gameComponents.TryGet<PopupManager>();
			storiesShop = gameComponents.TryGet<StoriesShop>();
			playerWallet = gameComponents.TryGet<PlayerWallet>();
			
			screen = gameComponents.Get<TokenChaptersScreen>();
			screen.Init(data.bookConfig, data.chapters, data.tokenColor);
		}
		
		private void OnShowSnippetTutorial( Event obj ) {
			SnippetTutorialPopup popup = popupFactory.Create(StoriesPopups.SnippetsTutorialPopup.ToString()) as SnippetTutorialPopup;
			// Other code learns that the tutorial popup closed through the SNIPPET_TUTORIAL_CLOSED
			// event.
			popup.onClosed += ( p ) => eventDispatcher.Dispatch("SNIPPET_TUTORIAL_CLOSED");
			popup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
		}
		
		private void OnBack( Event obj ) {
			if ( popupManager.CurrentPopup != null ) {
				return;
			}

			toSChapterViewer.Perform();
		}

		private void OnGoToShop( Event obj ) {
			GoToShop();
		}
		
		protected void GoToShop(){
			StoreStateData storeTransitionData = new StoreStateData("TokenChapter");
			parent.StoreValue(StoreStateData.STORE_TRANSITION_DATA, storeTransitionData);
			// Stored again so OnEnter can read it when ShopState returns through
			// onGoToTokenChapterScreen.
			parent.StoreValue(TokenChaptersData.TOKEN_CHAPTERS_DATA, data);
			toShop.Perform();
		}
		
		protected void OnGoToLibrary( Event obj ) {
			toBookViewer.Perform();
		}

		protected void OnChapterStart( Event e ) {
			NavigationEvents navEvent = e as NavigationEvents;

			// The event parameter carries the chapter number as text; int.Parse throws if it is
			// not an integer.
			int chapter = int.Parse(navEvent.parameter);
			BookGameStateData book = dataSynchronizer.data.GetBook(data.bookConfig.bookId, false);
			// A chapter already marked started in saved state is replayed for free, so keys are
			// charged only on its first start.
			StartChapter(data.bookConfig.bookId, chapter, false, (book != null && book.GetChapterData(chapter, false, true) != null && book.GetChapterData(chapter, false, true).isStarted));
		}

		private void StartChapter( string bookId, int chapter, bool restart, bool free ) {
			GameConfigChapterDefinition cahpterDef = data.bookConfig.GetChapterConfig(chapter);
			
			if ( cahpterDef == null ) {
				Debug.LogError("Chapter config not found for chapter " + chapter);
				return;
			}

			// Character chapters never cost keys here; this lets OnBuyChapter start a chapter
			// after the diamond purchase without a key charge.
			if ( cahpterDef is GameConfigCharacterChapterDefinition ) {
				free = true;
			}
			
			if ( inventory.keys >= cahpterDef.playCost || free ) {
				if ( !free ) {
					inventory.UseKeys(cahpterDef.playCost, "Item bought", "Character Chapter Viever", "Chapter Unlock");
				}

				BookGameStateData book = dataSynchronizer.data.GetBook(bookId, true);

				// A finished chapter is reset before being marked started, so a replay begins
				// fresh; ForceFlush then saves the change before gameplay.
				if ( book.GetChapterData(chapter, true, false).isFinished ) {
					book.ResetChapter(chapter);
				}

				book.GetChapterData(chapter, true, false).isStarted = true;
				dataSynchronizer.ForceFlush();
				
				// Uses the first run of digits in the book id: book7 gives 7, then B007, and
				// chapter 12 gives B007_C012.
				string bookCode = System.Text.RegularExpressions.Regex.Match( bookId, @"\d+" ).Value;
				string bookCodeString = "B" + int.Parse(bookCode).ToString("D3");
				string trackingString = bookCodeString + "_C" + chapter.ToString("D3");
				
				// Elapsed time since startup in milliseconds, e.g. 3.2 s gives 3200.
				SpilGames.Unity.Base.Implementations.Tracking.SpilTracking.TimeElapLoad(Mathf.RoundToInt(Time.realtimeSinceStartup * 1000f), "3_chapterPlays")
					.AddStartPoint(trackingString)
					.Track();

				parent.StoreValue("GAMEPLAY_DATA", new GameplayStateData(bookId, chapter, restart));
				toGameplay.Perform();				

			} else {
				NotEnoughCurrencyPopup popup = popupFactory.Create(StoriesPopups.NotEnoughCurrencyPopup.ToString()) as NotEnoughCurrencyPopup;
				popup.Init(inventory.keys, NotEnoughCurrencyPopup.PackageType.TICKETS, gameComponents.TryGet<IAPManager>(), gameComponents.TryGet<IEventDispatcher>() );
				// GoToShop is deferred to the popup's onClosed, so the store opens only after the
				// popup has finished closing.
				popup.onGoToShop += () => {
					popup.onClosed += (me) => {
						GoToShop();
					};
                    popup.Close(StoriesSounds.POPUP_CLOSE);
				};
				popup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
			}
		}
		
		private void OnBuyChapter( Event obj ) {
			NavigationEvents navEvent = obj as NavigationEvents;
			int chapter = int.Parse(navEvent.parameter);
			GameConfigCharacterChapterDefinition cahpterDef = data.bookConfig.GetChapterConfig(chapter) as GameConfigCharacterChapterDefinition;

			// Affordability is checked against diamonds, not keys; the purchase happens before
			// StartChapter, which then treats the character chapter as free.
			if ( storiesShop.GetItemPrice(cahpterDef.chapterBuyItem) <= playerWallet.diamonds ) {
				storiesShop.BuyItem(cahpterDef.chapterBuyItem, StoriesShop.BundleBoughtReason.ItemBought, "Chapter Unlock", cahpterDef.chapterName);
				eventDispatcher.Dispatch("SNIPPET_UNLOCKED");
				StartChapter(data.bookConfig.bookId, chapter, false, false );
			} else {
				// Any open popup is closed before the currency popup is shown.
				if ( popupManager.CurrentPopup != null ) {
					popupManager.CurrentPopup.Close();
				}
				
				NotEnoughCurrencyPopup popup = popupFactory.Create(StoriesPopups.NotEnoughCurrencyPopup.ToString()) as NotEnoughCurrencyPopup;
				popup.Init(playerWallet.diamonds, NotEnoughCurrencyPopup.PackageType.DIAMONDS, gameComponents.TryGet<IAPManager>(), gameComponents.TryGet<IEventDispatcher>() );
				popup.onGoToShop += () => {
					popup.onClosed += ( me ) => {
						GoToShop();
					};
					popup.Close(StoriesSounds.POPUP_CLOSE);
				};
				popup.Show( popupManager, null, StoriesSounds.POPUP_OPEN);
			}
		}
		
		protected override void OnExit() {
			base.OnExit();
			if ( screen != null ) {
				screen.Close();
			}
			eventDispatcher.Unregister("GO_TO_SHOP", OnGoToShop);
			eventDispatcher.Unregister("BACK", OnBack);
			eventDispatcher.Unregister("CHAPTER_START", OnChapterStart);
			eventDispatcher.Unregister("BUY_CHAPTER", OnBuyChapter);
			eventDispatcher.Unregister("SHOW_SNIPPET_TUTORIAL", OnShowSnippetTutorial);
			eventDispatcher.Unregister("GO_TO_LIBRARY", OnGoToLibrary);
		}
	}
}
