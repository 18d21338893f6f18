namespace GarraVel.LevelSelection
{
    /// <summary>
    /// The player's marker on the map.
    /// </summary>
    public interface IUserIcon
    {
        int CurWaypointIndex { get; }
    }
}
