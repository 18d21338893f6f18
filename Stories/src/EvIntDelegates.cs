/*
 * Routes events keyed by integer ids to delegates taking zero to five arguments, with one static
 * class per arity. Each class has two paths: the public Dispatch with a uint id calls every
 * delegate the inherited Enumerate yields for that id. Notify instead packs the id and a subject's
 * hash into one 64-bit key and passes it to a private Dispatch, so only delegates enumerated under
 * that combined key run. EvIntDebug keeps a shared table from keys to listener lists and renders
 * it as a text report of counts.
 */
using System;
using System.Collections.Generic;
using System.Text;

public static class EvIntDebug
{
    /// <summary>
    /// Maps each 64-bit key to a list of listener objects; only the list counts are read in this
    /// code.
    /// </summary>
    static public readonly Dictionary<ulong, List<object>> allListeners = new Dictionary<ulong, List<object>>();

    /// <summary>
    /// Writes one "key = count" line per key whose list is non-empty; for example, key 5 with two
    /// entries gives "5 = 2". When every list is empty, the result is just the header line.
    /// </summary>
    static public string listenersAlive
    {
        get
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("EvIntListeners Alive:\n");
            
            Dictionary<ulong, List<object>>.Enumerator enumerator = allListeners.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Value.Count > 0)
                {
                    stringBuilder.Append(enumerator.Current.Key.ToString() + " = " + enumerator.Current.Value.Count.ToString() + "\n");
                }
            }

            return stringBuilder.ToString();
        }
    }
}


//------------[No Arguments]----------------------
public class EvInt : EvIntBase<EvIntDelegate>
{
    /// <summary>
    /// Derives an event id from any object's hash, so equal objects give equal ids. In the default
    /// unchecked context a negative hash wraps, so -1 becomes 4294967295.
    /// </summary>
    public static uint Get(object eventName)
    {
        return (uint)eventName.GetHashCode();
    }

    /// <summary>
    /// Ties the event to one subject. The subject must be non-null because GetHashCode is called on
    /// it.
    /// </summary>
    static public void Notify(uint eventName, object subject)
    {
        ulong hashing = eventName;
        // Math.Abs keeps the low half non-negative before the cast. It throws OverflowException
        // when the hash is int.MinValue.
        uint hashcubject = (uint)Math.Abs(subject.GetHashCode());
        // The event sits in the high 32 bits and the subject hash in the low 32 bits. For example,
        // event 0x10 with subject hash 0x01 gives 0x1000000001.
        hashing = hashing << 32 | hashcubject;

        Dispatch(hashing);
    }

    /// <summary>
    /// Keys on the event id alone; the subject-scoped 64-bit overload is private and reached only
    /// through Notify.
    /// </summary>
    static public void Dispatch(uint eventName)
    {
        // Delegates run in enumeration order. An exception from one ends the loop, so the
        // delegates after it are skipped.
        foreach (EvIntDelegate func in Enumerate(eventName))
        {
            func();
        }
    }

    /// <summary>
    /// Being private, this overload can be reached only with keys built by Notify's
    /// event-and-subject packing.
    /// </summary>
    static void Dispatch(ulong eventName)
    {
        foreach (EvIntDelegate func in Enumerate(eventName))
        {
            func();
        }
    }
}
//------------[One Arguments]----------------------
public class EvInt<T1> : EvIntBase<EvIntDelegate<T1>>
{

    /// <summary>
    /// Uses the same high/low packing as the zero-argument Notify, then hands arg to each listener
    /// for that combined key.
    /// </summary>
    static public void Notify(uint eventName, object subject, T1 arg)
    {
        ulong hashing = eventName;
        uint hashcubject = (uint)Math.Abs(subject.GetHashCode());
        hashing = hashing << 32 | hashcubject;

        Dispatch(hashing, arg);
    }

    static public void Dispatch(uint eventName, T1 arg)
    {
        foreach (EvIntDelegate<T1> func in Enumerate(eventName))
        {
            func(arg);
        }
    }

    /// <summary>
    /// Mirrors the public overload but takes the packed 64-bit key, so it serves only
    /// subject-scoped notifications.
    /// </summary>
    static void Dispatch(ulong eventName, T1 arg)
    {
        foreach (EvIntDelegate<T1> func in Enumerate(eventName))
        {
            func(arg);
        }
    }
}
//------------[Two Arguments]----------------------
public class EvInt<T1, T2> : EvIntBase<EvIntDelegate<T1, T2>>
{
    static public void Notify(uint eventName, object subject, T1 arg1, T2 arg2)
    {
        ulong hashing = eventName;
        uint hashcubject = (uint)Math.Abs(subject.GetHashCode());
        hashing = hashing << 32 | hashcubject;

        Dispatch(hashing, arg1, arg2);
    }

    static public void Dispatch(uint eventName, T1 arg1, T2 arg2)
    {
        foreach (EvIntDelegate<T1, T2> func in Enumerate(eventName))
        {
            func(arg1, arg2);
        }
    }

    static void Dispatch(ulong eventName, T1 arg1, T2 arg2)
    {
        foreach (EvIntDelegate<T1, T2> func in Enumerate(eventName))
        {
            func(arg1, arg2);
        }
    }
}
//------------[Three Arguments]----------------------
public class EvInt<T1, T2, T3> : EvIntBase<EvIntDelegate<T1, T2, T3>>
{
    static public void Notify(uint eventName, object subject, T1 arg1, T2 arg2, T3 arg3)
    {
        ulong hashing = eventName;
        uint hashcubject = (uint)Math.Abs(subject.GetHashCode());
        hashing = hashing << 32 | hashcubject;

        Dispatch(hashing, arg1, arg2, arg3);
    }

    static public void Dispatch(uint eventName, T1 arg1, T2 arg2, T3 arg3)
    {
        foreach (EvIntDelegate<T1, T2, T3> func in Enumerate(eventName))
        {
            func(arg1, arg2, arg3);
        }
    }

    static void Dispatch(ulong eventName, T1 arg1, T2 arg2, T3 arg3)
    {
        foreach (EvIntDelegate<T1, T2, T3> func in Enumerate(eventName))
        {
            func(arg1, arg2, arg3);
        }
    }
}
//------------[Four Arguments]----------------------
public class EvInt<T1, T2, T3, T4> : EvIntBase<EvIntDelegate<T1, T2, T3, T4>>
{
    /// <summary>
    /// Each delegate receives the four arguments unchanged and in the same positions they were
    /// passed.
    /// </summary>
    static public void Notify(uint eventName, object subject, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
    {
        ulong hashing = eventName;
        uint hashcubject = (uint)Math.Abs(subject.GetHashCode());
        hashing = hashing << 32 | hashcubject;

        Dispatch(hashing, arg1, arg2, arg3, arg4);
    }

    static public void Dispatch(uint eventName, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
    {
        foreach (EvIntDelegate<T1, T2, T3, T4> func in Enumerate(eventName))
        {
            func(arg1, arg2, arg3, arg4);
        }
    }

    static void Dispatch(ulong eventName, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
    {
        foreach (EvIntDelegate<T1, T2, T3, T4> func in Enumerate(eventName))
        {
            func(arg1, arg2, arg3, arg4);
        }
    }
}
//------------[Five Arguments]----------------------
public class EvInt<T1, T2, T3, T4, T5> : EvIntBase<EvIntDelegate<T1, T2, T3, T4, T5>>
{
    /// <summary>
    /// Keeps the same event-and-subject key rule as the other arities, so a given subject fires the
    /// same combined key at every arity.
    /// </summary>
    static public void Notify(uint eventName, object subject, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
    {
        ulong hashing = eventName;
        uint hashcubject = (uint)Math.Abs(subject.GetHashCode());
        hashing = hashing << 32 | hashcubject;

        Dispatch(hashing, arg1, arg2, arg3, arg4, arg5);
    }

    static public void Dispatch(uint eventName, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
    {
        foreach (EvIntDelegate<T1, T2, T3, T4, T5> func in Enumerate(eventName))
        {
            func(arg1, arg2, arg3, arg4, arg5);
        }
    }

    static void Dispatch(ulong eventName, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
    {
        foreach (EvIntDelegate<T1, T2, T3, T4, T5> func in Enumerate(eventName))
        {
            func(arg1, arg2, arg3, arg4, arg5);
        }
    }
}
