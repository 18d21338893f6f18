/*
 * Runs the library screen where the player picks a book, as a state in a state machine.
 * OnFirstEnter fetches shared services. OnEnter registers event and SDK callbacks, refreshes the
 * currency display and schedules the daily bonus or splash screen. OnExit removes those callbacks
 * again. Handlers turn book and chapter events into either popups or a transition, first storing
 * the data the next state reads under a key on the parent machine, such as GAMEPLAY_DATA or
 * CHAPTER_VIEWER_DATA. Starting a chapter spends keys and marks the chapter started in saved game
 * state, which is flushed before the move to gameplay.
 */
using AppTemplateMaxi;
using GarraVel;
using GarraVel.AssetBundles;
using SpilGames.Unity;
using Stories.BookViewer;
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Stories
{
	public class BookViewerState : State
	{
		public GarraVel.Transition onGoToShop;
		public GarraVel.Transition onGoToChapterViewer;
		public GarraVel.Transition onGoToGameplay;
		public GarraVel.Transition onGoToChapterOverview;

		protected IEventDispatcher _eventDispatcher;
		protected GameComponents _gameComponents;

		protected PlayerInventory _inventory;
		protected PlayerWallet _wallet;

		protected UIBookViewer _bookViewer;

		protected GameStateDataSynchronizer _playerGameStateData;

		protected PopupManager _popupManager;
		protected PopupFactory _popupFactory;
		protected SessionData _sessionData;

		protected SocialPlatformManager _socialManager;
		protected PushNotificationsManager _pushNotificationManager;
		protected DeepLinkingManager _deepLinkManager;

		protected GameConfig _gameConfig;

		protected IAPManager _iapManager;

		protected IAssetBundleManager _assetBundleManager;

		protected ImageLoader _imageLoader;

		protected GameStateDataSynchronizer _dataSynchronizer;

		/// <summary>
		/// URL of the most recent loading-screen request. OnBackgroundLoaded ignores results for
		/// any other URL, so a quick change of focus keeps only the last book's image.
		/// </summary>
		protected string loadedImageURL;

		/// <summary>
		/// Set once the account popup has been shown and reset only in OnFirstEnter, so OnEnter
		/// does not clear it and splash callbacks do not bring the popup back once it is set.
		/// </summary>
		bool manageAccountPopupShowed;

		public BookViewerState(GarraVel.StateMachine machine, GameComponents gameComponents) : base(machine, "Book Viewer")
		{
			_gameComponents = gameComponents;
		}

		protected override void OnFirstEnter()
		{
			base.OnFirstEnter();
			_eventDispatcher = _gameComponents.Get<IEventDispatcher>();
			_inventory = _gameComponents.Get<PlayerInventory>();
			_wallet = _gameComponents.Get<PlayerWallet>();

			_playerGameStateData = _gameComponents.TryGet<GameStateDataSynchronizer>();
			_sessionData = _gameComponents.TryGet<SessionData>();

			_socialManager = _gameComponents.TryGet<SocialPlatformManager>();
			_pushNotificationManager = _gameComponents.TryGet<PushNotificationsManager>();
			_deepLinkManager = _gameComponents.TryGet<DeepLinkingManager>();
			_gameConfig = _gameComponents.TryGet<GameConfig>();
			_iapManager = _gameComponents.TryGet<IAPManager>();
			_imageLoader = _gameComponents.TryGet<ImageLoader>();

			_assetBundleManager = _gameComponents.TryGet<IAssetBundleManager>();

			_dataSynchronizer = _gameComponents.TryGet<GameStateDataSynchronizer>();

			manageAccountPopupShowed = false;
		}

		protected override void OnEnter()
		{
			Debug.Log("LOAD TIME: Book Viewer choose book shown! " + Time.realtimeSinceStartup);

			// The startup-time event is sent only while the synchronizer's flag is unset, so it
			// goes out once per flag, not once per entry. Time is sent in whole milliseconds:
			// 3.4567 s becomes 3457.
			if (!_playerGameStateData.startupEndTrackingSend)
			{
				_playerGameStateData.startupEndTrackingSend = true;
				SpilGames.Unity.Base.Implementations.Tracking.SpilTracking.TimeElapLoad(Mathf.RoundToInt(Time.realtimeSinceStartup * 1000.0f), "2_menuShows").Track();
			}

			base.OnEnter();

			_popupManager = _gameComponents.TryGet<PopupManager>();
			_popupFactory = _gameComponents.TryGet<PopupFactory>();

			_bookViewer = _gameComponents.Get<UIBookViewer>();
			_eventDispatcher.Register("BOOK_FOCUSED", this.OnBookFocused);

			_bookViewer.ShowBooks();

			_socialManager.AttemptAutomaticAuthentication();

			_eventDispatcher.Register("GO_TO_SHOP", OnGoToShop);
			_eventDispatcher.Register("BOOK_SELECTED", OnBookSelected);
			_eventDispatcher.Register("CONNECT_COMPLETE", OnFBComplete);
			_eventDispatcher.Register("GAME_QUIT", OnDeviceBackButton);
			_eventDispatcher.Register("SHOW_SEND_STORY_POPUP", OnShowSendStoryPopup);
			_eventDispatcher.Register("CHAPTER_START", OnChapterStart);
			_eventDispatcher.Register("SHOW_CHAPTER_OVERVIEW", OnChapterOverview);

			// Pushes the current key and diamond totals to listeners so the counters on screen
			// match the inventory and wallet on each entry.
			_eventDispatcher.Dispatch(new KeysEvent("UPDATE_KEY_VALUE", 0, _inventory.keys, false, false));
			_eventDispatcher.Dispatch(new DiamondsEvent("DIAMONDS_UPDATED", 0, _wallet.diamonds, false, false));
			_eventDispatcher.Dispatch(new KeysEvent("UPDATE_NEXT_KEY_TIME", false, 0L));

			_pushNotificationManager.CheckForReward();
			_deepLinkManager.CheckForReward();

			// Each SDK callback added here is removed in OnExit; one added without its removal
			// would keep calling this state after it is left.
			Spil.Instance.OnSplashScreenOpen += OnSplashScreenOpen;
			Spil.Instance.OnSplashScreenClosed += OnSplashScreenClosed;
			Spil.Instance.OnSplashScreenError += OnSplashScreenError;
			Spil.Instance.OnSplashScreenNotAvailable += OnSplashScreenNotAvailable;
			Spil.Instance.OnSplashScreenOpenShop += OnSplashScreenOpenShop;
			Spil.Instance.OnSplashScreenData += OnSplashScreenData;
			Spil.Instance.OnIAPRequestPurchase += OnIAPRequestPurchase;

			Spil.Instance.OnDailyBonusOpen += OnDailyBonusOpen;
			Spil.Instance.OnDailyBonusClosed += OnDailyBonusClosed;
			Spil.Instance.OnDailyBonusError += OnDailyBonusError;

			// On a valid client version, after 2 seconds either the daily bonus is shown and its
			// flag cleared, or the splash screen is requested. Daily bonus close or error then
			// requests the splash screen, and splash close, error or unavailability leads to
			// ShowAccountManagePopupIfNeeded, so the screens run as a chain. With no session data
			// nothing is shown.
			if (VersionCheck.IsCurrentVersionValid(Application.version, _gameConfig.MIN_GAME_VERSION))
			{
				Delayed.Call(2.0f, () =>
				{
					if (_sessionData != null)
					{
						if (_sessionData.showDailyLogin)
						{
							Spil.Instance.ShowDailyBonus();
							_sessionData.showDailyLogin = false;
						}
						else
						{
							Spil.Instance.RequestSplashScreen(_gameConfig.SPLASH_SCREEN_NAME);
						}
					}
				});
			}
			else
			{
				// A client below the minimum version gets a popup whose button opens the store
				// page, in place of the normal chain.
				ForceUpdatePopup updatePopup = _popupFactory.Create(StoriesPopups.ForceUpdatePopup.ToString()) as ForceUpdatePopup;
				updatePopup.onDownloadButtonPressed += () =>
				{
					Application.OpenURL("market://details?id=com.example.app");
				};

				updatePopup.Show(_popupManager, null, StoriesSounds.POPUP_OPEN);
			}

			// SetDirty only marks the data, while OnChapterStart calls ForceFlush.
			_dataSynchronizer.data.currentScreenData.currentScreen = GameScreen.BOOK_VIEWER;
			_dataSynchronizer.SetDirty();
		}

		/// <summary>
		/// LOADING_DATA is first reset to a sprite-less entry, so a book without a usable loading
		/// screen never keeps the previous book's image. A qualifying book's image replaces it
		/// later in OnBackgroundLoaded.
		/// </summary>
		private void OnBookFocused(GarraVel.Event obj)
		{
			NavigationEvents e = obj as NavigationEvents;
			GameConfigBookDefinition book = _gameConfig.GetBook(e.parameter);
			parent.StoreValue("LOADING_DATA", new LoadingStateData(null));
			// Only the first loading screen is used, and only for released books.
			if (book != null && book.loadingScreens != null && book.loadingScreens.Length > 0 && book.loadingScreens[0] != null && book.isReleased) 
			{
				GetLoadingScreenImage(book.loadingScreens [0]);
			}
		}

		/// <summary>
		/// A chapter costs its playCost in keys unless it is already marked started, in which case
		/// it resumes for free. Example: playCost 2 with 1 key on an unstarted chapter shows the
		/// not-enough-currency popup, while the same chapter already started goes to gameplay with
		/// no keys used.
		/// </summary>
		private void OnChapterStart(GarraVel.Event obj)
		{
			NavigationEvents e = obj as NavigationEvents;
			GameConfigBookDefinition book = _gameConfig.GetBook(e.parameter);
			GameConfigChapterDefinition chapter = book.GetChapterConfig(DataUtils.SafeToInt(e.parameter2));

			BookGameStateData bookgameStateData = _playerGameStateData.data.GetBook(e.parameter, true);
			ChapterGameStateData chapterGameStateData = bookgameStateData.GetChapterData(DataUtils.SafeToInt(e.parameter2), false, true);

			string bookId = e.parameter;
			int chapterId = DataUtils.SafeToInt(e.parameter2);
			bool isStartingChapter = chapterGameStateData != null && chapterGameStateData.isStarted;

			bool useTickets = chapter.playCost <= _inventory.keys;

			if (useTickets || isStartingChapter)
			{
				// The tracking id comes from the first run of digits in the book id, padded to
				// three places: book id "book7" with chapter 3 gives "B007_C003".
				string numberFormat = Regex.Match(bookId, @"\d+").Value;
				string bookIdString = "B" + int.Parse(numberFormat).ToString("D3");
				string chapterName = bookIdString + "_C" + chapterId.ToString("D3");

				// The chapter's recorded start count labels the key spend: 0 or 1 counts as an
				// unlock, anything higher as a replay.
				int iterator = 0;
				ChapterTrackingGameStateData chapterTrackingData = _playerGameStateData.data.tracking.chapterTracking.Find(c => c.id == chapterName);
				if (chapterTrackingData != null)
				{
					iterator = chapterTrackingData.startIteration;
				}

				if (!isStartingChapter)
				{
					_inventory.UseKeys(chapter.playCost, "Item bought", chapterName, iterator <= 1 ? "Chapter Unlock" : "Chapter Replay");
				}

				// Called with true as its second argument, unlike above, and used without a null
				// check. Marking the chapter started is what lets later starts skip the key cost.
				bookgameStateData.GetChapterData(chapterId, true, true).isStarted = true;

				// Saves the key spend and started flag before gameplay begins.
				_playerGameStateData.ForceFlush();

				parent.StoreValue("GAMEPLAY_DATA", new GameplayStateData(bookId, chapterId, false));
				SpilGames.Unity.Base.Implementations.Tracking.SpilTracking.TimeElapLoad(Mathf.RoundToInt(Time.realtimeSinceStartup * 1000.0f), "3_chapterPlays").AddStartPoint(chapterName).Track();
				onGoToGameplay.Perform();
			}
			else 
			{
				NotEnoughCurrencyPopup popup = _popupFactory.Create(StoriesPopups.NotEnoughCurrencyPopup.ToString()) as NotEnoughCurrencyPopup;

				popup.Init(_inventory.keys, NotEnoughCurrencyPopup.PackageType.TICKETS, _gameComponents.TryGet<IAPManager>(), _gameComponents.TryGet<IEventDispatcher>());

				// The shop transition waits for onClosed so the popup finishes closing before the
				// state changes.
				popup.onGoToShop += () =>
				{
					popup.onClosed += me => onGoToShop.Perform();
					popup.Close(StoriesSounds.POPUP_CLOSE);
				};
				popup.Show(_popupManager, null, StoriesSounds.POPUP_OPEN);
			}
		}

		private void OnShowSendStoryPopup(GarraVel.Event obj)
		{
			this.ShowSendStoryPopup();
		}

		private void ShowSendStoryPopup()
		{
			SendYourStoryPopup popup = _popupFactory.Create(StoriesPopups.SendYourStoryPopup.ToString()) as SendYourStoryPopup;
			popup.Init(_gameConfig);

			popup.Show(_popupManager, null, StoriesSounds.POPUP_OPEN);
		}

		private void OnIAPRequestPurchase(string skuId)
		{
			// The handlers are removed in OnExit, not after the purchase, so each request adds
			// another pair.
			_eventDispatcher.Register("IAP_TRANSACTION_SUCCESS", OnIAPSuccess);
			_eventDispatcher.Register("IAP_TRANSACTION_FAILED", OnIAPFailed);
			_eventDispatcher.Dispatch("IAP_SHOW_OVERLAY");
			_iapManager.BuyProductID(skuId);
		}

		private void OnIAPFailed(GarraVel.Event obj)
		{
			_eventDispatcher.Dispatch("IAP_HIDE_OVERLAY");
		}

		private void OnIAPSuccess(GarraVel.Event obj)
		{
			_eventDispatcher.Dispatch("IAP_HIDE_OVERLAY");
		}

		/// <summary>
		/// Both daily bonus outcomes move on to the splash screen, as the delayed call in OnEnter
		/// does when no daily bonus is due.
		/// </summary>
		private void OnDailyBonusError(SpilGames.Unity.Base.SDK.SpilErrorMessage errorMessage)
		{
			Spil.Instance.RequestSplashScreen(_gameConfig.SPLASH_SCREEN_NAME);
		}

		private void OnDailyBonusClosed()
		{
			Spil.Instance.RequestSplashScreen(_gameConfig.SPLASH_SCREEN_NAME);
		}

		private void OnDailyBonusOpen()
		{
		}

		private void OnSplashScreenData(string payload)
		{
		}

		private void OnSplashScreenOpenShop()
		{
			OnGoToShop();
		}

		private void OnSplashScreenNotAvailable()
		{
			ShowAccountManagePopupIfNeeded();
		}

		private void OnSplashScreenError(SpilGames.Unity.Base.SDK.SpilErrorMessage errorMessage)
		{
			ShowAccountManagePopupIfNeeded();
		}

		private void OnSplashScreenClosed()
		{
			ShowAccountManagePopupIfNeeded();
		}

		private void OnSplashScreenOpen()
		{
		}


		/// <summary>
		/// All three conditions must hold: the synchronizer asks for the popup, the session is not
		/// logged in, and this state has not shown it yet.
		/// </summary>
		private void ShowAccountManagePopupIfNeeded()
		{
			if (_dataSynchronizer.ShouldDisplayAccountManage() && !_sessionData.isFBLogged && !manageAccountPopupShowed)
			{
				ShowAccountManagePopup();
				manageAccountPopupShowed = true;
			}
		}

		/// <summary>
		/// Clears and redraws the book list after a login finishes, whatever its result.
		/// </summary>
		private void OnFBComplete(GarraVel.Event obj)
		{
			_bookViewer.Clean();
			_bookViewer.ShowBooks();
		}

		private void ShowAccountManagePopup()
		{
			ManageAccountPopup popup = _popupFactory.Create(StoriesPopups.ManageAccountPopup.ToString()) as ManageAccountPopup;
			popup.Init(_eventDispatcher);
			// The connect button runs a login command. Its completion broadcasts CONNECT_COMPLETE,
			// handled by OnFBComplete while this state is active, then closes the popup.
			popup.onFacebookConnect += () =>
			{
				LoginProcessCommand command = new LoginProcessCommand(_gameComponents);
				command.onLoginCompleted += (isFBLogin) =>
				{
					_eventDispatcher.Dispatch(new FBConnectEvent("CONNECT_COMPLETE", isFBLogin));
					popup.Close(StoriesSounds.POPUP_CLOSE);
				};
				command.LoginToFacebook();
			};
			popup.Show(_popupManager, null, StoriesSounds.POPUP_OPEN);
		}

		protected void OnGoToShop(GarraVel.Event e)
		{
			this.OnGoToShop();
		}

		/// <summary>
		/// Stores the current state name with the transition so the shop state receives where it
		/// was opened from.
		/// </summary>
		protected void OnGoToShop()
		{
			StoreStateData transitionData = new StoreStateData(parent.CurrentStateName);
			parent.StoreValue("STORE_TRANSITION_DATA", transitionData);
			this.onGoToShop.Perform();
		}

		/// <summary>
		/// Compares dot-separated version numbers part by part; a part that does not parse counts
		/// as 0. Example: required "1.2" against current "1.10.0" stops at 10 &gt; 2 and returns
		/// true. When all shared parts match, the lengths decide: required "1.2.3" against current
		/// "1.2" returns false. An empty or null requirement passes.
		/// </summary>
		protected bool CheckVersion(string requiredVersion)
		{
			if (string.IsNullOrEmpty(requiredVersion))
			{
				return true;
			}
			string[] parts = requiredVersion.Split('.');
			string[] current = Application.version.Split('.');

			int len = Math.Min(parts.Length, current.Length);

			for (int i = 0; i < len; i++)
			{
				int partValue = 0;
				int.TryParse(parts[i], out partValue);
				int currentValue = 0;
				int.TryParse(current[i], out currentValue);
				if (currentValue < partValue)
				{
					return false;
				}
				else if (currentValue > partValue)
				{
					return true;
				}
			}

			return parts.Length <= current.Length;
		}

		/// <summary>
		/// A too-new book gets a version popup. Otherwise a SEND_STORY action opens the story
		/// popup, an unreleased book that is not a generic coming-soon entry opens its coming-soon
		/// popup, and a released book goes to the chapter viewer. An unreleased generic coming-soon
		/// book leads to no action here.
		/// </summary>
		protected void OnBookSelected(GarraVel.Event e)
		{
			NavigationEvents navigationEvent = e as NavigationEvents;

			GameConfigBookDefinition book = _gameConfig.GetBook(navigationEvent.parameter);

			if (CheckVersion(book.requiredClientVersion))
			{
				if (book.customAction == "SEND_STORY")
				{
					this.ShowSendStoryPopup();
				}
				else if (!book.isReleased && !book.isComingSoonGeneric)
				{
					CommingSoonPopup popup = _popupFactory.Create(StoriesPopups.CommingSoonPopup.ToString()) as CommingSoonPopup;
					popup.Init(_imageLoader, _assetBundleManager, book);

					popup.Show(_popupManager, null, StoriesSounds.POPUP_OPEN);
				}
				else if (book.isReleased)
				{
					ChapterViewerStateData chapterViewer = new ChapterViewerStateData(navigationEvent.parameter);
					parent.StoreValue("CHAPTER_VIEWER_DATA", chapterViewer);
					this.onGoToChapterViewer.Perform();
				}
			}
			else
			{
				NewVersionRequiredPopup popup = _popupFactory.Create(StoriesPopups.NewVersionRequiredPopup.ToString()) as NewVersionRequiredPopup;

				popup.Init(book.requiredClientVersion);

				popup.Show(_popupManager, null, StoriesSounds.POPUP_OPEN);
			}
		}

		/// <summary>
		/// The third argument is true, which ChapterOverviewState reads as opened from the chapter
		/// viewer: it skips the animations and keeps the chapter selected on close.
		/// </summary>
		private void OnChapterOverview (GarraVel.Event e)
		{
			NavigationEvents navigationEvent = e as NavigationEvents;

			ChapterOverviewStateData ChapterOverview = new ChapterOverviewStateData(navigationEvent.parameter, int.Parse(navigationEvent.parameter2), true);
			parent.StoreValue("CHAPTER_OVERVIEW_DATA", ChapterOverview);

			this.onGoToChapterOverview.Perform();
		}

		private void GetLoadingScreenImage(string loadingScreenName)
		{
			loadedImageURL = ChapterViewer.LOADING_SCREEN_URL + "hd/" + loadingScreenName + ".jpg";
			_imageLoader.onImageLoaded += OnBackgroundLoaded;
			_imageLoader.LoadImage(loadedImageURL, new Vector2(0.5f, 0.5f), 100, ImageGroups.GAMEPLAY.ToString());
		}

		private void OnBackgroundLoaded (Sprite loadingSprite, string localPath)
		{
			// The loader reports each image it finishes, so only the result whose path equals the
			// latest request is kept, and the handler then unsubscribes itself.
			if (localPath == loadedImageURL)
			{
				_imageLoader.onImageLoaded -= OnBackgroundLoaded;
				parent.StoreValue("LOADING_DATA", new LoadingStateData(loadingSprite));
			}
		}

		public void OnDeviceBackButton(GarraVel.Event e)
		{
			if (_popupManager.CurrentPopup != null)
			{
				return;
			}

			GameExitPopup popup = _popupFactory.Create(StoriesPopups.GameExitPopup.ToString()) as GameExitPopup;

			popup.Show(_popupManager, null, StoriesSounds.POPUP_OPEN);
		}

		/// <summary>
		/// Removes the dispatcher handlers and SDK callbacks added in OnEnter and
		/// OnIAPRequestPurchase, plus any pending image-load handler, so a late image cannot
		/// overwrite LOADING_DATA after the screen is left.
		/// </summary>
		protected override void OnExit()
		{
			base.OnExit();

			_bookViewer.Clean();

			_eventDispatcher.Unregister("GO_TO_SHOP", OnGoToShop);
			_eventDispatcher.Unregister("BOOK_SELECTED", OnBookSelected);
			_eventDispatcher.Unregister("CONNECT_COMPLETE", OnFBComplete);
			_eventDispatcher.Unregister("GAME_QUIT", OnDeviceBackButton);
			_eventDispatcher.Unregister("IAP_TRANSACTION_SUCCESS", OnIAPSuccess);
			_eventDispatcher.Unregister("IAP_TRANSACTION_FAILED", OnIAPFailed);
			_eventDispatcher.Unregister("SHOW_SEND_STORY_POPUP", OnShowSendStoryPopup);
			_eventDispatcher.Unregister("CHAPTER_START", OnChapterStart);
			_eventDispatcher.Unregister("BOOK_FOCUSED", OnBookFocused);
			_eventDispatcher.Unregister("SHOW_CHAPTER_OVERVIEW", OnChapterOverview);

			Spil.Instance.OnSplashScreenOpen -= OnSplashScreenOpen;
			Spil.Instance.OnSplashScreenClosed -= OnSplashScreenClosed;
			Spil.Instance.OnSplashScreenError -= OnSplashScreenError;
			Spil.Instance.OnSplashScreenNotAvailable -= OnSplashScreenNotAvailable;
			Spil.Instance.OnSplashScreenOpenShop -= OnSplashScreenOpenShop;
			Spil.Instance.OnSplashScreenData -= OnSplashScreenData;
			Spil.Instance.OnIAPRequestPurchase -= OnIAPRequestPurchase;

			Spil.Instance.OnDailyBonusOpen -= OnDailyBonusOpen;
			Spil.Instance.OnDailyBonusClosed -= OnDailyBonusClosed;
			Spil.Instance.OnDailyBonusError -= OnDailyBonusError;

			if (_imageLoader != null)
			{
				_imageLoader.onImageLoaded -= OnBackgroundLoaded;
			}
		}
	}
}
