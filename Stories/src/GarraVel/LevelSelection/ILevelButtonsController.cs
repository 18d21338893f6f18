namespace GarraVel.LevelSelection
{
    /// <summary>
    /// The level holders of a map and the clicks on their buttons.
    /// </summary>
    public interface ILevelButtonsController
    {
        int Count { get; }

        ILevelButtonHolder GetHolder(int index);

        event LevelButtonEventHandler LevelClicked;
    }
}
