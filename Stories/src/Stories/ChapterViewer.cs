/*
 * Drives the chapter list of one book as a state in a state machine. On entry it pops the book and
 * chapter handed over by the previous state and shows them. It then wires UI events and SDK
 * callbacks to handlers that either open popups or store hand-off data on the parent machine and
 * fire one of the transitions. Starting a chapter spends keys unless the chapter is free, marks it
 * started, flushes player data and hands a GameplayStateData to gameplay. OnExit removes every
 * event and SDK subscription made in OnEnter.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using GarraVel;
using SpilGames.Unity.Base.Implementations.Tracking;
using Patterns;
using Event = GarraVel.Event;

namespace Stories
{
	public class ChapterViewer : GarraVel.State 
	{
		/// <summary>
		/// Base folder for loading-screen images; GetLoadingScreenImage appends "hd/", the screen
		/// name and ".jpg", so a screen named "x" resolves to this base followed by "hd/x.jpg".
		/// </summary>
		public static string LOADING_SCREEN_URL = "https://assets.example/books/loadingImages/";

		/// <summary>
		/// Each handler stores the data its target state expects on the parent before calling
		/// Perform on one of these.
		/// </summary>
		public Transition onGoToBookViewer;
		public Transition onGoToGameplay;
		public Transition onGoToChapterOverview;
		public Transition onGoToShop;
		public Transition onGoToTokenChapters;

		/// <summary>
		/// Registry every service field below is resolved from.
		/// </summary>
		protected GarraVel.GameComponents _gameComponents;

		protected IEventDispatcher _eventDispatcher;
		protected PlayerInventory _inventory;
		protected PlayerWallet _wallet;
		/// <summary>
		/// Resolved with Get; the same component type is also held in _dataSynchronizer, resolved
		/// with TryGet.
		/// </summary>
		protected GameStateDataSynchronizer _playerData;
		protected GameConfig _gameConfig;

		protected PopupFactory _popupFactory;
		protected PopupManager _popupManager;

		protected StoriesShop _storiesShop;
		protected PlayerWallet _playerWallet;

		protected PushNotificationsManager _pushNotificationManager;
		protected DeepLinkingManager _deepLinkManager;
		protected BasicLoadedAssetsProvider _basicLoadedAssetsProvider;
		protected AppTemplateMaxi.SessionData _sessionData;
		protected IAPManager _iapManager;
		protected GameStateDataSynchronizer _dataSynchronizer;
	
		protected ImageLoader _imageLoader;
	
		/// <summary>
		/// URL of the loading-screen image last requested; OnBackgroundLoaded compares each
		/// finished load against it.
		/// </summary>
		protected string loadedImageURL;
		protected UIChapterViewer uiChapterViewer;

		/// <summary>
		/// Popped in OnEnter; the shop and token-chapter handlers store it back so the next entry
		/// finds it again.
		/// </summary>
		protected ChapterViewerStateData chapterData;
		protected Texture2D loadingTexure;
		protected string bookId;
		protected GameConfigBookDefinition bookConfig;

		public string BookId
		{
			get { return bookId; }
		}

		/// <summary>
		/// Read from the UI, so it reflects uiChapterViewer as set in OnEnter, including after a
		/// ShowBook refresh.
		/// </summary>
		public int CurrentChapter
		{
			get { return uiChapterViewer.CurrentChapter; }
		}

		public ChapterViewer(GarraVel.StateMachine machine, GarraVel.GameComponents gameComponents)
			: base(machine, "ChapterViewer")
		{
			_gameComponents = gameComponents;
		}

		/// <summary>
		/// Caches the services this state uses, with Get for some and TryGet for the rest.
		/// </summary>
		protected override void OnFirstEnter()
		{
			base.OnFirstEnter ();

			_eventDispatcher = _gameComponents.Get<IEventDispatcher>();
			_inventory = _gameComponents.Get<PlayerInventory>();
			_wallet = _gameComponents.Get<PlayerWallet>();
			_playerData = _gameComponents.Get<GameStateDataSynchronizer>();
			_gameConfig = _gameComponents.Get<GameConfig>();
			_storiesShop = _gameComponents.Get<StoriesShop>();
			_playerWallet = _gameComponents.Get<PlayerWallet>();
			_pushNotificationManager = _gameComponents.TryGet<PushNotificationsManager>();
			_deepLinkManager = _gameComponents.TryGet<DeepLinkingManager>();
			_basicLoadedAssetsProvider = _gameComponents.TryGet<BasicLoadedAssetsProvider>();
			_sessionData = _gameComponents.TryGet<AppTemplateMaxi.SessionData>();
			_iapManager = _gameComponents.TryGet<IAPManager>();
			_dataSynchronizer = _gameComponents.TryGet<GameStateDataSynchronizer>();
		}

		protected override void OnEnter()
		{
			base.OnEnter();

			// UI, popup and image services are fetched on every entry rather than once in
			// OnFirstEnter.
			uiChapterViewer = _gameComponents.Get<UIChapterViewer>();

			// Pops the hand-off data stored by the previous state under this key; the handlers
			// that leave for the shop or token chapters store it back before their transitions.
			chapterData = parent.PopObject<ChapterViewerStateData>("CHAPTER_VIEWER_DATA");

			bookId = chapterData.bookId;
			bookConfig = _gameConfig.GetBook(bookId);
			// chapterData.currentChapter picks the chapter shown on entry; the refreshes after
			// resets or a connect pass -1 instead.
			uiChapterViewer.ShowBook(bookId, chapterData.currentChapter);

			_popupFactory = _gameComponents.Get<PopupFactory>();
			_popupManager = _gameComponents.Get<PopupManager>();

			_imageLoader = _gameComponents.Get<ImageLoader>();
			
			_eventDispatcher.Register("BACK", OnBack);
			_eventDispatcher.Register("CHAPTER_START", OnChapterStart);
			_eventDispatcher.Register("CHAPTER_RESTART", OnChapterRestart);
			_eventDispatcher.Register("CHAPTER_RESTART_TO_BOOKMARK", OnRestartToBookmark);
			_eventDispatcher.Register("SHOW_CHAPTER_OVERVIEW", OnChapterOverview);
			_eventDispatcher.Register("GO_TO_SHOP", OnGoToShop);
			_eventDispatcher.Register("SHOW_CHARACTER_CHAPTERS", OnShowCharacterChapters);	
			_eventDispatcher.Register("SHOW_SNIPPET_TUTORIAL", OnShowSnippetTutorial);	
			_eventDispatcher.Register("GO_TO_LIBRARY", OnGoToLibrary);		
			_eventDispatcher.Register("CONNECT_COMPLETE", OnFBComplete);
			
			// Pushes the current key count and diamond balance to listeners so counters refresh on
			// entry.
			_eventDispatcher.Dispatch(new KeysEvent("UPDATE_KEY_VALUE", 0, _inventory.keys, false, false));
			_eventDispatcher.Dispatch(new DiamondsEvent("DIAMONDS_UPDATED", 0, _wallet.diamonds, false, false));
			_eventDispatcher.Dispatch(new KeysEvent("UPDATE_NEXT_KEY_TIME", false, 0L, false, false));
			
			_pushNotificationManager.CheckForReward();
			_deepLinkManager.CheckForReward();
			
			SpilGames.Unity.Spil.Instance.OnSplashScreenOpen += OnSplashScreenOpen;
			SpilGames.Unity.Spil.Instance.OnSplashScreenClosed += OnSplashScreenClosed;
			SpilGames.Unity.Spil.Instance.OnSplashScreenError += OnSplashScreenError;
			SpilGames.Unity.Spil.Instance.OnSplashScreenNotAvailable += OnSplashScreenNotAvailable;
			SpilGames.Unity.Spil.Instance.OnSplashScreenOpenShop += OnSplashScreenOpenShop;
			SpilGames.Unity.Spil.Instance.OnSplashScreenData += OnSplashScreenData;
			SpilGames.Unity.Spil.Instance.OnIAPRequestPurchase += OnIAPRequestPurchase;
			SpilGames.Unity.Spil.Instance.OnDailyBonusOpen += OnDailyBonusOpen;
			SpilGames.Unity.Spil.Instance.OnDailyBonusClosed += OnDailyBonusClosed;
			SpilGames.Unity.Spil.Instance.OnDailyBonusError += OnDailyBonusError;

			// Two seconds after entry, shows the daily bonus if the session flag is set and clears
			// the flag; otherwise it requests the splash screen. Because the bonus close and error
			// handlers request the splash screen too, the splash follows the bonus either way.
			// With no session data nothing is shown.
			Delayed.Call(2f, () =>
			{
				if (_sessionData != null)
				{
					if (_sessionData.showDailyLogin)
					{
						SpilGames.Unity.Spil.Instance.ShowDailyBonus();
						
						_sessionData.showDailyLogin = false;
					}
					else
					{
						SpilGames.Unity.Spil.Instance.RequestSplashScreen(_gameConfig.SPLASH_SCREEN_NAME);
					}
				}
			});

			// Records the current screen and book in saved data and only marks it dirty, whereas
			// progress changes below use ForceFlush.
			_dataSynchronizer.data.currentScreenData.currentScreen = GameScreen.CHAPTER_VIEWER;
			_dataSynchronizer.data.currentScreenData.bookId = bookId;
			_dataSynchronizer.SetDirty();

			// Only the first loading screen is preloaded, if the book lists one.
			if (bookConfig.loadingScreens.Length > 0)
			{
				GetLoadingScreenImage(bookConfig.loadingScreens[0]);
			}
		}

		private void GetLoadingScreenImage(string loadingScreenName)
		{
			// A screen named "intro" gives LOADING_SCREEN_URL + "hd/intro.jpg"; this exact string
			// is what OnBackgroundLoaded matches against.
			loadedImageURL = LOADING_SCREEN_URL + "hd/" + loadingScreenName + ".jpg";

			// Subscribing before LoadImage means a load that finishes during the call is still
			// caught.
			_imageLoader.onImageLoaded += OnBackgroundLoaded;
			_imageLoader.LoadImage(loadedImageURL, new Vector2(.5f,.5f), 100.0f, ImageGroups.GAMEPLAY.ToString());
		}

		private void OnBackgroundLoaded(Sprite loadingSprite, string localPath)
		{
			// The loader event fires for all loads, so only the requested URL is accepted;
			// unsubscribing on the match stops later loads from replacing the stored sprite.
			if(localPath == loadedImageURL)
			{
				_imageLoader.onImageLoaded -= OnBackgroundLoaded;

				// Hands the sprite to the loading state through the parent under LOADING_DATA.
				parent.StoreValue("LOADING_DATA", new LoadingStateData(loadingSprite));
			}
		}

		/// <summary>
		/// A failed daily bonus falls through to the splash screen, like a closed one.
		/// </summary>
		private void OnDailyBonusError(SpilGames.Unity.Base.SDK.SpilErrorMessage errorMessage)
		{
			SpilGames.Unity.Spil.Instance.RequestSplashScreen(_gameConfig.SPLASH_SCREEN_NAME);
		}

		private void OnDailyBonusClosed()
		{
			SpilGames.Unity.Spil.Instance.RequestSplashScreen(_gameConfig.SPLASH_SCREEN_NAME);
		}

		private void OnDailyBonusOpen()
		{

		}

		private void OnIAPFailed(Event obj)
		{
			_eventDispatcher.Dispatch("IAP_HIDE_OVERLAY");
		}
		
		private void OnIAPSuccess(Event obj)
		{
			_eventDispatcher.Dispatch("IAP_HIDE_OVERLAY");
		}

		/// <summary>
		/// Registers success and failure handlers, both of which hide the overlay, then shows the
		/// overlay and starts the purchase for the SKU.
		/// </summary>
		private void OnIAPRequestPurchase(string skuId)
		{
			_eventDispatcher.Register("IAP_TRANSACTION_SUCCESS", OnIAPSuccess);
			_eventDispatcher.Register("IAP_TRANSACTION_FAILED", OnIAPFailed);
			
			_eventDispatcher.Dispatch("IAP_SHOW_OVERLAY");
			
			_iapManager.BuyProductID(skuId);
		}
		
		private void OnSplashScreenData(string payload)
		{
		}

		/// <summary>
		/// The splash screen's shop button takes the same path as the GO_TO_SHOP event.
		/// </summary>
		private void OnSplashScreenOpenShop()
		{
			OnGoToShop();
		}

		private void OnSplashScreenNotAvailable()
		{
		}
		
		private void OnSplashScreenError(SpilGames.Unity.Base.SDK.SpilErrorMessage errorMessage)
		{
		}
		
		private void OnSplashScreenClosed()
		{
		}
		
		private void OnSplashScreenOpen()
		{
		}

		private void OnShowSnippetTutorial(Event obj)
		{
			SnippetTutorialPopup popup = _popupFactory.Create(StoriesPopups.SnippetsTutorialPopup.ToString()) as SnippetTutorialPopup;
			popup.onClosed += p =>
			{
				_eventDispatcher.Dispatch("SNIPPET_TUTORIAL_CLOSED");
			};

			popup.Show(_popupManager, null, StoriesSounds.POPUP_OPEN);
		}

		/// <summary>
		/// parameter is the token compared with each chapter's associatedToken, and parameter2 is
		/// parsed as the TokenColor. For example, if two of three character chapters match the
		/// token, data gets those two and the transition fires; with no match, or no
		/// characterChapters at all, an error is logged and the screen stays.
		/// </summary>
		private void OnShowCharacterChapters(Event obj)
		{
			NavigationEvents characterEvent = obj as NavigationEvents;
			TokenChaptersData data = new TokenChaptersData();
			data.bookConfig = bookConfig;
			data.tokenColor = EnumParse<TokenColor>.Parse(characterEvent.parameter2);
			if (bookConfig.characterChapters != null)
			{
				foreach (GameConfigCharacterChapterDefinition chapterConfig in bookConfig.characterChapters)
				{
					if (chapterConfig.associatedToken == characterEvent.parameter)
					{
						data.chapters.Add(chapterConfig);
					}
				}
			}

			if (data.chapters.Count > 0)
			{
				// Save currentStateData
				parent.StoreValue("CHAPTER_VIEWER_DATA", chapterData);

				parent.StoreValue("TOKEN_CHAPTERS_DATA", data);
                onGoToTokenChapters.Perform();
            }
			else
			{
				Debug.LogError("No Character chapters found for token " + characterEvent.parameter);
			}
		}

		private void OnGoToShop(Event obj)
		{
			OnGoToShop();
		}

		/// <summary>
		/// StoreStateData carries the current state's name; chapterData is stored back so OnEnter
		/// can pop it on return.
		/// </summary>
		private void OnGoToShop()
		{
			// Save Transition Data
			StoreStateData navigationData = new StoreStateData(parent.CurrentStateName);
			parent.StoreValue("STORE_TRANSITION_DATA", navigationData);

			// Save currentStateData
			parent.StoreValue("CHAPTER_VIEWER_DATA", chapterData);

			onGoToShop.Perform();
		}

		/// <summary>
		/// Ignored while any popup is showing; otherwise returns to the book viewer.
		/// </summary>
		protected void OnBack(Event e)
		{
			if(_popupManager.CurrentPopup != null)
			{
				return;
			}

			onGoToBookViewer.Perform();
		}

		/// <summary>
		/// Same guard and target as OnBack.
		/// </summary>
		protected void OnGoToLibrary(Event e)
		{
			if(_popupManager.CurrentPopup != null)
			{
				return;
			}
			onGoToBookViewer.Perform();
		}

		/// <summary>
		/// parameter holds the chapter number. The chapter is free only if saved data already marks
		/// it started, so resuming a paid chapter costs no more keys.
		/// </summary>
		protected void OnChapterStart(Event e)
		{
			NavigationEvents navigationEvent = e as NavigationEvents;

			int chapter = int.Parse(navigationEvent.parameter);
			var gameStateBook = _playerData.data.GetBook(bookId);
			StartChapter(bookId, chapter, false, gameStateBook != null && gameStateBook.GetChapterData(chapter) != null && gameStateBook.GetChapterData(chapter).isStarted);
		}

		/// <summary>
		/// Confirming the popup runs ResetToBookmark, which also starts the chapter.
		/// </summary>
		private void OnRestartToBookmark(Event obj)
		{
			RestoreBookmarkPopup popup = _popupFactory.Create(StoriesPopups.RestoreBookmarkPopup.ToString()) as RestoreBookmarkPopup;
			popup.onConfirm += ResetToBookmark;
			popup.Show(_popupManager, null, StoriesSounds.POPUP_OPEN);
		}

		/// <summary>
		/// Without a saved book both flags stay false. hasProgress needs a chapter record that is
		/// not finished, and hasBookmark comes from the book.
		/// </summary>
		private void OnChapterRestart(Event e)
		{
			NavigationEvents navigationEvent = e as NavigationEvents;

			int chapter = int.Parse(navigationEvent.parameter);
			BookGameStateData gameStateBook = _playerData.data.GetBook(bookId);
			bool hasProgress = false;
			bool hasBookmark = false;
			if(gameStateBook != null)
			{
				ChapterGameStateData chapterData = gameStateBook.GetChapterData(chapter);
				hasProgress = chapterData != null && !chapterData.isFinished;
				hasBookmark = gameStateBook.HasBookmark();
			}

			RestartProgressPopup popup = _popupFactory.Create(StoriesPopups.RestartPopup.ToString()) as RestartProgressPopup;
			popup.Init(hasProgress, hasBookmark);
			// The choice is read when the popup prepares to hide, through OnChapterRestartChoice.
			popup.onPrepareToHide += OnChapterRestartChoice;
			popup.Show(_popupManager, null, StoriesSounds.POPUP_OPEN);
		}

		/// <summary>
		/// Close actions other than the three below change nothing. Each reset refreshes the list
		/// with -1 and calls ForceFlush so the reset is saved at once.
		/// </summary>
		private void OnChapterRestartChoice(Popup popup)
		{
			var restartPopup = popup as RestartProgressPopup;
			switch(restartPopup.closeAction)
			{
				case RestartProgressPopup.CloseAction.RESTART_BOOK:
					BookGameStateData gameStateBook = _playerData.data.GetBook(bookId);
					// A book reset only happens if saved data for the book exists.
					if(gameStateBook != null)
					{
						gameStateBook.ResetBook();
						uiChapterViewer.ShowBook(bookId, -1);

						_playerData.ForceFlush();
					}
					break;

				case RestartProgressPopup.CloseAction.RESTART_CHAPTER:
					BookGameStateData gameStateBook2 = _playerData.data.GetBook(bookId);
					gameStateBook2.ResetLastChapter();
					uiChapterViewer.ShowBook(bookId, -1);
					_playerData.ForceFlush();
					
					break;
				
				case RestartProgressPopup.CloseAction.RESTART_FROM_BOOKMARK:
					ResetToBookmark();
					break;
			}
		}

		/// <summary>
		/// Rewinds saved progress to the bookmark, flags the bookmark restart in tracking,
		/// refreshes the list and flushes. It then starts CurrentChapter as read from the UI after
		/// that refresh, free if that chapter is marked started.
		/// </summary>
		private void ResetToBookmark()
		{
			BookGameStateData gameStateBook = _playerData.data.GetBook(bookId);
			gameStateBook.ResetToBookmark();

			_playerData.data.tracking.SetBookmarkRestart(_playerData.data.tracking.GetBookName(bookId), true);

			uiChapterViewer.ShowBook(bookId, -1);

			_playerData.ForceFlush();

			StartChapter(bookId, CurrentChapter, false, gameStateBook != null && gameStateBook.GetChapterData(CurrentChapter) != null && gameStateBook.GetChapterData(CurrentChapter).isStarted);
		}

		private void OnChapterOverview(Event e)
		{
			NavigationEvents navigationEvent = e as NavigationEvents;
			// The chapter number comes from the event parameter and is passed on with the book id.
			ChapterOverviewStateData chapterOverviewData = new ChapterOverviewStateData(bookId, int.Parse(navigationEvent.parameter), true);
			parent.StoreValue("CHAPTER_OVERVIEW_DATA", chapterOverviewData);

			onGoToChapterOverview.Perform();			
		}

		/// <summary>
		/// restart is only copied into GameplayStateData; every call here passes false. free skips
		/// both the key check and the key spend.
		/// </summary>
		void StartChapter(string bookId, int chapter, bool restart, bool free)
		{
			GameConfigChapterDefinition chapterConfig = bookConfig.GetChapterConfig(chapter);
			if(chapterConfig == null)
			{
				Debug.LogError("Chapter config not found for chapter " + chapter);
				return;
			}

			// Character chapters never cost keys.
			if(chapterConfig is GameConfigCharacterChapterDefinition)
			{
				free = true;
			}

			if(_inventory.keys >= chapterConfig.playCost || free)
			{
				// The first run of digits in the id names the book: bookId "book12" with chapter 3
				// gives "B012_C003".
				string bookName = System.Text.RegularExpressions.Regex.Match(bookId, @"\d+").Value;
				string chapterName = "B" + int.Parse( bookName ).ToString("D3") +  "_C" + chapter.ToString("D3");

				if (!free)
				{
					// A chapter with no tracking entry counts as iteration 0. An iteration of 0 or
					// 1 is logged as "Chapter Unlock", and 2 or more as "Chapter Replay".
					int startIteration = 0; // Not Started
					var chapterTracking = _playerData.data.tracking.chapterTracking.Find(c => c.id == chapterName);
					if(chapterTracking != null)
					{
						startIteration = chapterTracking.startIteration;
					}

					_inventory.UseKeys(chapterConfig.playCost, "Item bought", chapterName, (startIteration <= 1 ? "Chapter Unlock" : "Chapter Replay"));
				
				}

                // The chapter is marked started and flushed before the transition, so a later
                // OnChapterStart for it passes free as true.
                BookGameStateData book = _playerData.data.GetBook(bookId, true);

				ChapterGameStateData chapterGameStateData = book.GetChapterData(chapter, true);
				chapterGameStateData.isStarted = true;

				_playerData.ForceFlush();

				parent.StoreValue("GAMEPLAY_DATA", new GameplayStateData(bookId, chapter, restart));

                // Starts a load-time measurement in milliseconds since startup; 12.3456 s becomes
                // 12346.
                SpilTracking.TimeElapLoad(Mathf.RoundToInt(Time.realtimeSinceStartup * 1000f), "3_chapterPlays")
                    .AddStartPoint(chapterName)
                    .Track();

                onGoToGameplay.Perform();
			}
			else
			{
				// Shown when keys are below playCost and the chapter is not free. The shop button
				// closes the popup first, and the shop transition fires only from onClosed, so it
				// runs after the popup is gone.
				NotEnoughCurrencyPopup popup = _popupFactory.Create(StoriesPopups.NotEnoughCurrencyPopup.ToString()) as NotEnoughCurrencyPopup;
				popup.Init(_inventory.keys, NotEnoughCurrencyPopup.PackageType.TICKETS, _gameComponents.TryGet<IAPManager>(), _gameComponents.TryGet<IEventDispatcher>());
				popup.onGoToShop += () =>
				{
					popup.onClosed += me => 
					{
						onGoToShop.Perform();
					};
					popup.Close(StoriesSounds.POPUP_CLOSE);
				};
				popup.Show(_popupManager, null, StoriesSounds.POPUP_OPEN);
			}
		}

		/// <summary>
		/// Refreshes the chapter list once a connect completes.
		/// </summary>
		private void OnFBComplete(Event obj)
		{
			uiChapterViewer.ShowBook(bookId, -1);
		}

		/// <summary>
		/// Mirrors OnEnter's registrations. _imageLoader is only assigned in OnEnter, hence the
		/// null check before removing the load handler.
		/// </summary>
		protected override void OnExit ()
		{
			base.OnExit ();

			_eventDispatcher.Unregister("BACK", OnBack);
			_eventDispatcher.Unregister("CHAPTER_START", OnChapterStart);
			_eventDispatcher.Unregister("CHAPTER_RESTART", OnChapterRestart);
			_eventDispatcher.Unregister("GO_TO_SHOP", OnGoToShop);
			_eventDispatcher.Unregister("SHOW_CHARACTER_CHAPTERS", OnShowCharacterChapters);	
			_eventDispatcher.Unregister("CONNECT_COMPLETE", OnFBComplete);		
			_eventDispatcher.Unregister("SHOW_CHAPTER_OVERVIEW", OnChapterOverview);
			_eventDispatcher.Unregister("SHOW_SNIPPET_TUTORIAL", OnShowSnippetTutorial);
			_eventDispatcher.Unregister("GO_TO_LIBRARY", OnGoToLibrary);
			_eventDispatcher.Unregister("CHAPTER_RESTART_TO_BOOKMARK", OnRestartToBookmark);

			
			SpilGames.Unity.Spil.Instance.OnSplashScreenOpen -= OnSplashScreenOpen;
			SpilGames.Unity.Spil.Instance.OnSplashScreenClosed -= OnSplashScreenClosed;
			SpilGames.Unity.Spil.Instance.OnSplashScreenError -= OnSplashScreenError;
			SpilGames.Unity.Spil.Instance.OnSplashScreenNotAvailable -= OnSplashScreenNotAvailable;
			SpilGames.Unity.Spil.Instance.OnSplashScreenOpenShop -= OnSplashScreenOpenShop;
			SpilGames.Unity.Spil.Instance.OnSplashScreenData -= OnSplashScreenData;
			SpilGames.Unity.Spil.Instance.OnIAPRequestPurchase -= OnIAPRequestPurchase;
			SpilGames.Unity.Spil.Instance.OnDailyBonusOpen -= OnDailyBonusOpen;
			SpilGames.Unity.Spil.Instance.OnDailyBonusClosed -= OnDailyBonusClosed;
			SpilGames.Unity.Spil.Instance.OnDailyBonusError -= OnDailyBonusError;

			if(_imageLoader != null)
			{
				_imageLoader.onImageLoaded -= OnBackgroundLoaded;
			}
		}
	}
}
