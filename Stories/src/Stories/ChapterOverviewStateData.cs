/*
 * Carries the book id, chapter id and a flag for arrival from the chapter viewer, keyed by
 * CHAPTER_OVERVIEW_DATA.
 */
namespace Stories {
	public class ChapterOverviewStateData {
		public const string CHAPTER_OVERVIEW_DATA = "CHAPTER_OVERVIEW_DATA";

		public string bookId;
		public int chapterId;
		public bool inited;
		public bool fromChapterViewer;
		
		public ChapterOverviewStateData( string bookId, int chapterId , bool fromChapterViewer = false) {
			this.bookId = bookId;
			this.chapterId = chapterId;
			this.fromChapterViewer = fromChapterViewer;
		}
	}
}
