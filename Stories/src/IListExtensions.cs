/*
 * Removes nulls and destroyed Unity objects from a list in place, returning true if anything was
 * removed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class IListExtensions {
    public static bool RemoveDestroyedUnityObjects<T>(this IList<T> list) {
        if (list != null) {
            List<int> indicesToRemove = null;
            // Scanning from the end records indices in descending order, so removing them in that
            // order never shifts an index still waiting to be removed.
            for (int i = list.Count - 1; i >= 0; i--) {
                var element = list[i];
                if (element == null) {
                    if (indicesToRemove == null)
                        indicesToRemove = new List<int>();
                    indicesToRemove.Add(i);
                }
                else if (element is Object) {
                    var o = element as Object;
                    // Object here is UnityEngine.Object, whose Equals(null) is true once it has
                    // been destroyed; an instance ID of 0 is also treated as gone.
                    if (o.Equals(null) || o.GetInstanceID() == 0) {
                        if (indicesToRemove == null)
                            indicesToRemove = new List<int>();
                        indicesToRemove.Add(i);
                    }
                }
            }
            if (indicesToRemove != null) {
                foreach (int index in indicesToRemove)
                    list.RemoveAt(index);
                indicesToRemove.Clear();
                return true;
            }
        }
        return false;
    }
}
