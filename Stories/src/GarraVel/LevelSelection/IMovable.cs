using SWS;

namespace GarraVel.LevelSelection
{
    /// <summary>
    /// An object moving between the waypoints of a path.
    /// </summary>
    public interface IMovable
    {
        int CurWaypointIndex { get; }

        event ChangedWaypointHandler ChangedWaypoint;

        void InitWithPathManager(BezierPathManager pathManager);

        /// <summary> Places the object on the waypoint at once. </summary>
        void Set(int waypointIndex);

        void Move(int waypointIndex, DG.Tweening.TweenCallback onTweenCompleteHandler);
    }
}
