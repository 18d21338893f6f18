/*
 * Places and tweens an object along the sampled points of a Bezier path, treating each waypoint as
 * a fixed stride of samples. InitWithPathManager hands in the manager. Set and Move start
 * coroutines on the shared Scheduler. These wait until that manager exists and is listed in
 * WaypointManager.Paths, initialize the path once, and then snap or tween the transform.
 * _waypointIndex is the shared cursor: Move reads it as the tween's start and updates it
 * afterwards.
 */
using SWS;
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Scheduler = GarraVel.Scheduler;

namespace GarraVel.LevelSelection
{
    public class MovingObject : MonoBehaviour, IMovable
    {
        public float duration = 1.2f;
        public Ease ease = Ease.InOutSine;
        public bool isLocal = true;

        protected int _waypointIndex;
        protected BezierPathManager _bezierPathManager;
        protected Vector3[] localPath;
        protected bool _isInitialized;

        public event ChangedWaypointHandler ChangedWaypoint;

        public virtual int CurWaypointIndex
        {
            get
            {
                return _waypointIndex;
            }
        }

        /// <summary>
        /// Converts every world-space path sample into the parent's local space so a local tween
        /// follows the same curve; needs transform.parent whenever isLocal is true.
        /// </summary>
        protected virtual void ComputeLocalPath()
        {
            localPath = new Vector3[_bezierPathManager.pathPoints.Length];
            for (int i = 0; i < _bezierPathManager.pathPoints.Length; i++)
            {
                localPath[i] = transform.parent.InverseTransformPoint(_bezierPathManager.pathPoints[i]);
            }

        }
        protected virtual Vector3[] GetWholePath(bool isLocal)
        {
            if (isLocal)
            {
                return localPath;
            }

            return _bezierPathManager.pathPoints;
        }

        protected virtual bool IsWaypointInRange(int waypointIndex)
        {
            return _bezierPathManager.bPoints.Count > waypointIndex;
        }

        public virtual void InitWithPathManager(BezierPathManager pathManager)
        {
            _bezierPathManager = pathManager;
        }

        /// <summary>
        /// Recalculates the samples before converting them, so localPath matches the current
        /// pathPoints; this runs once per object because WaitUntilReady checks _isInitialized.
        /// </summary>
        protected virtual void Init()
        {
            _bezierPathManager.CalculatePath();
            if (isLocal)
            {
                ComputeLocalPath();
            }
            _isInitialized = true;
        }

        /// <summary>
        /// Every Set or Move passes through here, so a call made before InitWithPathManager, or
        /// before the manager shows up in WaypointManager.Paths, waits instead of failing; Init
        /// follows the end-of-frame wait.
        /// </summary>
        protected virtual IEnumerator WaitUntilReady()
        {
            while (_bezierPathManager == null)
            {
                yield return null;
            }

            while(!SWS.WaypointManager.Paths.Values.Contains<PathManager>(_bezierPathManager))
            {
                yield return null;
            }

            yield return new WaitForEndOfFrame();
            if (!_isInitialized)
            {
                Init();
            }
        }

        protected virtual bool HasPathManagerBeenFulfilled()
        {
            if (_bezierPathManager.pathPoints.Length == 6)
            {
                return false;
            }

            return true;
        }

        public virtual void Set(int waypointIndex)
        {
            // Runs on the Scheduler instance, not on this component, so the call returns at once;
            // an exception thrown later in the coroutine does not reach the caller.
            Scheduler.Instance.StartCoroutine(SetInternally(waypointIndex));
        }

        protected virtual IEnumerator SetInternally(int waypointIndex)
        {
            yield return WaitUntilReady();

            if (!IsWaypointInRange(waypointIndex))
            {
                throw new Exception(DebugName + "Move, give index: " + waypointIndex + " is out of range.");
            }
            // Stored before the event fires, so handlers already see the new CurWaypointIndex.
            _waypointIndex = waypointIndex;
            var indirectPathIndex = GetIndirectPathIndex(waypointIndex);
            var wholePath = GetWholePath(isLocal);
            var curPos = wholePath[indirectPathIndex];

            if (isLocal)
            {
                transform.localPosition = curPos;
            }
            else
            {
                transform.position = curPos;
            }

            if (ChangedWaypoint != null)
            {
                ChangedWaypoint(waypointIndex);
            }
        }

        public virtual void Move(int waypointIndex, DG.Tweening.TweenCallback onTweenCompleteHandler)
        {
            Scheduler.Instance.StartCoroutine(MoveInternally(waypointIndex, onTweenCompleteHandler));
        }

        protected virtual IEnumerator MoveInternally(int waypointIndex, DG.Tweening.TweenCallback onTweenCompleteHandler)
        {
            yield return WaitUntilReady();

            // Only forward moves are allowed: a target equal to or below the current waypoint
            // throws, as does one at or past bPoints.Count.
            if (waypointIndex <= _waypointIndex)
            {
                throw new Exception(DebugName + "Move, given index: " + waypointIndex + " is the same or less than current: " + _waypointIndex);
            }

            if (!IsWaypointInRange(waypointIndex))
            {
                throw new Exception(DebugName + "Move, give index: " + waypointIndex + " is out of range.");
            }

            if (isLocal)
            {
                MoveLocal(waypointIndex, onTweenCompleteHandler);
            }
            else
            {
                MoveGlobal(waypointIndex, onTweenCompleteHandler);
            }

            // Fires as soon as the tween starts, not when it completes, and while _waypointIndex
            // still holds the old value.
            if (ChangedWaypoint != null)
            {
                ChangedWaypoint(waypointIndex);
            }
            // Must come after MoveLocal/MoveGlobal, which read _waypointIndex as the tween's
            // starting waypoint.
            _waypointIndex = waypointIndex;

        }

        protected virtual void MoveGlobal(int waypointIndex, DG.Tweening.TweenCallback onTweenCompleteHandler)
        {
            var pathSubSet = GetIndirectPath(_waypointIndex, waypointIndex, GetWholePath(false));

            // Catmull-Rom through the samples with PathMode.Ignore and resolution 10; duration
            // stays fixed however many waypoints are crossed.
            var move = transform.DOPath(pathSubSet, duration, PathType.CatmullRom, PathMode.Ignore, 10).SetAs(new TweenParams().SetEase(ease));
            move.OnComplete(onTweenCompleteHandler);

        }
        protected virtual void MoveLocal(int waypointIndex, DG.Tweening.TweenCallback onTweenCompleteHandler)
        {
            var pathSubSet = GetIndirectPath(_waypointIndex, waypointIndex, GetWholePath(true));

            var move = transform.DOLocalPath(pathSubSet, duration, PathType.CatmullRom, PathMode.Ignore, 10).SetAs(new TweenParams().SetEase(ease));
            move.OnComplete(onTweenCompleteHandler);
        }

        protected virtual int GetIndirectPathIndex(int waypointIndex)
        {
            // Waypoints are treated as round(pathDetail*10) samples apart; pathDetail 1 gives a
            // stride of 10, so waypoint 3 maps to sample 30.
            var indirectPathIndex = waypointIndex * Mathf.RoundToInt(_bezierPathManager.pathDetail * 10f);
            return indirectPathIndex;
        }

        /// <summary>
        /// Returns the samples after the start waypoint up to and including the end one, since the
        /// object already sits at the start. With stride 10 from 1 to 3: startingIndex 10,
        /// endingIndex 30, length 20, copying samples 11 to 30.
        /// </summary>
        protected virtual Vector3[] GetIndirectPath(int indexStart, int indexEnd, Vector3[] wholePath)
        {
            var startingIndex = GetIndirectPathIndex(indexStart);
            var endingIndex = GetIndirectPathIndex(indexEnd);
            var length = endingIndex - startingIndex;
            var pathSubSet = new Vector3[length];
            for (int i = 0; i < length; i++)
            {
                pathSubSet[i] = wholePath[startingIndex + i + 1]; // because index 0 is equal to the start position
            }

            return pathSubSet;
        }

        public virtual string DebugName
        {
            get { return "[" + GetType().Name + "]: "; }
        }
    } 
}
