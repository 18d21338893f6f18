/*
 * Runs actions from a single MonoBehaviour on the shared game object. Frame-timed tasks count down
 * by Time.deltaTime and repeat a set number of times. Precise tasks fire once, when the frame time
 * reaches a given DateTime. Callers reach the component through Instance, which finds it on
 * SharedGameObject.Instance or adds it there. They add tasks with Schedule or PreciseSchedule and
 * cancel or retime them by delegate, by delegate target or by tag. Update walks the lists once per
 * frame with isUpdated set: new tasks wait in the ToAdd lists and frame-timed cancellations only
 * clear actions, so the frame-timed list changes only inside Update's own loop. Finished and
 * cancelled task objects are pooled and reused by later Schedule calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarraVel;
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedMember.Global
namespace GarraVel
{
    public class Scheduler : MonoBehaviour
    {
        public const int CALL_ONLY_ONCE = 0;
        public const int REPEATS_INFINITELY = -1;
        private static Scheduler instance;
        private static bool appQuits;
        /// <summary>
        /// Returns null when no scheduler is cached and the application is quitting, or when
        /// SharedGameObject.Instance gives null. Unity's overloaded == treats a destroyed component
        /// as null, so after the scheduler is destroyed the next access looks it up or adds it
        /// again.
        /// </summary>
        public static Scheduler Instance
        {
            get
            {
                if (instance == null && !appQuits)
                {
                    GameObject container = SharedGameObject.Instance;
                    // Editor PlayMode terminated.
                    if (container == null) return null;

                    // Reuses a Scheduler already on the container before adding one, so the shared
                    // object carries one component.
                    instance = container.GetComponent<Scheduler>();
                    if (instance == null)
                    {
                        // Add management component.
                        instance = container.AddComponent<Scheduler>();
                    }
                }

                return instance;
            }
        }

        #region Properties

        /// <summary>
        /// Counts only the frame-timed list being run. Tasks queued in tasksToAdd and precise tasks
        /// are not included, while cancelled entries whose action was cleared still count until
        /// Update removes them.
        /// </summary>
        public Int32 PendingTasksCount
        {
            get
            {
                return tasks.Count;
            }
        }

        #endregion

        #region General

        /// <summary>
        /// True only while Update runs. It routes new tasks to tasksToAdd and switches cancellation
        /// to clearing actions, so the indices in Update's loop stay valid.
        /// </summary>
        private bool
                    isUpdated = false;

        /// <summary>
        /// tasks is the list Update advances, tasksToAdd holds tasks created during Update until
        /// the loop ends, and tasksPool holds cleared Task objects that Schedule reuses from the
        /// end.
        /// </summary>
        private readonly List<Task>
                            tasks = new List<Task>(),
                            tasksPool = new List<Task>(),
                            tasksToAdd = new List<Task>();


        /// <summary>
        /// The body is empty; the work happens when the caller evaluates Scheduler.Instance to
        /// reach it.
        /// </summary>
        public void Required()
        {
            // Just calling this method should create Instance.
        }

        #endregion

        #region Scheduling

        /// <summary>
        /// Calls the action every frame until it is unscheduled.
        /// </summary>
        public void Schedule(Action action)
        {
            // With delay 0 the countdown is at or below zero after every frame, so the task fires
            // on each Update. REPEATS_INFINITELY keeps it from being decremented or removed.
            this.Schedule(action, 0f, REPEATS_INFINITELY);
        }

        /// <summary>
        /// repeats 0 (CALL_ONLY_ONCE) makes the first firing the last one.
        /// </summary>
        public void Schedule(Action action, Single delay)
        {
            this.Schedule(action, delay, 0, null);
        }

        public void Schedule(Action action, Single delay, Int32 repeats)
        {
            this.Schedule(action, delay, repeats, null);
        }

        public void Schedule(Action action, Single delay, object tag)
        {
            this.Schedule(action, delay, 0, tag);
        }


        public void Schedule(Action action, Single delay, Int32 repeats, object tag)
        {
           // minFramesCount 0 lets the delay alone decide when the task first fires.
           this.Schedule(action, delay, 0, repeats, tag);
        }

        /// <summary>
        /// Scheduling the same delegate twice creates two independent tasks, and each one fires. A
        /// null action throws ArgumentNullException before any list is touched.
        /// </summary>
        public void Schedule(Action action, Single delay, UInt32 minFramesCount, Int32 repeats, object tag)
        {
            if (action != null)
            {
                Task task;
                if (tasksPool.Count > 0)
                {
                    Int32 index = tasksPool.Count - 1;
                    task = tasksPool[index];
                    tasksPool.RemoveAt(index);
                }
                else
                {
                    task = new Task();
                }

                task.action = action;
                task.totalTime = delay;
                task.timeLeft = delay;
                task.framesCount = 0;
                task.minFramesCount = minFramesCount;
                task.repeats = repeats;
                task.tag = tag;

                // During Update the task waits in tasksToAdd and joins tasks after the loop. In
                // both branches its first countdown step happens on the next Update.
                if (isUpdated)
                {
                    tasksToAdd.Add(task);
                }
                else
                {
                    tasks.Add(task);
                }
            }
            else
            {
                throw new ArgumentNullException("Action argument can't be null.");
            }
        }

        /// <summary>
        /// Retimes every running or pending task whose delegate equals action (delegate equality
        /// compares target and method). The countdown restarts from delay and repeats is replaced,
        /// while framesCount and minFramesCount are kept. Entries whose action was already cleared
        /// never match, and finding no match does nothing.
        /// </summary>
        public void Reschedule(Action action, Single delay, Int32 repeats)
        {
            if (action != null)
            {
                for (Int32 i = 0, count = tasks.Count; i < count; i++)
                {
                    Task task = tasks[i];
                    if (task.action == action)
                    {
                        task.timeLeft = delay;
                        task.totalTime = delay;
                        task.repeats = repeats;
                    }
                }

                for (Int32 i = 0, count = tasksToAdd.Count; i < count; i++)
                {
                    Task task = tasksToAdd[i];
                    if (task.action == action)
                    {
                        task.timeLeft = delay;
                        task.totalTime = delay;
                        task.repeats = repeats;
                    }
                }
            }
            else
            {
                throw new ArgumentNullException("Action argument can't be null.");
            }
        }

        /// <summary>
        /// Matches on the delegate's Target by reference. A delegate to a static method has a null
        /// Target, so it never matches the non-null target this method requires.
        /// </summary>
        public void RescheduleForTarget(object target, Single delay, Int32 repeats)
        {
            if (target != null)
            {
                for (Int32 i = 0, count = tasks.Count; i < count; i++)
                {
                    Task task = tasks[i];
                    if (task.action != null && task.action.Target == target)
                    {
                        task.timeLeft = delay;
                        task.totalTime = delay;
                        task.repeats = repeats;
                    }
                }

                for (Int32 i = 0, count = tasksToAdd.Count; i < count; i++)
                {
                    Task task = tasksToAdd[i];
                    if (task.action != null && task.action.Target == target)
                    {
                        task.timeLeft = delay;
                        task.totalTime = delay;
                        task.repeats = repeats;
                    }
                }
            }
            else
            {
                throw new ArgumentNullException("Target object can't be null.");
            }
        }

        /// <summary>
        /// Tags match by reference only: two boxes of the same int, or two equal but separate
        /// string instances, are different tags.
        /// </summary>
        public void RescheduleForTag(object tag, Single delay, Int32 repeats)
        {
            if (tag != null)
            {
                for (Int32 i = 0, count = tasks.Count; i < count; i++)
                {
                    Task task = tasks[i];
                    if (object.ReferenceEquals(task.tag, tag))
                    {
                        task.timeLeft = delay;
                        task.totalTime = delay;
                        task.repeats = repeats;
                    }
                }

                for (Int32 i = 0, count = tasksToAdd.Count; i < count; i++)
                {
                    Task task = tasksToAdd[i];
                    if (object.ReferenceEquals(task.tag, tag))
                    {
                        task.timeLeft = delay;
                        task.totalTime = delay;
                        task.repeats = repeats;
                    }
                }
            }
            else
            {
                throw new ArgumentNullException("Tag object can't be null.");
            }
        }

        /// <summary>
        /// Outside Update, matching entries go straight back to the pool. Inside it, pending
        /// entries are pooled and running ones only lose their action, so Update drops them without
        /// invoking them when it next reaches them. The loops that remove entries also sweep out
        /// entries whose action was cleared earlier.
        /// </summary>
        public void Unschedule(Action action)
        {
            if (action != null)
            {
                // Cancel all pending tasks.
                if (isUpdated)
                {
                    for (Int32 i = 0, count = tasksToAdd.Count; i < count; i++)
                    {
                        Task task = tasksToAdd[i];
                        if (task.action == action || task.action == null)
                        {
                            task.action = null;
                            task.tag = null;
                            // RemoveAt shifts later entries left, so i and count step back by one
                            // and the same index is checked again.
                            tasksToAdd.RemoveAt(i);
                            tasksPool.Add(task);
                            i--;
                            count--;
                        }
                    }

                    for (Int32 i = 0, count = tasks.Count; i < count; i++)
                    {
                        Task task = tasks[i];
                        if (task.action == action)
                        {
                            // Just nuke the action... task entry will be removed on next update step.
                            task.action = null;
                        }
                    }
                }
                else
                {
                    // Remove directly from collection in this moment is safe.
                    for (Int32 i = 0, count = tasks.Count; i < count; i++)
                    {
                        Task task = tasks[i];
                        if (task.action == action || task.action == null)
                        {
                            task.action = null;
                            task.tag = null;
                            tasks.RemoveAt(i);
                            tasksPool.Add(task);
                            i--;
                            count--;
                        }
                    }
                }
            }
            else
            {
                throw new ArgumentNullException("Action argument can't be null.");
            }
        }

        /// <summary>
        /// Cancels by the delegate's Target reference and handles a running Update the same way
        /// Unschedule does.
        /// </summary>
        public void UnscheduleAllForTarget(object obj)
        {
            if (obj != null)
            {
                // Cancel all pending tasks.
                if (isUpdated)
                {
                    for (Int32 i = 0, count = tasksToAdd.Count; i < count; i++)
                    {
                        Task task = tasksToAdd[i];
                        if (task.action == null || object.ReferenceEquals(task.action.Target, obj))
                        {
                            task.action = null;
                            task.tag = null;
                            tasksToAdd.RemoveAt(i);
                            tasksPool.Add(task);
                            i--;
                            count--;
                        }
                    }

                    for (Int32 i = 0, count = tasks.Count; i < count; i++)
                    {
                        Task task = tasks[i];
                        if (task.action != null && task.action.Target == obj)
                        {
                            // Just nuke the action... task entry will be removed on next update step.
                            task.action = null;
                        }
                    }
                }
                else
                {
                    // Remove directly from collection in this moment is safe.
                    for (Int32 i = 0, count = tasks.Count; i < count; i++)
                    {
                        Task task = tasks[i];
                        if (task.action == null || task.action.Target == obj)
                        {
                            task.action = null;
                            task.tag = null;
                            tasks.RemoveAt(i);
                            tasksPool.Add(task);
                            i--;
                            count--;
                        }
                    }
                }
            }
            else
            {
                throw new ArgumentNullException("Object argument can't be null.");
            }
        }

        /// <summary>
        /// Cancels by tag reference; entries scheduled with a null tag never match.
        /// </summary>
        public void UnscheduleAllForTag(object tag)
        {
            if (tag != null)
            {
                // Cancel all pending tasks.
                if (isUpdated)
                {
                    for (Int32 i = 0, count = tasksToAdd.Count; i < count; i++)
                    {
                        Task task = tasksToAdd[i];
                        if (object.ReferenceEquals(task.tag, tag))
                        {
                            task.action = null;
                            task.tag = null;
                            tasksToAdd.RemoveAt(i);
                            tasksPool.Add(task);
                            i--;
                            count--;
                        }
                    }

                    for (Int32 i = 0, count = tasks.Count; i < count; i++)
                    {
                        Task task = tasks[i];
                        if (object.ReferenceEquals(task.tag, tag))
                        {
                            // Just nuke the action... task entry will be removed on next update step.
                            task.action = null;
                        }
                    }
                }
                else
                {
                    // Remove directly from collection in this moment is safe.
                    for (Int32 i = 0, count = tasks.Count; i < count; i++)
                    {
                        Task task = tasks[i];
                        if (task.action == null || object.ReferenceEquals(task.tag, tag))
                        {
                            task.action = null;
                            task.tag = null;
                            tasks.RemoveAt(i);
                            tasksPool.Add(task);
                            i--;
                            count--;
                        }
                    }
                }
            }
            else
            {
                throw new ArgumentNullException("Object tag can't be null.");
            }
        }

        public void UnscheduleAll()
        {
            // Clears only one list depending on isUpdated: during an update the running tasks stay
            // in place with their actions cleared, and outside one tasksToAdd is left as is.
            if (isUpdated)
            {
                // Cancel all pending tasks.
                for (Int32 i = 0, count = tasksToAdd.Count; i < count; i++)
                {
                    Task task = tasksToAdd[i];
                    task.action = null;
                    task.tag = null;
                    tasksPool.Add(task);
                }

                tasksToAdd.Clear();

                for (Int32 i = 0, count = tasks.Count; i < count; i++)
                {
                    // Just nuke the action... task entry will be removed on next update step.
                    tasks[i].action = null;
                }
            }
            else
            {
                for (Int32 i = 0, count = tasks.Count; i < count; i++)
                {
                    Task task = tasks[i];
                    task.action = null;
                    task.tag = null;
                    tasksPool.Add(task);
                }
                tasks.Clear();
            }
        }

        /// <summary>
        /// Advances every frame-timed task by Time.deltaTime, then fires the precise tasks that are
        /// due, then clears isUpdated and merges the tasks queued meanwhile. Entering again while
        /// isUpdated is still set throws instead of making a second pass over the same lists.
        /// </summary>
        void Update()
        {
            if (isUpdated)
            {
                throw new InvalidOperationException("Other update in progress.");
            }

            isUpdated = true;

            Single dt = Time.deltaTime;

            for (Int32 i = 0, count = tasks.Count; i < count; i++)
            {
                Task task = tasks[i];

                // framesCount is never reset, so minFramesCount only holds back the first firing;
                // after that the count already exceeds it.
                task.timeLeft -= dt;
                task.framesCount++;
                // A task waits while it still has an action and either time remains or too few
                // frames have passed. Example: delay 0.5 with 0.2 s frames leaves 0.3, then 0.1,
                // then -0.1, so the task fires on the third frame. An entry with a cleared action
                // never waits.
                if (task.action != null && (task.timeLeft > 0f || task.framesCount < task.minFramesCount))
                {
                    continue;
                }

                // The countdown reloads from totalTime instead of keeping the overshoot, so the
                // -0.1 above is dropped and the next firing again takes three 0.2 s frames.
                task.timeLeft = task.totalTime;

                Action action = task.action;

                // Check if action is done and its the last run.
                bool actionDone = false;
                // repeats counts the firings still owed after this one. 0 makes this the final
                // run, a positive value is decremented, and a negative value such as
                // REPEATS_INFINITELY never changes. Example: repeats 2 fires three times. A final
                // task is pooled and removed before its action runs.
                if (action == null || task.repeats == 0)
                {
                    actionDone = true;
                    task.action = null;
                    task.tag = null;

                    tasksPool.Add(task);
                    tasks.RemoveAt(i);
                    i--;
                    count--;
                }
                else if (task.repeats > 0)
                {
                    task.repeats--;
                }

                if (action != null)
                {
                    try
                    {
                        action();
                    }
                    catch (Exception exception)
                    {
                        // An exception from a repeating task cancels it. Exceptions from a final
                        // run are logged as well.
                        Debug.LogException(exception);
                        // i still points at this task, because calls made from inside an action
                        // never add or remove entries in tasks during Update.
                        if (!actionDone)
                        {
                            task.action = null;
                            task.tag = null;

                            tasksPool.Add(task);
                            tasks.RemoveAt(i);
                            i--;
                            count--;
                        }
                    }
                }
            }

            // precise tasks
            if (preciseTasks.Count > 0)
            {
                // Precise tasks are appended unsorted, so the list is sorted by fire time before
                // the scan. List.Sort is not stable, so tasks with equal fire times may run in
                // either order.
                if (preciseTaskQueueIsDirty)
                {
                    preciseTaskQueueIsDirty = false;

                    preciseTasks.Sort(SortPreciseTaskByFireTime);
                }

                DateTime frameUTCTime = TimeUtils.CurrentFrameTime;
                for (int i = 0; i < preciseTasks.Count; i++)
                {
                    PreciseTask task = preciseTasks[i];
                    // The list is in ascending fire time, so the scan stops at the first task not
                    // yet due. The action is copied out before Invalidate clears it, and the entry
                    // is pooled and removed before it runs, so a precise task never fires twice.
                    if (task.action == null || task.fireTime <= frameUTCTime)
                    {
                        Action action = task.action;

                        task.Invalidate();
                        preciseTasksPool.Add(task);

                        preciseTasks.RemoveAt(i);
                        i--;

                        if (action != null)
                        {
                            try
                            {
                                action();
                            }
                            catch (Exception exception)
                            {
                                Debug.LogException(exception);
                            }
                        }

                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Cleared before the merge so that Schedule calls from this point on go straight into
            // tasks.
            isUpdated = false;

            // Add new tasks.
            if (tasksToAdd.Count > 0)
            {
                // Tasks added during this frame join the list here and get their first countdown
                // step on the next Update.
                for (Int32 i = 0, count = tasksToAdd.Count; i < count; i++)
                {
                    tasks.Add(tasksToAdd[i]);
                }
                tasksToAdd.Clear();
            }

            // precise task add delayed
            if(preciseTasksToAdd.Count >0)
            {
                for (int i = 0, count = preciseTasksToAdd.Count; i < count; i++)
                {
                    preciseTasks.Add(preciseTasksToAdd[i]);
                }
                // Appended tasks may be due earlier than ones already queued, so the list is
                // flagged for sorting on the next Update.
                this.preciseTaskQueueIsDirty = true;
                preciseTasksToAdd.Clear();
            }
        }

        void OnDestroy()
        {
            // Editor quirk. Scripts are usually reloaded when going to editmode, but sometimes when pausing the editor, Update function is still executed
            // once more but without Start having been called (won't even appear in the Call Stack). This leads to isUpdating being true even when no
            // update should be running.
            if (isUpdated)
            {
                Debug.LogError("Internal error. This never should happend. OnDestroy can't be called when Update was not finished.");
                isUpdated = false;
            }

            // Clears every running task's action and returns it to the pool, then drops the pool.
            UnscheduleAll();
            tasksPool.Clear();
        }

        void OnApplicationQuit()
        {
            // Set while the application quits so Instance stops finding or creating a scheduler;
            // OnApplicationQuitInterrupt clears it again.
            appQuits = true;
        }

        void OnApplicationQuitInterrupt()
        {
            appQuits = false;
        }

        #endregion

        /// <summary>
        /// One frame-timed entry. totalTime is the interval reloaded after each firing and timeLeft
        /// the running countdown. framesCount counts Update passes since scheduling, and repeats
        /// holds the firings still owed (negative for unlimited). Objects are recycled through
        /// tasksPool, so Schedule reassigns every field.
        /// </summary>
        private class Task
        {
            public Action action;
            public float totalTime;
            public float timeLeft;
            public uint framesCount;
            public uint minFramesCount;
            public int repeats;
            public object tag;
        }

        #region precise scheduling

        /// <summary>
        /// Same three-list layout as the frame-timed tasks: Update scans preciseTasks,
        /// preciseTasksToAdd holds tasks created during Update, and preciseTasksPool keeps
        /// invalidated entries for reuse.
        /// </summary>
        readonly List<PreciseTask> preciseTasks = new List<PreciseTask>();
        readonly List<PreciseTask> preciseTasksToAdd = new List<PreciseTask>();
        readonly List<PreciseTask> preciseTasksPool = new List<PreciseTask>();

        private class PreciseTask
        {
            public Action action;
            public DateTime fireTime;
            public object tag;

            /// <summary>
            /// Clears the delegate and tag so a pooled entry holds no reference to them, and resets
            /// fireTime to its default.
            /// </summary>
            public void Invalidate()
            {
                this.action = null;
                this.fireTime = default(DateTime);
                this.tag = null;
            }
        }

        bool preciseTaskQueueIsDirty;

        public void PreciseSchedule(Action action, DateTime utcDateTime)
        {
            PreciseSchedule(action, utcDateTime, null);
        }

        /// <summary>
        /// The task fires once, on the first Update whose TimeUtils.CurrentFrameTime is at or past
        /// utcDateTime, so a time already past fires on the next Update. A task added during Update
        /// waits in preciseTasksToAdd and fires no earlier than the following frame.
        /// </summary>
        public void PreciseSchedule(Action action, DateTime utcDateTime, object tag)
        {
            if (action != null)
            {
                PreciseTask task;
                if (preciseTasksPool.Count > 0)
                {
                    Int32 index = preciseTasksPool.Count - 1;
                    task = preciseTasksPool[index];
                    preciseTasksPool.RemoveAt(index);
                }
                else
                {
                    task = new PreciseTask();
                }

                task.action = action;
                task.fireTime = utcDateTime;
                task.tag = tag;

                if (isUpdated)
                {
                    this.preciseTasksToAdd.Add(task);
                }
                else
                {
                    preciseTasks.Add(task);
                    this.preciseTaskQueueIsDirty = true;
                }
            }
            else
            {
                throw new ArgumentNullException("Action argument can't be null.");
            }
        }

        /// <summary>
        /// Removes every entry whose delegate equals action from both the scanned list and the
        /// pending list, pooling each one. Removal keeps the remaining entries in order, so no
        /// re-sort is needed.
        /// </summary>
        public void PreciseUnschedule(Action action)
        {
            for (int i = 0, count = preciseTasks.Count; i < count; i++)
            {
                PreciseTask task = preciseTasks[i];
                if (task.action == action)
                {
                    task.Invalidate();
                    preciseTasksPool.Add(task);
                    preciseTasks.RemoveAt(i);
                    i--;
                    count--;
                }
            }

            for (int i = 0, count = preciseTasksToAdd.Count; i < count; i++)
            {
                PreciseTask task = preciseTasksToAdd[i];
                if (task.action == action)
                {
                    task.Invalidate();
                    preciseTasksPool.Add(task);
                    preciseTasksToAdd.RemoveAt(i);
                    i--;
                    count--;
                }
            }
        }

        /// <summary>
        /// A null target returns quietly here, whereas UnscheduleAllForTarget throws. Static-method
        /// delegates have a null Target and are never removed by this call.
        /// </summary>
        public void PreciseUnscheduleAllForTarget(object target)
        {
            if (target == null)
            {
                return;
            }

            for (int i = 0, count = preciseTasks.Count; i < count; i++)
            {
                PreciseTask task = preciseTasks[i];
                if (task.action != null && object.ReferenceEquals(task.action.Target, target))
                {
                    task.Invalidate();
                    preciseTasksPool.Add(task);
                    preciseTasks.RemoveAt(i);
                    i--;
                    count--;
                }
            }

            for (int i = 0, count = preciseTasksToAdd.Count; i < count; i++)
            {
                PreciseTask task = preciseTasksToAdd[i];
                if (task.action != null && object.ReferenceEquals(task.action.Target, target))
                {
                    task.Invalidate();
                    preciseTasksPool.Add(task);
                    preciseTasksToAdd.RemoveAt(i);
                    i--;
                    count--;
                }
            }
        }

        public void PreciseUnscheduleAllForTag(object tag)
        {
            if (tag == null)
            {
                return;
            }

            for (int i = 0, count = preciseTasks.Count; i < count; i++)
            {
                PreciseTask task = preciseTasks[i];
                if (object.ReferenceEquals(task.tag, tag))
                {
                    task.Invalidate();
                    preciseTasksPool.Add(task);
                    preciseTasks.RemoveAt(i);
                    i--;
                    count--;
                }
            }

            for (int i = 0, count = preciseTasksToAdd.Count; i < count; i++)
            {
                PreciseTask task = preciseTasksToAdd[i];
                if (object.ReferenceEquals(task.tag, tag))
                {
                    task.Invalidate();
                    preciseTasksPool.Add(task);
                    preciseTasksToAdd.RemoveAt(i);
                    i--;
                    count--;
                }
            }
        }

        /// <summary>
        /// Entries from preciseTasks go back to the pool; pending ones are only invalidated and
        /// then dropped with the list.
        /// </summary>
        public void PreciseUnscheduleAll()
        {
            for (int i = 0, count = preciseTasks.Count; i < count; i++)
            {
                PreciseTask task = preciseTasks[i];
                task.Invalidate();
                preciseTasksPool.Add(task);
            }
            preciseTasks.Clear();

            for (int i = 0, count = preciseTasksToAdd.Count; i < count; i++)
            {
                PreciseTask task = preciseTasksToAdd[i];
                task.Invalidate();
            }
            preciseTasksToAdd.Clear();
        }

        /// <summary>
        /// Orders by ascending fire time, so the earliest task sits at index 0, where Update's scan
        /// starts.
        /// </summary>
        int SortPreciseTaskByFireTime(PreciseTask a, PreciseTask b)
        {
            return a.fireTime.CompareTo(b.fireTime);
        }

        #endregion
    }
}
