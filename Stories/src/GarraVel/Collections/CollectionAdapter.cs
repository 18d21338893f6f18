/*
 * Presents a collection of a derived reference type as a collection of its base type without
 * copying, forwarding each operation to the wrapped collection. Reads upcast each element on the
 * way out. Add downcasts its argument, while Contains and Remove use an as-cast and answer false
 * for items that are not of the input type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GarraVel.Collections
{
    public class CollectionAdapter<TInput, TOutput> : ICollection<TOutput> where TInput : class, TOutput where TOutput : class
    {
        private ICollection<TInput> collection;

        public CollectionAdapter(ICollection<TInput> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            this.collection = collection;
        }

        public void Add(TOutput item)
        {
            // The cast throws InvalidCastException when item is a TOutput that is not a TInput; a
            // null item passes the cast and reaches the wrapped collection.
            collection.Add((TInput)item);
        }

        public void Clear()
        {
            collection.Clear();
        }

        public bool Contains(TOutput item)
        {
            TInput casted = item as TInput;
            // A null item fails the as-cast, so this returns false even if the wrapped collection
            // holds null.
            return casted != null && collection.Contains(casted);
        }

        public void CopyTo(TOutput[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (arrayIndex < 0)
            {
                throw new ArgumentOutOfRangeException("arrayIndex", "is less than 0");
            }
            int count = Count;
            // Example: arrayIndex 2 with 3 items needs an array length of at least 5.
            if (array.Length < arrayIndex + count)
            {
                throw new ArgumentException("array is too small");
            }

            foreach (TInput item in collection)
            {
                array[arrayIndex++] = item;
            }
        }

        public bool Remove(TOutput item)
        {
            TInput casted = item as TInput;
            return casted != null && collection.Remove(casted);
        }

        public int Count
        {
            get { return collection.Count; }
        }

        public bool IsReadOnly
        {
            get { return collection.IsReadOnly; }
        }

        public IEnumerator<TOutput> GetEnumerator()
        {
            foreach (TInput m in collection)
            {
                yield return m;
            }
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (TInput m in collection)
            {
                yield return m;
            }
        }
    }
}
