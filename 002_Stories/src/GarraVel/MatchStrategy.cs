namespace GarraVel
{
    /// <summary>
    /// How ResolutionDetector picks a description: the one whose target height is nearest the
    /// screen, or preferably one at or above the screen.
    /// </summary>
    public enum MatchStrategy
    {
        PreferBigger,
        PreferClosest,
    }
}
