namespace Stories
{
    /// <summary>
    /// Exported enum "CharacterType", parsed by name. UNDEFINED is 0, the fallback.
    /// </summary>
    public enum CharacterType { UNDEFINED, PLAYER, NPC, NARRATOR }
}
