/*
 * Runs a list of finite-time actions one after another on a single target, with a duration equal
 * to the sum of the children's durations, and recycles instances through a static pool. OnEnter
 * enters only the first child. Step advances the current child and, each time one finishes, exits
 * it, enters the next one and passes on the part of dt the finished child did not consume. The
 * sequence owns its children: Clean gives every child back to its own pool and drops the list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Debug = UnityEngine.Debug;

namespace GarraVel
{
    // Sequence of actions executed in sequence.
    // If one action in sequence was been aborted, then whole sequence aborts.
    public class Sequence : ActionInterval
    {
        protected Sequence() : base(0)
        {
            actions = new List<FiniteTimeAction>();
        }

        /// <summary>
        /// The list is stored as given, not copied, so a later AddAction appends to the caller's
        /// list.
        /// </summary>
        protected Sequence(List<FiniteTimeAction> array) : base(0)
        {
            actions = array;

            for (int i = 0, count = actions.Count; i < count; ++i)
            {
                FiniteTimeAction action = actions[i];
                duration += action.duration;
            }
        }

        protected Sequence(params FiniteTimeAction[] list) : base(0)
        {
            int count = list.Length;
            actions = new List<FiniteTimeAction>(count);

            for (int i = 0; i < count; ++i)
            {
                FiniteTimeAction action = list[i];
                actions.Add(action);
                duration += action.duration;
            }
        }

        public override bool isDone
        {
            get
            {
                // Once the sequence has been entered, this is true only after the last child has
                // exited, or at once if the list was empty on entry.
                return allActionsAreDone;
            }
        }

        public override void Clean()
        {
            base.Clean();

            // A value of -1 marks the sequence as not entered; Step logs an error and returns
            // while the index is negative.
            currentIndex = -1;

            for (int i = 0, count = actions.Count; i < count; ++i)
            {
                actions[i].GiveBack();
            }

            actions = null;
        }
        
        public static Sequence Get()
        {
            Sequence res;

            if (_pool.Count > 0)
            {
                res = _pool.Dequeue();
                // A pooled instance is reset with an empty array, so the reused sequence starts
                // with a fresh child list.
                res.Init(new FiniteTimeAction[] { });
            }
            else
            {
                res = new Sequence();
            }

            return res;
        }

        public static Sequence Get(List<FiniteTimeAction> array)
        {
            Sequence res;

            if (_pool.Count > 0)
            {
                res = _pool.Dequeue();
                res.Init(array);
            }
            else
            {
                res = new Sequence(array);
            }

            return res;
        }

        public static Sequence Get(params FiniteTimeAction[] list)
        {
            Sequence res;

            if (_pool.Count > 0)
            {
                res = _pool.Dequeue();
                res.Init(list);
            }
            else
            {
                res = new Sequence(list);
            }

            return res;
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

        public int amount
        {
            get
            {
                return actions != null ? actions.Count : 0;
            }
        }

        public static void Perform(UnityEngine.GameObject target, params FiniteTimeAction[] list)
        {
            // Builds a sequence from the given actions and starts it on target in one call,
            // without returning it to the caller.
            FiniteTimeAction action = Get(list);
            action.Start(target);
        }

        protected override void Init()
        {
            base.Init(0);
            actions = new List<FiniteTimeAction>();
        }

        protected void Init(List<FiniteTimeAction> array)
        {
            base.Init(0);

            actions = array;

            for (int i = 0, count = actions.Count; i < count; ++i)
            {
                FiniteTimeAction action = actions[i];
                duration += action.duration;
            }
        }

        protected void Init(params FiniteTimeAction[] list)
        {
            base.Init(0);

            int count = list.Length;

            actions = new List<FiniteTimeAction>(count);

            for (int i = 0; i < count; ++i)
            {
                FiniteTimeAction action = list[i];
                actions.Add(action);
                duration += action.duration;
            }
        }

        public Sequence AddAction(FiniteTimeAction action)
        {
            // Null actions are ignored. Otherwise the child's duration is added, so a sequence of
            // 1 s and 0.5 s actions grows to 1.5 s.
            if (action != null)
            {
                actions.Add(action);
                duration += action.duration;
            }
            
            return this;
        }

        public override void OnEnter(UnityEngine.GameObject newTarget)
        {
            base.OnEnter(newTarget);

            currentIndex = 0;

            // Only the first child is entered here. Each later child is entered by Step when its
            // predecessor finishes.
            if (actions != null && actions.Count > 0)
            {
                allActionsAreDone = false;
                actions[currentIndex].OnEnter(target);
            }
            else
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError("Sequence is empty. This action has not any sense.");
                }
                allActionsAreDone = true;
                // An empty sequence is marked done at once, and its elapsed interval is set to its
                // full duration.
                interval = duration;
            }
        }

        public override void Step(float dt)
        {
            base.Step(dt);

            if (actions == null || currentIndex < 0)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError("Sequence has invalid current action index or actions list are null.");
                }
                return;
            }

            // Past the last child there is nothing left to step; this happens on calls made after
            // the sequence has finished.
            if (currentIndex >= actions.Count)
            {
                return;
            }

            FiniteTimeAction action = actions[currentIndex];
            // Remembers the child's elapsed interval before stepping, so the time the child
            // actually consumed can be measured afterwards.
            float deltaTime = action.interval;
            action.Step(dt);

            // A loop rather than a single check lets several short or zero-length children finish
            // within one dt.
            while (action.isDone)
            {
                // Stops advancing as soon as this sequence is no longer active or has been
                // aborted, even though the current child is done.
                if (!this.active || aborted)
                {
                    return;
                }
                // Subtracts only what the child consumed. If its interval rose by 0.1 during a 0.3
                // step, the next child is stepped with the remaining 0.2.
                dt -= (action.interval - deltaTime);

                action.OnExit();
                currentIndex++;

                if (currentIndex >= actions.Count)
                {
                    allActionsAreDone = true;
                    break;
                }
                else
                {
                    action = actions[currentIndex];
                    action.OnEnter(target);
                    deltaTime = action.interval;
                    action.Step(dt);
                }
            }
        }

        [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
        private void StepDebug(FiniteTimeAction action)
        {
            if (action.aborted)
            {
            }
            else if (!action.active)
            {
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Exits every child that is still active, for example the current one when the
            // sequence ends before that child finishes.
            for (int i = 0, count = actions.Count; i < count; ++i)
            {
                FiniteTimeAction action = actions[i];
                
                if (action.active)
                {
                    action.OnExit();
                }
            }
        }

        public void ReplaceActionAtIndex(int index, FiniteTimeAction action)
        {
            // The sequence's duration is not recalculated, so it keeps the old child's share of
            // the duration. The replaced action is not given back.
            actions[index] = action;
        }

        private bool allActionsAreDone;
        private int currentIndex = -1;
        private List<FiniteTimeAction> actions;

        private static PooledQueue<Sequence> _pool = new PooledQueue<Sequence>();
    }
}
