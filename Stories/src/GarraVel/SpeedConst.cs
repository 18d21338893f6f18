/*
 * Wraps another interval action and plays it at a constant speed multiplier, scaling both its
 * duration and the time it receives. The wrapper's own duration is the inner duration divided by
 * the speed, and each Step forwards dt multiplied by the speed. So a 2 s action at speed 2 lasts 1
 * s and advances 0.2 s per 0.1 s step. OnEnter and OnExit are forwarded to the inner action, and
 * Clean gives the inner action back, so the wrapper owns it.
 */
using UnityEngine;

namespace GarraVel
{
    // Speed - is property, which can affect an action performing in time.
    // It slows or accelerates action's execution. 
    public class SpeedConst : ActionInterval
    {
        /// <summary>
        /// With float division, a speed of 0 gives an infinite duration for any nonzero inner
        /// duration.
        /// </summary>
        protected SpeedConst(ActionInterval action, float newSpeed) : base(action.duration / newSpeed)
        {
            innerAction = action;
            speed = newSpeed;
        }

        public float speed { get; private set; }

        public static SpeedConst Get(ActionInterval action, float newSpeed)
        {
            SpeedConst res;

            if (_pool.Count > 0)
            {
                res = _pool.Dequeue();
                res.Init(action, newSpeed);
            }
            else
            {
                res = new SpeedConst(action, newSpeed);
            }

            return res;
        }

        public override void Clean()
        {
            base.Clean();

            speed = 0;

            if (innerAction != null)
            {
                innerAction.GiveBack();
            }

            innerAction = null;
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

        protected void Init(ActionInterval action, float newSpeed)
        {
            base.Init(action.duration / newSpeed);
            innerAction = action;
            speed = newSpeed;
        }

        public override void Step(float dt)
        {
            base.Step(dt);
            
            innerAction.Step(dt * speed);
        }

        public override void OnEnter(GameObject newTarget)
        {
            base.OnEnter(newTarget);

            innerAction.OnEnter(target);            
        }

        public override void OnExit()
        {
            base.OnExit();

            innerAction.OnExit();
        }

        private ActionInterval innerAction;

        private static PooledQueue<SpeedConst> _pool = new PooledQueue<SpeedConst>();
    }
}
