using System;
using System.Collections.Generic;

namespace GarraVel
{
    public delegate void EvtDelegate();

    /// <summary>
    /// Global registry of listeners of one delegate type, keyed by event name.
    /// </summary>
    public static class EvtBaseStatic<TDelegate> where TDelegate : class
    {
        private static readonly Dictionary<string, List<TDelegate>> listeners = new Dictionary<string, List<TDelegate>>();

        public static void Register(string eventName, TDelegate cb)
        {
            List<TDelegate> list;
            if (!listeners.TryGetValue(eventName, out list))
            {
                listeners[eventName] = list = new List<TDelegate>();
            }
            list.Add(cb);
        }

        /// <summary>
        /// Removes one registration equal to cb; delegates with the same target and method are
        /// equal, so a fresh delegate removes the one registered before.
        /// </summary>
        public static void Unregister(string eventName, TDelegate cb)
        {
            List<TDelegate> list;
            if (listeners.TryGetValue(eventName, out list))
            {
                list.Remove(cb);
                if (list.Count == 0)
                {
                    listeners.Remove(eventName);
                }
            }
        }
    }
}
