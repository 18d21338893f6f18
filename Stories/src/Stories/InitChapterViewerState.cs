/*
 * Prepares the chapter viewer by running two loads side by side behind the loading screen: the
 * book's banner image through the image loader, and the book's chapter-data asset bundle through
 * the asset bundle manager. OnEnter starts both. Each completion callback updates the shared
 * counters (imagesToLoad, totalImageToLoad, bundleLoaded) and calls CheckFinish. CheckFinish
 * switches to the view and performs onComplete only once imagesToLoad is empty and bundleLoaded is
 * true. The onImageLoaded subscription added when image loading starts is removed when the state
 * finishes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Stories
{
    public class InitChapterViewerState : InitializeViewState
    {
        protected GameConfig gameConfig;
		protected GameStateDataSynchronizer gameStateDataSynchronizer;
        protected ImageLoader imageLoader;
		protected GarraVel.AssetBundles.IAssetBundleManager assetBundleManager;
        protected AppTemplateMaxi.LoadingProgressScreen loadingScreen;
		protected BasicLoadedAssetsProvider basicLoadedAssetsProvider;
        protected GameConfigBookDefinition bookConfig;
        /// <summary>
        /// URLs still awaited; OnImageLoaded removes each one as it arrives, so Count is the number
        /// of images outstanding.
        /// </summary>
        protected List<string> imagesToLoad = new List<string>();
        protected int totalImageToLoad = 1; //there is always banner
		/// <summary>
		/// Set true on bundle success, on bundle failure, or when no bundle load is needed.
		/// </summary>
		protected bool bundleLoaded = false;

        public InitChapterViewerState(GarraVel.StateMachine machine, string stateName, string viewName, GarraVel.GameComponents gameComponents) :
            base(machine, stateName, viewName, gameComponents)
        { }

        protected override void OnFirstEnter()
        {
            base.OnFirstEnter();

            gameConfig = gameComponents.Get<GameConfig>();
			gameStateDataSynchronizer = gameComponents.Get<GameStateDataSynchronizer>();
            imageLoader = gameComponents.Get<ImageLoader>();
			assetBundleManager = gameComponents.TryGet<GarraVel.AssetBundles.IAssetBundleManager>();
			basicLoadedAssetsProvider = gameComponents.TryGet<BasicLoadedAssetsProvider>();
        }

        protected override void OnEnter()
        {	
			// Reset so a re-entry waits for the bundle again instead of finishing on the previous
			// entry's flag.
			bundleLoaded = false;
			
            InitViewManager();
            viewManager.ShowLoadingScreen();
            loadingScreen = gameComponents.Get<AppTemplateMaxi.LoadingProgressScreen>();
            loadingScreen.SetProgress(0,0,0);
            // The parent state must have stored this data under the key beforehand; its bookId
            // selects the book config that both loads use.
            ChapterViewerStateData chapterViewerStateData = parent.GetObject<ChapterViewerStateData>("CHAPTER_VIEWER_DATA");
            bookConfig = gameConfig.GetBook(chapterViewerStateData.bookId);

            // We have two parallel async tasks, first one: Load chapter background images
            LoadBookChapters();
			
			// Second Task: Load book bundle assets
			LoadBookBundleData();
		
        }
		
		private void LoadBookBundleData()
		{
			// A load is requested only when the book names a non-empty bundle that is not already
			// loaded. Otherwise the bundle step counts as done at once, and if the images are also
			// done, CheckFinish completes the state within OnEnter.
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
				bundleLoaded = true;
				UpdateProgress();
				CheckFinish();
			}
		}
		
		private void OnChapterDataLoadedSuccess(IAssetBundle obj)
		{
			bundleLoaded = true;
			basicLoadedAssetsProvider.ProcessBundle(obj);
			UpdateProgress();
			CheckFinish();
		}
		
		private void OnChapterDataLoadedFail(string obj)
		{
			// A failed bundle is still marked done so the state can finish. UpdateProgress is not
			// called here, so the bar shows it only on a later image callback.
			Debug.LogError("Could not load chapter data bundle for book " + bookConfig.bookId);
			bundleLoaded = true;
			CheckFinish();
		}
		

        protected void LoadBookChapters()
        {
            BookGameStateData bookGameStateData = gameStateDataSynchronizer.data.GetBook(bookConfig.bookId);
            // Subscribed before any LoadImage call so that a load reported during the loop below
            // still reaches the handler; removed in OnBookChaptersLoaded.
            imageLoader.onImageLoaded += OnImageLoaded;

            if (bookConfig != null && bookConfig.chapters.Length > 0)
            {
                if (bookGameStateData != null)
                {
                    // Every released chapter up to the first unreleased one produces the same
                    // banner URL, and the Contains check keeps it to a single entry.
                    foreach (GameConfigChapterDefinition chapter in bookConfig.chapters)
                    {
                        if (chapter.isReleased)
                        {
                            if (!imagesToLoad.Contains(ProcessChapterImageVariant(CommonURLs.GetChapterImageUrl(bookConfig.bookId, bookConfig.bookBannerId))))
                            {
                                imagesToLoad.Add(ProcessChapterImageVariant(CommonURLs.GetChapterImageUrl(bookConfig.bookId, bookConfig.bookBannerId)));
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                //If book banner is not in chapter list
                if (imagesToLoad.Count == 0)
                {
                    // Covers books with no saved state or no released first chapter, so the banner
                    // is requested in every case.
                    imagesToLoad.Add(ProcessChapterImageVariant(CommonURLs.GetChapterImageUrl(bookConfig.bookId, bookConfig.bookBannerId)));
                }

                // Example: a single banner gives totalImageToLoad 1, and progress then counts two
                // units, the image and the bundle.
                totalImageToLoad = imagesToLoad.Count;
                // Walking the index from the end keeps the remaining lower indices valid if a
                // callback removes an entry while the loop is running.
                for (int i = totalImageToLoad - 1; i >= 0; i--)
                {
                    imageLoader.LoadImage(imagesToLoad[i], new Vector2(0.5f, 0.5f), 100f);
                }
            }
            else
            {
                Debug.Log("Trying to load a missing or empty book " + bookConfig.bookId);
            }
        }
		
		/// <summary>
		/// Inserts the first configured bundle variant as a folder just before the file name, e.g.
		/// a/b/c.png with variant v becomes a/b/v/c.png. The variants array needs at least one
		/// entry.
		/// </summary>
		private string ProcessChapterImageVariant(string url)
		{
			string finalUrl = url;
			string[] variants = assetBundleManager.config.variants;
			string bundleVariantKey = variants[0];

			string[] splitName = finalUrl.Split('/');
			string fileName = splitName[splitName.Length - 1];

			string replacerUrl = string.Empty;
			for (int i = 0; i < splitName.Length - 1; i++)
			{
				replacerUrl += splitName[i] + "/";
			}
			replacerUrl += bundleVariantKey + "/" + fileName;

			return replacerUrl;
			
		}

        private void OnImageLoaded(Sprite arg1, string url)
        {
            // Images this state did not request are ignored, and each requested URL counts only
            // once because it is removed.
            if (imagesToLoad.Contains(url))
            {
                imagesToLoad.Remove(url);
                UpdateProgress();
                CheckFinish();
            }
        }

        protected void UpdateProgress()
        {
            // Counts finished images plus one for the bundle, out of totalImageToLoad + 1 units.
            // For example, one banner loaded with the bundle pending gives 1 / 2 = 0.5; with both
            // done it gives 2 / 2 = 1.
            int imageLoadedSoFar = totalImageToLoad - imagesToLoad.Count;
			if (bundleLoaded)
			{
				imageLoadedSoFar++;
			}
			
			// Multiplying by 1f makes the division floating point; integer division would stay at
			// 0 until everything was done.
			loadingScreen.SetProgress(imageLoadedSoFar / (totalImageToLoad * 1f + 1), 0, 0); 
        }

        protected void CheckFinish()
        {
            // Both the image path and the bundle path call this, so whichever finishes last
            // triggers the switch.
            if (imagesToLoad.Count == 0 && bundleLoaded)
            {
                OnBookChaptersLoaded();
            }
        }

        protected void OnBookChaptersLoaded()
        {
            // Unsubscribes so that image loads requested after this state finishes do not reach
            // this handler.
            imageLoader.onImageLoaded -= OnImageLoaded;
            viewManager.SwitchView(viewName);
            onComplete.Perform();
        }
    }
}
