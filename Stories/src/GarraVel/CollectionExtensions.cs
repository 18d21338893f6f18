/*
 * Static helpers over lists, dictionaries, collections and enum values: stack-style push and pop
 * at the end of a List, copying and content equality of dictionaries, shuffling and random or
 * weighted picks, sorted insertion and a bubble-style stable sort. Random helpers draw either from
 * UnityEngine.Random's shared state or from an IRandom passed in by the caller. The two
 * probability helpers work as a pair: PrepareProbabilityList rescales weights to sum to one, then
 * GetRandomElementWithProbability walks their running sum against a random value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GarraVel
{
	public static class CollectionExtensions
	{
		/// <summary>
		/// Throws ArgumentOutOfRangeException on an empty list, as Last does; neither returns a
		/// default value.
		/// </summary>
		public static T First<T> (this List<T> list)
		{
			return list[0];
		}

		public static T Last<T> (this IList<T> list)
		{
			return list[list.Count - 1];
		}

		/// <summary>
		/// Removing index 0 shifts every remaining element down one, so this costs time
		/// proportional to the list length; it throws on an empty list.
		/// </summary>
		public static void RemoveFirst<T> (this List<T> list)
		{
			list.RemoveAt (0);
		}

		public static void RemoveLast<T> (this List<T> list)
		{
			list.RemoveAt (list.Count - 1);
		}

		/// <summary>
		/// The list must already be sorted by the same comparer, or BinarySearch gives no defined
		/// position and the order is not kept. Example: [1, 3, 5] with 4 gives BinarySearch -3,
		/// complemented to 2, so the list becomes [1, 3, 4, 5]. If an equal element is already
		/// present, the new one is inserted at the found index, next to it.
		/// </summary>
		public static void InsertAndKeepOrder<T> (this List<T> list, T item, IComparer<T> comparer)
		{
			int index = list.BinarySearch (item, comparer);
			if (index < 0)
			{
				// The zero-based index of item if item is found,
				// otherwise, a negative number that is the bitwise complement of
				// the index of the next element that is larger than item
				// or, if there is no larger element, the bitwise complement of Count.
				index = ~index;
			}
			list.Insert (index, item);
		}

		public static void Push<T> (this List<T> list, T element)
		{
			list.Add (element);
		}

		/// <summary>
		/// On an empty list this returns default(T) without throwing, which a caller can't tell
		/// apart from a stored default value; TryPop reports the difference through its bool.
		/// </summary>
		public static T Pop<T> (this List<T> list)
		{
			var index = list.Count - 1;
			if (index >= 0)
			{
				var value = list[index];
				list.RemoveAt (index);
				return value;
			}
			return default (T);
		}

		public static bool TryPop<T> (this List<T> list, out T value)
		{
			var index = list.Count - 1;
			if (index >= 0)
			{
				value = list[index];
				list.RemoveAt (index);
				return true;
			}
			value = default (T);
			return false;
		}

		/// <summary>
		/// Shallow copy: the new list holds the same element references, with capacity preset to
		/// the source count.
		/// </summary>
		public static List<T> Copy<T> (this List<T> list)
		{
			var result = new List<T> (list.Count);
			for (int i = 0, count = list.Count; i < count; i++) result.Push (list[i]);
			return result;
		}

		/// <summary>
		/// The copy uses the default key comparer, not the source dictionary's comparer, so a
		/// source built with a custom comparer yields a copy with different key lookup; values are
		/// shared, not cloned.
		/// </summary>
		public static Dictionary<TKey, TValue> Copy<TKey, TValue> (this Dictionary<TKey, TValue> dict)
		{
			var copy = new Dictionary<TKey, TValue> ();
			foreach (var pair in dict)
				copy.Add (pair.Key, pair.Value);
			return copy;
		}

		/// <summary>Compares the specified dictionaries whether they are equal or not.</summary>
		/// <typeparam name="TKey">The type of keys in the dictionaries.</typeparam>
		/// <typeparam name="TValue">The type of values in the dictionaries.</typeparam>
		/// <param name="a">Dictionary a.</param>
		/// <param name="b">Dictionary b.</param>
		/// <returns>True if both dictionaries' content are the same.</returns>
		public static bool Equals<TKey, TValue> (Dictionary<TKey, TValue> a, Dictionary<TKey, TValue> b)
		{
			// Two null dictionaries count as equal and a single null as unequal. Being a plain
			// static method named Equals, it is called as CollectionExtensions.Equals(a, b).
			bool a_null = a == null;
			bool b_null = b == null;
			if (a_null || b_null)
				return a_null && b_null;
			if (a.Count != b.Count)
				return false;
			foreach (var key_valueA in a)
			{
				var key = key_valueA.Key;
				var valueA = key_valueA.Value;
				TValue valueB;
				if (!b.TryGetValue (key, out valueB))
					return false;
				// Values are compared with EqualityComparer<TValue>.Default, so reference types
				// without an Equals override compare by reference.
				if (!EqualityComparer<TValue>.Default.Equals (valueA, valueB))
					return false;
			}
			foreach (var key_valueB in b)
			{
				var key = key_valueB.Key;
				var valueB = key_valueB.Value;
				TValue valueA;
				if (!a.TryGetValue (key, out valueA))
					return false;
				if (!EqualityComparer<TValue>.Default.Equals (valueB, valueA))
					return false;
			}
			return true;
		}

		/// <summary>Compares the specified dictionaries whether they are equal or not. Custom comparer function is used to compare values datas.</summary>
		/// <typeparam name="TKey">The type of keys in the dictionaries.</typeparam>
		/// <typeparam name="TValue">The type of values in the dictionaries.</typeparam>
		/// <param name="a">Dictionary a.</param>
		/// <param name="b">Dictionary b.</param>
		/// <param name="comparer">Function that is used to compare to data of dictionaries' values.</param>
		/// <returns>True if both dictionaries' content are the same.</returns>
		public static bool Equals<TKey, TValue> (Dictionary<TKey, TValue> a, Dictionary<TKey, TValue> b,
			Func<TValue, TValue, int> comparer)
		{
			// Same check as the overload above, except values count as equal when comparer returns
			// 0, so an ordering function such as a Compare method can be passed directly.
			bool a_null = a == null;
			bool b_null = b == null;
			if (a_null || b_null)
				return a_null && b_null;
			if (a.Count != b.Count)
				return false;
			foreach (var key_valueA in a)
			{
				var key = key_valueA.Key;
				var valueA = key_valueA.Value;
				TValue valueB;
				if (!b.TryGetValue (key, out valueB))
					return false;
				if (comparer (valueA, valueB) != 0)
					return false;
			}
			foreach (var key_valueB in b)
			{
				var key = key_valueB.Key;
				var valueB = key_valueB.Value;
				TValue valueA;
				if (!a.TryGetValue (key, out valueA))
					return false;
				if (comparer (valueB, valueA) != 0)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Two passes, each swapping every position with a random index from the whole list;
		/// Random.Range(int, int) excludes its upper bound, so indices stay within 0..count-1.
		/// </summary>
		public static void Shuffle<T> (this List<T> list)
		{
			for (int j = 0; j < 2; j++)
				for (int i = 0, count = list.Count; i < count; i++)
				{
					var newIndex = UnityEngine.Random.Range (0, count);
					if (i != newIndex)
					{
						var tmp = list[i];
						list[i] = list[newIndex];
						list[newIndex] = tmp;
					}
				}
		}

		public static void ShuffleInRange<T> (this List<T> list, int begin, int count)
		{
			// Clamps the range to the list: with 10 elements, begin 8 and count 5, count becomes 2
			// and positions 8 and 9 are shuffled. A count that ends up zero or negative leaves the
			// loops empty.
			begin = Math.Max (begin, 0);
			count = Math.Min (count, list.Count - begin);
			if (begin >= list.Count && count <= 1)
				return;
			var end = begin + count;
			for (int j = 0; j < 2; j++)
				for (int i = begin; i < end; i++)
				{
					var newIndex = UnityEngine.Random.Range (begin, end);
					if (i != newIndex)
					{
						var tmp = list[i];
						list[i] = list[newIndex];
						list[newIndex] = tmp;
					}
				}
		}

		/// <summary>
		/// Spreads out elements that compare equal: it sorts, splits the sorted list into runs of
		/// equal elements, shuffles the order of the runs, then takes one element from each run in
		/// turn until all are used. Example: [a, a, a, b, b, c] with runs shuffled to b, a, c
		/// yields b a c b a a.
		/// </summary>
		public static void BreakIdenticalElementsGrups<T> (this List<T> list, Comparison<T> comparision)
		{
			// Lists of fewer than three elements are left as they are, not even sorted.
			if (list.Count < 3)
				return;
			list.Sort (comparision);
			int index = 0;
			var dictionary = new Hashtable ();
			var curList = new List<T> ();
			dictionary.Add (index++, curList);
			T prev = list[0];
			curList.Add (prev);
			for (int i = 1, count = list.Count; i < count; i++)
			{
				var curElem = list[i];
				// prev changes only when a new run starts, so each element is compared with the
				// first element of its run.
				if (comparision (prev, curElem) != 0)
				{
					curList = new List<T> ();
					dictionary.Add (index++, curList);
					prev = curElem;
				}
				curList.Add (curElem);
			}
			var ind = new List<object> (dictionary.Count);
			foreach (DictionaryEntry entry in dictionary)
				ind.Add (entry.Key);
			// Shuffling the run keys makes the round-robin start from a random run; the
			// Hashtable's own enumeration order doesn't matter after this.
			ind.Shuffle ();
			list.Clear ();
			while (ind.Count > 0)
			{
				for (int j = 0; j < ind.Count; j++)
				{
					var ii = ind[j];
					curList = dictionary[ii] as List<T>;
					list.Add (curList.Pop ());
					if (curList.Count <= 0)
					{
						ind.RemoveAt (j);
						// Stepping j back keeps the run that slid into slot j from being skipped
						// in this pass.
						j--;
					}
				}
			}
		}

		/// <summary>
		/// Returns default(T) on an empty list instead of throwing.
		/// </summary>
		public static T GetRandom<T> (this List<T> list)
		{
			var count = list.Count;
			if (count > 0)
				return list[UnityEngine.Random.Range (0, count)];
			return default (T);
		}

		public static void Extend<T> (this List<T> target, List<T> source)
		{
			for (int i = 0, count = source.Count; i < count; i++)
				target.Add (source[i]);
		}

		public static void Extend<T> (this List<T> target, T[] source)
		{
			for (int i = 0, count = source.Length; i < count; i++)
				target.Add (source[i]);
		}

		/// <summary>
		/// Capacity comes from collection.Count; the using block disposes the enumerator once the
		/// copy is filled.
		/// </summary>
		public static List<T> ConvertToList<T> (ICollection<T> collection)
		{
			var list = new List<T> (collection.Count);
			using (var enumerator = collection.GetEnumerator ())
			{
				while (enumerator.MoveNext ())
					list.Add (enumerator.Current);
				return list;
			}
		}

		/// <summary>
		/// Elements that are null or not of type T are dropped, so the result can be shorter than
		/// collection.Count.
		/// </summary>
		public static List<T> TryConvertToList<T> (ICollection collection) where T : class
		{
			var list = new List<T> (collection.Count);
			var enumerator = collection.GetEnumerator ();
			while (enumerator.MoveNext ())
			{
				var val = enumerator.Current as T;
				if (val != null)
					list.Add (val);
			}
			return list;
		}

		public static ArrayList ConvertToArrayList (ICollection collection)
		{
			var list = new ArrayList (collection.Count);
			var enumerator = collection.GetEnumerator ();
			while (enumerator.MoveNext ())
				list.Add (enumerator.Current);
			return list;
		}

		public static ArrayList ConvertToArrayList<T> (ICollection<T> collection)
		{
			var list = new ArrayList (collection.Count);
			var enumerator = collection.GetEnumerator ();
			while (enumerator.MoveNext ())
				list.Add (enumerator.Current);
			return list;
		}

		/// <summary>
		/// The array is sized from Count up front and filled in enumeration order, so the
		/// enumerator must yield exactly Count items.
		/// </summary>
		public static T[] ConvertToArray<T> (ICollection<T> collection)
		{
			var arr = new T[collection.Count];
			using (var enumerator = collection.GetEnumerator ())
			{
				var i = 0;
				while (enumerator.MoveNext ())
					arr[i++] = enumerator.Current;
				return arr;
			}
		}

		/// <summary><para>Returns key-value pair of the first element in the dictionary.</para>
		/// <para>Useful when key's value is not important: e.g. there is only one element in dictionary.</para></summary>
		public static KeyValuePair<TKey, TValue> GetAnyPair<TKey, TValue> (this Dictionary<TKey, TValue> dict)
		{
			// Which pair comes back follows the dictionary's enumeration order, which Dictionary
			// does not define.
			using (var enumerator = dict.GetEnumerator ())
			{
				enumerator.MoveNext ();
				return enumerator.Current;
			}
		}

		public static void CopyTo<T> (this ICollection<T> source, ICollection<T> destination)
		{
			foreach (var element in source)
				destination.Add (element);
		}

		/// <summary>
		/// T must be an enum type, or Enum.GetValues throws. The last value wraps to the first: for
		/// members A, B, C, C gives (2 + 1) % 3 = 0, that is A. A value that matches no member
		/// returns the first member.
		/// </summary>
		public static T GetNextEnumValue<T> (this T currentEnumValue)
		{
			IList enumValues = Enum.GetValues (typeof (T));
			var currentEnumValueObj = (object) currentEnumValue;
			for (int i = 0, count = enumValues.Count; i < count; i++)
			{
				var enumValue = enumValues[i];
				if (currentEnumValueObj.Equals (enumValue))
					return (T) enumValues[(i + 1) % count];
			}
			return (T) enumValues[0];
		}

		/// <summary>
		/// Adding count before the modulo keeps the index non-negative: for A, B, C, A gives (0 + 3
		/// - 1) % 3 = 2, that is C.
		/// </summary>
		public static T GetPrevEnumValue<T> (this T currentEnumValue)
		{
			IList enumValues = Enum.GetValues (typeof (T));
			var currentEnumValueObj = (object) currentEnumValue;
			for (int i = 0, count = enumValues.Count; i < count; i++)
			{
				var enumValue = enumValues[i];
				if (currentEnumValueObj.Equals (enumValue))
					return (T) enumValues[(i + count - 1) % count];
			}
			return (T) enumValues[0];
		}

		public static void Swap (this IList list, int indexA, int indexB)
		{
			var tmp = list[indexA];
			list[indexA] = list[indexB];
			list[indexB] = tmp;
		}

		public static void Swap<T> (this IList<T> list, int indexA, int indexB)
		{
			var tmp = list[indexA];
			list[indexA] = list[indexB];
			list[indexB] = tmp;
		}

		public static void Extend<T> (this ICollection<T> target, IEnumerable<T> toAdd)
		{
			foreach (var x in toAdd)
				target.Add (x);
		}

		/// <summary>
		/// ICollection&lt;T&gt;.Remove deletes one occurrence per call, so an element listed twice
		/// removes up to two copies, and absent elements are ignored.
		/// </summary>
		public static void Subtract<T> (this ICollection<T> target, IEnumerable<T> collectionOfElementsToRemove)
		{
			foreach (var x in collectionOfElementsToRemove)
				target.Remove (x);
		}

		/// <summary>
		/// Rescales each weight by 1 / sum so they total one: weights 2, 1, 1 give a sum of 4 and
		/// become 0.5, 0.25, 0.25. Returns false and leaves the weights unchanged when the sum lies
		/// inside the tiny band around zero tested below, which keeps the division from blowing up;
		/// negative sums are rescaled too.
		/// </summary>
		public static bool PrepareProbabilityList<T> (this List<T> list) where T : IProbabilityGetter, IProbabilitySetter
		{
			var summaryProbability = 0f;
			for (int i = 0, count = list.Count; i < count; i++)
				summaryProbability += list[i].GetProbability ();
			if ((summaryProbability > 1.435e-42f) | (summaryProbability < -1.435e-42f))
			{
				var invertedSummaryProbability = 1f / summaryProbability;
				for (int i = 0, count = list.Count; i < count; i++)
				{
					var element = list[i];
					element.SetProbability (element.GetProbability () * invertedSummaryProbability);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the first element whose running weight sum exceeds normalizedRandom: with 0.5,
		/// 0.25, 0.25 and 0.6, the sums 0.5 and 0.75 select the second element. A value at or above
		/// the total returns the last element; an empty list throws.
		/// </summary>
		public static T GetRandomElementWithProbability<T> (this List<T> list, float normalizedRandom) where T : IProbabilityGetter
		{
			var currentProbability = 0f;
			for (int i = 0, count = list.Count; i < count; i++)
			{
				var element = list[i];
				currentProbability += element.GetProbability ();
				if (normalizedRandom < currentProbability)
					return element;
			}
			return list[list.Count - 1];
		}

		/// <summary>
		/// Unlike the Unity-based Shuffle, this makes a single pass and draws indices from the
		/// supplied IRandom.
		/// </summary>
		public static void Shuffle<T> (this IList<T> list, IRandom random)
		{
			list.ShuffleInRange (random, 0, list.Count);
		}

		public static void ShuffleInRange<T> (this IList<T> list, IRandom random, int begin, int count)
		{
			// No clamping here, unlike the other ShuffleInRange: begin and count must already lie
			// within the list.
			if (count < 1)
				return;
			var end = begin + count;
			for (int i = begin; i < end; i++)
			{
				var newIndex = random.Range (begin, end);
				if (i != newIndex)
				{
					var tmp = list[i];
					list[i] = list[newIndex];
					list[newIndex] = tmp;
				}
			}
		}

		public static T GetRandom<T> (this IList<T> list, IRandom random)
		{
			var count = list.Count;
			if (count > 0)
				return list[random.Range (0, count)];
			return default (T);
		}

		/// <summary>
		/// Bubble sort: adjacent elements swap only when the first compares strictly greater, so
		/// equal elements keep their relative order. Passes repeat until one makes no swap, giving
		/// quadratic time. Returns true when any swap happened, meaning the list was not already in
		/// order.
		/// </summary>
		public static bool StableSort<T> (this IList<T> list, IComparer<T> comparer)
		{
			return list.StableSort (comparer.Compare);
		}

		public static bool StableSort<T> (this IList<T> list, Comparison<T> comparision)
		{
			bool swapped_elements_flag;
			var swapped_was_done = false;
			var count = list.Count;
			do
			{
				swapped_elements_flag = false;
				for (int i = 1; i < count; i++)
				{
					int prev_index = i - 1;
					var a = list[prev_index];
					var b = list[i];
					if (comparision (a, b) > 0)
					{
						list[i] = a;
						list[prev_index] = b;
						swapped_elements_flag = true;
						swapped_was_done = true;
					}
				}
			} while (swapped_elements_flag);
			return swapped_was_done;
		}

		/// <summary>
		/// Contains is a linear scan, so adding n items this way costs quadratic time in total.
		/// </summary>
		public static bool AddUnique (IList collection, object value)
		{
			if (collection.Contains (value))
				return false;
			collection.Add (value);
			return true;
		}

		public static bool AddUnique<T> (IList<T> collection, T value)
		{
			if (collection.Contains (value))
				return false;
			collection.Add (value);
			return true;
		}
	}
}
