/*
 * Brings up the chapter overview screen behind a gameplay overlay fade. OnEnter listens for
 * FADE_IN_COMPLETE and then asks for a fade in. When the fade in completes, the chapter-data asset
 * bundle is loaded if the book names one that is not yet loaded, and FinishLoading runs.
 * FinishLoading activates and initializes UIChapterOverview from the book config and saved
 * progress, marks the state data as inited, and after 0.1 seconds requests a fade out. The
 * FADE_OUT_COMPLETE listener registered at fade-in time then performs onComplete. Each fade
 * handler unregisters itself first, so a repeated event is not handled twice.
 */
using UnityEngine;
using GarraVel;
using GarraVel.AssetBundles;
using Event = GarraVel.Event;

namespace Stories
{
    public class InitGameplayChapterOverviewState : State
    {
        /// <summary>
        /// Performed only after the fade out completes.
        /// </summary>
        public Transition onComplete;
        protected GameComponents gameComponents;
        protected VideoAdsManager videoAdsManager;
        protected PopupFactory popupFactory;
        protected PopupManager popupManager;
        protected IEventDispatcher eventDispatcher;

        public InitGameplayChapterOverviewState(StateMachine machine, string stateName, GameComponents gameComponents) :
            base(machine, stateName)
        {
            this.gameComponents = gameComponents;
        }

        protected override void OnFirstEnter()
        {
            base.OnFirstEnter();
            eventDispatcher = gameComponents.TryGet<IEventDispatcher>();
            popupFactory = gameComponents.TryGet<PopupFactory>();
            popupManager = gameComponents.TryGet<PopupManager>();
        }

        protected override void OnEnter()
        {
            base.OnEnter();
            // Registered before the fade is dispatched, so the completion is caught even if it is
            // dispatched synchronously.
            eventDispatcher.Register("FADE_IN_COMPLETE", OnFadeInCompleteHandler);
            eventDispatcher.Dispatch(new GameplayOverlayFadeEvent("FADE_IN"));
        }

        private void OnFadeInCompleteHandler(Event obj)
        {
            // Unregistered at once so this setup runs once per fade in.
            eventDispatcher.Unregister("FADE_IN_COMPLETE", OnFadeInCompleteHandler);

            // Registered before the early returns below. On those returns no FADE_OUT is
            // dispatched, so onComplete is not performed.
            eventDispatcher.Register("FADE_OUT_COMPLETE", OnFadeOutCompleteHandler);

            IAssetBundleManager assetBundleManager = gameComponents.TryGet<IAssetBundleManager>();
            if (assetBundleManager == null)
            {
                Debug.LogError("IAssetBundleManager not found!");
                return;
            }
            // The parent state stores this under the key; it supplies bookId and chapterId.
            ChapterOverviewStateData data = parent.GetObject<ChapterOverviewStateData>("CHAPTER_OVERVIEW_DATA");
            if (data == null)
            {
                Debug.LogError("Chapter Overview State Data not found!");
                return;
            }

            GameConfig gameConfig = gameComponents.TryGet<GameConfig>();
            GameConfigBookDefinition bookConfig = gameConfig.GetBook(data.bookId);
            if (bookConfig == null)
            {
                Debug.LogError("Book Config for book " + data.bookId + " is missing!");
                return;
            }
            // The bundle is loaded only when it is named and not yet loaded. Otherwise
            // FinishLoading runs synchronously inside this event handler.
            if (bookConfig.chapterData != null 
                && !string.IsNullOrEmpty(bookConfig.chapterData.bundleId)
                && !assetBundleManager.IsBundleLoaded(bookConfig.chapterData.bundleId))
            {
                assetBundleManager.LoadBundle(bookConfig.chapterData.bundleId,
                    OnChapterDataLoadedSuccess,
                    OnChapterDataLoadedFail);
            }
            else
            {
                FinishLoading();
            }
        }

        private void OnChapterDataLoadedFail(string obj)
        {
            // A failed load still goes on to FinishLoading, so the overview opens without the
            // bundle's assets.
            Debug.LogError("Error loading chapter icons for chapter overview");
            FinishLoading();
        }

        private void OnChapterDataLoadedSuccess(IAssetBundle obj)
        {
            // If the provider is missing, this only logs, and the overview still opens.
            BasicLoadedAssetsProvider basicLoadedAssetsProvider = gameComponents.TryGet<BasicLoadedAssetsProvider>();
            if (basicLoadedAssetsProvider == null)
            {
                Debug.LogError("BasicLoadedAssetsProvider not found!");
            }
            else
            {
                basicLoadedAssetsProvider.ProcessBundle(obj);
            }
            FinishLoading();
        }

        private void FinishLoading()
        {
            UIChapterOverview uiChapterOverview = gameComponents.TryGet<UIChapterOverview>();
            uiChapterOverview.gameObject.SetActive(true);
            // Data and config are looked up again here because this method is reached both
            // directly and from the bundle callbacks.
            ChapterOverviewStateData data = parent.GetObject<ChapterOverviewStateData>("CHAPTER_OVERVIEW_DATA");
            if (data == null)
            {
                Debug.LogError("Chapter Overview State Data not found!");
                return;
            }
            GameConfig gameConfig = gameComponents.TryGet<GameConfig>();
            GameConfigBookDefinition bookConfig = gameConfig.GetBook(data.bookId);
            if (bookConfig == null)
            {
                Debug.LogError("Book Config for book " + data.bookId + " is missing!");
                return;
            }

            // Each lookup below logs and returns on null, which leaves the overlay faded in,
            // data.inited unset and onComplete unperformed.
            GameConfigChapterDefinition chapterConfig = bookConfig.GetChapterConfig(data.chapterId);
            if (chapterConfig == null)
            {
                Debug.LogError("Chapter Config for book " + data.bookId + " chapter " + data.chapterId + " is missing!");
                return;
            }

            GameStateDataSynchronizer gameStateDataSynchronizer = gameComponents.TryGet<GameStateDataSynchronizer>();
            BookGameStateData bookGameData = gameStateDataSynchronizer.data.GetBook(data.bookId);
            if (bookGameData == null)
            {
                Debug.LogError("Book Data for book " + data.bookId + " is missing!");
                return;
            }

            ChapterGameStateData chapterGameStateData = bookGameData.GetChapterData(data.chapterId);
            if (chapterGameStateData == null)
            {
                Debug.LogError("Chapter Data for book " + data.bookId + " chapter " + data.chapterId + " is missing!");
                return;
            }
            
            BasicLoadedAssetsProvider basicLoadedAssetsProvider = gameComponents.TryGet<BasicLoadedAssetsProvider>();

            videoAdsManager = gameComponents.TryGet<VideoAdsManager>();
            if (videoAdsManager == null)
            {
                Debug.LogError("Video Ads Manager not found!");
                return;
            }

            // Only books with a contextual currency take this path; the currency's name is the
            // chapter variable read below.
            if (bookConfig.HaveContextualCurrency())
            {
                string cc = bookConfig.contextualCurrency;
                
                //Calculate the contextual currency that the player could have without buying it
                int extraContextualCurrencyWithoutBuy = (chapterGameStateData.GetVariableInt(cc));
                // Subtracting the previous chapter's value of the same variable leaves the change
                // over this chapter; e.g. 12 at chapter 3 and 8 at chapter 2 gives 4.
                int newContextualCurrency = extraContextualCurrencyWithoutBuy;

                ChapterGameStateData lastUnlockedChapter = bookGameData.GetLastChapterData();
                // When there is no data for chapterId - 1, such as before the first chapter,
                // nothing is subtracted and the whole value counts.
                ChapterGameStateData prevChapterData = bookGameData.GetChapterData(data.chapterId - 1);
                if (prevChapterData != null)
                {
                    newContextualCurrency -= prevChapterData.GetVariableInt(cc);
                }
                //Get the contextual icon to animate
                Sprite icon = null;
                if (basicLoadedAssetsProvider != null)
                {
                    // The icon stays null when the provider or the texture is missing, and Init
                    // then receives null.
                    Texture2D texture = basicLoadedAssetsProvider.GetObject<Texture2D>("contextualCurrencyIconChapterOverview");
                    if (texture != null)
                    {
                        icon = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
                    }
                }

                // The last unlocked chapter's value of the variable is passed as the total.
                uiChapterOverview.Init(bookConfig, chapterConfig, bookGameData, chapterGameStateData,
                gameComponents, true,
                bookConfig.contextualCurrency,
                newContextualCurrency,
                lastUnlockedChapter.GetVariableInt(cc),
                icon);
            }
            else
            {
                // Without a contextual currency, Init receives an empty name, 0 gained, -1 as the
                // total and no icon.
                uiChapterOverview.Init(bookConfig, chapterConfig, bookGameData, chapterGameStateData, gameComponents, true, string.Empty, 0, -1, null);
            }
            // Set only after Init has run; every early return leaves it unset.
            data.inited = true;
            // The fade out is requested 0.1 seconds after Init, and its completion is handled by
            // OnFadeOutCompleteHandler.
            Delayed.Call(0.1f, () => { eventDispatcher.Dispatch(new GameplayOverlayFadeEvent("FADE_OUT")); });
        }

        private void CheckRewardVideo()
        {
            // Nothing happens when no ad is available. Otherwise both outcome listeners are
            // registered before the popup opens, and the popup is given OnShowAds as its callback.
            if (videoAdsManager.AdsAvaialble)
            {
                eventDispatcher.Register("AD_FINISHED_SUCCESS", OnAdSuccess);
                eventDispatcher.Register("AD_FINISHED_FAIL", OnAdFailed);
                VideoAdsPopup popup = popupFactory.Create(StoriesPopups.VideoAdsPopup.ToString()) as VideoAdsPopup;
                popup.Init(OnShowAds);
                popup.Show(popupManager, null, StoriesSounds.POPUP_OPEN);
            }
        }

        void OnShowAds()
        {
            videoAdsManager.ShowAds("chapterID", "ChapterEnd");
        }

        private void OnAdFailed(Event obj)
        {
            // Both outcome handlers remove both listeners, so whichever result arrives first ends
            // the wait.
            eventDispatcher.Unregister("AD_FINISHED_SUCCESS", OnAdSuccess);
            eventDispatcher.Unregister("AD_FINISHED_FAIL", OnAdFailed);
        }

        private void OnAdSuccess(Event obj)
        {
            eventDispatcher.Unregister("AD_FINISHED_SUCCESS", OnAdSuccess);
            eventDispatcher.Unregister("AD_FINISHED_FAIL", OnAdFailed);
        }

        private void OnFadeOutCompleteHandler(Event obj)
        {
            // Removed before the transition is performed, so a later fade out cannot trigger it
            // again.
            eventDispatcher.Unregister("FADE_OUT_COMPLETE", OnFadeOutCompleteHandler);
            onComplete.Perform();
        }
    }
}
