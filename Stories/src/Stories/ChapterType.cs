namespace Stories
{
    /// <summary>
    /// Exported enum "ChapterType", parsed by name: a regular chapter or a character snippet.
    /// </summary>
    public enum ChapterType { CHAPTER, SNIPPET }
}
