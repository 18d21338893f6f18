/*
 * Runs one chapter of a book as the "Gameplay" state of a GarraVel state machine. On entry it gets
 * its collaborators from GameComponents and sets up the UI managers with the gameplay asset
 * provider (InitializeUI). StartBook then binds the traverser to the data synchronizer and either
 * starts the chapter fresh or restores saved progress, sending level-start tracking. Dispatcher
 * events registered in OnEnter send back, store, bookmark, premium-choice and settings actions to
 * handlers. The traverser's chapter-end callback runs through reward-token claims and the reward
 * and rating popups to ExitState, which stores data in the parent and performs a transition;
 * OnExit undoes every registration and clears the references.
 */
using BranoVex.Unity;
using GarraVel;
using GarraVel.SFX;
using SpilGames.Unity.Base.Implementations.Tracking;
using SpilGames.Unity.Base.SDK;
using Stories;
using Stories.Store;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Event = GarraVel.Event;

namespace Stories
{
	/// <summary>
	/// The four public transitions are called with Perform by ExitState and GoToLibrary, so they
	/// must be assigned before the chapter can end or the player can leave.
	/// </summary>
	public class GameplayState : State
	{
		public GarraVel.Transition onGoToBookViewer;
		public GarraVel.Transition onGoToChapterViewer;
		public GarraVel.Transition onGoToChapterOverview;
		public GarraVel.Transition onGoToShop;
		
		/// <summary>
		/// Registry passed to the constructor; every collaborator below is fetched from it on entry
		/// rather than handed in.
		/// </summary>
		protected GarraVel.GameComponents _gameComponents;
		protected GarraVel.IEventDispatcher _eventDispatcher;
		
		protected UICharacterManager uiCharacterManager;
		protected UIDialogBoxesManager uiDialogueBoxManager;
		protected UIBackgroundManager uiBackgroundManager;
		protected UITapToContinue uiTapToContinue;
		protected UIStoreViewer storeView;
		protected StoriesTraverser traverser;
		protected GameStateDataSynchronizer dataSynchronizer;
		protected PlayerInventory playerInventory;
		protected GameConfig gameConfig;
		protected PopupManager popupManager;
		protected PopupFactory popupFactory;
		/// <summary>
		/// Same registry type as playerInventory, but fetched only once in OnFirstEnter, while
		/// playerInventory is fetched again on every StartBook.
		/// </summary>
		protected PlayerInventory _inventory;
		protected PlayerWallet _wallet;
		protected StoriesShop shop;
		protected DeepLinkingManager deeplinkingManager;
		protected VideoAdsManager videoAdsManager;
		protected GameplaySoundsManager gameplaySoundManager;
		protected CustomNameManager nameManager;
		protected HideUIManager hideUIManager;
		
		protected GameplayLoadedAssetsProvider assetProvider;
		protected BasicLoadedAssetsProvider basicLoadedAssetsProvider;

		/// <summary>
		/// Popped from the parent under "GAMEPLAY_DATA" in InitializeUI; its bookId, chapter and
		/// restart flag drive StartBook, ExitState and OnExit.
		/// </summary>
		protected GameplayStateData data;

		/// <summary>
		/// Only the first run of digits in bookId; for example "book12" gives "12", which becomes
		/// bookTrackingName "B012".
		/// </summary>
		private string currentBookID = string.Empty;
		private string bookTrackingName = string.Empty;
		/// <summary>
		/// Set in StartBook, for example "B012_C003" for chapter 3 or "B012_S004" for a character
		/// chapter with trackingID 4; every tracking call in this class uses it.
		/// </summary>
		private string chapterTrackingName = string.Empty;
		/// <summary>
		/// Maps a closed node id to the screen iteration first assigned to it, so repeated close
		/// callbacks for one node reuse that number instead of counting a new screen.
		/// </summary>
		private Dictionary<string, int> trackedScrrenMap = new Dictionary<string, int>();
		
		/// <summary>
		/// Cleared when the chapter reward popup is created and set by OnAdSuccess; the popup's
		/// close handler reads it to decide whether the reward is doubled.
		/// </summary>
		protected bool adRewardSuccess;
		
		public GameplayState(GarraVel.StateMachine machine, GarraVel.GameComponents gameComponents)
			: base(machine, "Gameplay")
		{
			_gameComponents = gameComponents;
		}
		
		/// <summary>
		/// Runs only on the first entry, so the dispatcher, inventory and wallet fetched here are
		/// reused on later entries.
		/// </summary>
		protected override void OnFirstEnter()
		{
			base.OnFirstEnter();
			
			_eventDispatcher = _gameComponents.Get<GarraVel.IEventDispatcher>();
			
			_inventory = _gameComponents.Get<PlayerInventory>();
			_wallet = _gameComponents.Get<PlayerWallet>();
		}
		
		/// <summary>
		/// The order is needed: the name and hide-UI managers must exist before InitializeUI calls
		/// hideUIManager.Init and before StartBook calls nameManager.Init, and the event handlers
		/// are added only after the chapter is set up.
		/// </summary>
		protected override void OnEnter()
		{
			base.OnEnter();
			
			CreateNameManager();
			CreateHideUIManager();
			
			InitializeUI();
			StartBook();
			
			_eventDispatcher.Register("BACK", OnBack);
			_eventDispatcher.Register("GAMEPLAY_STORE_BACK", OnStoreBack);
			_eventDispatcher.Register("CUSTOMZIATION_UNAFFORDABLE_PREMIUM_CHOICE_CHOSEN", OnUnaffordablePremiumChoice);
			_eventDispatcher.Register("UNAFFORDABLE_PREMIUM_CHOICE_CHOSEN", OnUnaffordablePremiumChoice);

			_eventDispatcher.Register("PLACE_BOOKMARK_CLICKED", OnPlaceBookmarkClicked); 
			_eventDispatcher.Register("GO_TO_SHOP", OnGoToShop);
			
			_eventDispatcher.Register("GO_TO_GAMEPLAY_SETTINGS", OnSettingsButtonPressed);

			// Sends milliseconds since startup; it comes after StartBook because
			// chapterTrackingName is only filled there.
			SpilTracking.TimeElapLoad(Mathf.RoundToInt(Time.realtimeSinceStartup * 1000), "4_sceneLoads").AddStartPoint(chapterTrackingName).Track();
		}
		
		/// <summary>
		/// A new instance is registered on every entry and unregistered in OnExit, so none outlives
		/// a chapter.
		/// </summary>
		private void CreateNameManager()
		{
			nameManager = new CustomNameManager();
			_gameComponents.Register(nameManager);
		}
		
		private void CreateHideUIManager()
		{
			hideUIManager = new HideUIManager(_eventDispatcher);
			_gameComponents.Register(hideUIManager);
		}
		
		/// <summary>
		/// Gets the rest of the collaborators; the first missing one is logged and the method
		/// returns with the chapter not started and no tracking sent. It relies on traverser, data,
		/// gameConfig and dataSynchronizer already set by InitializeUI.
		/// </summary>
		protected void StartBook()
		{
			popupManager = _gameComponents.TryGet<PopupManager>();
			
			if (popupManager == null)
			{
				Debug.LogError("Popup Manager not found!");
				return;
			}
			
			popupFactory = _gameComponents.TryGet<PopupFactory>();
			
			if (popupFactory == null)
			{
				Debug.LogError("Popup Factory not found!");
				return;
			}
			
			playerInventory = _gameComponents.TryGet<PlayerInventory>();
			
			if (playerInventory == null)
			{
				Debug.LogError("Player Inventory not found!");
				return;
			}
			
			storeView = _gameComponents.TryGet<UIStoreViewer>();
			
			if (storeView == null)
			{
				Debug.LogError("Store Viewer not found!");
				return;
			}

			shop = _gameComponents.TryGet<StoriesShop>();

			if (shop == null)
			{
				Debug.LogError("Stories Shop not found!");
				return;
			}

			videoAdsManager = _gameComponents.TryGet<VideoAdsManager>();

			if (videoAdsManager == null)
			{
				Debug.LogError("Video Ads Manager not found!");
				return;
			}

			// The synchronizer is prepared, bound to the traverser and pointed at the chapter
			// before currentChapter is read further down.
			dataSynchronizer.InitForGameplay();			
			dataSynchronizer.BindTraverser(traverser);
			dataSynchronizer.SetCurrentChapter(data.bookId, data.chapter);	
			
			
			nameManager.Init(dataSynchronizer);
			nameManager.RegisterTraverser(traverser);
			
			uiCharacterManager.InitData(dataSynchronizer.data.GetBook(data.bookId).GetChapterData(data.chapter), gameConfig.GetBook(data.bookId), traverser.bookData);
			// OnChapterEnd is where all completion, reward and exit handling starts.
			traverser.onChapterEnded += OnChapterEnd;

			var book = gameConfig.GetBook(data.bookId);
			var chapter = book.GetChapterConfig(data.chapter);
			
			string chapterName = string.Empty;

			// Builds the top HUD title as book name, then " | ", then a chapter label. Chapters
			// below 100 add their chapterName, for example chapter 5 gives "<book> | <chapter
			// label> <chapterName>"; chapter 100 and above get only the bonus label.
			if(book == null)
			{
				chapterName = ("UNKNOWN");
			}
			else
			{
				chapterName = Zallezo.GetString(book.bookName, book.bookName) + " | ";

				if (data.chapter < 100)
				{
					chapterName = chapterName + Zallezo.GetString(LocalizationKeys.GAMEPLAY_TOP_HUD_CHAPTER.ToString(), LocalizationKeys.GAMEPLAY_TOP_HUD_CHAPTER.ToString()) + " " + chapter.chapterName;
				}
				else
				{
					chapterName = chapterName + Zallezo.GetString(LocalizationKeys.GAMEPLAY_TOP_HUD_BONUS_CHAPTER.ToString(), ("Bonus Chapter"));
				}
			}
			
			_eventDispatcher.Dispatch(new GameplayUIEvent("UPDATE_CHAPTER_NAME", chapterName));
			_eventDispatcher.Dispatch(new GameplayUIEvent("HIDE_BOOKMARK_BUTTON"));

			_eventDispatcher.Dispatch(new NavigationEvents("GAMEPLAY_BOOK_STARTED", data.bookId, data.chapter.ToString()));
			
			uiDialogueBoxManager.RegisterBook(gameConfig.GetBook(data.bookId), dataSynchronizer.data.GetBook(data.bookId).GetChapterData(data.chapter), traverser.bookData);

			// A bookId with no digits yields an empty string here, which int.Parse rejects with a
			// FormatException.
			currentBookID = Regex.Match(data.bookId, @"\d+").Value;
			
			bookTrackingName = "B" + int.Parse(currentBookID).ToString("D3");
			string chapterType = "Chapter";
			
			// Character chapters are tracked as snippets by their trackingID padded to three
			// digits; all other chapters use the chapter number padded the same way.
			if (chapter is GameConfigCharacterChapterDefinition)
			{
				int trackingID = Convert.ToInt32((chapter as GameConfigCharacterChapterDefinition).trackingID);
				chapterTrackingName = bookTrackingName + "_S" + trackingID.ToString("D3");
				chapterType = "Snippet";
			}
			else
			{
				chapterTrackingName = bookTrackingName + "_C" + data.chapter.ToString("D3");
				chapterType = "Chapter";
			}
			
			bool shouldTrackBook = false;
			bool shouldTrackChapter = false;
			
			// A restart wipes progress from this chapter onward, reloads the chapter variables and
			// starts from the first node; it always counts as both a book and a chapter start.
			if (data.restart)
			{
				dataSynchronizer.ClearProgressSinceChapter(data.chapter);
				dataSynchronizer.FillVariablesWithChapterData();
				traverser.StartChapter(data.chapter);
				shouldTrackBook = true;
				shouldTrackChapter = true;
				
				Debug.Log(Time.time + ": STARTED");
			}
			else
			{
				// If the chapter was not opened before but there is restored data
				// from the wrong chapter. Just ignore the restored data and start the book from the beginning
				if (dataSynchronizer.currentChapter == null ||
					string.IsNullOrEmpty(dataSynchronizer.currentChapter.currentNode) ||
					!traverser.bookData.objects.ContainsKey(dataSynchronizer.currentChapter.currentNode))
				{
					dataSynchronizer.FillVariablesWithChapterData();
					traverser.StartChapter(data.chapter);
					
					GameConfigBookDefinition bookDef = gameConfig.GetBook(data.bookId);
					
					if(bookDef != null)
					{
						// On a fresh start, the book start is tracked only when this chapter is
						// the first one in the book's configuration.
						if (data.chapter == bookDef.chapters[0].chapterNumber)
						{
							shouldTrackBook = true;	
						}
					}
					
					shouldTrackChapter = true;
								
					Debug.Log(Time.time + ": STARTED");
				}
				else
				{
					// The restore path tracks neither a book nor a chapter start, because the
					// player is resuming.
					dataSynchronizer.FillVariablesWithChapterData();
					// Subscribed before RestoreGameState so that the jump to the saved node
					// happens once the traverser reports the restore is done.
					traverser.onGameStateRestored += () =>
					{
						traverser.JumpTo(dataSynchronizer.currentChapter.currentNode);
						Debug.Log(Time.time + ": STARTED");
					};
					
					traverser.RestoreGameState(dataSynchronizer.currentChapter);
					
					// Reapplies the frame effect and multi-dialog mode stored with the saved
					// chapter, which the restored node alone does not bring back.
					if (dataSynchronizer.currentChapter.framedEffectLeft ||
						dataSynchronizer.currentChapter.framedEffectRight)
					{
						_eventDispatcher.Dispatch(new FramedCharacterEffectEvent("ENABLE_FRAME_EFFECT",
																				 dataSynchronizer.currentChapter.framedEffectLeft,
																				 dataSynchronizer.currentChapter.framedEffectRight));
					}
				
					if (dataSynchronizer.currentChapter.isMultiDialogMode)
					{
						_eventDispatcher.Dispatch(new MultiDialogModeEvent("ENABLE_MULTI_DIALOG"));
					}
				}
			}
			
			//Send level start events
			if (shouldTrackBook)
			{
				if (string.IsNullOrEmpty(bookTrackingName))
				{
					Debug.LogError("bookTrackingName was empty! Skip passing tracking event");
				}
				else
				{
					// IterateBookStart returns the start count for this book, and the same count
					// is sent as the event's iteration.
					int bookIteration = dataSynchronizer.data.tracking.IterateBookStart(bookTrackingName);
					SpilTracking.LevelStart(bookTrackingName).AddLevelId("Book").AddIteration(bookIteration).Track();
				}
			}
				
			if (shouldTrackChapter)
			{
				if (string.IsNullOrEmpty(chapterTrackingName))
				{
					Debug.LogError("chapterTrackingName was empty! Skip passing tracking event");
				}
				else
				{
					int chapterIteration = dataSynchronizer.data.tracking.IterateChapterStart(chapterTrackingName);
					// Clearing the first-choice flag lets OnTrackScreens send per-screen events
					// again for this run of the chapter.
					dataSynchronizer.data.tracking.ResetFirstChoiceFlag(chapterTrackingName);
					SpilTracking.LevelStart(chapterTrackingName).AddLevelId(chapterType).AddIteration(chapterIteration).Track();
				}
			}

			// Screen tracking is needed only while chapter 1's first choice is still to come or
			// the library popup has never been shown.
			if((data.chapter == 1 && !dataSynchronizer.data.tracking.GetFirstChoiceFlag(chapterTrackingName)) || !dataSynchronizer.data.libraryPopupShown)
			{
				traverser.onScreenClosed += OnTrackScreens;
			}

			// Records gameplay as the current screen with its book and chapter, then flags the
			// synchronizer data as changed.
			dataSynchronizer.data.currentScreenData.currentScreen = GameScreen.GAMEPLAY;	
			dataSynchronizer.data.currentScreenData.bookId = data.bookId;
			dataSynchronizer.data.currentScreenData.chapter = data.chapter;
			
			dataSynchronizer.SetDirty();
			
			// Requested ahead of time; the chapter reward popup later reads AdsAvaialble to decide
			// whether to offer an ad.
			videoAdsManager.RequestRewardVideos();
			
			_eventDispatcher.Dispatch("INIT_CHAPTER_PROGRESS");
		}	
	
		
		/// <summary>
		/// Called with each closed node id. It gives each new node the next chapter screen number,
		/// sends a click event until the first-choice flag is set, and shows the library popup once
		/// the screen count reaches the configured threshold.
		/// </summary>
		private void OnTrackScreens(string nodeClosed)
		{
			bool no_further_choice = false;
			bool remoteLibrary_preconditions_reached = false;
			
			int iteration = 0;
			
			// Some screens causes twice and calls the OnscreenClose event multiple times
			// To prevent from sending the same event twice we store the iteration number and make sure no event is send
			// for screens that have been tracked before
			if (trackedScrrenMap.ContainsKey(nodeClosed))
			{
				iteration = trackedScrrenMap[nodeClosed];
			}
			else
			{
				iteration = dataSynchronizer.data.tracking.IterateChapterScreen(chapterTrackingName);
				trackedScrrenMap.Add(nodeClosed, iteration);
			}
			
			if (dataSynchronizer.data.tracking.GetFirstChoiceFlag(chapterTrackingName))
			{
				no_further_choice = true;
			}
			else
			{
				// For example, iteration 7 in chapter "B012_C001" gives the screen name
				// "B012_C001_SCREEN007".
				SpilTracking.UIElementClicked().AddScreenName(chapterTrackingName + "_SCREEN" + iteration.ToString("D3")).Track();
			}
			
			// With LIBRARY_POPUP_DIALOGS_COUNT at 10, the call that brings the count to 10 shows
			// the popup. The flag is set and saved first, so every later call takes the
			// already-shown branch.
			if (dataSynchronizer.data.tracking.GetChpaterScreenNumber(chapterTrackingName) >= gameConfig.LIBRARY_POPUP_DIALOGS_COUNT)
			{
				if (dataSynchronizer.data.libraryPopupShown)
				{
					remoteLibrary_preconditions_reached = true;
				}
				else
				{
					dataSynchronizer.data.libraryPopupShown = true;
					dataSynchronizer.SetDirty();
	
					VisitLibraryPopup popup = popupFactory.Create(StoriesPopups.VisitLibraryPopup.ToString()) as VisitLibraryPopup;
					popup.onGoToLibrary += GoToLibrary;
					
					popup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
				}
			}
			
			// The handler removes itself only on a call made after the popup was already shown and
			// after the first choice was flagged; the call that shows the popup never removes it.
			if (remoteLibrary_preconditions_reached)
			{
				if (no_further_choice)
				{
					traverser.onScreenClosed -= OnTrackScreens;
				}
			}
		}
		
		/// <summary>
		/// Moves the saved screen to the chapter viewer and sends the completion tracking. It then
		/// claims the chapter reward token if there is one: success leads to OnPlayerDataUpdated
		/// and failure to OnChapterRewardClaimFail. With no token it finishes the chapter at once;
		/// every route ends in CheckBookEnd.
		/// </summary>
		private void OnChapterEnd()
		{
			dataSynchronizer.data.currentScreenData.currentScreen = GameScreen.CHAPTER_VIEWER;
			dataSynchronizer.SetDirty();
			
			Debug.Log("Chapter End");
			
			var bookDef = gameConfig.GetBook(data.bookId);
			
			//Check if it's the last chapter. If yes we need to send a book complete event
			if (bookDef.chapters[bookDef.chapters.Length - 1].chapterNumber == data.chapter)
			{
				int bookIteration = dataSynchronizer.data.tracking.GetBookIteration(bookTrackingName);
				SpilTracking.LevelComplete(bookTrackingName).AddLevelId("Book").AddIteration(bookIteration).Track();
				
				_eventDispatcher.Dispatch("BOOK_COMPLETED");

				// Update book status
				dataSynchronizer.data.tracking.MarkBookAsFinished(dataSynchronizer.data.tracking.GetBookName(dataSynchronizer.currentBook.bookId));
			}
			
			var chapterIteration = dataSynchronizer.data.tracking.GetChapterIteration(chapterTrackingName);
			SpilTracking.LevelComplete(chapterTrackingName).AddLevelId("Chapter").AddIteration(chapterIteration).Track();
			
			//analytics
			_eventDispatcher.Dispatch("CHAPTER_COMPLETED");
			
			dataSynchronizer.data.tracking.MarkChapterAsFinished(dataSynchronizer.data.tracking.GetChapterId(dataSynchronizer.currentBook.bookId, data.chapter));
			dataSynchronizer.SetDirty();
			
			//chapter reward
			SpilGames.Unity.Spil.Instance.OnPlayerDataUpdated += OnPlayerDataUpdated;
			SpilGames.Unity.Spil.Instance.OnRewardTokenClaimFailed += OnChapterRewardClaimFail;
			
			GameConfigChapterDefinition chapterDef = bookDef.GetChapterConfig(data.chapter);
			if (chapterDef != null && !string.IsNullOrEmpty(chapterDef.chapterRewardToken))
			{
				SpilGames.Unity.Spil.Instance.ClaimToken(chapterDef.chapterRewardToken, "deeplink");
			}
			else
			{
				dataSynchronizer.MarkChapterAsFinished();
				SoundManager.instance.PlaySound<StoriesSounds>(StoriesSounds.CHAPTER_COMPLETE);
				CheckBookEnd();
			}
		}
		
		/// <summary>
		/// Removes the chapter-reward handlers first so that later SDK updates cannot finish the
		/// chapter again. The rating popup appears only after the book's last chapter when the book
		/// has not been rated; in every other case it goes straight to ExitState.
		/// </summary>
		private void CheckBookEnd()
		{
			SpilGames.Unity.Spil.Instance.OnPlayerDataUpdated -= OnPlayerDataUpdated;
			SpilGames.Unity.Spil.Instance.OnRewardTokenClaimFailed -= OnChapterRewardClaimFail;
			
			GameConfigBookDefinition bookDef = gameConfig.GetBook(data.bookId);
			
			if (bookDef.chapters.Last().chapterNumber == data.chapter && !dataSynchronizer.data.GetBook(data.bookId).rated)
			{
				Spilgames.Base.Tracking.StoryBeatsTracking.RatingDidDisplay("Book", bookTrackingName).Track();
				
				var popup = popupFactory.Create(StoriesPopups.RateBookPopup.ToString()) as RateBookPopup;
				// With a rate reward token, the popup stays open while the claim runs;
				// OnBookRewardSuccess or OnBookRewardFail closes it. Without a token, rated stays
				// false, so the popup will be offered again the next time the last chapter ends.
				popup.onRated += (int stars) =>
				{
					if (!string.IsNullOrEmpty(bookDef.bookRateRewardToken))
					{
						SpilGames.Unity.Spil.Instance.OnPlayerDataUpdated += OnBookRewardSuccess;
						SpilGames.Unity.Spil.Instance.OnRewardTokenClaimFailed += OnBookRewardFail;
					
						SpilGames.Unity.Spil.Instance.ClaimToken(bookDef.bookRateRewardToken, "deeplink");
						dataSynchronizer.data.GetBook(data.bookId).rated = true;
						dataSynchronizer.SetDirty();
						
						Spilgames.Base.Tracking.StoryBeatsTracking.RatingDidRate("Book", bookTrackingName, stars).Track();
					}
					else
					{
						popup.Close(StoriesSounds.POPUP_CLOSE);
						Spilgames.Base.Tracking.StoryBeatsTracking.RatingDidDismiss("Book", bookTrackingName).Track();
						ExitState();
					}
				};
				
				popup.onNotRate += () =>
				{
					Spilgames.Base.Tracking.StoryBeatsTracking.RatingDidDismiss("Book", bookTrackingName).Track();
					ExitState();
				};
				
				popup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
			}
			else
			{
				ExitState();
			}
		}
		
		/// <summary>
		/// Ignores updates whose reason is not "Deeplink From Client". It registers for animation
		/// completion before starting the animation of the first currency's delta, so the animation
		/// ends in ExitState.
		/// </summary>
		private void OnBookRewardSuccess(string reason, PlayerDataUpdatedData updatedData)
		{
			if (reason != "Deeplink From Client")
			{
				return;
			}
			
			_eventDispatcher.Register("POPUP_DIAMOND_ANIMATION_COMPLETE", OnRateBookDiamondAnimationComplete);
			_eventDispatcher.Dispatch(new GameplayUIEvent("START_POPUP_DIAMOND_ANIMATION", updatedData.currencies[0].delta));
			
			popupManager.CurrentPopup.Close();
			
			deeplinkingManager.DeeplinkHandled(updatedData);
		}
		
		/// <summary>
		/// ExitState is attached to the popup's onClosed before Close, so the state is left only
		/// after the rating popup has closed.
		/// </summary>
		private void OnBookRewardFail(string rewardType, SpilErrorMessage error)
		{
			popupManager.CurrentPopup.onClosed += (popup) =>
			{
				ExitState();
			};
			
			popupManager.CurrentPopup.Close();
		}
		
		/// <summary>
		/// A failed claim still finishes the chapter and continues to CheckBookEnd, just without a
		/// reward popup.
		/// </summary>
		private void OnChapterRewardClaimFail(string rewardType, SpilErrorMessage error)
		{
			dataSynchronizer.MarkChapterAsFinished();
			SoundManager.instance.PlaySound<StoriesSounds>(StoriesSounds.CHAPTER_COMPLETE);
			CheckBookEnd();
		}
		
		/// <summary>
		/// Handles a successful chapter reward claim, again only for "Deeplink From Client". The
		/// diamond bar is set to the wallet minus the delta so the animation appears to add the
		/// reward; for example, a wallet of 50 with a delta of 5 shows 45 and then animates 5.
		/// </summary>
		private void OnPlayerDataUpdated(string reason, PlayerDataUpdatedData updatedData)
		{
			if (reason != "Deeplink From Client")
			{
				return;
			}
			
			dataSynchronizer.MarkChapterAsFinished();
			SoundManager.instance.PlaySound<StoriesSounds>(StoriesSounds.CHAPTER_COMPLETE);
			
			if (updatedData.currencies.Count > 0)
			{
				_eventDispatcher.Dispatch(new GameplayUIEvent("SHOW_CURRENCY_BAR"));	
				
				_eventDispatcher.Dispatch(new KeysEvent("UPDATE_KEY_VALUE", 0, _inventory.keys));	
				
				_eventDispatcher.Dispatch(new DiamondsEvent("DIAMONDS_UPDATED", 0, _wallet.diamonds - updatedData.currencies[0].delta));	
				
				_eventDispatcher.Dispatch(new KeysEvent("UPDATE_NEXT_KEY_TIME", false, 0L));
				
				// The popup's ad option depends on AdsAvaialble, read at this moment.
				var popup = popupFactory.Create(StoriesPopups.ChapterRewardPopup.ToString()) as ChapterRewardPopup;
				popup.Init(updatedData.currencies[0].delta, videoAdsManager.AdsAvaialble);
				
				adRewardSuccess = false;
				
				// If the ad succeeded, the delta is added to the wallet a second time. The bar is
				// then set to the wallet minus twice the delta and twice the delta is animated:
				// with a delta of 5, the player sees 10 added to the pre-reward value.
				popup.onPrepareToClose += (me) =>
				{
					popup.HideDiamond();
					
					if (adRewardSuccess)
					{
						_wallet.AddDiamonds(updatedData.currencies[0].delta, PlayerWallet.AddCurrencyReason.Ads, "AdReward", chapterTrackingName);

						_eventDispatcher.Dispatch(new DiamondsEvent("DIAMONDS_UPDATED", 0, _wallet.diamonds - (updatedData.currencies[0].delta * 2)));
					}
					
					// Registered before the animation starts so that its completion reaches
					// OnDiamondAnimationComplete and then CheckBookEnd.
					_eventDispatcher.Register("POPUP_DIAMOND_ANIMATION_COMPLETE", OnDiamondAnimationComplete);
					var delta = adRewardSuccess ? updatedData.currencies[0].delta * 2 : updatedData.currencies[0].delta;
					_eventDispatcher.Dispatch(new GameplayUIEvent("START_POPUP_DIAMOND_ANIMATION", delta));
				};
				
				popup.onAdWatch += () =>
				{
					// Both ad result handlers are added for each watch and remove themselves on
					// either outcome; sound stays paused until then.
					_eventDispatcher.Register("AD_FINISHED_SUCCESS", OnAdSuccess);
					_eventDispatcher.Register("AD_FINISHED_FAIL", OnAdFailed);
					
					SoundManager.instance.Pause(true);
					videoAdsManager.ShowAds(chapterTrackingName, "AdReward");
				};
				
				popup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);	
			}
			else
			{
				// With no currencies returned, the chapter is still marked finished but no popup
				// opens, so CheckBookEnd is not reached from this path.
				Debug.LogError("Chapter reward claimed successfuly but no reward data was returned!");
			}
			
			deeplinkingManager.DeeplinkHandled(updatedData);
		}
		
		/// <summary>
		/// Closing the current popup runs the reward popup's onPrepareToClose with adRewardSuccess
		/// still false, so only the single reward is animated.
		/// </summary>
		private void OnAdFailed(Event obj)
		{
			_eventDispatcher.Unregister("AD_FINISHED_SUCCESS", OnAdSuccess);
			_eventDispatcher.Unregister("AD_FINISHED_FAIL", OnAdFailed);
			SoundManager.instance.Pause(false);
			
			popupManager.CurrentPopup.Close();
		}
		
		private void OnAdSuccess(Event obj)
		{
			_eventDispatcher.Unregister("AD_FINISHED_SUCCESS", OnAdSuccess);
			_eventDispatcher.Unregister("AD_FINISHED_FAIL", OnAdFailed);
			
			// Set before Close so the reward popup's close handler sees the successful ad and
			// doubles the reward.
			adRewardSuccess = true;
			SoundManager.instance.Pause(false);
			popupManager.CurrentPopup.Close();
		}
		
		private void OnRateBookDiamondAnimationComplete(Event obj)
		{
			ExitState();
		}
		
		private void OnDiamondAnimationComplete(Event obj)
		{
			CheckBookEnd();
		}
		
		/// <summary>
		/// Character chapters have no chapter overview, so they go to the chapter viewer with only
		/// the book id. Other chapters store overview data for this book and chapter, with the flag
		/// false, before the transition.
		/// </summary>
		private void ExitState()
		{			
			var book = gameConfig.GetBook(data.bookId);
			var chapter = book.GetChapterConfig(data.chapter);
			
			_eventDispatcher.Dispatch(new GameplayUIEvent("HIDE_CURRENCY_BAR"));
			
			if (chapter is GameConfigCharacterChapterDefinition ) //if a character chapter, no chapter overview
			{
				ChapterViewerStateData d = new ChapterViewerStateData(data.bookId);
				parent.StoreValue("CHAPTER_VIEWER_DATA", d);
				
				onGoToChapterViewer.Perform();
			}
			else
			{				
				ChapterOverviewStateData d = new ChapterOverviewStateData(data.bookId, data.chapter, false);
				parent.StoreValue("CHAPTER_OVERVIEW_DATA", d);
				
				onGoToChapterOverview.Perform();	
			}
		}
		
		#region Setup	
		
		/// <summary>
		/// Gets the traverser, state data, config, asset providers, UI managers, synchronizer,
		/// deep-link manager and sound manager in order; the first missing one is logged and every
		/// field after it stays null. The config's book definition is registered in the components
		/// for other code and removed again in OnExit.
		/// </summary>
		protected void InitializeUI()
		{
			traverser = _gameComponents.TryGet<StoriesTraverser>();
			
			if (traverser == null)
			{
				Debug.LogError("Traverser not found!");
				return;
			}
			
			data = parent.PopObject<GameplayStateData>("GAMEPLAY_DATA");
			
			if (data == null)
			{
				Debug.LogError("Gameplay State Data not found!");
				return;
			}			
								
			gameConfig = _gameComponents.TryGet<GameConfig>();
			
			if (gameConfig == null)
			{
				Debug.LogError("Game Config not found!");
				return;
			}
			
			assetProvider = _gameComponents.TryGet<GameplayLoadedAssetsProvider>();
			
			if (assetProvider == null)
			{
				Debug.LogError("GameplayLoadedAssetsProvider not found!");
				return;
			}
			
			basicLoadedAssetsProvider = _gameComponents.TryGet<BasicLoadedAssetsProvider>();
			
			if (basicLoadedAssetsProvider == null)
			{
				Debug.LogError("BasicAssetProvider not found!");
				return;
			}
			
			uiCharacterManager = _gameComponents.TryGet<UICharacterManager>();
			
			if (uiCharacterManager == null)
			{
				Debug.LogError("UICharacterManager not found!");
				return;
			}
			
			uiDialogueBoxManager = _gameComponents.TryGet<UIDialogBoxesManager>();
			
			if (uiDialogueBoxManager == null)
			{
				Debug.LogError("UIDialogBoxesManager not found!");
				return;
			}
			
			uiBackgroundManager = _gameComponents.TryGet<UIBackgroundManager>();
			
			if (uiBackgroundManager == null)
			{
				Debug.LogError("UIDialogBoxesManager not found!");
				return;
			}
			
			dataSynchronizer = _gameComponents.TryGet<GameStateDataSynchronizer>();
			
			if (dataSynchronizer == null)
			{
				Debug.LogError("Data Synchronizer not found!");
				return;
			}	

			deeplinkingManager = _gameComponents.TryGet<DeepLinkingManager>();

			if (deeplinkingManager == null)
			{
				Debug.LogError("Deep Linking Manager not found!");
				return;
			}
			
			uiTapToContinue = _gameComponents.TryGet<UITapToContinue>();
			
			if (uiTapToContinue == null)
			{
				Debug.LogError("UITapToContinue not found!");
				return;
			}
			
			gameplaySoundManager = _gameComponents.TryGet<GameplaySoundsManager>();
			
			if (gameplaySoundManager == null)
			{
				Debug.LogError("Gameplay Sound Manager not found");
				return;
			}
			
			//We need to initiate all managers before start register to the events to prevent broken state
			uiCharacterManager.Init(assetProvider);
			uiDialogueBoxManager.Init(assetProvider);
			uiBackgroundManager.Init(assetProvider);
			gameplaySoundManager.Init(assetProvider);
			hideUIManager.Init(gameConfig);
			uiTapToContinue.Init();
			
			var book = gameConfig.GetBook(data.bookId);
			var chapter = book.GetChapterConfig(data.chapter);
			
			// Bookmarks are allowed only in regular chapters.
			traverser.allowBookmarks = !(chapter is GameConfigCharacterChapterDefinition);	 //if the chapter is a character chapter, dont show bookmark icon.
			_gameComponents.Register(book);
		}
		
		protected void OnBack(Event e)
		{
			GoToLibrary();
		}
		
		/// <summary>
		/// Marking the library popup as shown here means OnTrackScreens will never show it after
		/// the player has left for the library.
		/// </summary>
		protected void GoToLibrary()
		{
			ChapterViewerStateData c = new ChapterViewerStateData(data.bookId);
			parent.StoreValue("CHAPTER_VIEWER_DATA", c);
			
			dataSynchronizer.data.libraryPopupShown = true;
			dataSynchronizer.SetDirty();
			
			onGoToBookViewer.Perform();
		}
		
		/// <summary>
		/// Does nothing while a popup is current, so the store stays open until that popup is gone.
		/// </summary>
		protected void OnStoreBack(Event e)
		{
			if (popupManager.CurrentPopup != null)
			{
				return;
			}
			
			storeView.Close();
		}
		
		private void OnUnaffordablePremiumChoice(Event obj)
		{
			var popup = popupFactory.Create(StoriesPopups.NotEnoughCurrencyPopup.ToString()) as NotEnoughCurrencyPopup;
			popup.Init(_wallet.diamonds, NotEnoughCurrencyPopup.PackageType.DIAMONDS, _gameComponents.TryGet<IAPManager>(), _gameComponents.TryGet<IEventDispatcher>());
			
			// GO_TO_SHOP is dispatched from onClosed, so navigation happens only after the
			// currency popup has finished closing.
			popup.onGoToShop += () =>
			{
				popup.onClosed += (me) =>
				{
					_eventDispatcher.Dispatch(new NavigationEvents("GO_TO_SHOP"));
					_eventDispatcher.Dispatch(new KeysEvent("UPDATE_NEXT_KEY_TIME", false, 0L));
				};

				popup.Close(StoriesSounds.POPUP_CLOSE);
			};
			
			popup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
		}
		
		/// <summary>
		/// Builds a location label from the current node action: the text before '=' is split on
		/// '.', the first part's digits become the book number, and '_' is inserted at index 4 of
		/// the second part. For example, "book3.abcd12=x" gives "B003_abcd_12"; the second part
		/// needs at least four characters.
		/// </summary>
		private void OnPlaceBookmarkClicked(Event obj)
		{
			string[] b = traverser.GetCurrentNodeAction().Split(new char[] { '=' });
			string[] d = b[0].Split(new char[] { '.' });

			string bookid_1 = Regex.Match(d[0], @"\d+").Value;
			string chapname_1 = "B" + int.Parse(bookid_1).ToString("D3") + "_" + d[1].Insert(4, "_");

			var location = chapname_1;
			int price = shop.GetItemPrice(shop.BOOKMARK_ITEM_ID);

			var popup = popupFactory.Create(StoriesPopups.PlaceBookmarkPopup.ToString()) as PlaceBookmarkPopup;
			
			popup.onPrepareToShow += (p) => 
			{
				// Init is deferred until the popup is about to show, so the bookmark count and
				// diamond balance are read at that moment; the second argument is true when no
				// bookmarks are left.
				popup.Init(playerInventory.bookmarks, playerInventory.bookmarks <= 0, price, _wallet.diamonds, _eventDispatcher); 
			};
				
			popup.onPlaceBookmark += () =>
			{
				dataSynchronizer.PlaceBookmark();
				
				playerInventory.UseBookmarks(1, PlayerInventory.UseItemReason.ItemUsed, "Bookmark used", location);
				
				SoundManager.instance.PlaySound<StoriesSounds>(StoriesSounds.PLACE_BOOKMARK);
				
				_eventDispatcher.Dispatch(new GameplayUIEvent("BOOKMARK_PLACED"));
			};
				
			popup.onBookmarkBuy += () =>
			{
				// With enough diamonds, one bookmark is bought and used right away. Otherwise a
				// currency popup opens over the bookmark popup, and going to the shop from it
				// closes both.
				if (price <= _wallet.diamonds)
				{
					var sound = SoundManager.instance.PlaySound<StoriesSounds>(StoriesSounds.SPEND_CURRENCY);
					
					// The placement sound is chained to the end of the spend sound so that the two
					// do not overlap.
					sound.onComplete = (PlayedSound playedSound) =>
					{
						SoundManager.instance.PlaySound<StoriesSounds>(StoriesSounds.PLACE_BOOKMARK);
					};

					shop.BuyItem(shop.BOOKMARK_ITEM_ID, StoriesShop.BundleBoughtReason.ItemBought, "Bookmark bought", location);
					dataSynchronizer.PlaceBookmark();
					playerInventory.UseBookmarks(1, PlayerInventory.UseItemReason.ItemUsed, "Bookmark used", location);

					_eventDispatcher.Dispatch(new GameplayUIEvent("BOOKMARK_PLACED"));

					popup.Close(StoriesSounds.POPUP_CLOSE);

					Debug.Log("Buying Bookmark!");
				}
				else
				{
					SoundManager.instance.PlaySound<StoriesSounds>(StoriesSounds.BUTTON_STORE);

					var diamondsPopup = popupFactory.Create(StoriesPopups.NotEnoughCurrencyPopup.ToString()) as NotEnoughCurrencyPopup;
					diamondsPopup.Init(_wallet.diamonds, NotEnoughCurrencyPopup.PackageType.DIAMONDS, _gameComponents.TryGet<IAPManager>(), _gameComponents.TryGet<IEventDispatcher>());
					
					diamondsPopup.onGoToShop += () =>
					{
						_eventDispatcher.Dispatch(new NavigationEvents("GO_TO_SHOP"));
						
						diamondsPopup.Close(StoriesSounds.POPUP_CLOSE);
						popup.Close(StoriesSounds.POPUP_CLOSE);
					};
						
					diamondsPopup.Show(popupManager, popup, StoriesSounds.POPUP_OPEN);
				}
			};
				
			popup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
		}
		
		private void OnGoToShop(Event obj)
		{
			// Opens the in-gameplay purchase view and pushes the current key and diamond counts so
			// its displays start in step with the wallet.
			storeView.ShowGameplayIAPs();
			
			_eventDispatcher.Dispatch(new KeysEvent("UPDATE_KEY_VALUE", 0 , _inventory.keys));	
			_eventDispatcher.Dispatch(new DiamondsEvent("DIAMONDS_UPDATED", 0, _wallet.diamonds));
		}

		/// <summary>
		/// True while the store view's own GameObject is active, whatever its parents' state.
		/// </summary>
		public bool IsShopActive()
		{
			return storeView.gameObject.activeSelf;
		}

		/// <summary>
		/// Ignored while any popup is current; otherwise the settings popup gets the components,
		/// true and the book's bundle timestamp.
		/// </summary>
		public void OnSettingsButtonPressed(Event obj)
		{
			if (popupManager.CurrentPopup != null)
			{
				return;
			}

			var popup = popupFactory.Create(StoriesPopups.SettingsPopup.ToString()) as SettingsPopup;
			
			{
				GameConfigBookDefinition book = gameConfig.GetBook(data.bookId);
				popup.Init(_gameComponents, true, book.chapterData.bundleTimeStamp);
				popup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
			}

		}
		
		#endregion
		
		/// <summary>
		/// Removes the gameplay providers, the book and chapter config, and both per-chapter
		/// managers from the registry. It stops music and gameplay sounds and removes every handler
		/// this class may have added, including the animation and SDK reward handlers, whether or
		/// not they were attached.
		/// </summary>
		protected override void OnExit()
		{
			base.OnExit();
			
			GameplayLoadedAssetsProvider aProvider = _gameComponents.TryGet<GameplayLoadedAssetsProvider>();
			
			if (aProvider != null)
			{
				_gameComponents.Unregister(aProvider);
			}
			
			PremiumChoicesProvider pcProvider = _gameComponents.TryGet<PremiumChoicesProvider>();
			
			if (pcProvider != null)
			{
				_gameComponents.Unregister(pcProvider);
			}

			var book = gameConfig.GetBook(data.bookId);
			_gameComponents.Unregister(book);
			_gameComponents.Unregister(book.GetChapterConfig(data.chapter));
			
			_gameComponents.Unregister(nameManager);
			_gameComponents.Unregister(hideUIManager);
			
			SoundManager.instance.StopMusic(0.5f);
			_eventDispatcher.Dispatch("STOP_ALL_GAMEPLAY_SOUNDS");
			
			_eventDispatcher.Unregister("BACK", OnBack);
			_eventDispatcher.Unregister("GAMEPLAY_STORE_BACK", OnStoreBack);
			_eventDispatcher.Unregister("CUSTOMZIATION_UNAFFORDABLE_PREMIUM_CHOICE_CHOSEN", OnUnaffordablePremiumChoice);
			_eventDispatcher.Unregister("UNAFFORDABLE_PREMIUM_CHOICE_CHOSEN", OnUnaffordablePremiumChoice);
			_eventDispatcher.Unregister("PLACE_BOOKMARK_CLICKED", OnPlaceBookmarkClicked);
			_eventDispatcher.Unregister("GO_TO_SHOP", OnGoToShop);
			
			_eventDispatcher.Unregister("GO_TO_GAMEPLAY_SETTINGS", OnSettingsButtonPressed);
			
			_eventDispatcher.Unregister("POPUP_DIAMOND_ANIMATION_COMPLETE", OnDiamondAnimationComplete);
			_eventDispatcher.Unregister("POPUP_DIAMOND_ANIMATION_COMPLETE", OnRateBookDiamondAnimationComplete);
			
			SpilGames.Unity.Spil.Instance.OnPlayerDataUpdated -= OnPlayerDataUpdated;
			SpilGames.Unity.Spil.Instance.OnRewardTokenClaimFailed -= OnChapterRewardClaimFail;
			SpilGames.Unity.Spil.Instance.OnPlayerDataUpdated -= OnBookRewardSuccess;
			SpilGames.Unity.Spil.Instance.OnRewardTokenClaimFailed -= OnBookRewardFail;
			
			// Every collaborator is cleaned before the references are cleared; the next entry
			// fetches them all again through InitializeUI and StartBook.
			uiCharacterManager.Clean();
			uiDialogueBoxManager.Clean();
			uiBackgroundManager.Clean();
			gameplaySoundManager.Clean();
			uiTapToContinue.Clean();
			dataSynchronizer.Clean();
			traverser.Clean();
			assetProvider.Clean();
			nameManager.Clean();
			hideUIManager.Clean();
			
			uiCharacterManager = null;
			uiDialogueBoxManager = null;
			uiBackgroundManager = null;
			storeView = null;
			traverser = null;
			dataSynchronizer = null;
			popupManager = null;
			popupFactory = null;
			nameManager = null;
			hideUIManager = null;
		}
	}
}
