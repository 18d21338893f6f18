using System;
using System.Collections.Generic;

namespace GarraVel.Collections
{
	/// <summary>
	/// Holds values only through WeakReference, so a value not referenced elsewhere may vanish
	/// after a garbage collection.
	/// </summary>
	public class WeakCache<TKey, TValue> : ICache<TKey, TValue> where TValue : class
	{
		private readonly Dictionary<TKey, WeakReference> _map = new Dictionary<TKey, WeakReference>();

		#region ICache<TKey, TValue>

		public int Count
		{
			get { return _map.Count; }
		}

		/// <summary>
		/// A dead entry is removed when looked up, so Get can shrink Count.
		/// </summary>
		public TValue Get(TKey key)
		{
			WeakReference reference;

			// Получить запись
			if (_map.TryGetValue(key, out reference))
			{
				// Если значение по ссылке ещё живо
				if (reference.IsAlive)
				{
					// Получить объект, хранимый по ссылке
					TValue value = (TValue)reference.Target;

					// Если объект не null, вернуть его
					if (value != null)
					{
						return value;
					}
				}

				// В противном случае удалить запись из ШС.
				_map.Remove(key);
			}
		
			return null;
		}

		public void Set(TKey key, TValue value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			// Replaces any earlier reference for the key.
			_map[key] = new WeakReference(value);
		}

		public bool Remove(TKey key)
		{
			return _map.Remove(key);
		}

		public void Clear()
		{
			_map.Clear();
		}

		public void CheckAndRemoveDeadReferences()
		{
			// Keys are collected first because _map cannot change during the foreach.
			List<TKey> keysToRemove = null;

			foreach (KeyValuePair<TKey, WeakReference> kvp in _map)
			{
				WeakReference reference = kvp.Value;

				// Если объект жив и объект, хранимый по ссылке, не является null, то пропускаем его
				// в противном случае запишем его ключ
				if (reference.IsAlive && ((TValue)reference.Target != null))
				{
					continue;
				}

				if (keysToRemove == null)
				{
					keysToRemove = new List<TKey>();
				}

				keysToRemove.Add(kvp.Key);
			}

			// Удалить записанные ключи из ШС
			if (keysToRemove != null)
			{
				foreach (TKey key in keysToRemove)
				{
					_map.Remove(key);
				}
			}
		}

		#endregion
	}
}
