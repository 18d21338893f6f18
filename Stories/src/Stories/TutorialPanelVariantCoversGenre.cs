/*
 * Tutorial book-choice panel that shows the genre label and cover of the first two tutorial books.
 * Initialize takes GameConfig, the asset bundle manager, ImageLoader and the event dispatcher from
 * the components and registers OnInit for INIT_TUTORIAL_CHOOSE_BOOK. OnInit fills the two slots.
 * Book1Chosen and Book2Chosen track the click and dispatch BOOK_SELECTED with that book's id,
 * ToLibrary tracks and dispatches BACK, and OnDestroy removes the registration made in Initialize.
 */
using UnityEngine;
using UnityEngine.UI;
using GarraVel;
using BranoVex.Unity;
using System.Text.RegularExpressions;
using SpilGames.Unity;
using SpilGames.Unity.Base.Implementations.Tracking;

namespace Stories
{
	public class TutorialPanelVariantCoversGenre: TutorialPanel
	{
		public Image book1Cover;
		public Image book2Cover;
		public Text genreName1;
		public Text genreName2;
		
		protected GameConfig gameConfig;
		protected ImageLoader imageLoader;
		protected GarraVel.AssetBundles.IAssetBundleManager assetBundleManager;
		protected IEventDispatcher eventDispatcher;
	
		public override void Initialize(GameComponents components)
		{
			gameConfig = components.TryGet<GameConfig>();
			assetBundleManager = components.TryGet<GarraVel.AssetBundles.IAssetBundleManager>();
			imageLoader = components.TryGet<ImageLoader>();
			eventDispatcher = components.TryGet<IEventDispatcher>();
			eventDispatcher.Register("INIT_TUTORIAL_CHOOSE_BOOK", OnInit);
			gameObject.SetActive(true);
		}

		/// <summary>
		/// With no tutorial books, both slots are hidden and an error is logged. With one book,
		/// slot two is hidden without an error, because its lookup is skipped. An id that GetBook
		/// cannot resolve logs an error and hides that slot.
		/// </summary>
		private void OnInit(GarraVel.Event e) {
			var book1Definition = (GameConfigBookDefinition)null;
			if(gameConfig.tutorialBooks.Count == 0) {
				Debug.LogError("TUTORIAL - No book definitions found");
				book1Cover.gameObject.SetActive(false);
				genreName1.gameObject.SetActive(false);
				book2Cover.gameObject.SetActive(false);
				genreName2.gameObject.SetActive(false);
				return;
			}
			if(gameConfig.tutorialBooks.Count >= 1) {
				book1Definition = gameConfig.GetBook(gameConfig.tutorialBooks[0].bookId);
			}
			var variants = assetBundleManager.config.variants;
			string currentVariant = variants[0];
			if(book1Definition == null) {
				Debug.LogError("Book with id " + gameConfig.tutorialBooks[0].bookId + " not found in game config but is set as tutorial book!");
				book1Cover.gameObject.SetActive(false);
				genreName1.gameObject.SetActive(false);
			} else {
				genreName1.text = Zallezo.GetString(book1Definition.category, book1Definition.category);
				// Covers are only read from the ImageLoader cache, keyed by the url base, the
				// first configured asset bundle variant, a slash and the cover file name; if the
				// cover has not loaded yet, the sprite is set to null.
				book1Cover.sprite = imageLoader.GetLoadedImage(TutorialChooseBookStateInitializer.TUTORIAL_BOOK_URL_BASE + currentVariant + "/" + gameConfig.tutorialBooks[0].tutorialBookCover);
			}

			var book2Definition = (GameConfigBookDefinition)null;
			if(gameConfig.tutorialBooks.Count >= 2) {
				book2Definition = gameConfig.GetBook(gameConfig.tutorialBooks[1].bookId);
			}
			if(book2Definition == null) {
				if(gameConfig.tutorialBooks.Count >= 2) Debug.LogError("Book with id " + gameConfig.tutorialBooks[1].bookId + " not found in game config but is set as tutorial book!");
				book2Cover.gameObject.SetActive(false);
				genreName2.gameObject.SetActive(false);
			} else {
				genreName2.text = Zallezo.GetString(book2Definition.category, book2Definition.category);
				book2Cover.sprite = imageLoader.GetLoadedImage(TutorialChooseBookStateInitializer.TUTORIAL_BOOK_URL_BASE + currentVariant + "/" + gameConfig.tutorialBooks[1].tutorialBookCover);
			}
		}
		
		public void Book1Chosen()
		{
			SpilTracking.UIElementClicked(GetBookName(gameConfig.tutorialBooks[0].bookId)).AddScreenName("welcomeScreen").Track();
			eventDispatcher.Dispatch(new NavigationEvents("BOOK_SELECTED", gameConfig.tutorialBooks[0].bookId));
		}
		
		/// <summary>
		/// Indexes the second tutorial book, so at least two must be configured.
		/// </summary>
		public void Book2Chosen()
		{
			SpilTracking.UIElementClicked(GetBookName(gameConfig.tutorialBooks[1].bookId)).AddScreenName("welcomeScreen").Track();
			eventDispatcher.Dispatch(new NavigationEvents("BOOK_SELECTED", gameConfig.tutorialBooks[1].bookId));
		}
		
		/// <summary>
		/// Builds the tracking label from the first run of digits in the id, padded to at least
		/// three digits: "book7" gives "B007" and "b1234" gives "B1234". An id with no digits makes
		/// int.Parse throw.
		/// </summary>
		protected string GetBookName(string bookName) {
			var value =  Regex.Match(bookName,@"\d+").Value;
			return "B" + int.Parse(value).ToString("D3");
		}
		
		public void ToLibrary()
		{
			SpilTracking.UIElementClicked("library").AddScreenName("welcomeScreen").Track();
			eventDispatcher.Dispatch(new NavigationEvents("BACK"));
		}
		
		
		private void OnDestroy()
		{
			eventDispatcher.Unregister("INIT_TUTORIAL_CHOOSE_BOOK", OnInit);
		}
	}
}
