/*
 * Two-level cache: every value is held weakly in a WeakCache, and the most recently used ones, up
 * to the given capacity, are also held strongly in an LRU StrongCache so the garbage collector
 * keeps them. Reads go through the weak level; a hit refreshes the strong entry and a miss drops
 * it.
 */
using System;

namespace GarraVel.Collections
{
	public class RAMCache<TKey, TValue> : ICache<TKey, TValue> where TValue : class
	{
		public RAMCache(int strongCacheCapacity)
		{
            if (strongCacheCapacity < 0)
            {
				throw new ArgumentOutOfRangeException("entriesInStrongCache", "value can't be negative");
            }

            _strongCache = new StrongCache<TKey, TValue>(strongCacheCapacity);
            _weakCache   = new WeakCache<TKey, TValue>();
		}

		private readonly StrongCache<TKey, TValue> _strongCache;
		private readonly WeakCache<TKey, TValue> _weakCache;

		#region ICache<TKey, TValue>

		public int Count
		{
			// Counts weak entries, which can include collected objects until a Get or
			// CheckAndRemoveDeadReferences removes them.
			get { return _weakCache.Count; }
		}

		public TValue Get(TKey key)
		{
			TValue value = _weakCache.Get(key);

			if (value != null)
			{
				_strongCache.Set(key, value);
			}
            else
			{
				// Обнулить ссылку в strongCache в случае, если объект был выгружен в weakCache
				_strongCache.Remove(key);
			}

			return value;
		}

		public void Set(TKey key, TValue value)
		{
			_strongCache.Set(key, value);
			_weakCache.Set(key, value);
		}

		public bool Remove(TKey key)
		{
			return Remove(key, false);
		}

		public bool Remove(TKey key, bool onlyFromStrongCache)
		{
			bool result = _strongCache.Remove(key);

			if (!onlyFromStrongCache)
			{
				// When both levels are cleared, the result reflects only the weak level.
				result = _weakCache.Remove(key);
			}

			return result;
		}

		public void Clear()
		{
			_strongCache.Clear();
			_weakCache.Clear();
		}

		public void CheckAndRemoveDeadReferences()
		{
			_strongCache.CheckAndRemoveDeadReferences();
			_weakCache.CheckAndRemoveDeadReferences();
		}

		#endregion
	}
}
