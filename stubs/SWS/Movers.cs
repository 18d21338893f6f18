// Stand-in for the Simple Waypoint System plug-in (SWS): the movers splineMove (a speed-based tween along its
// path, through the DOTween stand-in) and navMove (navigation-agent mover; only stopping is used).
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace SWS
{
    /// <summary>Moves its object along pathContainer's points at speed units per second.</summary>
    public class splineMove : MonoBehaviour
    {
        public PathManager pathContainer;
        public float speed = 5f;
        public PathType pathType = PathType.CatmullRom;
        public Tweener tween;

        /// <summary>Builds a new tween from the current position through the path and plays it.</summary>
        public void StartMove()
        {
            if (pathContainer == null)
            {
                Debug.LogWarning(name + " has no path! Please set Path Container.");
                return;
            }
            Stop();
            var points = new List<Vector3>();
            points.Add(transform.position);
            points.AddRange(pathContainer.GetPathPoints());
            float length = new PathCurve(points, pathType, 10).Length;
            tween = transform.DOPath(pathContainer.GetPathPoints(), speed > 0f ? length / speed : 0f, pathType, PathMode.Full3D, 10);
            tween.autoKill = false;
        }

        /// <summary>Pauses the tween; with seconds above zero it resumes after that time.</summary>
        public void Pause(float seconds = 0f)
        {
            StopAllCoroutines();
            if (tween != null) tween.Pause();
            if (seconds > 0f) StartCoroutine(ResumeAfter(seconds));
        }

        IEnumerator ResumeAfter(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Resume();
        }

        public void Resume()
        {
            StopAllCoroutines();
            if (tween != null) tween.Play();
        }

        public void Stop()
        {
            StopAllCoroutines();
            if (tween != null) tween.Kill();
            tween = null;
        }
    }

    /// <summary>Moves its object with a navigation agent; here only its stop is used.</summary>
    public class navMove : MonoBehaviour
    {
        public void Stop()
        {
            StopAllCoroutines();
        }
    }
}
