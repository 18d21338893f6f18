/*
 * LRU cache of strong references: a dictionary maps each key to a node in a doubly linked list
 * ordered from least recently used (_first) to most recently used (_last). Get and Set move the
 * touched node to the end. Adding a new key when Count has reached the capacity evicts _first and
 * reuses its node.
 */
using System;
using System.Collections.Generic;

namespace GarraVel.Collections
{
	public class StrongCache<TKey, TValue> : ICache<TKey, TValue> where TValue : class
	{
		public StrongCache(int capacity)
		{
            _limit = capacity;
		}

		private readonly int _limit;
		private readonly Dictionary<TKey, Entry> _map = new Dictionary<TKey, Entry>();
		private Entry _first;
		private Entry _last;

		private class Entry
		{
			public Entry prev;
			public Entry next;

			public TKey key;
			public TValue value;
		}

		#region ICache<TKey, TValue>

		public int Count
		{
			get { return _map.Count; }
		}

		public TValue Get(TKey key)
		{
			Entry entry;
			if (_map.TryGetValue(key, out entry))
			{
				TValue value = entry.value;

				if (value != null)
				{
                    MoveToEnd(entry);

					return value;
				}
                else
				{
					_map.Remove(key);
					RemoveFromList(entry);
				}
			}

			return null;
		}

		public void Set(TKey key, TValue value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			Entry entry;
			if (_map.TryGetValue(key, out entry) == false)
			{
				if (_map.Count >= _limit)
				{
					// The evicted node is recycled: its key is overwritten below and its value at
					// the end of Set.
					entry = _first;
					_map.Remove(entry.key);
					RemoveFromList(entry);
				}
				else
				{
					entry = new Entry();
				}

                entry.key = key;

				_map[key] = entry;
                Push(entry);
			}
			else
			{
                MoveToEnd(entry);
			}

			entry.value = value;
		}

		public bool Remove(TKey key)
		{
			Entry entry;
			bool result = _map.TryGetValue(key, out entry);

			if (result)
			{
				_map.Remove(key);
				RemoveFromList(entry);

				entry.value = null;
			}

			return result;
		}

		public void Clear()
		{
			_map.Clear();

			// Nodes are not unlinked one by one; dropping the map and both ends leaves them
			// unreachable.
			_first = null;
			_last = null;
		}

		public void CheckAndRemoveDeadReferences()
		{
			// Dead entries are collected first and removed afterwards, because removing from a
			// Dictionary during its foreach throws InvalidOperationException.
			List<KeyValuePair<TKey, Entry>> entries = null;

			foreach (KeyValuePair<TKey, Entry> kvp in _map)
			{
				if (kvp.Value.value != null)
				{
					continue;
				}

				if (entries == null)
				{
					entries = new List<KeyValuePair<TKey, Entry>>();
				}
				
				entries.Add(kvp);
			}

			if (entries != null)
			{
				foreach (KeyValuePair<TKey, Entry> kvp in entries)
				{
                    _map.Remove(kvp.Key);
                    RemoveFromList(kvp.Value);
				}				
			}
		}

		#endregion //ICache<TKey, TValue>

		#region Cache queue methods

		private void MoveToEnd(Entry entry)
		{
			// A node with no next is already last.
			if (entry.next == null)
			{
                return;
			}

			RemoveFromList(entry);
            Push(entry);
		}

		/// <summary>
		/// Push expects entry.prev and entry.next to be null, as a new Entry and RemoveFromList
		/// leave them, and does not reset them itself.
		/// </summary>
		private void Push(Entry entry)
		{
			if (_last != null)
			{
				_last.next = entry;
				entry.prev = _last;
			}
			else
			{
                _first = entry;
			}

			_last = entry;
		}

		private void RemoveFromList(Entry entry)
		{
			// Unlinking B from A<->B<->C sets A.next to C and C.prev to A; removing an end node
			// moves _first or _last instead.
			Entry prev = entry.prev;
			Entry next = entry.next;

			// Linking prev and next elements
			if (prev != null)
			{
				prev.next = next;
			}
			else
			{
                _first = next;
			}

			if (next != null)
			{
                next.prev = prev;
			}
			else
			{
                _last = prev;
			}

			entry.prev = null;
			entry.next = null;
		}

		#endregion //Cache queue methods
	}
}
