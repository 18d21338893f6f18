using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Stories
{
	/// <summary>
	/// Tracking game state data, this data is meant to store long term progress about the chapters and books
    /// The data is also used in a few challenges in case.
	/// </summary>
	[Serializable]
    public class TrackingGameStateData
    {
        /// <summary>
        /// Each list is searched by id with a linear Find, and the helpers below add an entry only
        /// when none exists, so each id appears once when only these helpers write.
        /// </summary>
        public List<BookTrackingGameStateData> bookTracking = new List<BookTrackingGameStateData>();
        public List<ChapterTrackingGameStateData> chapterTracking = new List<ChapterTrackingGameStateData>();
		public List<ChoiceTrackingGameStateData> choiceTracking = new List<ChoiceTrackingGameStateData>();

		/// <summary>
		/// Advances the book iteration when a new pass of the book is started
		/// </summary>
		/// <returns>The book start.</returns>
		/// <param name="bookID">Book I.</param>
		public int IterateBookStart(string bookID)
		{
			// A book seen for the first time gets an entry here, so its first start returns 1.
			BookTrackingGameStateData currentBookTracking = bookTracking.Find(b=>(b.id == bookID));
			if (currentBookTracking == null)
			{
				currentBookTracking = new BookTrackingGameStateData();
				currentBookTracking.id = bookID;
				bookTracking.Add(currentBookTracking);
			}

			if (currentBookTracking != null)
			{
				currentBookTracking.startIteration++;
			}

			// Returns the count after this start. For example, the third start of "B004" returns
			// 3.
			return currentBookTracking.startIteration;
		}

		/// <summary>
		/// Returns how many times the book was started
		/// </summary>
		/// <returns>The book iteration.</returns>
		/// <param name="bookID">Book I.</param>
		public int GetBookIteration(string bookID)
		{
			// Read only. An unknown book yields 0 and adds no entry.
			BookTrackingGameStateData currentBookTracking = bookTracking.Find(b=>(b.id == bookID));

			return currentBookTracking == null ?  0 : currentBookTracking.startIteration;
		}

		/// <summary>
		/// Sets a flag in the book if we need to restart it from the bookmark
		/// </summary>
		/// <param name="bookID">Book I.</param>
		/// <param name="restart">If set to <c>true</c> restart.</param>
		public void SetBookmarkRestart(string bookID,bool restart)
		{
			// Creates the entry if it is missing, so the flag is kept until
			// IterationReasonChoiceSelection consumes it.
			BookTrackingGameStateData currentBookTracking = bookTracking.Find(b=>(b.id == bookID));
			if (currentBookTracking == null)
			{
				currentBookTracking = new BookTrackingGameStateData();
				currentBookTracking.id = bookID;
				bookTracking.Add(currentBookTracking);
			}

			if (currentBookTracking != null)
			{
				currentBookTracking.resetToBookmark = restart;
			}
		}

		/// <summary>
		/// Generates a chapter id for the data model, since we have multiple data models we need to standarize this
		/// </summary>
		/// <returns>The chapter identifier.</returns>
		/// <param name="bookName">Book name.</param>
		/// <param name="chapterNumber">Chapter number.</param>
		public string GetChapterId(string bookName, int chapterNumber)
		{
			// Example: "Book 4" with chapter 7 gives "B004_C007".
			string bookId = GetBookName(bookName);

			return bookId + "_C" + chapterNumber.ToString("D3");
		}

		/// <summary>
		/// Returns a Book ID for the current data model， since we have multiple data models we need to standarize this
		/// </summary>
		/// <returns>The book name.</returns>
		/// <param name="bookName">Book name.</param>
		public string GetBookName(string bookName)
		{
			// Only the first run of digits is used, so "book12part3" gives "12". bookName must
			// contain a digit, or int.Parse gets an empty string and throws FormatException.
			string onj = Regex.Match(bookName,@"\d+").Value;
	
			// Parsing drops leading zeros, so "07" and "7" both map to "B007". D3 is a minimum
			// width, so 1234 stays "B1234".
			return "B" + int.Parse(onj).ToString("D3");
		}

		/// <summary>
		/// Advances the chapter iteration when a new pass of the chapter is started
		/// </summary>
		/// <returns>The chapter start.</returns>
		/// <param name="chapterID">Chapter I.</param>
		public int IterateChapterStart(string chapterID)
		{
			// Same rule as books: the first start of an unknown chapter creates it and returns 1.
			ChapterTrackingGameStateData currentChapterTracking = chapterTracking.Find(b=>(b.id == chapterID));
			if (currentChapterTracking == null)
			{
				currentChapterTracking = new ChapterTrackingGameStateData();
				currentChapterTracking.id = chapterID;
				chapterTracking.Add(currentChapterTracking);
			}

			if (currentChapterTracking != null)
			{
				currentChapterTracking.startIteration++;
			}

			return currentChapterTracking.startIteration;
		}

		/// <summary>
		/// Returns how many times the chapter was started
		/// </summary>
		/// <returns>The chapter iteration.</returns>
		/// <param name="chapterID">Chapter I.</param>
		public int GetChapterIteration(string chapterID)
		{
			ChapterTrackingGameStateData currentChapterTracking = chapterTracking.Find(b=>(b.id == chapterID));

			return currentChapterTracking == null ?  0 : currentChapterTracking.startIteration;
		}

		/// <summary>
		/// Returns the reason why we're reiterating the book, used for dynamite analytics
		/// </summary>
		/// <returns>The reason choice selection.</returns>
		public List<string> IterationReasonChoiceSelection(string choiceID,string bookID,string chapterID)
		{
			// Appends a reason to this choice's history and returns the stored list itself. A
			// first visit records Initial. Later visits record Bookmark if the book's restart flag
			// is set, otherwise Replay.
			ChoiceTrackingGameStateData currentChoiceTracking = choiceTracking.Find(b=>(b.id == choiceID));
            if (currentChoiceTracking == null)
            {
                currentChoiceTracking = new ChoiceTrackingGameStateData();
                currentChoiceTracking.id = choiceID;
                // A new choice always begins with Initial, and may get Bookmark right after it.
                currentChoiceTracking.iterationReasons.Add(ChoiceTrackingGameStateData.IterationReason.Initial.ToString());

                BookTrackingGameStateData currentBookTracking = bookTracking.Find(b => (b.id == bookID));
                if(currentBookTracking != null)
                {
                    if (currentBookTracking.resetToBookmark)
                    {
                        currentChoiceTracking.iterationReasons.Add(ChoiceTrackingGameStateData.IterationReason.Bookmark.ToString());
                        // The flag is cleared as soon as it is reported, so one bookmark restart
                        // produces one Bookmark reason and one extra chapter start.
                        currentBookTracking.resetToBookmark = false;
                        //adding reason bookmark, we need storiescharts to reiterate.
                        IterateChapterStart(chapterID);
                    }
                }
				
				choiceTracking.Add(currentChoiceTracking);
            }
			else
			{
				//if we don't have any item we're starting from bookmark since we have to set it using the framework
				if (currentChoiceTracking.iterationReasons.Count == 0)
				{
                    // An existing entry with no reasons is treated like a first visit, so it also
                    // starts with Initial.
                    BookTrackingGameStateData currentBookTracking = bookTracking.Find(b => (b.id == bookID));
					currentChoiceTracking.iterationReasons.Add(ChoiceTrackingGameStateData.IterationReason.Initial.ToString());

                    if (currentBookTracking != null && currentBookTracking.resetToBookmark)
                    {
                        currentChoiceTracking.iterationReasons.Add(ChoiceTrackingGameStateData.IterationReason.Bookmark.ToString());
                        currentBookTracking.resetToBookmark = false;

                        //adding reason bookmark, we need storiescharts to reiterate.
                        IterateChapterStart(chapterID);
                    }
				}
				else
				{
                    BookTrackingGameStateData currentBookTracking = bookTracking.Find(b => (b.id == bookID));
                    if (currentBookTracking != null)
                    {
                        if (currentBookTracking.resetToBookmark)
                        {
                            currentChoiceTracking.iterationReasons.Add(ChoiceTrackingGameStateData.IterationReason.Bookmark.ToString());
                            currentBookTracking.resetToBookmark = false;

                            //adding reason bookmark, we need storiescharts to reiterate.
                            IterateChapterStart(chapterID);
                        }
                        else
                        {
                            // Without a pending bookmark restart, a revisit counts as a replay.
                            currentChoiceTracking.iterationReasons.Add(ChoiceTrackingGameStateData.IterationReason.Replay.ToString());
                        }
                    }
                    else
                    {
                        // A choice whose book has no tracking entry is also counted as Replay.
                        currentChoiceTracking.iterationReasons.Add(ChoiceTrackingGameStateData.IterationReason.Replay.ToString());
                    }
				}
			}

			// This is the stored list, so changes made by the caller end up in the saved data.
			return currentChoiceTracking.iterationReasons;
		}

		/// <summary>
		/// Gets the chapter data.
		/// </summary>
		/// <returns>The chapter data.</returns>
		/// <param name="chapterID">Chapter identifier.</param>
		public ChapterTrackingGameStateData GetChapterData(string chapterID)
		{
			// Returns null for an unknown chapter. The helpers below then do nothing and create no
			// entry.
			ChapterTrackingGameStateData currentChapterTracking = chapterTracking.Find(b=>(b.id == chapterID));

			return currentChapterTracking;
		}

		/// <summary>
		/// Gets the book data.
		/// </summary>
		/// <returns>The book data.</returns>
		/// <param name="bookID">Book identifier.</param>
		public BookTrackingGameStateData GetBookData(string bookID)
		{
			BookTrackingGameStateData currentBookTracking = bookTracking.Find(b=>(b.id == bookID));

			return currentBookTracking;
		}

		/// <summary>
		/// Marks the book as finished so the book chart can identify that the book was finished
		/// </summary>
		/// <param name="bookID">Book I.</param>
		public void MarkBookAsFinished(string bookID)
		{
			// No entry is created here, so finishing a book that was never started changes
			// nothing.
			BookTrackingGameStateData currentBookTracking = GetBookData(bookID);
			if (currentBookTracking != null)
			{
				currentBookTracking.bookFinished = true;
			}
		}

		/// <summary>
		/// Marks the chapter as finished so the chapter chart can identify that the chapter was finished
		/// </summary>
		/// <param name="chapterID">Chapter I.</param>
		public void MarkChapterAsFinished(string chapterID)
		{
			ChapterTrackingGameStateData currentChapterTracking = GetChapterData(chapterID);
			if (currentChapterTracking != null)
			{
				currentChapterTracking.chapterFinished = true;
			}
		}

		/// <summary>
		/// Marks the chapter first choive.
		/// </summary>
		/// <param name="chapterID">Chapter I.</param>
		public void MarkChapterFirstChoive(string chapterID)
		{
			ChapterTrackingGameStateData currentChapterTracking = GetChapterData(chapterID);
			if (currentChapterTracking != null)
			{
				currentChapterTracking.firstChoiceMade = true;
			}
		}

		/// <summary>
		/// Resets the first choice flag.
		/// </summary>
		/// <param name="chapterID">Chapter I.</param>
		public void ResetFirstChoiceFlag(string chapterID)
		{
			ChapterTrackingGameStateData currentChapterTracking = GetChapterData(chapterID);
			if (currentChapterTracking != null)
			{
				currentChapterTracking.firstChoiceMade = false;
				// The screen counter restarts together with the first-choice flag.
				currentChapterTracking.screenCounter = 0;
			}
		}

		/// <summary>
		/// Gets the first choice flag.
		/// </summary>
		/// <returns><c>true</c>, if first choice flag was gotten, <c>false</c> otherwise.</returns>
		/// <param name="chapterID">Chapter I.</param>
		public bool GetFirstChoiceFlag(string chapterID)
		{
			ChapterTrackingGameStateData currentChapterTracking = GetChapterData(chapterID);
			return (currentChapterTracking != null && currentChapterTracking.firstChoiceMade);
		}

		/// <summary>
		/// Iterates the screen counter.
		/// </summary>
		/// <param name="chapterID">Chapter I.</param>
		public int IterateChapterScreen(string chapterID)
		{
			ChapterTrackingGameStateData currentChapterTracking = GetChapterData(chapterID);
            // With no chapter entry, nothing is stored and 1 is returned on every call. With an
            // entry, the counter goes up and the new value is returned.
            return currentChapterTracking != null ?  currentChapterTracking.screenCounter += 1 : 1;
		}

		/// <summary>
		/// Gets the chpater screen number.
		/// </summary>
		/// <returns>The chpater screen number.</returns>
		/// <param name="chapterID">Chapter I.</param>
		public int GetChpaterScreenNumber(string chapterID)
		{
			ChapterTrackingGameStateData currentChapterTracking = GetChapterData(chapterID);
			return currentChapterTracking == null ?  0 : currentChapterTracking.screenCounter;
		}
    }

	/// <summary>
	/// Book tracking game state data.
	/// </summary>
	[Serializable]
    public class BookTrackingGameStateData
    {
        /// <summary>
        /// Holds the form made by GetBookName, e.g. "B004".
        /// </summary>
        public string id;
        public int startIteration;
        public bool resetToBookmark;
        public bool bookFinished;
    }

	/// <summary>
	/// Chapter tracking game state data.
	/// </summary>
	[Serializable]
    public class ChapterTrackingGameStateData
    {
        /// <summary>
        /// Holds the form made by GetChapterId, e.g. "B004_C007".
        /// </summary>
        public string id;
        public int startIteration;
		public bool chapterFinished;
        public bool firstChoiceMade;
        public int screenCounter;
    }

	[Serializable]
	public class ChoiceTrackingGameStateData
	{
        public enum IterationReason
        {
            /// <summary>
            /// Reasons are stored as these names through ToString, so renaming a member changes the
            /// saved and reported strings.
            /// </summary>
            Initial,Bookmark,Replay
        }

		public string id;
        public List<string> iterationReasons = new List<string>();
	}
}
