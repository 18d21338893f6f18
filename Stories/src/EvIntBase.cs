/*
 * Keeps a static table for each delegate type that maps 64-bit event keys to lists of listeners.
 * Every add and remove is copied into the shared EvIntDebug.allListeners table. Register creates a
 * key's list the first time the key is used. Unregister touches the debug copy only when the typed
 * list actually held the listener. Enumerate gives derived classes a snapshot array of one key's
 * listeners to call.
 */
using System.Collections.Generic;

public delegate void EvIntDelegate();
public delegate void EvIntDelegate<T1>(T1 arg1);
public delegate void EvIntDelegate<T1, T2>(T1 arg1, T2 arg2);
public delegate void EvIntDelegate<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);
public delegate void EvIntDelegate<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);
public delegate void EvIntDelegate<T1, T2, T3, T4, T5>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5);

/// <summary>
/// Listeners of one delegate type keyed by an integer event id, optionally with a subject hash in
/// the low 32 bits (see EvInt.Notify). EvIntDebug.allListeners mirrors every registration.
/// </summary>
public abstract class EvIntBase<TDelegate> where TDelegate : class
{
    /// <summary>
    /// The field is static in a generic class, so each closed TDelegate type gets its own table.
    /// Lists are never taken out, so a key whose listeners have all left keeps an empty list.
    /// Registering the same listener twice stores it twice, and it then shows up twice in
    /// Enumerate.
    /// </summary>
    static readonly Dictionary<ulong, List<TDelegate>> listeners = new Dictionary<ulong, List<TDelegate>>();

    static public void Register(ulong eventName, TDelegate listener)
    {
        List<TDelegate> list;
        if (!listeners.TryGetValue(eventName, out list))
        {
            listeners[eventName] = list = new List<TDelegate>();
        }
        list.Add(listener);

        List<object> debugList;
        if (!EvIntDebug.allListeners.TryGetValue(eventName, out debugList))
        {
            EvIntDebug.allListeners[eventName] = debugList = new List<object>();
        }
        debugList.Add(listener);
    }

    /// <summary>
    /// List.Remove takes out only the first match, so a listener registered twice needs two
    /// Unregister calls. An unknown key or an unknown listener leaves both tables unchanged.
    /// </summary>
    static public void Unregister(ulong eventName, TDelegate listener)
    {
        List<TDelegate> list;
        if (listeners.TryGetValue(eventName, out list) && list.Remove(listener))
        {
            List<object> debugList;
            if (EvIntDebug.allListeners.TryGetValue(eventName, out debugList))
            {
                debugList.Remove(listener);
            }
        }
    }

    static protected IEnumerable<TDelegate> Enumerate(uint eventName)
    {
        // Widening puts the id in the low 32 bits and zeroes the upper bits. So id 5 looks up key
        // 5, not the key 5 << 32 | subject that subject-keyed registrations use.
        return Enumerate((ulong)eventName);
    }

    /// <summary>
    /// A copy, so listeners may unregister while being called.
    /// </summary>
    static protected IEnumerable<TDelegate> Enumerate(ulong eventNameAndSubjectKey)
    {
        List<TDelegate> list;
        // A missing key gives an empty array, not null. Listeners registered while this snapshot
        // is being called are not in it.
        return listeners.TryGetValue(eventNameAndSubjectKey, out list) ? list.ToArray() : new TDelegate[0];
    }
}
