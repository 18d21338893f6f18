/*
 * Dictionary that Unity can load from serialized parallel keys and values lists: after
 * deserialization it is rebuilt from the pairs at matching positions. OnBeforeSerialize leaves the
 * lists untouched, so entries added at runtime are not copied into them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace GarraVel
{
    [Serializable]
    public class SerializableDict<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
		[SerializeField]
        private List<TKey> keys;
		[SerializeField]
        private List<TValue> values;

        public SerializableDict() : base()
        {
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            if (keys != null && values != null)
            {
                Clear();

                // Extra items in the longer list are ignored: 3 keys with 2 values give 2 pairs.
                int n = Mathf.Min(keys.Count, values.Count);
                for (int i = 0; i < n; ++i)
                {
	                try
	                {
                        // Add throws on a duplicate or null key; the exception is swallowed, so
                        // that pair is skipped and the first occurrence wins.
                        Add(keys[i], values[i]);
	                }
	                catch (Exception)
	                {
	                }
                }
            }
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
        }

        public void CopyFrom(IDictionary<TKey, TValue> dict)
        {
            Clear();

            foreach (KeyValuePair<TKey, TValue> kvp in dict)
            {
                this[kvp.Key] = kvp.Value;
            }
        }

        public void SortByKeysAscending()
        {
            // OrderBy uses the default comparer of TKey, and the sorted pairs are reinserted after
            // a Clear.
            IEnumerable<KeyValuePair<TKey, TValue>> sortedEnumerable = this.OrderBy(arg => arg.Key);
            IDictionary<TKey, TValue> sortedDictionary = new Dictionary<TKey, TValue>();

            foreach (KeyValuePair<TKey, TValue> kvp in sortedEnumerable)
            {
                sortedDictionary.Add(kvp.Key, kvp.Value);
            }

            CopyFrom(sortedDictionary);
        }

        public void ClearSerializedData()
        {
            if (keys != null)
            {
                keys.Clear();
            }
            if (values != null)
            {
                values.Clear();
            }
            Clear();
        }
    }
}
