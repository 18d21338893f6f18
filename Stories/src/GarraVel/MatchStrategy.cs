namespace GarraVel
{
    /// <summary>
    /// How ResolutionDetector picks a description: the one whose target height is nearest the
    /// screen.
    /// </summary>
    public enum MatchStrategy
    {
        PreferClosest,
    }
}
