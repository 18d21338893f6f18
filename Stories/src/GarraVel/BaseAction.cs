/*
 * Base of every action: each instance gets a uniqueKey from a static counter and carries its
 * lifecycle flags. Start calls OnEnter and registers with ActionManager, Finish and Abort call
 * OnExit and unregister, and GiveBack cleans the action, marks it unused and gives it a new token
 * so abort tokens taken earlier no longer match. The _arr_ fields are set and cleared by
 * ActionManager to queue the action without duplicates.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace GarraVel
{
    public abstract class BaseAction : StatObject
    {
        /// <summary>
        /// Set once in the constructor and used as the ActionManager dictionary key; it stays the
        /// same when the instance is pooled and reused, unlike token.
        /// </summary>
        public readonly ulong uniqueKey;
        public string tag; // optional, imho.

        private static ulong currentKey = 0;

        public bool active;

        public GameObject target { get; set; }
        public virtual bool isDone { get { return true; } }
        public bool pause { get; set; }
        public bool aborted;
        /// <summary>
        /// Starts equal to uniqueKey and gets a fresh counter value on each GiveBack. Abort with a
        /// nonzero token only acts when it matches, so a token saved before the action was pooled
        /// and reused no longer aborts it.
        /// </summary>
        public ulong token { get; private set; }

        public delegate void OnAbortDelegate();
        public OnAbortDelegate onAbort;

        public bool _arr_toAdd;
        public bool _arr_ToRemove;
        public bool _arr_toGiveBack;

        protected bool unused = false;

        public BaseAction()
        {
            // Pre-increment makes the first key 1, so no key or token is 0, the value Abort treats
            // as matching any token.
            ulong newKey = ++currentKey;
            uniqueKey = newKey;
            token = newKey;
        }

        public abstract void Step(float dt);

        // Clean and return to pool.
        //    1.    if it's not in pool.
        //    2.    result of GiveBack of children's function.
        // Returns : 
        //    True if action GiveBack at first time.
        //    False if action already in unused.
        public virtual bool GiveBack()
        {
            if (!unused)
            {
                if (active)
                {
                    OnExit();
                }

                Clean();
                unused = true;

                // Takes the next value of the shared counter, so the new token differs from every
                // uniqueKey and token issued before.
                token = currentKey = ++currentKey;

                return true;
            }

            return false;
        }

        public virtual void Clean()
        {
            target = null;
            pause = false;
            tag = null;
            onAbort = null;
            aborted = false;
        }

        public BaseAction Start(GameObject newTarget = null)
        {
            // A null target skips the lock check; for a locked target the action is returned
            // without OnEnter or registration, so it never runs.
            if (newTarget && ActionManager.exists)
            {
                if (ActionManager.instance.TargetIsLocked(newTarget))
                {
                    return this;
                }
            }

            OnEnter(newTarget);
            ActionManager.addAction(this);
            return this;
        }

        public void Finish()
        {
            if (active)
            {
                OnExit();
                ActionManager.removeAction(this);
            }
        }

        public virtual void Abort(ulong abortToken = 0)
        {
            // Only the first abort of an active action counts. onAbort runs only when the action
            // was still registered and not done, and is then cleared so it runs at most once.
            if (!aborted && active)
            {
                if (abortToken == 0 || abortToken == token)
                {
                    aborted = true;
                    OnExit();
                    bool b = ActionManager.removeAction(this);

                    if (b && onAbort != null && !isDone)
                    {
                        onAbort();
                        onAbort = null;
                    }
                }
            }
        }

        // because of DoTween method signature requires this method
        public void Step()
        {
            Step(Time.deltaTime);
        }

        /// <summary>
        /// Ignored while already active, so a running action keeps its first target.
        /// </summary>
        public virtual void OnEnter(GameObject newTarget)
        {
            if (!active)
            {
                active = true;
                target = newTarget;
            }
        }

        [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
        private void OnEnterDebug(GameObject newTarget)
        {
            if (target != newTarget)
            {
            }
        }

        public virtual void OnExit()
        {
            if (active)
            {
                active = false;
                target = null;
            }
        }

        [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
        private void OnExitDebug()
        {
        }

        /// <summary>
        /// Adds to any handlers already set, since delegates combine with +=; Clean drops them all.
        /// </summary>
        public BaseAction SetOnAbort(OnAbortDelegate del)
        {
            onAbort += del;
            return this;
        }

        /// <summary>
        /// Called when a pooled instance is reused; clearing unused lets the next GiveBack clean
        /// and pool it again.
        /// </summary>
        protected virtual void Init()
        {
            unused = false;
        }

        //------------------------
        // debug only

        [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
        protected static void Log(string baseMessage, BaseAction action)
        {
        }

        [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
        protected static void LogWarning(string baseMessage, BaseAction action)
        {
        }

        [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
        protected static void LogError(string baseMessage, BaseAction action)
        {
        }

        [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
        protected void Log(string baseMessage)
        {
            Debug.Log(string.Format("{0} Object type {1}. Unique key {2}. Current frame {3}.", baseMessage, GetType().FullName, uniqueKey, Time.frameCount));
        }

        [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
        protected void LogWarning(string baseMessage)
        {
            Debug.LogWarning(string.Format("{0} Object type {1}. Unique key {2}. Current frame {3}.", baseMessage, GetType().FullName, uniqueKey, Time.frameCount));
        }

        [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
        protected void LogError(string baseMessage)
        {
            Debug.LogError(string.Format("{0} Object type {1}. Unique key {2}. Current frame {3}.", baseMessage, GetType().FullName, uniqueKey, Time.frameCount));
        }
    }
}
