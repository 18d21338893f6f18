/*
 * Routes Event objects by name to listener callbacks, ordered by integer priority, with ties kept
 * in registration order. Each name owns a ListenersSet, and its list is sorted lazily on the next
 * dispatch after a change, but only once some listener has used a non-zero priority. Listeners may
 * register or unregister while a dispatch for that name is running. Registration then swaps in a
 * fresh copy of the list, and unregistration only clears the callback, so the outermost dispatch
 * prunes the entry later. Dispatch ends by telling the event it has finished, including when no
 * listener exists for its name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarraVel
{
    public sealed class EventDispatcher : IEventDispatcher
    {
        public bool loggerEnabled = false;
        public int deepLimit = 64;

        /// <summary>
        /// Maps caller-chosen keys to priorities so listeners can be registered by key instead of
        /// by number; the name passed with a key is checked but not stored.
        /// </summary>
        private Dictionary<object, int> priorities = new Dictionary<object, int>();
        private readonly Dictionary<string, ListenersSet> listeners = new Dictionary<string, ListenersSet>();
        /// <summary>
        /// Total nesting depth of Dispatch calls across all names; ListenersSet.dispatching holds
        /// the depth for each name.
        /// </summary>
        private int dispatching;

        public EventDispatcher(string name)
        { }

        public void RegisterPriority(string name, int priority, object key)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("null or empty", "name");
            }
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            priorities[key] = priority;
        }

        public void Register(string name, Action<Event> listener, object priorityKey)
        {
            if (priorityKey == null)
            {
                throw new ArgumentNullException("priorityKey");
            }
            int priority;
            if (priorities.TryGetValue(priorityKey, out priority))
            {
                Register(name, listener, priority);
            }
            else
            {
                throw new ArgumentNullException("priorityKey has not been registered");
            }
        }

        public void Register(string name, Action<Event> listener, int priority)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("null or empty", "name");
            }
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }
            ListenersSet currentListeners;
            if (!listeners.TryGetValue(name, out currentListeners)) listeners[name] = currentListeners = new ListenersSet();
            var record = new EventDelegate() { callback = listener, priority = priority };
            // Once any listener uses a non-zero priority, this flag stays set for the set. Sets
            // where every priority is zero keep insertion order without sorting.
            if (priority != 0) currentListeners.customPriority = true;
            currentListeners.isDirty = true;
            // During a dispatch of this name, the running loop holds the old list. The new
            // listener therefore goes into a copy and first runs on the next dispatch.
            if (currentListeners.dispatching > 0)
            {
                currentListeners.list = new List<EventDelegate>(currentListeners.list);
            }
            currentListeners.list.Add(record);
        }

        /// <summary>
        /// index records each entry's position before sorting, so equal priorities keep
        /// registration order even though List.Sort is not stable.
        /// </summary>
        private class EventDelegate
        {
            public Action<Event> callback;
            public int priority;
            public int index;
        }

        private class ListenersSet
        {
            public int dispatching;
            public bool isDirty;
            public bool customPriority;
            public List<EventDelegate> list = new List<EventDelegate>();
        }

        public void Unregister(string name, Action<Event> listener)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("null or empty", "name");
            }
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }
            ListenersSet currentListeners;
            if (!listeners.TryGetValue(name, out currentListeners)) return;

            var list = currentListeners.list;
            // Removing entries would disturb the running loop, so the callback is only cleared
            // here and the outermost dispatch removes the entry later.
            if (currentListeners.dispatching > 0)
            {
                for (int i = 0, n = list.Count; i < n; i++)
                {
                    var data = list[i];
                    if (data.callback == listener)
                    {
                        data.callback = null;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0, n = list.Count; i < n; i++)
                {
                    var data = list[i];
                    if (data.callback == listener)
                    {
                        // Removing the last listener drops the whole set, which also resets its
                        // customPriority flag.
                        if (n == 1)
                        {
                            listeners.Remove(name);
                        }
                        else
                        {
                            list.RemoveAt(i);
                        }
                        break;
                    }
                }
            }
        }

        public void Dispatch(Event value)
        {
            string name = value.name;
            ListenersSet currentListeners;
            // With no listeners for the name, the event still gets its finish notice, so its
            // onHandle callback can still run.
            if (!listeners.TryGetValue(name, out currentListeners))
            {
                ((IEvent)value).OnFinishDispatch();
                return;
            }

            var list = currentListeners.list;
            if (currentListeners.customPriority && currentListeners.isDirty)
            {
                currentListeners.isDirty = false;
                for (int i = 0, n = list.Count; i < n; i++)
                {
                    list[i].index = i;
                }
                // The comparison delegate is created once and cached in sm. Example: priorities 5,
                // 0, 5 at indexes 0, 1, 2 sort to 0 (index 1), 5 (index 0), 5 (index 2), so lower
                // numbers run first.
                list.Sort(sm ?? (sm = CompareByPriorityAndIndex));
            }

            ++dispatching;
            ++currentListeners.dispatching;
            try
            {
                // The canceled flag is checked before each listener, so canceling skips every
                // listener after the current one.
                for (int i = 0, n = list.Count; i < n && !value.canceled; i++)
                {
                    var data = list[i];
                    if (data.callback != null)
                    {
                        data.callback(value);
                    }
                    else if (currentListeners.dispatching == 1)
                    {
                        // In the outermost dispatch, a nulled entry is removed here, and i and n are stepped back so the next
                        // element is not skipped.
                        list.RemoveAt(i);
                        --i;
                        --n;
                    }
                }
            }
            finally
            {
                // The finally keeps both counters balanced when a listener throws; in that case
                // the finish notice below is skipped.
                --currentListeners.dispatching;
                --dispatching;
            }

            ((IEvent)value).OnFinishDispatch();
        }

        public void Dispatch<T>(T value) where T : Event
        {
            Dispatch((Event)value);
        }

        private static Comparison<EventDelegate> sm;

        private static int CompareByPriorityAndIndex(EventDelegate a, EventDelegate b)
        {
            var aPriority = a.priority;
            var bPriority = b.priority;
            if (aPriority != bPriority)
            {
                return aPriority >= bPriority ? 1 : -1;
            }
            var aIndex = a.index;
            var bIndex = b.index;
            if (aIndex != bIndex)
            {
                return aIndex >= bIndex ? 1 : -1;
            }
            return 0;
        }

        public interface IEvent
        {
            void OnFinishDispatch();
        }
    }

    public static class EventDispatcherExtensions
    {
        /// <summary>
        /// Registers with priority 0, the default, which leaves the set unsorted.
        /// </summary>
        public static void Register(this IEventDispatcher dispatcher, string name, Action<Event> listener)
        {
            dispatcher.Register(name, listener, 0);
        }

        public static void Dispatch(this IEventDispatcher dispatcher, string name)
        {
            // Wraps the name in a plain Event, which is not cancelable and has no onHandle
            // callback.
            dispatcher.Dispatch(new Event(name));
        }
    }
}
