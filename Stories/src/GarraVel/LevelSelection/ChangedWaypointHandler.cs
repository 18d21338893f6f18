/*
 * Declares the callback type that reports a changed waypoint by its index.
 */
namespace GarraVel.LevelSelection
{
    public delegate void ChangedWaypointHandler(int waypointIndex);
}
