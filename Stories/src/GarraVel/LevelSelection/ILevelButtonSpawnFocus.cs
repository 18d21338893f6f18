namespace GarraVel.LevelSelection
{
    /// <summary>
    /// The level index around which level buttons are spawned.
    /// </summary>
    public interface ILevelButtonSpawnFocus
    {
        int Index { get; }

        void SetIndex(int index);

        void Reset();
    }
}
