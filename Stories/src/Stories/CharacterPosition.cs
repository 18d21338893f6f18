namespace Stories
{
    /// <summary>
    /// Exported enum "Character_Position", parsed by name. DEFAULT is 0, the fallback. Saved as a
    /// number in CharacterGameStateData.
    /// </summary>
    public enum CharacterPosition
    {
        DEFAULT,
        DEFAULT_LEFT,
        DEFAULT_RIGHT,
        LEFT,
        PLAYER,
        FORCE_LEFT,
        CENTERED,
        MIDDLE_DEFAULT,
        MIDDLE_FORCE_LEFT
    }
}
