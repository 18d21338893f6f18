/*
 * Extension helpers for Unity transforms and game objects: setters that skip unchanged values,
 * reparenting, copying local values, depth-first searches down by name or component, walks up
 * through parents, visitors over subtrees, bulk destruction of children or of nodes matching a
 * name, and lookups for required or get-or-add components. Every method is static and no state is
 * kept between calls. The Component and GameObject overloads forward to the Transform or
 * GameObject versions, VisitComponentInHierarchy is built on VisitHirarchy, and
 * RecurentRemovePrefabClones is built on RecurentRemoveByName.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarraVel
{
    public static class TransformExtension
    {
        /// <summary>
        /// Writes only when the value differs. Unity's Vector3 inequality is approximate, so a
        /// change smaller than its tolerance is not written at all.
        /// </summary>
        public static void SetPositionChecked(this Transform transform, Vector3 value)
        {
            Vector3 valueCurrent = transform.position;
            if (valueCurrent != value)
            {
                transform.position = value;
            }
        }

        public static void SetLocalPositionChecked(this Transform transform, Vector3 value)
        {
            Vector3 valueCurrent = transform.localPosition;
            if (valueCurrent != value)
            {
                transform.localPosition = value;
            }
        }


        /// <summary>
        /// Unity's Quaternion inequality is also tolerance-based, so a nearly identical rotation
        /// leaves the transform untouched.
        /// </summary>
        public static void SetRotationChecked(this Transform transform, Quaternion value)
        {
            Quaternion valueCurrent = transform.rotation;
            if (valueCurrent != value)
            {
                transform.rotation = value;
            }
        }

        public static void SetLocalRotationChecked(this Transform transform, Quaternion value)
        {
            Quaternion valueCurrent = transform.localRotation;
            if (valueCurrent != value)
            {
                transform.localRotation = value;
            }
        }


        public static void SetLocalScaleChecked(this Transform transform, Vector3 value)
        {
            Vector3 valueCurrent = transform.localScale;
            if (valueCurrent != value)
            {
                transform.localScale = value;
            }
        }

        /// <summary>
        /// Passing false to SetParent keeps localPosition, localRotation and localScale as they
        /// were, so the world pose follows the new parent. A null parent moves the object to the
        /// scene root. The call is skipped when the parent is already the requested one.
        /// </summary>
        public static void SetParentWithoutLoosingLocalTransforms(this Transform transform, Transform parent)
        {
            if (transform.parent != parent)
            {
                transform.SetParent(parent, false);
            }
        }

        /// <summary>
        /// Copies local values, not world ones, so when the two objects have differently placed
        /// parents they generally end up at different world poses.
        /// </summary>
        public static void ApplyTransformFrom(this Transform transform, Transform source)
        {
            transform.localPosition = source.localPosition;
            transform.localRotation = source.localRotation;
            transform.localScale = source.localScale;
        }

        // Поиск вниз по иерархии
        public static Transform FindInHierarchyByName(this Transform transform, string name)
        {
            // Depth-first and pre-order: the node is checked before its children, and the first
            // match in child order wins. The instance Equals compares ordinally and is
            // case-sensitive.
            if (transform.name.Equals(name))
            {
                return transform;
            }

            foreach (Transform child in transform)
            {
                Transform result = FindInHierarchyByName(child, name);
                // Unity's bool conversion is false for null and for destroyed objects, so only a
                // live match stops the search.
                if ((bool) result)
                {
                    return result;
                }
            }

            return null;
        }

        // Посещение всех под узлов
        public static void VisitHirarchy(this Transform transform, Action<Transform> action)
        {
            // Pre-order: the action runs on a node before any of its descendants, starting with
            // the root itself.
            action(transform);

            foreach (Transform child in transform)
            {
                VisitHirarchy(child, action);
            }
        }

        public static void VisitHierarchyByName(this Transform transform, Action<Transform> action, string name)
        {
            // Every matching node gets the action, and the search still continues into the
            // children of a node that matched.
            if (transform.name.Equals(name))
            {
                action(transform);
            }

            foreach (Transform child in transform)
            {
                VisitHierarchyByName(child, action, name);
            }
        }

        public static void VisitComponentInHierarchy<T>(this Transform transform, Action<T> action) where T : Component
        {
            // One buffer is shared by all nodes and cleared before each GetComponents call, so
            // components from the previous node never leak into the next.
            var buffer = new List<T>();
            transform.VisitHirarchy(child =>
            {
                buffer.Clear();
                child.GetComponents<T>(buffer);
                for (int i = 0, count = buffer.Count; i < count; i++)
                {
                    action(buffer[i]);
                }
            });
        }

        public static void VisitChildsInNamesOrder(this Transform transform, Action<Transform> action, StringComparison comparisionMethod)
        {
            // Only direct children are visited. They are copied into a list so they can be sorted
            // without touching the hierarchy order, and the action works through that fixed list.
            var buffer = new List<Transform>(transform.childCount);
            foreach (Transform child in transform)
            {
                buffer.Add(child);
            }

            // List.Sort is not stable, so children whose names compare equal may come in any
            // order. Example: with OrdinalIgnoreCase the names "b", "A", "c" are visited as "A",
            // "b", "c".
            buffer.Sort((x, y) => { return string.Compare(x.name, y.name, comparisionMethod); });

            for (int i = 0, count = buffer.Count; i < count; i++)
            {
                action(buffer[i]);
            }
        }

        /// <summary>
        /// Not an extension method. The walk starts at t itself, so a component on t wins over one
        /// on any parent. Null comes back once the root has been passed.
        /// </summary>
        public static T FindInParents<T>(Transform t) where T : Component
        {
            for (Transform parent = t; parent != null; parent = parent.parent)
            {
                T result = parent.GetComponent<T>();
                if (result != null)
                    return result;
            }

            return null;
        }

        // Ищет компонент в данной и вложенных иерархиях
        public static T FindInHierarchy<T>(Transform t) where T : Component
        {
            // t is checked before its children, and each child subtree is searched fully before
            // the next sibling, so the result is the first match in pre-order.
            T result = t.GetComponent<T>();

            if (result != null)
            {
                return result;
            }

            foreach (Transform child in t)
            {
                result = FindInHierarchy<T>(child);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        // Удаление всех потомков у узла
        public static void DestroyAllChilds(this Transform transform)
        {
            // Children are copied to a list first, so the loop does not iterate the transform
            // while its children are being destroyed.
            var childs = new List<Transform>();

            foreach (Transform child in transform)
            {
                childs.Add(child);
            }

            for (int i = 0, count = childs.Count; i < count; i++)
            {
                var child = childs[i];
                // Unity's bool check skips entries that are already destroyed.
                if (child)
                {
                    // Unity defers Destroy until after the current frame's update, so the children
                    // still appear under the transform for the rest of this frame.
                    GameObject.Destroy(child.gameObject);
                }
            }

            childs.Clear();
        }

        // Удаление всех потомков у узла немедленно
        public static void DestroyAllChildsImmediate(this Transform transform)
        {
            // The copy matters here: DestroyImmediate detaches each child at once, and enumerating
            // the transform at the same time would skip children.
            var childs = new List<Transform>();

            foreach (Transform child in transform)
            {
                childs.Add(child);
            }

            for (int i = 0, count = childs.Count; i < count; i++)
            {
                var child = childs[i];
                if (child)
                {
                    GameObject.DestroyImmediate(child.gameObject);
                }
            }

            childs.Clear();
        }

        public static void RecurentRemovePrefabClones(this Transform transform)
        {
            // Unity names instantiated copies with a "(Clone)" suffix. The match ignores case, so
            // that suffix is caught.
            RecurentRemoveByName(transform, "(clone)");
        }

        public static void RecurentRemoveByName(this Transform transform, string text)
        {
            List<Transform> toRemove = new List<Transform>();
            // Matches are collected before anything is destroyed, so the walk never runs over a
            // shrinking hierarchy. The root itself is removed if its own name matches.
            RecurentUpdateListRoRemove(transform, toRemove, text);

            for (int i = 0, count = toRemove.Count; i < count; i++)
            {
                var transformToRemove = toRemove[i];
                if (transformToRemove != null)
                {
                    // Unity allows Destroy only in play mode, so calls made in edit mode use
                    // DestroyImmediate.
                    if (Application.isPlaying)
                        GameObject.Destroy(transformToRemove.gameObject);
                    else
                        GameObject.DestroyImmediate(transformToRemove.gameObject);
                }
            }
        }

        private static void RecurentUpdateListRoRemove(Transform container, List<Transform> toRemove, string text)
        {
            // Substring match that ignores case. Example: "(clone)" matches "Enemy(Clone)". An
            // empty text matches every name, so the root itself gets listed.
            if (container.name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                toRemove.Add(container);
            }
            else
            {
                // Children of a matched node are not searched. Destroying the node removes its
                // whole subtree, and listing the children as well would destroy them twice.
                foreach (Transform child in container)
                {
                    RecurentUpdateListRoRemove(child, toRemove, text);
                }
            }
        }
        
        /// <summary>
        /// T is unconstrained, so interface types can be requested. When the component is missing,
        /// a MissingComponentException carrying the type's full name is thrown instead of returning
        /// null.
        /// </summary>
        public static T GetRequiredComponent<T>(this Component component)
        {
            T result = component.GetComponent<T>();
            if (result != null)
            {
                return result;
            }

            throw new MissingComponentException(typeof(T).FullName);
        }

        public static T GetRequiredComponent<T>(this GameObject gameObject)
        {
            T result = gameObject.GetComponent<T>();
            if (result != null)
            {
                return result;
            }

            throw new MissingComponentException(typeof(T).FullName);
        }

        public static T GetOrCreateComponent<T>(this Component component) where T : Component
        {
            return GetOrCreateComponent<T>(component.gameObject);
        }

        /// <summary>
        /// An existing component is returned when present, and a new one is added only otherwise,
        /// so repeated calls do not stack duplicates.
        /// </summary>
        public static T GetOrCreateComponent<T>(this GameObject gameObject) where T : Component
        {
            T comp = gameObject.GetComponent<T>();
            if (comp != null)
                return comp;
            return gameObject.AddComponent<T>();
        }
        
        public static Transform FindDown(this Component component, string name, StringComparison comparision = StringComparison.Ordinal)
        {
            return FindDown(component.transform, name, comparision);
        }

        public static Transform FindDown(this GameObject gameObject, string name, StringComparison comparision = StringComparison.Ordinal)
        {
            return FindDown(gameObject.transform, name, comparision);
        }

        /// <summary>
        /// Like FindInHierarchyByName, but with a chosen comparison that is ordinal by default. The
        /// search is depth-first and pre-order, walks the children by index, and returns the first
        /// match.
        /// </summary>
        public static Transform FindDown(this Transform transform, string name, StringComparison comparision = StringComparison.Ordinal)
        {
            if (string.Equals(transform.name, name, comparision))
            {
                return transform;
            }

            int count = transform.childCount;
            for (int i = 0; i < count; i++)
            {
                Transform child = transform.GetChild(i);
                Transform result = FindDown(child, name, comparision);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        public static Transform FindUp(this Component component, string name, StringComparison comparision = StringComparison.Ordinal)
        {
            return FindUp(component.transform, name, comparision);
        }

        public static Transform FindUp(this GameObject gameObject, string name, StringComparison comparision = StringComparison.Ordinal)
        {
            return FindUp(gameObject.transform, name, comparision);
        }

        /// <summary>
        /// Checks the node itself, then each parent up to the root. It returns the nearest match,
        /// or null once the root has been passed.
        /// </summary>
        public static Transform FindUp(this Transform transform, string name, StringComparison comparision = StringComparison.Ordinal)
        {
            if (string.Equals(transform.name, name, comparision))
            {
                return transform;
            }

            Transform parent = transform.parent;
            if (parent != null)
            {
                return FindUp(parent, name, comparision);
            }

            return null;
        }

        public static T FindComponentUp<T>(this Component component) where T : class
        {
            return FindComponentUp<T>(component.transform);
        }

        public static T FindComponentUp<T>(this GameObject gameObject) where T : class
        {
            return FindComponentUp<T>(gameObject.transform);
        }

        /// <summary>
        /// A plain cast: null when the transform is not a RectTransform.
        /// </summary>
        public static RectTransform AsRectTransform(this Transform transform)
        {
            return transform as RectTransform;
        }

        /// <summary>
        /// T is constrained only to class, so interfaces can be searched. The node is checked
        /// before its ancestors, and the nearest match wins.
        /// </summary>
        public static T FindComponentUp<T>(this Transform transform) where T : class
        {
            var component = transform.GetComponent<T>();
            if (component != null)
                return component;

            Transform parent = transform.parent;
            if (parent != null)
            {
                return FindComponentUp<T>(parent);
            }

            return null;
        }
    }
}
