namespace GarraVel.LevelSelection
{
    /// <summary>
    /// A level button on the scroll map.
    /// </summary>
    public interface ILevelButton
    {
    }
}
