/*
 * Prepares the token character screen behind a loading screen. It reads the book from
 * ChapterViewerStateData, requests the book banner through ImageLoader, and loads the book's
 * snippet bundle if it is not already loaded. Image and bundle callbacks all report through
 * UpdateProgress and CheckFinish, which share imagesToLoad, totalImageToLoad and bundleLoaded.
 * When the list is empty and the bundle is marked done, the loader handler is detached, the view
 * is switched in and onComplete is performed.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using GarraVel;
using GarraVel.AssetBundles;
using UnityEngine;

namespace Stories {
	public class InitTokenCharacterScreenState : InitializeViewState {
		protected GameConfig gameConfig;
		protected GameStateDataSynchronizer gameStateDataSynchronizer;
		protected ImageLoader imageLoader;
		protected IAssetBundleManager assetBundleManager;
		protected AppTemplateMaxi.LoadingProgressScreen loadingScreen;
		protected BasicLoadedAssetsProvider basicLoadedAssetsProvider;
		protected GameConfigBookDefinition bookConfig;
		protected bool bundleLoaded;
		
		/// <summary>
		/// URLs still awaited; OnImageLoaded removes each one as it arrives, and an empty list
		/// means the images are done.
		/// </summary>
		protected List<string> imagesToLoad = new List<string>();
		protected int totalImageToLoad = 1;
		
		public InitTokenCharacterScreenState( StateMachine machine, string stateName, string viewName, GameComponents gameComponents ) : base( machine, stateName, viewName, gameComponents ) { }
		
		protected override void OnFirstEnter() {
			base.OnFirstEnter();
			gameConfig = gameComponents.Get<GameConfig>();
			gameStateDataSynchronizer = gameComponents.Get<GameStateDataSynchronizer>();
			imageLoader = gameComponents.Get<ImageLoader>();
			assetBundleManager = gameComponents.TryGet<IAssetBundleManager>();
			basicLoadedAssetsProvider = gameComponents.TryGet<BasicLoadedAssetsProvider>();
		}
		
		protected override void OnEnter() {
			bundleLoaded = false;
			InitViewManager();
			viewManager.ShowLoadingScreen();
			loadingScreen = gameComponents.Get<AppTemplateMaxi.LoadingProgressScreen>();
			loadingScreen.SetProgress(0f, 0L, 0L);
			ChapterViewerStateData data = parent.GetObject<ChapterViewerStateData>("CHAPTER_VIEWER_DATA");

			bookConfig = gameConfig.GetBook(data.bookId);
			// Images are queued first so totalImageToLoad is set before LoadBookBundleData may
			// call UpdateProgress at once for an already loaded bundle.
			LoadBookChapters();
			LoadBookBundleData();
		}
		
		private void LoadBookBundleData() {

			// The bundle step counts as done right away when there is no snippet bundle id or the
			// bundle is already loaded.
			if (bookConfig.snippetData != null && !string.IsNullOrEmpty(bookConfig.snippetData.bundleId) && !assetBundleManager.IsBundleLoaded(bookConfig.snippetData.bundleId)) {
				assetBundleManager.LoadBundle(bookConfig.snippetData.bundleId,OnSnippetDataLoadedComplete,OnSnippetDataLoadedFail,GetDepEnum.ALL);
			} else {
				bundleLoaded = true;
				UpdateProgress();
				CheckFinish();
			}
		}
		
		private void OnSnippetDataLoadedComplete(IAssetBundle obj){
			bundleLoaded = true;
			basicLoadedAssetsProvider.ProcessBundle(obj);

			UpdateProgress();
			CheckFinish();
		}
		
		private void OnSnippetDataLoadedFail(string obj){
			Debug.LogError("Could not load snippet data bundle for book "+bookConfig.bookId);
			// A failed load still marks the step done so the loading screen is not held; progress
			// is not updated here.
			bundleLoaded = true;
			CheckFinish();
		}
		
		protected void LoadBookChapters() {
			BookGameStateData bookData = gameStateDataSynchronizer.data.GetBook(bookConfig.bookId, false);
			
			// Attached before any LoadImage call so no completion arrives before the handler is in
			// place.
			imageLoader.onImageLoaded += OnImageLoaded;

			if (bookConfig != null && bookConfig.chapters.Length > 0) {
				if (bookData != null) {
					// Walks chapters in order and stops at the first unreleased one; every
					// released chapter maps to the same banner URL, so the Contains check keeps at
					// most one entry.
					foreach ( GameConfigChapterDefinition chapter in bookConfig.chapters ) {
						if(chapter.isReleased) {
							if (!imagesToLoad.Contains(ProcessChapterImageVariant(CommonURLs.GetChapterImageUrl(bookConfig.bookId, bookConfig.bookBannerId)))) {
								imagesToLoad.Add( ProcessChapterImageVariant(CommonURLs.GetChapterImageUrl(bookConfig.bookId, bookConfig.bookBannerId)));
							}
						} else {
							break;
						}
					}
				}
				
				// Reached when the player has no saved data for the book or the first chapter is
				// unreleased; the banner is still requested so the list is never empty.
				if (imagesToLoad.Count == 0) {
					imagesToLoad.Add( ProcessChapterImageVariant(CommonURLs.GetChapterImageUrl(bookConfig.bookId, bookConfig.bookBannerId)));
				}

				totalImageToLoad = imagesToLoad.Count;
				
				for ( int i = totalImageToLoad - 1 ; i >= 0 ; i-- ) {
					imageLoader.LoadImage(imagesToLoad[i], new Vector2(0.5f, 0.5f), 100f, "default");
				}
			} else {
				Debug.Log("Trying to load a missing or empty book " + bookConfig.bookId);
			}
		}


		/// <summary>
		/// Inserts the first configured variant as a folder before the file name: with variant hd,
		/// a/b/img.jpg becomes a/b/hd/img.jpg, and img.jpg becomes hd/img.jpg.
		/// </summary>
		private string ProcessChapterImageVariant(string url)
		{
			string result = url;
			var variants = assetBundleManager.config.variants;
			string variant = variants[0];
			string[] urlSegments = result.Split('/');
			string imageName = urlSegments[urlSegments.Length - 1];
			string processedUrl = string.Empty;
			for (int i = 0; i < urlSegments.Length - 1; i++)
			{
				processedUrl += urlSegments[i] + "/";
			}
			processedUrl += variant + "/" + imageName;
			return processedUrl;
		}
		
		private void OnImageLoaded( Sprite arg1, string url ) {
			// The loader reports every image it loads, so only exact matches of the processed URLs
			// are counted.
			if ( imagesToLoad.Contains(url) ) {
				imagesToLoad.Remove(url);
				UpdateProgress();
				CheckFinish();
			}
		}

		protected void UpdateProgress() {
			// Counts finished images plus one for the bundle out of totalImageToLoad + 1 steps:
			// one image pending with the bundle done gives 1 / 2 = 0.5; both done gives 2 / 2 = 1.
			int loadedCount = totalImageToLoad - imagesToLoad.Count;
			if ( bundleLoaded ) {
				loadedCount++;
			}
			loadingScreen.SetProgress(loadedCount / (totalImageToLoad+1f), 0L, 0L);
		}
		
		protected void CheckFinish() {
			if ( imagesToLoad.Count == 0 && bundleLoaded ) {
				OnBookChaptersLoaded();
			}
		}
		
		protected void OnBookChaptersLoaded() {
			// Detached first so later loads by other screens no longer reach CheckFinish for this
			// state.
			imageLoader.onImageLoaded -= OnImageLoaded;
			viewManager.SwitchView(viewName);
			
			onComplete.Perform();
		}
	}
}
