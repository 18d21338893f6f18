/*
 * Extension helpers for lists and non-generic sequences: casting, type and reference searches,
 * in-place reordering, popping from either end, capacity reservation, padding and value
 * replacement. MoveForward and MoveBackward rotate the list by chaining Swap. CastList builds a
 * new list, while the reordering, filling and replacing methods change the given one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public static class ListExtensions
{
    public static List<T> CastList<T>(this IEnumerable list) where T : class
    {
        if (list == null)
        {
            return null;
        }

        var tList = new List<T>();
        foreach (object obj in list)
        {
            // An element that cannot be cast to T is added as null, so the result keeps the
            // source's count and order.
            tList.Add(obj as T);
        }

        return tList;
    }

    public static bool ContainsType<T>(this List<T> list, Type type)
    {
        if (list == null || list.Count == 0)
            return false;

        for (int i = 0, size = list.Count; i < size; i++)
        {
            T item = list[i];

            // Only an exact runtime type match counts; instances of subclasses of type do not.
            if (item != null && item.GetType() == type)
                return true;
        }

        return false;
    }

    public static int Count<T>(this List<T> list, T obj) where T : class
    {
        int count = 0;

        for (int i = list.Count - 1; i >= 0; i--)
        {
            // The class constraint makes == a reference comparison here.
            if (list[i] == obj)
                ++count;
        }

        return count;
    }

    /// <summary>
    /// Rotates right, so the last item ends up first: [a,b,c] becomes [a,c,b], then [c,a,b].
    /// </summary>
    public static void MoveForward<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            list.Swap(i, i - 1);
        }
    }

    /// <summary>
    /// Rotates left, so the first item ends up last: [a,b,c] becomes [b,a,c], then [b,c,a].
    /// </summary>
    public static void MoveBackward<T>(this List<T> list)
    {
        for (int i = 0, end = list.Count - 1; i < end; i++)
        {
            list.Swap(i, i + 1);
        }
    }

    public static void Swap<T>(this List<T> list, int index1, int index2)
    {
        var item1 = list[index1];
        var item2 = list[index2];

        list[index2] = item1;
        list[index1] = item2;
    }

    public static void Shuffle<T>(this List<T> list, Func<int, int> randomProvider)
    {
        if (list != null)
        {
            int size = list.Count;

            if (randomProvider == null)
            {
                var random = new Random();

                randomProvider = (maxExclusive) => {
                    return random.Next() % maxExclusive;
                };
            }

            // Performs size random pair swaps, and a pair may be the same index twice; an empty
            // list never calls the provider.
            for (int i = 0; i < size; ++i)
            {
                int index1 = randomProvider(size);
                int index2 = randomProvider(size);

                T item1 = list[index1];
                T item2 = list[index2];

                list[index1] = item2;
                list[index2] = item1;
            }
        }
    }

    public static T PopFirst<T>(this List<T> list)
    {
        var obj = list[0];
        list.RemoveAt(0);
        return obj;
    }

    public static T PopLast<T>(this List<T> list)
    {
        int index = list.Count - 1;
        var obj = list[index];
        list.RemoveAt(index);
        return obj;
    }

    public static void Reserve<T>(this List<T> list, int wantedMinimalCapacity, bool roundUpToPowerOfTwo = false)
    {
        if (list.Capacity < wantedMinimalCapacity)
        {
            if (roundUpToPowerOfTwo)
            {
                int nextPow = 1;

                // For example, 100 rounds up to 128. If the shift overflows to a negative value,
                // the loop stops and the requested value is kept unrounded.
                while (nextPow < wantedMinimalCapacity && nextPow > 0)
                {
                    nextPow <<= 1;
                }

                if (nextPow > 0)
                {
                    wantedMinimalCapacity = nextPow;
                }
            }

            list.Capacity = wantedMinimalCapacity;
        }
    }

    public static void Fill<T>(this List<T> list, T value, int amount)
    {
        // Pads the list up to amount items in total: with 3 items and amount 5, two copies are
        // added, and none are added once Count reaches amount.
        for (int i = list.Count, max = amount; i < max; ++i)
        {
            list.Add(value);
        }
    }

    public static void Replace<T>(this List<T> list, T toReplace, T replacement)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            // Every matching element is replaced, compared with T's default equality.
            if (EqualityComparer<T>.Default.Equals(list[i], toReplace))
            {
                list[i] = replacement;
            }
        }
    }
}
