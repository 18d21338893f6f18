namespace Stories
{
    /// <summary>
    /// Parsed by name from the achievement config; an unknown name gives UNDIFINED.
    /// </summary>
    public enum AchievementType
    {
        UNDIFINED,
        CHAPTERS_COMPLETE,
        COMPLETE_BOOK,
        PREMIUM_CHOICE,
        PLACE_BOOKMARK,
        COLLECT_TOKEN,
        UNLOCK_SNIPPET,
        FACEBOOK_SAVE_PROGRESS
    }
}
