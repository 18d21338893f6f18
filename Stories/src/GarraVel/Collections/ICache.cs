namespace GarraVel.Collections
{
	/// <summary>
	/// A key/value cache that may drop entries on its own (capacity, garbage collection).
	/// </summary>
	public interface ICache<TKey, TValue> where TValue : class
	{
		int Count { get; }

		/// <summary> The cached value, or null when it is not (or no longer) cached. </summary>
		TValue Get(TKey key);

		void Set(TKey key, TValue value);

		bool Remove(TKey key);

		void Clear();

		/// <summary> Drops entries whose values have been garbage collected. </summary>
		void CheckAndRemoveDeadReferences();
	}
}
