namespace Stories
{
    /// <summary>
    /// Parsed case-insensitively from GameConfig.LOBBY_VARIANT; STANDARD is the fallback.
    /// </summary>
    public enum BookViewerLayoutType { STANDARD, BOOK_COVER }
}
