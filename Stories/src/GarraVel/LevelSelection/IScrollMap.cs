namespace GarraVel.LevelSelection
{
    /// <summary>
    /// A scrolling level-selection map.
    /// </summary>
    public interface IScrollMap
    {
    }
}
