namespace Stories
{
    /// <summary>
    /// Exported enum "Background_Effect", parsed by name. NORMAL is 0, the fallback. Saved as a
    /// number in BgGameStateData.
    /// </summary>
    public enum BackgroundEffect { NORMAL, DIMMED, RAIN }
}
