// Stand-in for the Simple Waypoint System plug-in (SWS): PathManager, BezierPathManager, BezierPoint and
// WaypointManager. Paths register themselves by name while they exist; a bezier path samples its curve into
// pathPoints (round(pathDetail * 10) points per segment, the last waypoint closing the list).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SWS
{
    /// <summary>Every path in the scenes, by game object name.</summary>
    public class WaypointManager : MonoBehaviour
    {
        public static readonly Dictionary<string, PathManager> Paths = new Dictionary<string, PathManager>();
    }

    /// <summary>A path through waypoint transforms.</summary>
    public class PathManager : MonoBehaviour
    {
        public Transform[] waypoints = new Transform[0];

        protected virtual void Awake()
        {
            WaypointManager.Paths[gameObject.name] = this;
        }

        protected virtual void OnDestroy()
        {
            PathManager registered;
            if (WaypointManager.Paths.TryGetValue(gameObject.name, out registered) && registered == this)
            {
                WaypointManager.Paths.Remove(gameObject.name);
            }
        }

        /// <summary>World positions a mover follows.</summary>
        public virtual Vector3[] GetPathPoints()
        {
            var points = new Vector3[waypoints.Length];
            for (int i = 0; i < waypoints.Length; i++) points[i] = waypoints[i].position;
            return points;
        }
    }

    /// <summary>A waypoint of a bezier path with its two control points (in, out).</summary>
    [Serializable]
    public class BezierPoint
    {
        public Transform wp;
        public Transform[] cp = new Transform[2];
    }

    /// <summary>A path of cubic bezier segments between waypoints.</summary>
    public class BezierPathManager : PathManager
    {
        public List<BezierPoint> bPoints = new List<BezierPoint>();
        public float pathDetail = 1f;
        public Vector3[] pathPoints = new Vector3[0];

        protected override void Awake()
        {
            CalculatePath();
            base.Awake();
        }

        /// <summary>Samples every segment into pathPoints; waypoint n lands on point n * round(pathDetail * 10).</summary>
        public void CalculatePath()
        {
            var points = new List<Vector3>();
            int detail = Math.Max(Mathf.RoundToInt(pathDetail * 10f), 1);
            for (int i = 0; i < bPoints.Count - 1; i++)
            {
                Vector3 p0 = bPoints[i].wp.position;
                Vector3 p3 = bPoints[i + 1].wp.position;
                Vector3 p1 = Control(bPoints[i], 1, p0);
                Vector3 p2 = Control(bPoints[i + 1], 0, p3);
                for (int j = 0; j < detail; j++)
                {
                    float t = (float)j / detail, u = 1f - t;
                    points.Add(u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3);
                }
            }
            if (bPoints.Count > 0) points.Add(bPoints[bPoints.Count - 1].wp.position);
            pathPoints = points.ToArray();
        }

        static Vector3 Control(BezierPoint point, int index, Vector3 fallback)
        {
            if (point.cp != null && point.cp.Length > index && point.cp[index] != null) return point.cp[index].position;
            return fallback;
        }

        public override Vector3[] GetPathPoints()
        {
            if (pathPoints.Length == 0) CalculatePath();
            return pathPoints;
        }
    }
}
