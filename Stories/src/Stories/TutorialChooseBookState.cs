/*
 * Handles the first-run choose-a-book tutorial. On entry it sends menu-show tracking and, if the
 * app version meets MIN_GAME_VERSION, listens for BOOK_SELECTED and BACK and asks the view to
 * initialise; otherwise it dispatches a force-update event and listens for nothing. Both handlers
 * mark the tutorial screen as seen, which LoginState checks. Selecting a valid book spends the
 * first chapter's key cost, marks it started, flushes saved state and moves to gameplay, while the
 * book's first loading-screen image loads in the background and is stored as LoadingStateData when
 * it arrives.
 */
using GarraVel;
using GarraVel.AssetBundles;
using SpilGames.Unity.Base.Implementations.Tracking;
using UnityEngine;

namespace Stories {
	public class TutorialChooseBookState : State {
		public Transition onStartBook;
		public Transition onGoToTutorialScreen;

		protected GameComponents gameComponents;
		
		protected IEventDispatcher eventDispatcher;
		protected GameStateDataSynchronizer dataSynchronizer;
		protected GameConfig gameConfig;
		protected PlayerInventory inventory;
		protected SocialPlatformManager socialManager;
		protected PopupFactory popupFactory;
		protected PopupManager popupManager;
		protected ImageLoader imageLoader;
		protected IAssetBundleManager assetBundleManager;
		
		/// <summary>
		/// URL of the pending loading-screen image, used to pick its callback out of all
		/// ImageLoader reports.
		/// </summary>
		protected string loadedImageURL;
		
		public TutorialChooseBookState( StateMachine machine, GameComponents gameComponents  ) : base( machine ) {
			this.gameComponents = gameComponents;
		}
		
		protected override void OnFirstEnter() {
			base.OnFirstEnter();
			
			eventDispatcher = gameComponents.TryGet<IEventDispatcher>();
			dataSynchronizer = gameComponents.TryGet<GameStateDataSynchronizer>();
			inventory = gameComponents.TryGet<PlayerInventory>();
			gameConfig = gameComponents.TryGet<GameConfig>();
			socialManager = gameComponents.TryGet<SocialPlatformManager>();
			popupFactory = gameComponents.TryGet<PopupFactory>();
			popupManager = gameComponents.TryGet<PopupManager>();
			imageLoader = gameComponents.TryGet<ImageLoader>();
			assetBundleManager = gameComponents.TryGet<IAssetBundleManager>();
		}
		
		protected override void OnEnter() {
			Debug.Log("LOAD TIME: Tutorial choose book shown! "+Time.realtimeSinceStartup);
			dataSynchronizer.startupEndTrackingSend = true;
			// Elapsed time since startup in milliseconds, e.g. 1.75 s gives 1750, sent under
			// 2_menuShows.
			SpilGames.Unity.Base.Implementations.Tracking.SpilTracking.TimeElapLoad(Mathf.RoundToInt(Time.realtimeSinceStartup * 1000f), "2_menuShows")
				.Track();
			base.OnEnter();
			// When the version is too old no handlers are registered, so the screen cannot start a
			// book.
			if(VersionCheck.IsCurrentVersionValid(Application.version, gameConfig.MIN_GAME_VERSION)) {
				eventDispatcher.Register("BOOK_SELECTED", OnBookSelected);
				eventDispatcher.Register("BACK", OnBack);
			
				eventDispatcher.Dispatch(new NavigationEvents("INIT_TUTORIAL_CHOOSE_BOOK", string.Empty, string.Empty, false, false));
			} else {
				eventDispatcher.Dispatch(new NavigationEvents("TUTORIAL_FORCE_UPDATE", string.Empty, string.Empty, false, false));
			}
		}
		
		private void OnBack( Event obj ) {
			// Leaving via BACK also counts as seeing the tutorial, so LoginState will not route
			// here again.
			dataSynchronizer.data.tutorialData.bookTuturialScreen = true;
			dataSynchronizer.SetDirty();
			onGoToTutorialScreen.Perform();
		}

		private void OnBookSelected( Event obj ) {
			dataSynchronizer.data.tutorialData.bookTuturialScreen = true;
			dataSynchronizer.SetDirty();
			
			NavigationEvents navEvent = obj as NavigationEvents;

			GameConfigBookDefinition bookConfig = gameConfig.GetBook(navEvent.parameter);

			// An unknown book, a book without chapters or a missing first chapter all send the
			// player back to the tutorial screen.
			if ( bookConfig == null ) {
				Debug.LogError("Tutorial Choose Book - trying to start unknown book " + navEvent.parameter);
				onGoToTutorialScreen.Perform();
				return;
			}
			
			if( bookConfig.chapters.Length == 0 ) {
				Debug.LogError("No configs found for chapters for tutorial book " + navEvent.parameter);
				onGoToTutorialScreen.Perform();
				return;
			} 
			
			if (bookConfig != null && bookConfig.loadingScreens != null && bookConfig.loadingScreens.Length > 0 && bookConfig.loadingScreens[0] != null)
			{
				// Started before the key check, so the image may load even when the book is not
				// started.
				GetLoadingScreenImage(bookConfig.loadingScreens[0]);
			}
			
			GameConfigChapterDefinition cahpterDef = bookConfig.chapters[0];
			
			if ( cahpterDef == null ) {
				Debug.LogError("Chapter config not found for chapter 1 for tutorial book " + navEvent.parameter);
				onGoToTutorialScreen.Perform();
				return;
			} 
			
			// Only the first chapter in config order is offered; without enough keys the tutorial
			// screen is shown again and nothing is spent.
			if ( inventory.keys >= cahpterDef.playCost ) {
				inventory.UseKeys(cahpterDef.playCost, "Item bought", "Tutorial Choose Book", "Chapter Unlock");
				BookGameStateData book = dataSynchronizer.data.GetBook(bookConfig.bookId, true);
				book.GetChapterData(cahpterDef.chapterNumber, true, true).isStarted = true;
				dataSynchronizer.ForceFlush();
				
				// Tracking id from the first digits in the book id and the chapter number, e.g.
				// book3 chapter 1 gives B003_C001.
				string bookCode = System.Text.RegularExpressions.Regex.Match( bookConfig.bookId, @"\d+" ).Value;
				string bookCodeString = "B" + int.Parse(bookCode).ToString("D3");
				string trackingString = bookCodeString + "_C" + cahpterDef.chapterNumber.ToString("D3");
				
				SpilGames.Unity.Base.Implementations.Tracking.SpilTracking.TimeElapLoad(Mathf.RoundToInt(Time.realtimeSinceStartup * 1000f), "3_chapterPlays")
					.AddStartPoint(trackingString)
					.Track();
				
				parent.StoreValue("GAMEPLAY_DATA", new GameplayStateData(bookConfig.bookId, cahpterDef.chapterNumber, false));
				onStartBook.Perform();
			} else {
				Debug.LogError("Trying to start tutorial book but player has not enough keys!");
				onGoToTutorialScreen.Perform();
				return;
			}
		}
		
		private void GetLoadingScreenImage(string loadingScreenName)
		{
			var variants = assetBundleManager.config.variants;
			string variant = variants[0];
			// With variant hd and name intro, the URL is LOADING_SCREEN_URL followed by
			// hd/intro.jpg; only the first configured variant is used.
			loadedImageURL = ChapterViewer.LOADING_SCREEN_URL + variant +"/" + loadingScreenName + ".jpg";
			imageLoader.onImageLoaded += OnBackgroundLoaded;
			imageLoader.LoadImage(loadedImageURL, new Vector2(0.5f, 0.5f), 100f, ImageGroups.GAMEPLAY.ToString());
		}
		
		private void OnBackgroundLoaded(Sprite loadingSprite, string localPath) {
			// Other images reported by the loader are ignored; the handler detaches after its own
			// image, so it stores once.
			if (localPath == loadedImageURL) {
				imageLoader.onImageLoaded -= OnBackgroundLoaded;
				parent.StoreValue("LOADING_DATA", new LoadingStateData(loadingSprite));
			}
		}
		
		protected override void OnExit() {
			base.OnExit();
			
			eventDispatcher.Unregister("BOOK_SELECTED", OnBookSelected);
			eventDispatcher.Unregister("BACK", OnBack);

			// The handler is also detached on exit, so an image arriving after the state is left
			// is not stored.
			if ( imageLoader != null ) {
				imageLoader.onImageLoaded -= OnBackgroundLoaded;
			}
		}
	}
}
