/*
 * Runs a set of finite-time actions in parallel on one target, with a duration equal to the
 * longest child's, and recycles instances through a static pool. OnEnter enters every child at
 * once. Each Step passes the same dt to every child that is still active and not done, and OnExit
 * exits the children that are still active. Clean gives every child back to its pool, so the group
 * owns its children once they are added.
 */
using System.Collections.Generic;
using System.Diagnostics;

using Debug = UnityEngine.Debug;

namespace GarraVel
{
    // Simultaneity - is implementation of simultaneous actions.
    //
    // Actions can use different algorithms during performance.
    // Some of it are executed over time, others perform actions discretely.
    public class Simultaneity : ActionInterval
    {
        /// <summary>
        /// The constructors are protected; Get is the entry point and reuses a pooled instance when
        /// one is queued.
        /// </summary>
        protected Simultaneity(List<FiniteTimeAction> array) :
            base(0)
        {
            // Stored as given, not copied; AddAction appends to this same list.
            actions = array;

            for (int i = 0, count = actions.Count; i < count; ++i)
            {
                FiniteTimeAction action = actions[i];
                // The duration is the maximum, not the sum: children of 1.0 s and 2.5 s give 2.5
                // s.
                duration = UnityEngine.Mathf.Max(duration, action.duration);
            }
        }

        protected Simultaneity(params FiniteTimeAction[] list) :
            base(0)
        {
            int count = list.Length;
            actions = new List<FiniteTimeAction>(count);

            for (int i = 0; i < count; ++i)
            {
                FiniteTimeAction action = list[i];
                actions.Add(action);
                duration = UnityEngine.Mathf.Max(duration, action.duration);
            }
        }

        public override void Clean()
        {
            base.Clean();

            for (int i = 0, count = actions.Count; i < count; ++i)
            {
                // The children are released here, so the caller must not give them back
                // separately.
                actions[i].GiveBack();
            }

            actions = null;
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

        public static Simultaneity Get(List<FiniteTimeAction> array)
        {
            Simultaneity res;

            if (_pool.Count > 0)
            {
                res = _pool.Dequeue();
                res.Init(array);
            }
            else
            {
                res = new Simultaneity(array);
            }

            return res;
        }

        public static Simultaneity Get(params FiniteTimeAction[] list)
        {
            Simultaneity res;

            if (_pool.Count > 0)
            {
                res = _pool.Dequeue();
                res.Init(list);
            }
            else
            {
                res = new Simultaneity(list);
            }

            return res;
        }

        protected void Init(params FiniteTimeAction[] list)
        {
            // Repeats the params constructor's work on a pooled instance after base.Init(0).
            base.Init(0);
            int count = list.Length;

            actions = new List<FiniteTimeAction>(count);

            for (int i = 0; i < count; ++i)
            {
                FiniteTimeAction action = list[i];
                actions.Add(action);
                duration = UnityEngine.Mathf.Max(duration, action.duration);
            }
        }

        protected void Init(List<FiniteTimeAction> array)
        {
            base.Init(0);

            actions = array;

            for (int i = 0, count = actions.Count; i < count; ++i)
            {
                FiniteTimeAction action = actions[i];
                duration = UnityEngine.Mathf.Max(duration, action.duration);
            }
        }

        public Simultaneity AddAction(FiniteTimeAction action)
        {
            if (action != null)
            {
                actions.Add(action);
                // A longer action extends the duration; a shorter one leaves it unchanged.
                duration = UnityEngine.Mathf.Max(duration, action.duration);
            }

            return this;
        }

        public override void OnEnter(UnityEngine.GameObject newTarget)
        {
            base.OnEnter(newTarget);

            for (int i = 0, count = actions.Count; i < count; ++i)
            {
                FiniteTimeAction action = actions[i];
                // Is not known when action is active and whether is it. So all actions should be activated.
                action.OnEnter(target);
            }
        }
        
        public override void Step(float dt)
        {
            base.Step(dt);

			// Once this action is inactive or aborted, nothing is stepped.
			if (!active || aborted)
			{
				return;
			}

            for (int i = 0, count = actions.Count; i < count; ++i)
            {
                // Rechecked before every child, so if this action stops being active or is aborted
                // during the loop, the remaining children are not stepped.
                if (!this.active || aborted)
                {
                    return;
                }

                FiniteTimeAction action = actions[i];
                // Finished or inactive children are skipped, so shorter children stop receiving
                // time while longer ones continue.
                if (action.active && !action.isDone)
                {
                    action.Step(dt);
                }
            }
        }

        [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
        private void StepDebug(FiniteTimeAction action)
        {
            if (!action.active)
            {
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            
            for (int i = 0, count = actions.Count; i < count; ++i)
            {
                FiniteTimeAction action = actions[i];

                if (action.active)
                {
                    action.OnExit();
                }
            }
        }

        private List<FiniteTimeAction> actions;

        private static PooledQueue<Simultaneity> _pool = new PooledQueue<Simultaneity>();
    }
}
