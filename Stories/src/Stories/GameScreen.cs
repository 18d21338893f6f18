namespace Stories
{
    /// <summary>
    /// The screen the player was on, saved as a number in ScreenData so login can resume there.
    /// </summary>
    public enum GameScreen { NONE, BOOK_VIEWER, CHAPTER_VIEWER, GAMEPLAY }
}
