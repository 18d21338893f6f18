/*
 * Moves a target's local position along a cubic Bézier curve from a through control points c1 and
 * c2 to b over the duration, optionally rotating it around Z to face its direction of travel.
 * Instances are pooled: Get reuses one from the static queue through Init or builds a new one, and
 * GiveBack cleans it and enqueues it. OnEnter snaps the target to a, and each Update samples the
 * curve at the completion rate.
 */
using UnityEngine;

namespace GarraVel
{
    public class BezierLocalMoveCubic : ActionInterval
    {
        private static PooledQueue<BezierLocalMoveCubic> _pool = new PooledQueue<BezierLocalMoveCubic>();

        private Transform targetTransform;
        private Vector3   a;
        private Vector3  c1;
        private Vector3  c2;
        private Vector3   b;
        /// <summary>
        /// Point where the heading was last updated; the next sampled point minus this gives the
        /// travel direction.
        /// </summary>
        private Vector3 prevPosition;

        private bool rotateToPath;

        protected BezierLocalMoveCubic(Vector3 begin, Vector3 controlPoint1, Vector3 controlPoint2, Vector3 end, float duration, bool rotateToPath = false)
            : base(duration)
        {
            a = begin;
            c1 = controlPoint1;
            c2 = controlPoint2;
            b = end;
            this.rotateToPath = rotateToPath;
        }

        public static BezierLocalMoveCubic Get(Vector3 begin, Vector3 controlPoint1, Vector3 controlPoint2, Vector3 end, float duration, bool rotateToPath = false)
        {
            BezierLocalMoveCubic action;
            if (_pool.Count > 0)
            {
                action = _pool.Dequeue();
                action.Init(begin, controlPoint1, controlPoint2, end, duration, rotateToPath);
            }
            else
            {
                action = new BezierLocalMoveCubic(begin, controlPoint1, controlPoint2, end, duration, rotateToPath);
            }

            return action;
        }

        //---
        public override void Clean()
        {
            base.Clean();
            targetTransform = null;
            a = c1 = c2 = b = prevPosition = Vector3.zero;
            rotateToPath = false;
        }

        /// <summary>
        /// Enqueues only when the base GiveBack succeeds, so an instance already in the pool is
        /// never queued twice.
        /// </summary>
        public override bool GiveBack()
        {
            if (base.GiveBack())
            {
                _pool.Enqueue(this);
                return true;
            }

            return false;
        }

        protected void Init(Vector3 begin, Vector3 controlPoint1, Vector3 controlPoint2, Vector3 end, float duration, bool rotateToPath = false)
        {
            base.Init(duration);

            a = begin;
            c1 = controlPoint1;
            c2 = controlPoint2;
            b = end;
            this.rotateToPath = rotateToPath;
        }

        public override void OnEnter(GameObject newTarget)
        {
            base.OnEnter(newTarget);

            // With no target, targetTransform stays null, so Update only advances the interval and
            // moves nothing.
            if (target == null)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError("BezierLocalMoveCubic require game object target.");
                }

                targetTransform = null;
                return;
            }

            targetTransform = target.transform;

            targetTransform.localPosition = a;
            // The starting heading comes from AdjustRotation, before the first Update has produced
            // a direction.
            if (rotateToPath)
            {
                prevPosition = a;
                AdjustRotation();
            }
        }

        public override void Update(float timeRate)
        {
            base.Update(timeRate);

            if (targetTransform != null)
            {
                // Sampled at the completion rate, which ActionInterval.Step clamps to at most 1.
                var cubicPoint = MathUtils.BezierCubic(a, c1, c2, b, timeRate);

                if (rotateToPath)
                {
                    var d = cubicPoint - prevPosition;
                    // The heading and prevPosition change only when the point moved by more than
                    // float.Epsilon in squared length, so a step with no movement keeps the last
                    // heading.
                    if (d.sqrMagnitude > float.Epsilon)
                    {
                        targetTransform.localRotation = Quaternion.Euler( 0f, 0f, d.Angle2() );
                        prevPosition = cubicPoint;
                    }
                }

                targetTransform.localPosition = cubicPoint;
            }
        }

        /// <summary>
        /// Faces along c1 - a, or b - a when c1 coincides with a; when b also coincides with a, the
        /// rotation is left unchanged.
        /// </summary>
        private void AdjustRotation()
        {
            var d = c1 - a;
            if (d.sqrMagnitude <= float.Epsilon)
            {
                d = b - a;
                if (d.sqrMagnitude <= float.Epsilon)
                {
                    return;
                }
            }

            targetTransform.localRotation = Quaternion.Euler(0f, 0f, d.Angle2());
        }
    }
}
