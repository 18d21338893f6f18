namespace Stories
{
    /// <summary>
    /// Exported enum "CharacterSize", parsed by name. NORMAL is 0, the fallback.
    /// </summary>
    public enum CharacterSize { NORMAL, CHILD, MAX_HEIGHT }
}
