// Stand-in for the DOTween tween engine (DG.Tweening): the Transform shortcuts (DORotate, DOPath, DOLocalPath),
// the settings chain (SetEase, SetLoops, SetAs, OnComplete) and the control calls (Duration, IsPlaying, Play, Pause, Kill).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>Rotates the transform (world rotation) to, or by, the given Euler angles.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var tween = new Tweener(target, duration);
            Quaternion startRotation = Quaternion.identity;
            Vector3 startEuler = Vector3.zero;
            Vector3 change = Vector3.zero;
            tween.incremental = mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd;
            tween.startup = () =>
            {
                startRotation = target.rotation;
                startEuler = target.eulerAngles;
                change = endValue - startEuler;
                if (mode == RotateMode.Fast)
                {
                    change = new Vector3(ShortestAngle(change.x), ShortestAngle(change.y), ShortestAngle(change.z));
                }
            };
            tween.setter = t =>
            {
                switch (mode)
                {
                    case RotateMode.WorldAxisAdd:
                        target.rotation = Quaternion.Euler(endValue * t) * startRotation;
                        break;
                    case RotateMode.LocalAxisAdd:
                        target.rotation = startRotation * Quaternion.Euler(endValue * t);
                        break;
                    default:
                        target.rotation = Quaternion.Euler(startEuler + change * t);
                        break;
                }
            };
            return tween;
        }

        /// <summary>Moves the transform (world position) through the points, starting from where it is.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // pathMode and gizmoColor are ignored in this stub, and DOLocalPath below ignores them
            // too; real DOTween uses pathMode for the path's orientation and gizmoColor to draw
            // the path in the editor's scene view.
            return PathTween(target, path, duration, pathType, resolution, false);
        }

        /// <summary>Moves the transform (local position) through the points, starting from where it is.</summary>
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return PathTween(target, path, duration, pathType, resolution, true);
        }

        static Tweener PathTween(Transform target, Vector3[] path, float duration, PathType pathType, int resolution, bool local)
        {
            var tween = new Tweener(target, duration);
            PathCurve curve = null;
            tween.startup = () =>
            {
                var points = new List<Vector3>();
                points.Add(local ? target.localPosition : target.position);
                points.AddRange(path);
                curve = new PathCurve(points, pathType, resolution);
            };
            tween.setter = t =>
            {
                var p = curve.PointAt(t);
                if (local) target.localPosition = p;
                else target.position = p;
            };
            return tween;
        }

        static float ShortestAngle(float degrees)
        {
            degrees %= 360f;
            if (degrees > 180f) degrees -= 360f;
            if (degrees < -180f) degrees += 360f;
            return degrees;
        }
    }

    /// <summary>
    /// A path sampled into a polyline (Catmull-Rom: resolution samples per segment) and walked at constant
    /// speed, as the real path plug-in does.
    /// </summary>
    internal class PathCurve
    {
        readonly List<Vector3> samples = new List<Vector3>();
        readonly List<float> distances = new List<float>();

        internal float Length { get; private set; }

        internal PathCurve(IList<Vector3> points, PathType type, int resolution)
        {
            if (points.Count == 0) return;
            samples.Add(points[0]);
            int steps = type == PathType.CatmullRom ? Math.Max(resolution, 1) : 1;
            for (int i = 0; i < points.Count - 1; i++)
            {
                var p0 = points[Math.Max(i - 1, 0)];
                var p1 = points[i];
                var p2 = points[i + 1];
                var p3 = points[Math.Min(i + 2, points.Count - 1)];
                for (int s = 1; s <= steps; s++)
                {
                    samples.Add(steps == 1 ? p2 : CatmullRom(p0, p1, p2, p3, (float)s / steps));
                }
            }
            distances.Add(0f);
            for (int i = 1; i < samples.Count; i++)
            {
                Length += Vector3.Distance(samples[i - 1], samples[i]);
                distances.Add(Length);
            }
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t, t3 = t2 * t;
            return 0.5f * ((2f * p1) + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }

        /// <summary>The point at the given fraction of the path's length.</summary>
        internal Vector3 PointAt(float fraction)
        {
            if (samples.Count == 0) return Vector3.zero;
            if (Length <= 0f || fraction >= 1f) return samples[samples.Count - 1];
            if (fraction <= 0f) return samples[0];
            float d = fraction * Length;
            int i = distances.BinarySearch(d);
            if (i >= 0) return samples[i];
            i = ~i;
            float segment = distances[i] - distances[i - 1];
            float u = segment > 0f ? (d - distances[i - 1]) / segment : 0f;
            return samples[i - 1] + (samples[i] - samples[i - 1]) * u;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>Number of cycles; -1 loops forever (each cycle restarts).</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
            return t;
        }

        public static T SetAs<T>(this T t, TweenParams tweenParams) where T : Tween
        {
            // Only the ease is taken here; real DOTween's SetAs copies every setting a TweenParams
            // holds, such as loops, delay, id and callbacks.
            if (tweenParams.ease.HasValue) t.ease = tweenParams.ease.Value;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Duration of one cycle, or of all cycles (infinite when looping forever).</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            return includeLoops ? t.TotalDuration : t.duration;
        }

        public static bool IsPlaying(this Tween t)
        {
            return !t.isKilled && t.isPlaying && !t.isComplete;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (!t.isKilled && !t.isComplete) t.isPlaying = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.isPlaying = false;
            return t;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t.isKilled) return;
            if (complete) t.Goto(t.TotalDuration);
            t.isKilled = true;
        }
    }
}
