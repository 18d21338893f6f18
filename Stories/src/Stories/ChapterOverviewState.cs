/*
 * Shows the overview of one chapter, driven by ChapterOverviewStateData that the previous state
 * stores on the parent machine under CHAPTER_OVERVIEW_DATA. OnEnter registers the close events.
 * Then, unless the data is marked inited, it looks up book and chapter config, saved book and
 * chapter state and the needed services, and hands them to the UI; any missing piece logs an error
 * and stops setup. Closing stores CHAPTER_VIEWER_DATA and performs toNextView, and OnExit removes
 * the close handlers.
 */
using GarraVel;
using UnityEngine;

namespace Stories
{
	public class ChapterOverviewState : State
	{
		public Transition toNextView;

		protected GameComponents gameComponents;
		protected PopupFactory popupFactory;
		protected PopupManager popupManager;

		protected IEventDispatcher eventDispatcher;

		protected BasicLoadedAssetsProvider assetProvider;

		public ChapterOverviewState(StateMachine machine, string stateName, GameComponents gameComponents) : base(machine, stateName)
		{
			this.gameComponents = gameComponents;
		}

		protected override void OnFirstEnter()
		{
			eventDispatcher = this.gameComponents.TryGet<IEventDispatcher>();

			base.OnFirstEnter();
		}

		protected override void OnEnter()
		{
			base.OnEnter();
			// Both events lead to the same handler. They are registered before the data checks, so
			// the screen can still be closed when setup stops early.
			eventDispatcher.Register("CLOSE_CHAPTER_OVERVIEW", this.OnCloseChapterOverview);
			eventDispatcher.Register("GO_TO_LIBRARY", this.OnCloseChapterOverview);

			UIChapterOverview ui = this.gameComponents.TryGet<UIChapterOverview>();

			ChapterOverviewStateData ChapterOverviewData = this.parent.GetObject<ChapterOverviewStateData>("CHAPTER_OVERVIEW_DATA");

			if (ChapterOverviewData == null)
			{
				Debug.LogError("Chapter Overview State Data not found!");
				return;
			}

			if (!ChapterOverviewData.inited)
			{
				GameConfig gameConfig = gameComponents.TryGet<GameConfig>();
				GameConfigBookDefinition bookConfig = gameConfig.GetBook(ChapterOverviewData.bookId);
				if (bookConfig == null)
				{
					Debug.LogError("Book Config for book " + ChapterOverviewData.bookId + " is missing!");
					return;
				}
				GameConfigChapterDefinition chapterConfig = bookConfig.GetChapterConfig(ChapterOverviewData.chapterId);
				if (chapterConfig == null)
				{
					Debug.LogError("Chapter Config for book " + ChapterOverviewData.bookId + " chapter " + ChapterOverviewData.chapterId + " is missing!");
					return;
				}
				GameStateDataSynchronizer gameStateDataSynchronizer = gameComponents.TryGet<GameStateDataSynchronizer>();
				BookGameStateData bookStateData = gameStateDataSynchronizer.data.GetBook(ChapterOverviewData.bookId);
				if (bookStateData == null)
				{
					Debug.LogError("Book Data for book " + ChapterOverviewData.bookId + " is missing!");
					return;
				}
				ChapterGameStateData chapterStateData = bookStateData.GetChapterData(ChapterOverviewData.chapterId);
				if (chapterStateData == null)
				{
					Debug.LogError("Chapter Data for book " + ChapterOverviewData.bookId + " chapter " + ChapterOverviewData.chapterId + " is missing!");
					return;
				}
				ImageLoader imageLoader = gameComponents.TryGet<ImageLoader>();
				if (imageLoader == null)
				{
					Debug.LogError("Image Loader is missing!");
					return;
				}
				assetProvider = gameComponents.TryGet<BasicLoadedAssetsProvider>();
				if (assetProvider == null)
				{
					Debug.LogError("Asset Provider is missing!");
					return;
				}
				popupFactory = gameComponents.TryGet<PopupFactory>();
				if (popupFactory == null) 
				{
					Debug.LogError("Popup Factory not found!");
					return;
				}
				popupManager = gameComponents.TryGet<PopupManager>();
				if (popupManager == null) 
				{
					Debug.LogError("Popup Manager not found!");
					return;
				}

				// Currency earned in this chapter is its stored total minus the previous
				// chapter's: totals 50 and 30 give 20. With no data for the previous chapter, as
				// for a first chapter, the full total is used. The last chapter's total is passed
				// to the UI as well.
				string contextualCurrency = bookConfig.contextualCurrency;
				int currentchapterCurrency = chapterStateData.GetVariableInt(contextualCurrency);
				int prevchapterCurrency = currentchapterCurrency;
				ChapterGameStateData lastChapterState = bookStateData.GetLastChapterData();
				ChapterGameStateData prevChapterStateData = bookStateData.GetChapterData(ChapterOverviewData.chapterId - 1, false, true);
				if (prevChapterStateData != null)
				{
					prevchapterCurrency = currentchapterCurrency - prevChapterStateData.GetVariableInt(contextualCurrency);
				}
				Sprite currencyIcon = null;
				// The icon is optional; without the texture the UI receives a null sprite.
				Texture2D tempTexture = assetProvider.GetObject<Texture2D>("contextualCurrencyIconChapterOverview");
				if (tempTexture != null) 
				{
					currencyIcon = Sprite.Create(tempTexture, new Rect(0, 0, tempTexture.width, tempTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
				}

				ui.Init(bookConfig, chapterConfig, bookStateData, chapterStateData, gameComponents, !ChapterOverviewData.fromChapterViewer, contextualCurrency, prevchapterCurrency, lastChapterState.GetVariableInt(contextualCurrency), currencyIcon);
			}
			// Checked outside the init block, so animations also start on entries where that block
			// was skipped.
			if (!ChapterOverviewData.fromChapterViewer) 
			{
				ui.StartAnimations ();
			}
		}

		private void OnCloseChapterOverview(GarraVel.Event obj)
		{
			ChapterOverviewStateData ChapterOverviewData = this.parent.GetObject<ChapterOverviewStateData>("CHAPTER_OVERVIEW_DATA");

			if (ChapterOverviewData == null)
			{
				Debug.LogError("Chapter Overview State Data not found!");
				return;
			}

			// Returning to the chapter viewer keeps the chapter selected only when the overview
			// was opened from there; otherwise -1 is passed as the chapter id.
			ChapterViewerStateData chapterViewer = new ChapterViewerStateData(ChapterOverviewData.bookId, !ChapterOverviewData.fromChapterViewer ? -1 : ChapterOverviewData.chapterId);
			parent.StoreValue("CHAPTER_VIEWER_DATA", chapterViewer);
			this.toNextView.Perform ();
		}

		protected override void OnExit()
		{
			eventDispatcher.Unregister("CLOSE_CHAPTER_OVERVIEW", this.OnCloseChapterOverview);
			eventDispatcher.Unregister("GO_TO_LIBRARY", this.OnCloseChapterOverview);
			base.OnExit();
		}
	}
}
