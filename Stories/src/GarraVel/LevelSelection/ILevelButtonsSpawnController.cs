namespace GarraVel.LevelSelection
{
    /// <summary>
    /// Spawns level buttons around a focus and destroys those out of range.
    /// </summary>
    public interface ILevelButtonsSpawnController
    {
    }
}
