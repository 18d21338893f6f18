/*
 * Names the book for the chapter viewer; LoginState stores it under CHAPTER_VIEWER_DATA with
 * currentChapter -1.
 */
namespace Stories {
	public class ChapterViewerStateData {
		public const string CHAPTER_VIEWER_DATA = "CHAPTER_VIEWER_DATA";

		public string bookId;
		public int currentChapter = -1;
		
		public ChapterViewerStateData( string bookId, int currentChapter = -1 ) {
			this.bookId = bookId;
			this.currentChapter = currentChapter;
		}
	}
}
