/*
 * Shows one focused book at a time, with a big cover carousel, a single strip of slots for all
 * visible books, and buttons that depend on the player's progress in that book. ShowBooks builds
 * the book lists, registers for BOOK_FOCUSED and dispatches that event for the current book.
 * OnBookFocused sends released books to UpdateActiveBook, which sets the highlight, arrows, text
 * and buttons, and raises BOOK_SELECTED for unreleased ones. The arrows do not change the focus
 * directly but dispatch BOOK_FOCUSED, so their focus changes pass through the same handler. Each
 * ShowBooks registers the handler again, and Clean removes it.
 */
using UnityEngine;
using System.Collections.Generic;
using GarraVel;
using Utils;
using UnityEngine.UI;
using BranoVex.Unity;

namespace Stories.BookViewer
{
	public class UIBookViewerBookCoverLayout : BookViewerLayout
	{
        /// <summary>
        /// Appended to the book id and upper-cased to form the description key for a book the
        /// player has no saved data for.
        /// </summary>
        protected static string BOOK_GENERAL_DESCRIPTION_TEXT_SUFIX = "_BOOKVIEWER_GENERAL_DESCRIPTION";

        public UIBigCoverContainer coverContainer;

        [Header("Current Book")]
        public Text currentBookText;

        [Header("Buttons")]
        public GameObject playButton;
        public GameObject freeButton;
        public GameObject continueButton;
        public GameObject overviewButton;
        public Text playChapterButtonCostText;

        public GameObject leftArrow;
        public GameObject rightArrow;

        /// <summary>
        /// Slots of the single category row; UpdateActiveBook uses them to mark which slot matches
        /// the current book.
        /// </summary>
        protected List<UIBookSlot> bookSlots;

        /// <summary>
        /// Released books only, in viewer order; the cover carousel and the arrows use this list,
        /// while the slot strip shows every visible book.
        /// </summary>
        protected List<GameConfigBookDefinition> activeBooks;

        /// <summary>
        /// Kept across ShowBooks calls, so showing the viewer again starts on the last focused
        /// book; UpdateActiveBook is what changes it.
        /// </summary>
        protected GameConfigBookDefinition currentBook;
        
		
		#region implemented abstract members of BookViewerLayout

		public override void ShowBooks ()
		{
			if(this.categoryPrefabPool == null)
			{
				this.categoryPrefabPool = new PrefabPool<UICategorySlot>(this.categorySlotPrefab, 1, this.categoryContainer);
			}
			if(this.bookSlotPrefabPool == null)
			{
				this.bookSlotPrefabPool = new PrefabPool<UIBookSlot>(this.bookSlotPrefab, 15);
			}

			
			List<GameConfigBookDefinition> validBooks = new List<GameConfigBookDefinition>();
			foreach (GameConfigBookDefinition book in gameConfig.books)
			{
				if (book.hideInBookViewer)
					continue;

				// Once a book flagged isComingSoonGeneric has been added, every later book in
				// config order is skipped, so at most one such book is listed.
				if(validBooks.Find(b => b.isComingSoonGeneric == true) != null)
					continue;
				validBooks.Add(book);
			}

			// Ascending bookViewerPosition decides both the slot order and which book is first.
			validBooks.Sort((book1, book2) => {return book1.bookViewerPosition.CompareTo(book2.bookViewerPosition);});

            if (currentBook == null || string.IsNullOrEmpty(currentBook.bookId))
            {
                // Defaults to the first book by position, released or not; this needs at least one
                // visible book, since validBooks[0] throws on an empty list.
                currentBook = validBooks[0];
            }

			activeBooks = new List<GameConfigBookDefinition>(validBooks);
			// Unreleased books stay in validBooks, so they still get slots but no covers and no
			// arrow stops.
			activeBooks.RemoveAll(b => b.isReleased == false);


			UICategorySlot category = this.categoryPrefabPool.Pop();
			category.Init(Zallezo.GetString(LocalizationKeys.BOOKVIEWER_MORE_BOOKS.ToString(), LocalizationKeys.BOOKVIEWER_MORE_BOOKS.ToString()), validBooks, this.playerData.data, this.bookSlotPrefabPool, true);
			// Taken right after Init so UpdateActiveBook can press the matching slot.
			this.bookSlots = category.CurrentSlots;

            this.displayedCatrgories.Add(category);

            eventDispatcher.Register(NavigationEvents.BOOK_FOCUSED, OnBookFocused);

            coverContainer.Initalize(gameConfig, activeBooks, this);

            UpdateActiveBook(currentBook);   

            // UpdateActiveBook has already run just above; this dispatch reaches OnBookFocused as
            // well as any other listener of BOOK_FOCUSED.
            eventDispatcher.Dispatch(new NavigationEvents(NavigationEvents.BOOK_FOCUSED, currentBook.bookId, string.Empty, false, false)); 
        }

        protected void UpdateActiveBook(GameConfigBookDefinition bookToActivate)
        {
            // All four buttons are hidden first; each branch below turns on exactly one of play,
            // free, continue or overview.
            playButton.SetActive(false);
            freeButton.SetActive(false);
            continueButton.SetActive(false);
            overviewButton.SetActive(false);

            currentBook = bookToActivate;
			
			coverContainer.SnapTo(currentBook);
            // Only the slot whose BookId matches is pressed; every other slot is reset, which
            // clears the previous highlight.
            foreach (UIBookSlot slot in bookSlots)
            {
                if(slot.BookId == currentBook.bookId)
                {
                    slot.SetPressedState();
                    continue;
                }
                slot.SetDefaultState();
            }


            // IndexOf is -1 when the current book is unreleased, which leaves both arrows on. With
            // three active books, index 0 hides the left arrow and index 2 hides the right one;
            // with one book both are hidden.
            int currentBookIndex = activeBooks.IndexOf(currentBook);
            leftArrow.SetActive(currentBookIndex != 0);
            rightArrow.SetActive(currentBookIndex != activeBooks.Count - 1); 

            BookGameStateData bookData = this.playerData.data.GetBook(currentBook.bookId, false);

            // No saved data: describe the book as a whole and price chapter 1. For book id "abc"
            // the key is "ABC_BOOKVIEWER_GENERAL_DESCRIPTION", passed as both arguments to
            // Zallezo.GetString.
            if(bookData == null)
            {
                GameConfigChapterDefinition chapterConfig = currentBook.GetChapterConfig(1);
                string descriptionKey = (currentBook.bookId + BOOK_GENERAL_DESCRIPTION_TEXT_SUFIX).ToUpper();
                currentBookText.text = Zallezo.GetString(descriptionKey, descriptionKey); 
                playChapterButtonCostText.text = chapterConfig.playCost.ToString();

                // A cost of zero or less shows the free button instead of the priced play button;
                // the cost text is set either way.
                if(chapterConfig.playCost > 0)
                {
                    playButton.gameObject.SetActive(true);
                }
                else
                {
                    freeButton.gameObject.SetActive(true);
                }
            }
            else
            {
                // From here the buttons follow the last chapter's state: finished leads to the
                // next chapter or the overview, started leads to continue, not started leads to
                // play or free for that chapter.
                ChapterGameStateData chapterData = bookData.GetLastChapterData();

                if (chapterData != null)
                {
                    GameConfigChapterDefinition chapterConfg = currentBook.GetChapterConfig(chapterData.chapterId);
                    if (chapterData.isStarted)
                    {
                        if (chapterData.isFinished)
                        {
                            // Chapters are looked up by consecutive numbers: after finishing
                            // chapter 3, chapter 4 is offered if the book defines it.
                            GameConfigChapterDefinition nextChapterConfig = currentBook.GetChapterConfig(chapterData.chapterId + 1);
                            if (nextChapterConfig != null)
                            {
                                playChapterButtonCostText.text = nextChapterConfig.playCost.ToString();

                                if (nextChapterConfig.playCost > 0)
                                {
                                    playButton.SetActive(true);
                                }
                                else
                                {
                                    freeButton.SetActive(true);
                                }
                                currentBookText.text = Zallezo.GetString(nextChapterConfig.chapterDescription, nextChapterConfig.chapterDescription);
                            }
                            else
                            {
                                // No chapter follows the finished one, so there is nothing further
                                // to play; only the overview is offered, with the last chapter's
                                // text.
                                overviewButton.SetActive(true);
                                currentBookText.text = Zallezo.GetString(chapterConfg.chapterDescription, chapterConfg.chapterDescription);
                            }
                        }
                        else
                        {
                            continueButton.SetActive(true);
                            currentBookText.text = Zallezo.GetString(chapterConfg.chapterDescription, chapterConfg.chapterDescription);
                        }
                    }
                    else
                    {
                        playChapterButtonCostText.text = chapterConfg.playCost.ToString();

                        if (chapterConfg.playCost > 0)
                        {
                            playButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            freeButton.gameObject.SetActive(true);
                        }
                        currentBookText.text = Zallezo.GetString(chapterConfg.chapterDescription, chapterConfg.chapterDescription);
                    }
                }
                else
                {
                    // Book data without any chapter is handled like a fresh book on chapter 1, but
                    // the text is that chapter's description rather than the general book
                    // description.
                    GameConfigChapterDefinition chapterConfig = currentBook.GetChapterConfig(1);
                    currentBookText.text = Zallezo.GetString(chapterConfig.chapterDescription, chapterConfig.chapterDescription);
                    playChapterButtonCostText.text = chapterConfig.playCost.ToString();
                    if(chapterConfig.playCost > 0)
                    {
                        playButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        freeButton.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Released books become the focus here; an unreleased one leaves currentBook unchanged and
        /// raises BOOK_SELECTED for its id instead.
        /// </summary>
        private void OnBookFocused(GarraVel.Event obj)
        {
            NavigationEvents navigationEvents = obj as NavigationEvents;
            string bookId = navigationEvents.parameter;

            GameConfigBookDefinition focusedBook = gameConfig.GetBook(bookId);
            if (focusedBook.isReleased)
            {
                UpdateActiveBook(focusedBook);
                return;
            }
            
            this.eventDispatcher.Dispatch(new NavigationEvents(NavigationEvents.BOOK_SELECTED, bookId, string.Empty, false, false));
        }

		#endregion

        /// <summary>
        /// Opens the current book through BOOK_SELECTED, the same event an unreleased book raises
        /// when focused.
        /// </summary>
        public void OnChapterButtonClick()
        {

            this.eventDispatcher.Dispatch(new NavigationEvents(NavigationEvents.BOOK_SELECTED, currentBook.bookId, string.Empty, false, false));
        }
        
        /// <summary>
        /// Picks the chapter the play or free button stands for, by the same rules as
        /// UpdateActiveBook: chapter 1 without data or chapters, otherwise the last chapter, or the
        /// next one after a finished chapter when it exists. Last chapter 3 finished with a chapter
        /// 4 defined gives "4"; with no chapter 4 it gives "3".
        /// </summary>
        public void OnPlayChapterClicked()
        {
            BookGameStateData bookData = this.playerData.data.GetBook(currentBook.bookId, false);

            string chapterId = "1";
            if (bookData != null)
            {
                ChapterGameStateData chapterData = bookData.GetLastChapterData();
                if (chapterData != null)
                {
                    chapterId = chapterData.chapterId.ToString();
                    if (chapterData.isStarted && chapterData.isFinished)
                    {
                        GameConfigChapterDefinition nextChapter = currentBook.GetChapterConfig(chapterData.chapterId + 1);
                        if (nextChapter != null)
                        {
                            chapterId = nextChapter.chapterNumber.ToString();
                        }
                    }
                }
            }
            this.eventDispatcher.Dispatch(new NavigationEvents(NavigationEvents.CHAPTER_START, currentBook.bookId, chapterId, false, false));
        }
        
        
        public void OnLeftArrowClick()
        {
            SelectNextBook(false);
        }
        
        public void OnRightArrowClick()
        {
            SelectNextBook(true);
        }

        /// <summary>
        /// Wraps around the released books: with four books, forward from index 3 goes to 0 and
        /// backward from 0 goes to 3. The result is only dispatched as BOOK_FOCUSED; OnBookFocused
        /// does the actual switch.
        /// </summary>
        protected void SelectNextBook(bool forward)
        {
            GameConfigBookDefinition nextBookToSelect = null;

            if (currentBook != null)
            {
                int currentBookIndex = activeBooks.FindIndex(b => b.bookId == currentBook.bookId);
                if (currentBookIndex >= -1)
                {
                    if (forward)
                    {
                        nextBookToSelect = currentBookIndex != activeBooks.Count - 1 ? activeBooks[currentBookIndex + 1] : activeBooks[0];
                    }
                    else
                    {
                        nextBookToSelect = currentBookIndex > 0 ? activeBooks[currentBookIndex - 1] : activeBooks[activeBooks.Count - 1];
                    }
                }
            }

            this.eventDispatcher.Dispatch(new NavigationEvents(NavigationEvents.BOOK_FOCUSED, nextBookToSelect.bookId, string.Empty, false, false));
        }

        /// <summary>
        /// Assumes the book data and its last chapter exist, which holds whenever UpdateActiveBook
        /// has turned the overview button on.
        /// </summary>
        public void OnShowChapterOverview()
        {
            var book = this.playerData.data.GetBook(currentBook.bookId, false);
            var lastChapter = book.GetLastChapterData();

            this.eventDispatcher.Dispatch(new NavigationEvents(NavigationEvents.SHOW_CHAPTER_OVERVIEW, currentBook.bookId, lastChapter.chapterId.ToString(), false, false));

        }

        /// <summary>
        /// Drops the BOOK_FOCUSED registration made by ShowBooks; category rows are returned to the
        /// pool by the next Initialize, not here.
        /// </summary>
        public override void Clean()
        {
            if(this.coverContainer != null)
            {
                this.coverContainer.Clean();
            }
			
			eventDispatcher.Unregister(NavigationEvents.BOOK_FOCUSED, OnBookFocused);
        }
    }
}
