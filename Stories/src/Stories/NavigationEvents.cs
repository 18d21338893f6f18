/*
 * Carries screen and flow navigation requests such as book and chapter selection, restarts, shop,
 * settings, tutorials, quit and library. Two untyped string parameters hold whatever the named
 * event needs.
 */
using GarraVel;
using SpilGames.Unity.Helpers.GameData;

namespace Stories
{
    public class NavigationEvents : Event
    {
        #region event names
        public const string CHAPTER_RESTART_TO_BOOKMARK = "CHAPTER_RESTART_TO_BOOKMARK";
        public const string LOGIN_SUCCESSFULL = "LOGIN_SUCCESSFULL";
        public const string GO_TO_SHOP = "GO_TO_SHOP";
        public const string BOOK_SELECTED = "BOOK_SELECTED";
        public const string BOOK_FOCUSED = "BOOK_FOCUSED";
        public const string BACK = "BACK";
        public const string GAMEPLAY_STORE_BACK = "GAMEPLAY_STORE_BACK";
        public const string CHAPTER_START = "CHAPTER_START";
        public const string CHAPTER_RESTART = "CHAPTER_RESTART";
        public const string SHOW_CHAPTER_OVERVIEW = "SHOW_CHAPTER_OVERVIEW";
        public const string CLOSE_CHAPTER_OVERVIEW = "CLOSE_CHAPTER_OVERVIEW";
        public const string GO_TO_SETTINGS = "GO_TO_SETTINGS";
        public const string SHOW_CHARACTER_CHAPTERS = "SHOW_CHARACTER_CHAPTERS";
        public const string BUY_CHAPTER = "BUY_CHAPTER";
        public const string GO_TO_GAMEPLAY_SETTINGS = "GO_TO_GAMEPLAY_SETTINGS";
        public const string INIT_TUTORIAL_CHOOSE_BOOK = "INIT_TUTORIAL_CHOOSE_BOOK";
        public const string GAME_QUIT = "GAME_QUIT";
        public const string SHOW_SNIPPET_TUTORIAL = "SHOW_SNIPPET_TUTORIAL";
        public const string SNIPPET_TUTORIAL_CLOSED = "SNIPPET_TUTORIAL_CLOSED";
        public const string TUTORIAL_FORCE_UPDATE = "TUTORIAL_FORCE_UPDATE";
        public const string GAMEPLAY_BOOK_STARTED = "GAMEPLAY_BOOK_STARTED";
        public const string SHOW_SEND_STORY_POPUP = "SHOW_SEND_STORY_POPUP";
        public const string GO_TO_LIBRARY = "GO_TO_LIBRARY";
        #endregion event names

        #region event properties
        /// <summary>
        /// Setters are private, so only this class's constructor sets them; their meaning depends
        /// on the event name.
        /// </summary>
        public string parameter { get; private set; }
        public string parameter2 { get; private set; }
        #endregion event properties

        #region constructors
        /// <summary>
        /// Both parameters default to an empty string rather than null, so listeners can call
        /// string methods on them without a null check.
        /// </summary>
        public NavigationEvents(string name, string parameter = "", string parameter2 = "", bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.parameter = parameter;
            this.parameter2 = parameter2;
        }
        #endregion constructors
    }
}
