namespace GarraVel.LevelSelection
{
    /// <summary>
    /// An object that lays itself out again when the screen orientation changes.
    /// </summary>
    public interface IOrientationChangeHandler
    {
    }
}
