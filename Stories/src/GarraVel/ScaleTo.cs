/*
 * Animates a target's transform.localScale from the scale it has on entry toward a target scale,
 * on all axes or only on selected ones, and reuses instances through a static pool. Get either
 * dequeues a pooled instance and re-runs Init on it, or constructs a new one. GiveBack puts the
 * instance back in the pool when the base class accepts it. OnEnter must run before Update,
 * because it caches the transform and captures the starting scale that every Update interpolates
 * from.
 */
using System.Diagnostics;

using Debug = UnityEngine.Debug;

namespace GarraVel
{
    // Scales a GameObject to a zoom factor by modifying its transform.localScale property.
    //
    // This action supports scaling just on the x axis, or y axis.
    public class ScaleTo : ActionInterval
    {
        /// <summary>
        /// The constructor and Init set the same fields. The constructor is protected, so callers
        /// go through Get.
        /// </summary>
        protected ScaleTo(UnityEngine.Vector3 scale, float _duration, bool _ngui = false,
            bool x = true, bool y = true, bool z = true)
            : base(_duration)
        {
            targetScale = scale;

            ngui = _ngui;

            this.x = x;
            this.y = y;
            this.z = z;

            // Cached so that Update can write the whole interpolated vector in one assignment when
            // no axis is excluded.
            xyz = x && y && z;
        }

        public UnityEngine.Vector3 targetScale { get; protected set; } // Scale factor to scale to.
        public UnityEngine.Vector3 originalScale { get; protected set; } // Original model scale.

        public static ScaleTo Get(UnityEngine.Vector3 scale, float _duration, bool _ngui = false,
            bool x = true, bool y = true, bool z = true)
        {
            ScaleTo res;

            if (_pool.Count > 0)
            {
                res = _pool.Dequeue();
                res.Init(scale, _duration, _ngui, x, y, z);
            }
            else
            {
                res = new ScaleTo(scale, _duration, _ngui, x, y, z);
            }

            return res;
        }

        public override void Clean()
        {
            base.Clean();

            // Resets the scales and the ngui flag. The axis flags are left as they are, and the
            // next Init overwrites them.
            UnityEngine.Vector3 zero = UnityEngine.Vector3.zero;

            originalScale = zero;
            targetScale = zero;
            ngui = false;
        }

        public override bool GiveBack()
        {
            if (base.GiveBack())
            {
                _pool.Enqueue(this);
                return true;
            }
            return false;
        }

        protected void Init(UnityEngine.Vector3 scale, float _duration, bool _ngui = false,
            bool x = true, bool y = true, bool z = true)
        {
            base.Init(_duration);

            targetScale = scale;

            ngui = _ngui;

            this.x = x;
            this.y = y;
            this.z = z;

            xyz = x && y && z;
        }

        public override void OnEnter(UnityEngine.GameObject newTarget)
        {
            base.OnEnter(newTarget);

            if (target == null)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError("ScaleTo action require game object target.");
                }
                targetTransform = null;
                return;
            }

            targetTransform = target.transform;
            // Captured on each entry, so re-entering the action starts from whatever scale the
            // object has at that moment.
            originalScale = targetTransform.localScale;
        }

        public override void Update(float timeRate)
        {
            base.Update(timeRate);

            // A null target on entry leaves this null, so every Update returns early and touches
            // no transform.
            if (targetTransform == null)
            {
                return;
            }

            if (xyz)
            {
                targetTransform.localScale = MathUtils.Interpolate(originalScale, targetScale, timeRate);
            }
            else
            {
                // Starts from the current scale so that excluded axes keep their live values. For
                // example, with only x selected and a current scale of (1, 3, 1), y stays 3 and z
                // stays 1, while x takes the interpolated x.
                UnityEngine.Vector3 res = targetTransform.localScale;
                UnityEngine.Vector3 halfScale = MathUtils.Interpolate(originalScale, targetScale, timeRate);
               
                if (x)
                {
                    res.x = halfScale.x;
                }

                if (y)
                {
                    res.y = halfScale.y;
                }

                if (z)
                {
                    res.z = halfScale.z;
                }
                
                targetTransform.localScale = res;
            }

            if (ngui)
            {
                MarkAsChangedRecursive(target);
            }
        }

        private bool ngui;
        private bool xyz;

        private bool x = true;
        private bool y = true;
        private bool z = true;
        private UnityEngine.Transform targetTransform;

        /// <summary>
        /// Shared by all ScaleTo instances: Get takes from it and GiveBack adds to it.
        /// </summary>
        private static PooledQueue<ScaleTo> _pool = new PooledQueue<ScaleTo>();
    }
}
