namespace Stories
{
    /// <summary>
    /// Exported enum "transitionType", parsed by name. FADE is 0, the fallback. Saved as a number
    /// in BgGameStateData.
    /// </summary>
    public enum BackgroundTransitionType { FADE, BLUR, DREAM_SEQUENCE }
}
