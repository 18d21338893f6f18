/*
 * Singleton that steps every registered action once per frame with Time.deltaTime and finishes
 * those that report isDone. Actions are keyed by uniqueKey in currentActions; while that
 * dictionary is being iterated, adds and removes are queued in actionsToAdd and actionsToRemove,
 * and the _arr_ flags on each action keep it from being queued twice. Removed actions are returned
 * to their pools through GiveBack only at the start of a later Update, via two swapped give-back
 * lists. It also keeps per-target lock counts and can abort, pause or resume actions by target or
 * by a component type on the target.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GarraVel
{
    public class ActionManager : MonoSingleton<ActionManager>
    {
        /// <summary>
        /// When set, Update returns at once: nothing is stepped, given back, removed or added that
        /// frame.
        /// </summary>
        public bool pause;
        [System.NonSerialized, HideInInspector]
        public int amountActions;

        /// <summary>
        /// True only while Update iterates currentActions; AddAction and RemoveAction defer their
        /// changes while it is set, because modifying a Dictionary inside its foreach throws.
        /// </summary>
        private bool isUnderUpdate = false;
        private Dictionary<ulong, BaseAction> currentActions = new Dictionary<ulong, BaseAction>();
        private List<BaseAction> actionsToAdd = new List<BaseAction>();
        private List<BaseAction> actionsToRemove = new List<BaseAction>();
        /// <summary>
        /// These two lists swap at the start of every Update and only the list swapped in is
        /// processed, so each list is handled every second Update. Trace: an action queued during
        /// Update N goes into the list processed at N; Update N+1 processes the other list, and
        /// Update N+2 gives the action back.
        /// </summary>
        private List<BaseAction> actionsToGiveBack = new List<BaseAction>();
        private List<BaseAction> actionsToGiveBack2 = new List<BaseAction>();
        /// <summary>
        /// Lock count per target; a target counts as locked while it has an entry, and
        /// BaseAction.Start skips OnEnter and registration for a locked target.
        /// </summary>
        private Dictionary<GameObject, int> lockedTargets = new Dictionary<GameObject, int>();

        //==============================================================
        // Public API
        //==============================================================
        public bool TargetIsLocked(GameObject target)
        {
            return lockedTargets.ContainsKey(target);
        }

        /// <summary>
        /// Returns a new list of the registered actions so callers can loop over them while
        /// aborting or removing; actions still waiting in actionsToAdd are not included.
        /// </summary>
        public List<BaseAction> CloneActionsCollection()
        {
            var result = new List<BaseAction>();

            foreach (var pair in currentActions)
            {
                result.Add(pair.Value);
            }

            return result;
        }

        private void Update()
        {
            // Время берётся из Time.
            var dt = Time.deltaTime;

            if (pause)
                return;

            // Swap first, so the list filled since the previous swap is left to collect and the
            // other one is given back now.
            var tmpList = actionsToGiveBack;
            actionsToGiveBack = actionsToGiveBack2;
            actionsToGiveBack2 = tmpList;

            var toGiveBackCount = actionsToGiveBack.Count;
            for (int i = 0; i < toGiveBackCount; ++i)
            {
                var action = actionsToGiveBack[i];

                // The flag is cleared before GiveBack so the same action can be queued for
                // give-back again after it is reused.
                if (action._arr_toGiveBack)
                {
                    action._arr_toGiveBack = false;
                    action.GiveBack();
                }
            }

            actionsToGiveBack.Clear();

            // From here until the loop ends, adds and removes from actions or their callbacks are
            // queued instead of touching currentActions.
            isUnderUpdate = true;

            foreach (var pair in currentActions)
            {
                var action = pair.Value;
                // Paused or inactive actions are not stepped but are still checked for isDone
                // below.
                if (action.active && !action.pause)
                {
                    action.Step(dt);
                }

                if (action.isDone)
                {
                    // Finish only acts on active actions: it calls OnExit and then removeAction,
                    // which is queued because isUnderUpdate is still set.
                    action.Finish();
                }
            }

            isUnderUpdate = false;

            // Queued removals are applied before queued additions; each removed action is queued
            // for give-back unless it already is.
            var toRemoveCount = actionsToRemove.Count;
            for (int i = 0; i < toRemoveCount; ++i)
            {
                var action = actionsToRemove[i];
                if (action._arr_ToRemove)
                {
                    action._arr_ToRemove = false;
                    if (!action._arr_toGiveBack)
                    {
                        action._arr_toGiveBack = true;
                        actionsToGiveBack.Add(action);
                    }

                    currentActions.Remove(action.uniqueKey);
                }
            }

            actionsToRemove.Clear();

            var toAddCount = actionsToAdd.Count;
            for (int i = 0; i < toAddCount; ++i)
            {
                var action = actionsToAdd[i];
                if (action._arr_toAdd)
                {
                    action._arr_toAdd = false;

                    // The action was aborted after being queued, or is already registered, so it is
                    // not added again. Its _arr_toAdd flag is still cleared.
                    if (!action.aborted && !currentActions.ContainsKey(action.uniqueKey)) // Так случилось, что его уже убили в апдейте.
                    {
                        currentActions.Add(action.uniqueKey, action);
                    }
                }
            }

            actionsToAdd.Clear();

            amountActions = currentActions.Count;
        }

        /// <summary>
        /// Registers an action. During Update it is queued once, guarded by _arr_toAdd, and applied
        /// after the step loop; otherwise it is added at once. An action whose uniqueKey is already
        /// registered is not added twice on either path.
        /// </summary>
        private void AddAction(BaseAction action)
        {
            if (isUnderUpdate)
            {
                if (action._arr_toAdd == false)
                {
                    action._arr_toAdd = true;
                    actionsToAdd.Add(action);
                }
            }
            else
            {
                if (!currentActions.ContainsKey(action.uniqueKey))
                {
                    currentActions.Add(action.uniqueKey, action);
                }
            }
        }

        /// <summary>
        /// Unregisters an action and reports whether it was registered. During Update the removal
        /// is only queued, so the result is whether the action is still in currentActions at that
        /// moment; outside Update it is removed at once. Either way the action ends up in a
        /// give-back list, and BaseAction.Abort uses the result to decide whether onAbort runs.
        /// </summary>
        private bool RemoveAction(BaseAction action)
        {
            if (isUnderUpdate)
            {
                if (!action._arr_ToRemove)
                {
                    action._arr_ToRemove = true;
                    actionsToRemove.Add(action);
                }

                return currentActions.ContainsKey(action.uniqueKey);
            }
            else
            {
                if (!action._arr_toGiveBack)
                {
                    action._arr_toGiveBack = true;
                    actionsToGiveBack.Add(action);
                }

                return currentActions.Remove(action.uniqueKey);
            }
        }

        /// <summary>
        /// Aborts each action on target whose tag equals the given tag, or all of them when tag is
        /// null or empty. During Update, Abort is called inside the loop because the removal it
        /// triggers is only queued. Outside Update, matches are collected first because each Abort
        /// removes its action from currentActions at once.
        /// </summary>
        private void Abort(GameObject target, string tag = null)
        {
            if (target == null)
            {
                throw new System.ArgumentNullException("target can't be null");
            }

            if (isUnderUpdate)
            {
                foreach (var pair in currentActions)
                {
                    var action = pair.Value;
                    if (action.target == target && (string.IsNullOrEmpty(tag) || tag == action.tag))
                    {
                        action.Abort(0);
                    }
                }
            }
            else
            {
                var actionsToAbort = new System.Collections.ArrayList();

                foreach (var pair in currentActions)
                {
                    var action = pair.Value;
                    if (action.target == target && (string.IsNullOrEmpty(tag) || tag == action.tag))
                    {
                        // OnExit clears active, and Abort only acts on active actions, so OnExit
                        // runs after Abort.
                        actionsToAbort.Add(action);
                    }
                }

                foreach (BaseAction a in actionsToAbort)
                {
                    a.Abort(0);
                    a.OnExit();
                }

                actionsToAbort.Clear();
            }
        }

        /// <summary>
        /// Adds one lock for target; a null or destroyed target fails Unity's bool check and is
        /// ignored.
        /// </summary>
        private void lockTarget(GameObject target)
        {
            if (target)
            {
                if (lockedTargets.ContainsKey(target))
                {
                    lockedTargets[target]++;
                }
                else
                {
                    lockedTargets.Add(target, 1);
                }
            }
        }

        /// <summary>
        /// Removes one lock, dropping the entry when the count would reach zero; e.g. two
        /// LockTarget calls need two UnlockTarget calls before TargetIsLocked returns false. The
        /// target must already be locked, or the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        private void unlockTarget(GameObject target)
        {
            if (target)
            {
                if (lockedTargets[target] > 1)
                {
                    lockedTargets[target]--;
                }
                else
                {
                    lockedTargets.Remove(target);
                }
            }
        }

        //==============================================================
        // Public API
        //==============================================================
        public static void addAction(BaseAction action)
        {
            if (exists)
            {
                instance.AddAction(action);
            }
        }

        public static bool removeAction(BaseAction action)
        {
            return self != null && instance.RemoveAction(action);
        }

        /// <summary>
        /// Aborts every action on target whatever its tag.
        /// </summary>
        public static void AbortTarget(GameObject target)
        {
            if (self != null)
            {
                instance.Abort(target);
            }
        }

        public static void LockTarget(GameObject target)
        {
            if (self != null)
            {
                instance.lockTarget(target);
            }
        }

        public static void UnlockTarget(GameObject target)
        {
            if (self != null)
            {
                instance.unlockTarget(target);
            }
        }

        /// <summary>
        /// Aborts only the actions on target with this tag; a null or empty tag aborts all of them.
        /// </summary>
        public static void AbortTarget(GameObject target, string tag)
        {
            if (self != null)
            {
                instance.Abort(target, tag);
            }
        }

        /// <summary>
        /// Pauses each registered action whose target has a T component; ActionManager.Update then
        /// skips stepping it.
        /// </summary>
        public static void Pause<T>() where T : Component
        {
            if (self != null)
            {
                instance.PauseComponent<T>();
            }
        }

        public static void Resume<T>() where T : Component
        {
            if (self != null)
            {
                instance.ResumeComponent<T>();
            }
        }

        /// <summary>
        /// Pauses each listed component type in turn; the overloads differ only in how many types
        /// they take.
        /// </summary>
        public static void PauseTypes<T1, T2, T3>()
            where T1 : Component
            where T2 : Component
            where T3 : Component
        {
            if (self != null)
            {
                instance.PauseComponent<T1>();
                instance.PauseComponent<T2>();
                instance.PauseComponent<T3>();
            }
        }

        public static void PauseTypes<T1, T2, T3, T4>()
            where T1 : Component
            where T2 : Component
            where T3 : Component
            where T4 : Component
        {
            if (self != null)
            {
                instance.PauseComponent<T1>();
                instance.PauseComponent<T2>();
                instance.PauseComponent<T3>();
                instance.PauseComponent<T4>();
            }
        }


        public static void PauseTypes<T1, T2, T3, T4, T5>()
            where T1 : Component
            where T2 : Component
            where T3 : Component
            where T4 : Component
            where T5 : Component
        {
            if (self != null)
            {
                instance.PauseComponent<T1>();
                instance.PauseComponent<T2>();
                instance.PauseComponent<T3>();
                instance.PauseComponent<T4>();
                instance.PauseComponent<T5>();
            }
        }

        /// <summary>
        /// Resumes each listed component type in turn, mirroring PauseTypes.
        /// </summary>
        public static void ResumeTypes<T1, T2, T3>()
            where T1 : Component
            where T2 : Component
            where T3 : Component
        {
            if (self != null)
            {
                instance.ResumeComponent<T1>();
                instance.ResumeComponent<T2>();
                instance.ResumeComponent<T3>();
            }
        }

        public static void ResumeTypes<T1, T2, T3, T4>()
            where T1 : Component
            where T2 : Component
            where T3 : Component
            where T4 : Component
        {
            if (self != null)
            {
                instance.ResumeComponent<T1>();
                instance.ResumeComponent<T2>();
                instance.ResumeComponent<T3>();
                instance.ResumeComponent<T4>();
            }
        }

        public static void ResumeTypes<T1, T2, T3, T4, T5>()
            where T1 : Component
            where T2 : Component
            where T3 : Component
            where T4 : Component
            where T5 : Component
        {
            if (self != null)
            {
                instance.ResumeComponent<T1>();
                instance.ResumeComponent<T2>();
                instance.ResumeComponent<T3>();
                instance.ResumeComponent<T4>();
                instance.ResumeComponent<T5>();
            }
        }

        public static void PauseTypes<T1, T2>()
            where T1 : Component
            where T2 : Component
        {
            if (self != null)
            {
                instance.PauseComponent<T1>();
                instance.PauseComponent<T2>();
            }
        }

        public static void ResumeTypes<T1, T2>()
            where T1 : Component
            where T2 : Component
        {
            if (self != null)
            {
                instance.ResumeComponent<T1>();
                instance.ResumeComponent<T2>();
            }
        }

        /// <summary>
        /// The actions are copied first because each Abort outside Update removes its action from
        /// currentActions, which would break the enumeration. Token 0 makes each abort apply
        /// whatever the action's current token.
        /// </summary>
        public static void AbortAllActions()
        {
            if (self != null)
            {
                var actionArray = new List<BaseAction>();
                foreach (var action in instance.currentActions)
                {
                    actionArray.Add(action.Value);
                }

                foreach (var action in actionArray)
                {
                    action.Abort(0);
                }
            }
        }

        /// <summary>
        /// GetComponent looks only at the target GameObject itself, so a T on a child or parent
        /// does not count. Actions still queued in actionsToAdd are not paused.
        /// </summary>
        private void PauseComponent<T>() where T : Component
        {
            foreach (var pair in currentActions)
            {
                var target = pair.Value.target;
                if (target != null && target.GetComponent<T>() != null)
                {
                    pair.Value.pause = true;
                }
            }
        }

        /// <summary>
        /// Clears pause on the same actions PauseComponent would pause, whether or not they were
        /// paused by it.
        /// </summary>
        private void ResumeComponent<T>() where T : Component
        {
            foreach (var pair in currentActions)
            {
                var target = pair.Value.target;
                if (target != null && target.GetComponent<T>() != null)
                {
                    pair.Value.pause = false;
                }
            }
        }
    }
}
