/*
 * Tells gameplay which book and chapter to play and whether to restart; states store it under
 * GAMEPLAY_DATA.
 */
namespace Stories {
	public class GameplayStateData {
		public const string GAMEPLAY_DATA = "GAMEPLAY_DATA";
		
		public string bookId;
		public int chapter;
		public bool restart;

		public GameplayStateData( string bookId, int chapter, bool restart = false ) {
			this.bookId = bookId;
			this.chapter = chapter;
			this.restart = restart;
		}
	}
}
