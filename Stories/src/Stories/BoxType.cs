namespace Stories
{
    /// <summary>
    /// Exported enum "BoxType", parsed by name; selects the dialog box a line is shown in.
    /// UNDEFINED is 0, the fallback.
    /// </summary>
    public enum BoxType
    {
        UNDEFINED,
        DEFAULT,
        NARRATOR,
        THOUGHT,
        ESTABLISHED_SHOT,
        BG_CHARACTER_DIALOGUE,
        TUTORIAL,
        MESSANGER,
        CHIRRUP_POST,
        CHIRRUP_REPLY
    }
}
