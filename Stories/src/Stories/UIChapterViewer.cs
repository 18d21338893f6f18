/*
 * Drives the chapter screen of one book. ShowBook pulls services, the book's config and its saved
 * state from the component provider. It then builds one pagination dot per shown chapter and
 * selects and centres a chapter. SelectChapter is the single path every selection takes, whether
 * from ShowBook, a dot tap or a swipe; it refreshes the texts, shows one set of play buttons,
 * requests the chapter image and redraws the character token slots. Button handlers do not act
 * themselves but dispatch navigation events carrying the selected chapter number. bookData can be
 * null, and most branches check it before use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;
using BranoVex.Unity;

using AppTemplateMaxi;

using GarraVel;
using GarraVel.AssetBundles;


namespace Stories 
{
	public class UIChapterViewer : MonoBehaviour 
	{
		/// <summary>
		/// Source of every service looked up in ShowBook, so it must be assigned before ShowBook
		/// runs.
		/// </summary>
		public ComponentsProvider componentProvider;

        public UIChapterPaginatorDot chapterPaginationPrefab;
        public Text bookNameText;
        public Text nextRealeaseText;
        public Text chapterNameText;
        public Text chapterDescriptionText;

        public UISwipeImage chapterImage;

        public GameObject chapterLoadingImage;
        public GameObject chapterBookmarkImage;

        /// <summary>
        /// Filled by index from bookConfig.tokensConfig. ShowTokens hides slots beyond the
        /// configured tokens, and OnTokenCharacterClicked maps indexes 0, 1 and 2 to red, blue and
        /// green.
        /// </summary>
        public UIChapterTokensSlot[] characterTokenSlots; 

        public GameObject tokensLocked;
        public GameObject tokensUnlocked;

        public RectTransform paginationContainer;

        public ScrollRect chapterScrollRect;
        public RectTransform chapterScrollContent;

        public GameObject startChapterButton;
        public GameObject startFreeChapterButton;
        public GameObject resumeChapterButton;
        public GameObject restartChapterButton;
        public GameObject choicesOverviewButton;
        public Text playChapterButtonCostText;

        public UIPinButton pinButton;
        public UIPinMessage pinMessage;

        public Slider progressSlider;

        public GameObject chapterOverlay;

        public Material grayscaleMaterial;

        public UISwipeImage chapterSwipe;

        /// <summary>
        /// These fields are set in ShowBook, and the other methods read them without checking, so
        /// ShowBook has to run first.
        /// </summary>
        protected GameConfigBookDefinition bookConfig;
		protected GameStateDataSynchronizer gameStateDataSynchronizer;
		/// <summary>
		/// May be null when the saved data has no entry for the book; in that case chapter states
		/// come from config alone, and onPinClicked fetches the entry with a second argument of
		/// true.
		/// </summary>
		protected BookGameStateData bookData;
        protected IEventDispatcher eventDispatcher;
        protected ImageLoader imageLoader;
		protected IAssetBundleManager assetBundleManager;
		protected BasicLoadedAssetsProvider basicLoadedAssetsProvider;
		protected PlayerInventory inventory;

		protected string bookId;

		/// <summary>
		/// Holds one dot per shown chapter, in config order; swipes and the restart rule in
		/// SelectChapter step through this order.
		/// </summary>
		protected List<UIChapterPaginatorDot> paginationDots = new List<UIChapterPaginatorDot>();
        protected UIChapterPaginatorDot selectedPagination;

		/// <summary>
		/// Taken from the first config chapter and moved forward by CreatePaginationSlots when that
		/// chapter is skipped. Its finished flag unlocks the token panel, and when released it
		/// starts unlocked.
		/// </summary>
		protected int firstChapterNumber;

		/// <summary>
		/// URL of the last requested chapter image. OnChapterImageLoaded ignores results for any
		/// other URL, so a late load started by an earlier selection cannot replace the current
		/// picture.
		/// </summary>
		protected string loadedChaperImgUrl;

		/// <summary>
		/// Recomputed by ShowTokens on each selection. It gates the token panel, the slot hotspots
		/// and the character click handling.
		/// </summary>
		protected bool chapter1Finished = false;

		/// <summary>
		/// Both counts cover shown dots only: totalChapterCount feeds the chapter x of y label and
		/// releasedChaptersCount the next release text.
		/// </summary>
		protected int totalChapterCount;
		protected int releasedChaptersCount;

		/// <summary>
		/// Keeps the clicked character index across the snippet tutorial, so
		/// OnSnippetTutorialClosed can repeat that click.
		/// </summary>
		protected int cachedCharacterIndex = 0;

		public int CurrentChapter 
		{
			// Reports 1 when nothing is selected, whatever the book's real first chapter number
			// is.
			get { return selectedPagination == null ? 1 : selectedPagination.chapterNumber; }
		}

		/// <summary>
		/// Rebuilds the whole screen for bookId. The default chapter of -1 keeps the selection
		/// chosen by CreatePaginationSlots, and a given chapter is honoured only when it is lower
		/// than that selection. Example: the default is chapter 4; passing 2 selects chapter 2,
		/// while passing 6 is ignored. If no dot has the requested number, the default stays.
		/// </summary>
		public void ShowBook(string bookId, int chapter = -1)
		{
			this.bookId = bookId;

			var gameConfig = componentProvider.components.Get<GameConfig>();
			this.assetBundleManager = componentProvider.components.TryGet<IAssetBundleManager>();

			this.bookConfig = gameConfig.GetBook(bookId);
			gameStateDataSynchronizer = componentProvider.components.Get<GameStateDataSynchronizer>();
            bookData = gameStateDataSynchronizer.data.GetBook(bookId);
            eventDispatcher = componentProvider.components.Get<IEventDispatcher>();
			imageLoader = componentProvider.components.Get<ImageLoader>();
			basicLoadedAssetsProvider = componentProvider.components.Get<BasicLoadedAssetsProvider>();
			inventory = componentProvider.components.Get<PlayerInventory>();
			
			bookNameText.text = Zallezo.GetString(bookConfig.bookName, bookConfig.bookName);

            // Cleared before CreatePaginationSlots so the selection comes from the new book's dots
            // and not from a previous book.
            selectedPagination = null;

            // With no chapters configured, firstChapterNumber keeps whatever value it had before.
            if (bookConfig.chapters.Length > 0)
			{
				firstChapterNumber = bookConfig.chapters[0].chapterNumber;
			}

			CreatePaginationSlots();

			// Only the last dot is checked. If it is still coming soon, the released count is put
			// into the book's own release text, and that result is put into the shared template.
			if (paginationDots.Count > 0 && paginationDots[paginationDots.Count -1].currentState == UIChapterPaginatorDot.State.COMMING_SOON)
			{
				var nextBookRelease = Zallezo.GetString(bookConfig.nextRelease, bookConfig.nextRelease, releasedChaptersCount);
				nextRealeaseText.text = Zallezo.GetString(LocalizationKeys.CHAPTERVIEWER_NEXT_RELEASE.ToString(), LocalizationKeys.CHAPTERVIEWER_NEXT_RELEASE.ToString(), nextBookRelease);
			}
			else
			{
				nextRealeaseText.text = Zallezo.GetString(LocalizationKeys.CHAPTERVIEWER_NEXT_RELEASE_COMPLETE.ToString(), LocalizationKeys.CHAPTERVIEWER_NEXT_RELEASE_COMPLETE.ToString());
			}

			if (chapter > -1 && chapter < selectedPagination.chapterNumber)
			{
				foreach (UIChapterPaginatorDot currentSlot in paginationDots)
				{
					if (currentSlot.chapterNumber == chapter)
					{
						this.selectedPagination = currentSlot;
						break;
					}
				}
            }

            // Selection runs before centring so the chosen dot is final; CenterOnChapter then
            // forces a canvas update to read its position.
            SelectChapter(selectedPagination);
			CenterOnChapter(selectedPagination.GetComponent<RectTransform>());

            // The book cover layout hides the pin; otherwise the pin shows the saved state without
            // animation.
            if (gameConfig.GetBookViewerLayoutType() == BookViewerLayoutType.BOOK_COVER)
            {
                pinButton.gameObject.SetActive(false);
            }
            else
            {
                UpdatePin(false);
            }

            // Callbacks here and below are assigned with = rather than +=, so calling ShowBook
            // again replaces them instead of stacking them.
            this.pinButton.onClicked = onPinClicked;

            //chapter swipe is not available in all versions
            if (chapterSwipe != null)
            {
                chapterSwipe.swipeLeft = OnNextChapter;
                chapterSwipe.swipeRight = OnPrevChapter;
            }
            //add swipe functionality to the character slots
            foreach (UICharacterTokensSlot t in characterTokenSlots)
            {
                // A token slot may carry its own swipe component, so a swipe over the characters
                // also changes chapter; slots without one are left as they are.
                UISwipeImage sw = t.GetComponent<UISwipeImage>();
                if (sw != null)
                {
                    sw.swipeLeft = OnNextChapter;
                    sw.swipeRight = OnPrevChapter;
                }
            }
        }

        /// <summary>
        /// Recounts the tokens for the given chapter and reinitialises every character slot. It
        /// also recomputes chapter1Finished from the first chapter's saved data, which later checks
        /// depend on.
        /// </summary>
        protected void ShowTokens(GameConfigChapterDefinition chapter)
		{
            // Keyed by the token item name without its colour suffix; x is the collected count and
            // y the available count.
            var collectedChapterTokensCount = new Dictionary<string, Vector2>();

			ChapterGameStateData firstChapterData = bookData == null ? null : bookData.GetChapterData(firstChapterNumber);
			chapter1Finished = firstChapterData != null && firstChapterData.isFinished;
			
			tokensLocked.SetActive(!chapter1Finished);
			tokensUnlocked.SetActive(chapter1Finished);

			if(chapter.chapterTokens == null)
			{
				Debug.LogError("Chapter Tokens not set for chapter " + chapter.chapterNumber + " in book " + bookId);
            }
            else
            {
                // count available (y) and collected (x) tokens per item name without its color suffix
                foreach (string chapterTokenItemName in chapter.chapterTokens)
				{
					if (!string.IsNullOrEmpty(chapterTokenItemName)) 
					{
						// Every name must contain an underscore, because LastIndexOf returns -1
						// otherwise and Substring then throws. Example: the chapter lists
						// b7_hero_RED and b7_hero_BLUE, and only the red one is collected; key
						// b7_hero then gets the counter (1, 2).
						var chapterTokenBuildCode = chapterTokenItemName.Substring(0, chapterTokenItemName.LastIndexOf('_')); // strip the token color from item names with format: buildid_characterName_tokencolor

                        Vector2 chapterTokenCounter = collectedChapterTokensCount.GetElement(chapterTokenBuildCode);
                        
                        // keep track of available tokens
                        chapterTokenCounter.y += 1;

                        if (bookData != null) {
                            if (bookData.collectedTokens.Contains(chapterTokenItemName)) 
					        {
						        // keep track of collected tokens
						        chapterTokenCounter.x += 1;
					        }
                        }

						collectedChapterTokensCount.SetElement(chapterTokenBuildCode, chapterTokenCounter);
					}
				}
			}

			for (int i = 0; i < characterTokenSlots.Length; i++)
			{
				// Slots map by index to tokensConfig entries. Counts are looked up by the entry's
				// tokenItemName, so that name must equal the stripped key built above for the
				// numbers to appear.
				if (i < bookConfig.tokensConfig.Count)
				{
					GameConfigBookToken characterToken = bookConfig.tokensConfig[i];

					//check if we do not have a character chapter associated to the character 
					var isLocked = true;
					// A token stays locked unless some character chapter names it as its
					// associated token.
					if (bookConfig.characterChapters != null) {
						foreach (GameConfigCharacterChapterDefinition characterChapter in bookConfig.characterChapters) {
							if (characterChapter.associatedToken == characterToken.tokenItemName)
								isLocked = false;
						}
					}

					characterTokenSlots[i].gameObject.SetActive(true);

					// The hidden-character argument reads bookData only when chapter1Finished is
					// true. chapter1Finished can be true only when bookData was not null, so the
					// short-circuit never reaches a null bookData.
					characterTokenSlots[i].Init(
						basicLoadedAssetsProvider.GetObject<GameObject>(characterToken.characterIconId), //icon
						characterToken.characterName, //character name
						(int)collectedChapterTokensCount.GetElement(characterToken.tokenItemName).x, //nCollected
						(int)collectedChapterTokensCount.GetElement(characterToken.tokenItemName).y, //nMax
						0, //seconds remaining
						isLocked, //isLocked
						!chapter1Finished || (!bookData.IsCharacterMet(characterToken.tokenItemName) && inventory.GetTokenCount(characterToken.tokenItemName) == 0), // character not met yet and no tokens collected
						false,
                        chapter1Finished //hotspotsEnabled
					);
				}
				else
				{
					// Slots left over when the book defines fewer tokens than there are slots are
					// hidden.
					Debug.LogError("Not enough tokens defined for book " + bookConfig.bookId + " (" + i + ")");
					characterTokenSlots[i].gameObject.SetActive(false);
				}
			}
        }

		// swipe functions
		private void OnPrevChapter()
		{
			// IndexOf gives -1 when nothing is selected, and then nothing moves. The previous dot
			// is taken whatever its state.
			int dotIndex = paginationDots.IndexOf(selectedPagination);
			if (dotIndex > 0)
            {
				SelectChapter(paginationDots[dotIndex - 1]);
			}
		}
		
		private void OnNextChapter()
		{
			// swipe bypasses the chapter state logic
			// check if chapter is locked
			int dotIndex  = paginationDots.IndexOf(selectedPagination);
			// This check also covers an empty list. With nothing selected, IndexOf gives -1 and
			// the first dot becomes the candidate.
			if (dotIndex >= paginationDots.Count - 1)
				return;

			var nextChapterDot = paginationDots[dotIndex + 1];
			// Swipes can only reach completed or unlocked chapters, the same states OnSlotClicked
			// accepts for taps.
			if (nextChapterDot.currentState == UIChapterPaginatorDot.State.COMPLETED
				|| nextChapterDot.currentState == UIChapterPaginatorDot.State.UNLOCKED) {
				SelectChapter(nextChapterDot);
			}
		}

		public void OnRestartClicked()
		{
			if (selectedPagination == null)
				return;

			// The chapter number travels as a string in the event's second field; what happens
			// next is up to whatever handles the event.
			eventDispatcher.Dispatch(new NavigationEvents("CHAPTER_RESTART", selectedPagination.chapterNumber.ToString(), string.Empty, false, false));
		}
		
		public void OnPlayChapterClicked()
		{
			if (selectedPagination == null)
				return;

			eventDispatcher.Dispatch(new NavigationEvents("CHAPTER_START", selectedPagination.chapterNumber.ToString(), string.Empty, false, false));
		}

		public void OnShowChapterOverview()
		{
			if (selectedPagination == null)
				return;

			eventDispatcher.Dispatch(new NavigationEvents("SHOW_CHAPTER_OVERVIEW", selectedPagination.chapterNumber.ToString(), string.Empty, false, false));
		}
		
		/// <summary>
		/// Destroys the old dots, then walks bookConfig.chapters in order, deciding each dot's
		/// state and the default selection. Every unlocked chapter overwrites selectedPagination as
		/// the loop goes, so the last unlocked one wins. If none set it, the fallback at the end
		/// picks the earliest selectable dot.
		/// </summary>
		private void CreatePaginationSlots()
		{
			foreach (UIChapterPaginatorDot paginationSlot in paginationDots)
			{
				// Old dots are destroyed and the list is cleared first, so repeated ShowBook calls
				// do not pile up dots.
				Destroy(paginationSlot.gameObject);
			}
			
			paginationDots.Clear();

            // Holds the saved data of the previous shown chapter; a chapter with no data of its
            // own unlocks once that one is finished.
            ChapterGameStateData prevChapterData = null;

			releasedChaptersCount = 0;
			totalChapterCount = 0;

			// Counts only shown chapters so display numbers stay consecutive: config chapters 1, 2
			// and 3 with 2 skipped are shown as 1 and 2.
			int displayNumber = 1;
			ChapterGameStateData lastChapterData = null;
			// squeezed in chapters are skipped if the player has already played past them
            if (bookData != null) {
                lastChapterData = bookData.GetLastChapterData();
            }

            foreach (GameConfigChapterDefinition chapterDefinition in bookConfig.chapters) {

                UIChapterPaginatorDot.State dotState;
                ChapterGameStateData chapterData = bookData == null ? null : bookData.GetChapterData(chapterDefinition.chapterNumber);
                // Example: a squeezed chapter 3 with no saved data and a last chapter id of 5 is
                // skipped, and it adds to neither count.
                if (chapterDefinition.squezzedInChapter && chapterData == null && lastChapterData != null && lastChapterData.chapterId > chapterDefinition.chapterNumber)
                {
                    Debug.Log("Ignoring squeezed in chapter " + chapterDefinition.chapterNumber);

                    // A skipped first chapter moves the first number up by one, for example from 1
                    // to 2. That chapter then counts as first for unlocking and for the token
                    // panel.
                    if(firstChapterNumber == chapterDefinition.chapterNumber)
                    {
                        ++firstChapterNumber;
                    }

                    continue;
                }

                totalChapterCount++;

                UIChapterPaginatorDot paginationDot = Instantiate(chapterPaginationPrefab, paginationContainer);

                if (bookData == null)
                {
                    // Without book data, the first chapter is unlocked, and so is every chapter
                    // when unlockAllChapters is set. The others are locked if released and coming
                    // soon if not. No selection is made here, which leaves it to the fallback
                    // below.
                    dotState = (chapterDefinition.chapterNumber != firstChapterNumber && !gameStateDataSynchronizer.data.unlockAllChapters ? (chapterDefinition.isReleased ? UIChapterPaginatorDot.State.LOCKED : UIChapterPaginatorDot.State.COMMING_SOON) : UIChapterPaginatorDot.State.UNLOCKED);
                }
                else
                {
                    // With book data, the checks go in order. A started chapter is completed or
                    // unlocked, an unreleased one is coming soon, and the first chapter or
                    // unlock-all makes it unlocked. Otherwise it unlocks only when the previous
                    // shown chapter is finished.
                    if (chapterData != null)
                    {
                        if (chapterData.isFinished) {
                            dotState = UIChapterPaginatorDot.State.COMPLETED;
                        }
                        else {
                            dotState = UIChapterPaginatorDot.State.UNLOCKED;
                            selectedPagination = paginationDot;
                        }
                    }
                    else if (!chapterDefinition.isReleased)
                    {
                        dotState = UIChapterPaginatorDot.State.COMMING_SOON;
                        // An unreleased first chapter still becomes the selection.
                        if (chapterDefinition.chapterNumber == firstChapterNumber)
                        {
                            selectedPagination = paginationDot;
                        }
                    }
                    else if (chapterDefinition.chapterNumber == firstChapterNumber || gameStateDataSynchronizer.data.unlockAllChapters)
                    {
                        dotState = UIChapterPaginatorDot.State.UNLOCKED;
                        selectedPagination = paginationDot;
                    }
                    else
                    {
                        if (prevChapterData != null && prevChapterData.isFinished)
                        {
                            dotState = UIChapterPaginatorDot.State.UNLOCKED;
                            selectedPagination = paginationDot;
                        }
                        else
                        {
                            dotState = UIChapterPaginatorDot.State.LOCKED;
                        }
                    }
                    // Only reached for shown chapters, so a skipped squeezed chapter leaves the
                    // chain linking its neighbours.
                    prevChapterData = chapterData;
                }
                paginationDot.Init(chapterDefinition.chapterNumber, displayNumber++);
                paginationDot.SetState(dotState);

                paginationDot.SetSelected(false);

                // Marks the dot whose chapter holds the book's bookmark.
                paginationDot.SetBookmark(bookData != null && bookData.HasBookmark() && bookData.bookmark.chapterId == chapterDefinition.chapterNumber);

                // Each new dot is subscribed once. Old dots are destroyed instead of being
                // unsubscribed.
                paginationDot.onSlotClicked += OnSlotClicked;

                paginationDots.Add(paginationDot);

                if (chapterDefinition.isReleased) {
                    releasedChaptersCount++;
                }
            }

			if (selectedPagination == null)
			{
				// The loop runs down to index 0 without stopping, so the earliest dot that is
				// neither locked nor coming soon ends up selected. If there is no such dot,
				// selectedPagination stays null.
				for (int i = paginationDots.Count-1; i >= 0; i--)
				{
					if (paginationDots[i].currentState != UIChapterPaginatorDot.State.LOCKED && paginationDots[i].currentState != UIChapterPaginatorDot.State.COMMING_SOON)
					{
						selectedPagination = paginationDots[i];
					}
				}
			}
		}

		/// <summary>
		/// With existing book data this toggles pinned. Without it, the entry is fetched with a
		/// second argument of true and not toggled. Either way, state is marked dirty and the pin
		/// animates and shows its message.
		/// </summary>
		public void onPinClicked()
		{
            if (selectedPagination == null)
                return;

			if (bookData == null)
			{
				bookData = gameStateDataSynchronizer.data.GetBook(bookId, true);
			}
			else
			{
				bookData.pinned = !bookData.pinned;
			}

			gameStateDataSynchronizer.SetDirty();
            
            UpdatePin(true);
			pinMessage.Show(bookData.pinned);
		}

		/// <summary>
		/// Taps on locked or coming soon dots, or on the dot already selected, are ignored.
		/// </summary>
		private void OnSlotClicked(UIChapterPaginatorDot slot)
		{
			if (slot.currentState != UIChapterPaginatorDot.State.LOCKED 
				&& slot.currentState != UIChapterPaginatorDot.State.COMMING_SOON 
				&& slot != selectedPagination)
			{
				SelectChapter(slot);
			}
		}

		public void OnBookmarkClicked()
		{
			// Unlike the other buttons, this sends a bare event name with no chapter number.
			eventDispatcher.Dispatch("CHAPTER_RESTART_TO_BOOKMARK");
        }
        /// <summary>
        /// Deselects the old dot and hides all five action buttons. For a non-null dot it shows the
        /// set that fits its state and refreshes text, image, bookmark, tokens and progress.
        /// Passing null only clears the two texts and hides the progress bar.
        /// </summary>
        private void SelectChapter(UIChapterPaginatorDot pagination)
        {
            if (selectedPagination != null)
            {
                selectedPagination.SetSelected(false);
            }

            selectedPagination = pagination;

            choicesOverviewButton.gameObject.SetActive(false);
            startChapterButton.gameObject.SetActive(false);
            startFreeChapterButton.gameObject.SetActive(false);
            resumeChapterButton.gameObject.SetActive(false);
            restartChapterButton.gameObject.SetActive(false);

            if (pagination != null)
            {
                GameConfigChapterDefinition chapterConfig = bookConfig.GetChapterConfig(pagination.chapterNumber);
                GameConfigChapterDefinition nextChapterConfig = bookConfig.GetChapterConfig(pagination.chapterNumber + 1);

                chapterNameText.text = Zallezo.GetString(
                    LocalizationKeys.CHAPTERVIEWER_CHAPTER_COUNT.ToString(),
                    LocalizationKeys.CHAPTERVIEWER_CHAPTER_COUNT.ToString(),
                    selectedPagination.displayNumber.ToString(), totalChapterCount.ToString());

                chapterDescriptionText.text = Zallezo.GetString(chapterConfig.chapterDescription, chapterConfig.chapterDescription);

                if (pagination.currentState == UIChapterPaginatorDot.State.COMPLETED)
                {
                    choicesOverviewButton.SetActive(true);

                    int index = paginationDots.IndexOf(pagination);
                    // A completed chapter offers restart only when no later chapter can be played
                    // yet: it is the last dot, or the next dot is coming soon.
                    if (index == paginationDots.Count - 1 || paginationDots[index + 1].currentState == UIChapterPaginatorDot.State.COMMING_SOON)
                    {
                        restartChapterButton.gameObject.SetActive(true);
                    }
                }
                else if (bookData == null || (pagination.chapterNumber == firstChapterNumber && bookData.GetChapterData(pagination.chapterNumber) == null)) 
                {
                    playChapterButtonCostText.text = chapterConfig.playCost.ToString();
                    restartChapterButton.gameObject.SetActive(false);
                    if (chapterConfig.playCost > 0) 
                    {
                        startChapterButton.gameObject.SetActive(true);
                    }
                    else 
                    {
                        startFreeChapterButton.gameObject.SetActive(true);
                    }
                }
                else if (bookData.GetChapterData(pagination.chapterNumber) == null)
                {
                    playChapterButtonCostText.text = chapterConfig.playCost.ToString();
                    restartChapterButton.gameObject.SetActive(true);
                    if (chapterConfig.playCost > 0) 
                    {
                        startChapterButton.gameObject.SetActive(true);
                    }
                    else 
                    {
                        startFreeChapterButton.gameObject.SetActive(true);
                    }
                }
                else
                {
                    // A started, unfinished chapter offers resume and restart.
                    resumeChapterButton.gameObject.SetActive(true);
                    restartChapterButton.gameObject.SetActive(true);
                }

                // The URL is built from the book banner id, not the chapter number, so every
                // chapter of a book requests the same address. The variant folder is inserted
                // first, and the result is then adapted to the canvas aspect.
                loadedChaperImgUrl = ScreenAspectBannerHelper.ProcessURLForAspect(GetComponentInParent<Canvas>(), ProcessChapterImageVariant(CommonURLs.GetChapterImageUrl(bookId, bookConfig.bookBannerId)));

                // Removing the handler before adding it keeps one subscription however many times
                // chapters are selected.
                imageLoader.onImageLoaded -= OnChapterImageLoaded;
                imageLoader.onImageLoaded += OnChapterImageLoaded;

                chapterLoadingImage.gameObject.SetActive(true);

                chapterBookmarkImage.SetActive(bookData != null && bookData.HasBookmark() && bookData.bookmark.chapterId == pagination.chapterNumber);

                // The current sprite's pivot and pixels per unit are passed along; the loading
                // image stays visible until OnChapterImageLoaded receives this URL.
                imageLoader.LoadImage(loadedChaperImgUrl, chapterImage.image.sprite.pivot, chapterImage.image.sprite.pixelsPerUnit, ImageGroups.CHAPTER_IMAGES.ToString());

                selectedPagination.SetSelected(true);

                ShowTokens(chapterConfig);

                ChapterGameStateData data = bookData == null ? null : bookData.GetChapterData(pagination.chapterNumber);

                // The progress bar appears only for a positive saved progress value.
                if (data != null && data.chapterProgress > 0)
                {
                    progressSlider.gameObject.SetActive(true);
                    progressSlider.value = data.chapterProgress;
                }
                else
                {
                    progressSlider.gameObject.SetActive(false);
                }
            }
            else
            {
                chapterNameText.text = string.Empty;
                chapterDescriptionText.text = string.Empty;
                progressSlider.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Forces a canvas rebuild so newly created dots have their layout positions. It then moves
        /// the content so the target lines up with the viewport origin. Example: a viewport at (0,
        /// 0) and a dot at (300, 0) put the content at (-300, 0).
        /// </summary>
        private void CenterOnChapter(RectTransform target)
        {
            Canvas.ForceUpdateCanvases();

            Vector2 viewportLocalPosition = chapterScrollRect.viewport.localPosition;
            Vector2 chapterLocalPosition = target.localPosition;
            Vector2 result = new Vector2(
                0f - (viewportLocalPosition.x + chapterLocalPosition.x),
                0f - (viewportLocalPosition.y + chapterLocalPosition.y));
            chapterScrollContent.localPosition = result;
        }

		/// <summary>
		/// Inserts the first configured asset bundle variant as a folder before the last path
		/// segment. Example: a/b/c.jpg with variant v gives a/b/v/c.jpg. A URL with no slash gives
		/// v/ followed by the URL.
		/// </summary>
		private string ProcessChapterImageVariant(string url)
        {
			string newUrl = url;
			string image = assetBundleManager.config.variants[0];

			var urlParts = newUrl.Split('/');
			var urlLastPart = urlParts[urlParts.Length - 1];

			var firstPart = string.Empty;
			for (int i = 0; i < urlParts.Length - 1; i++)
            {
				firstPart += urlParts[i] + "/";
			}

			newUrl = firstPart + image + "/" + urlLastPart;

			return newUrl;
		}

        protected void OnChapterImageLoaded(Sprite texture, string url)
        {
            // Loads for other URLs, and loads that finish while the viewer is inactive, are
            // ignored. A match swaps the sprite, hides the loader and unsubscribes until the next
            // selection.
            if (loadedChaperImgUrl == url && gameObject.activeInHierarchy)
            {
				chapterLoadingImage.gameObject.SetActive(false);
                chapterImage.image.sprite = texture;

				imageLoader.onImageLoaded -= OnChapterImageLoaded;
            }
        }
        private void UpdatePin(bool animate)
        {
            // Without book data, the pin shows unpinned and never animates.
            if (bookData == null)
            {
                pinButton.SetPinned(false, false);
            }
            else
            {
                pinButton.SetPinned(bookData.pinned, animate);
            }
        }

        private void OnDestroy()
        {
            if (imageLoader != null)
            {
                imageLoader.onImageLoaded -= OnChapterImageLoaded;
            }

			// The tutorial-closed handler may still be registered if the viewer goes away while
			// the snippet tutorial is open.
			if (eventDispatcher != null)
			{
				eventDispatcher.Unregister("SNIPPET_TUTORIAL_CLOSED", OnSnippetTutorialClosed);
			}
        }

		/// <summary>
		/// Before chapter one is finished, or before the character is met, a click only shows the
		/// snippet tutorial. Otherwise the first click while snippetPopupShown is false shows the
		/// tutorial and waits for its close to repeat the click. Later clicks open the character's
		/// chapters with a colour chosen by index: 0 red, 1 blue, 2 green, anything else empty.
		/// </summary>
		public void OnTokenCharacterClicked(int characterIndex)
		{
            GameConfigBookToken characterToken = bookConfig.tokensConfig [characterIndex];

			// bookData is read only when chapter1Finished is true, which implies it is not null.
			if (!chapter1Finished || !bookData.IsCharacterMet(characterToken.tokenItemName))
            {
				gameStateDataSynchronizer.SetSnippetPopupShown(true);
				eventDispatcher.Dispatch(new NavigationEvents("SHOW_SNIPPET_TUTORIAL", string.Empty, string.Empty, false, false));
				return;
			}

            if (!gameStateDataSynchronizer.data.snippetPopupShown)
			{
				// The index is cached and the handler registered before dispatching, so the replay
				// knows which character was clicked.
				cachedCharacterIndex = characterIndex;
				gameStateDataSynchronizer.SetSnippetPopupShown(true);
				eventDispatcher.Register("SNIPPET_TUTORIAL_CLOSED", OnSnippetTutorialClosed);
				eventDispatcher.Dispatch(new NavigationEvents("SHOW_SNIPPET_TUTORIAL", string.Empty, string.Empty, false, false));

			}
			else
			{
				string charColor = string.Empty;
				
				if (characterIndex == 0)
				{
					charColor = TokenColor.RED.ToString();
				}
				else if (characterIndex == 1)
				{
					charColor = TokenColor.BLUE.ToString();
				}
				else if (characterIndex == 2)
				{
					charColor = TokenColor.GREEN.ToString();
				}

				eventDispatcher.Dispatch(new NavigationEvents("SHOW_CHARACTER_CHAPTERS", characterToken.tokenItemName, charColor, false, false));
			}
		}

		private void OnSnippetTutorialClosed(GarraVel.Event e)
		{
			// Unregisters before replaying the cached click, so the handler runs once for each
			// tutorial closing.
			eventDispatcher.Unregister("SNIPPET_TUTORIAL_CLOSED", OnSnippetTutorialClosed);
			this.OnTokenCharacterClicked(cachedCharacterIndex);
		}
	}
}
