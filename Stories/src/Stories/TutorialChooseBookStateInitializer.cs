/*
 * Preloads tutorial book covers and, for each tutorial book, the first loading screen image,
 * reporting progress and calling Finish once every requested image has arrived. Each request URL
 * is added to imagesToLoad, and OnImageLoaded counts only those URLs.
 */
namespace Stories
{
	using System.Collections.Generic;
	using GarraVel.AssetBundles;
	using UnityEngine;

	using AppTemplateMaxi;

	public class TutorialChooseBookStateInitializer : SceneInitializer
	{
		public ComponentsProvider componentsProvider;

		protected GameConfig gameConfig;
		protected ImageLoader imageLoader;
		protected IAssetBundleManager assetBundleManager;

		protected int loadProgress;

		protected List<string> imagesToLoad = new List<string>();

		/// <summary>
		/// Base address for cover images; the first variant and the cover file name are appended.
		/// </summary>
		public static string TUTORIAL_BOOK_URL_BASE = "https://storage.googleapis.com/assets.books-app.example/books/tutorialCovers/";
		protected string loadedImageURL;

		public override void StartInitialization()
		{
			gameConfig = componentsProvider.components.TryGet<GameConfig>();
			imageLoader = componentsProvider.components.TryGet<ImageLoader>();
			assetBundleManager = componentsProvider.components.TryGet<IAssetBundleManager>();

			if (gameConfig == null)
			{
				Debug.LogError("GameConfig not found for TutorialChooseBookStateInitializer");
				return;
			}

			LoadImages();
		}

		protected void LoadImages()
		{
			var variants = assetBundleManager.config.variants;
			// The first configured variant is always used for the image paths.
			var currentVariant = variants[0];

			// With no tutorial books there is nothing to wait for, so initialization finishes at
			// once.
			if (gameConfig.tutorialBooks.Count == 0)
			{
                Finish();
                return;
			}

			imageLoader.onImageLoaded += OnImageLoaded;

			foreach (var tutorialBook in gameConfig.tutorialBooks)
			{
				string coverImageURL = TUTORIAL_BOOK_URL_BASE + currentVariant + "/" + tutorialBook.tutorialBookCover;

				imagesToLoad.Add(coverImageURL);
				imageLoader.LoadImage(coverImageURL, Vector2.one * 0.5f, 100, ImageGroups.TUTORIAL_BOOK_COVERES.ToString());

				GameConfigBookDefinition book = gameConfig.GetBook(tutorialBook.bookId);
				// A book's first loading screen, when present, is also requested and waited on.
				if (book != null)
				{
					if (book.loadingScreens != null && book.loadingScreens.Length > 0)
					{
						if (book.loadingScreens[0] != null)
						{
							GetLoadingScreenImage(book.loadingScreens[0]);
						}
					}
				}
			}
		    
		}

		void GetLoadingScreenImage(string loadingScreenName)
		{
			var variants = assetBundleManager.config.variants;
			var currentVariant = variants[0];

			// Overwritten on each call, so it holds only the most recent loading screen URL.
			loadedImageURL = ChapterViewer.LOADING_SCREEN_URL + currentVariant + "/" + loadingScreenName + ".jpg";
			imagesToLoad.Add(loadedImageURL);
			imageLoader.LoadImage(loadedImageURL, new Vector2(0.5f, 0.5f), 100, ImageGroups.GAMEPLAY.ToString());
		}

		private void OnImageLoaded(Sprite arg1, string url)
		{
			// Images loaded for other requests are ignored; with 2 of 4 requested images loaded,
			// progress is 0.5.
			if (imagesToLoad.Contains(url))
			{
				loadProgress++;		

			    if (onProgress != null)
			    {
			        onProgress((float)loadProgress / (float)imagesToLoad.Count, 0, 0);
			    }      

			    // Once all requested images have arrived, the handler is removed and the scene
			    // finishes.
			    if (loadProgress == imagesToLoad.Count)
			    {
				    imageLoader.onImageLoaded -= OnImageLoaded;
				    Finish();
			    }		        
			}			
		}
	}
}
