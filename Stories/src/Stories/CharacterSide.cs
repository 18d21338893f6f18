namespace Stories
{
    /// <summary>
    /// The slot a character stands in on screen. Saved as a number in
    /// HiddenCharacterGameStateData.
    /// </summary>
    public enum CharacterSide { LEFT, RIGHT, MIDDLE_LEFT, MIDDLE_RIGHT, INVALID }
}
