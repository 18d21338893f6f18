/*
 * Presents a Dictionary<TKeyInput, TValueInput> as IDictionary<TKeyOutput, TValueOutput>, where
 * the input types derive from the output types. Reads hand stored keys and values out unchanged as
 * their base types. Writes and lookups cast the given key or value down to the input type, so an
 * object of another derived type makes the cast throw InvalidCastException. Adds, removals and
 * lookups act directly on the wrapped dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GarraVel.Collections
{
	public class DictionaryAdapter<TKeyInput, TKeyOutput, TValueInput, TValueOutput> :
		IDictionary<TKeyOutput, TValueOutput> where TKeyInput : class, TKeyOutput where TKeyOutput : class where TValueInput : class, TValueOutput
		where TValueOutput : class
	{
		private Dictionary<TKeyInput, TValueInput> dict;

		public DictionaryAdapter (Dictionary<TKeyInput, TValueInput> dict)
		{
			if (dict == null)
				throw new ArgumentNullException ("dict");
			this.dict = dict;
		}

		#region IDictionary[TKeyOutput, TValueOutput] implementation

		public void Add (TKeyOutput key, TValueOutput value)
		{
			dict.Add ((TKeyInput) key, (TValueInput) value);
		}

		public bool ContainsKey (TKeyOutput key)
		{
			return dict.ContainsKey ((TKeyInput) key);
		}

		public bool Remove (TKeyOutput key)
		{
			return dict.Remove ((TKeyInput) key);
		}

		/// <summary>
		/// The out value is upcast from TValueInput, so a missing key yields null, since both value
		/// types are classes.
		/// </summary>
		public bool TryGetValue (TKeyOutput key, out TValueOutput value)
		{
			TValueInput valueInput;
			var result = dict.TryGetValue ((TKeyInput) key, out valueInput);
			value = valueInput;
			return result;
		}

		public TValueOutput this[TKeyOutput index]
		{
			get { return dict[(TKeyInput) index]; }
			set { dict[(TKeyInput) index] = (TValueInput) value; }
		}

		/// <summary>
		/// A new CollectionAdapter is created over dict.Keys on every access, and likewise over
		/// dict.Values below.
		/// </summary>
		public ICollection<TKeyOutput> Keys
		{
			get { return new CollectionAdapter<TKeyInput, TKeyOutput> (dict.Keys); }
		}

		public ICollection<TValueOutput> Values
		{
			get { return new CollectionAdapter<TValueInput, TValueOutput> (dict.Values); }
		}

		#endregion

		#region ICollection[KeyValuePair[TKeyOutput, TValueOutput]]

		public void Add (KeyValuePair<TKeyOutput, TValueOutput> item)
		{
			dict.Add ((TKeyInput) item.Key, (TValueInput) item.Value);
		}

		public void Clear ()
		{
			dict.Clear ();
		}

		/// <summary>
		/// Uses `as` rather than a cast, so a key of another type reports false instead of
		/// throwing. Values are compared for equality with EqualityComparer, so TValueOutput
		/// needs no ordering.
		/// </summary>
		public bool Contains (KeyValuePair<TKeyOutput, TValueOutput> item)
		{
			var key = item.Key as TKeyInput;
			if (key == null)
				return false;

			TValueInput value;
			var result = dict.TryGetValue (key, out value);
			result = result && EqualityComparer<TValueOutput>.Default.Equals (value, item.Value);
			return result;
		}

		public void CopyTo (KeyValuePair<TKeyOutput, TValueOutput>[] array, int arrayIndex)
		{
			if (array == null)
				throw new ArgumentNullException ("array");

			if (arrayIndex < 0)
				throw new ArgumentOutOfRangeException ("arrayIndex is smaller than 0");
			int count = dict.Count;
			// Example: arrayIndex 2 and three entries need an array of at least length 5, since
			// positions 2, 3 and 4 are written.
			if (array.Length < arrayIndex + count)
				throw new ArgumentException ("array it too small");

			foreach (var each in dict)
				array[arrayIndex++] = new KeyValuePair<TKeyOutput, TValueOutput> (each.Key, each.Value);
		}

		public bool Remove (KeyValuePair<TKeyOutput, TValueOutput> item)
		{
			// Removes only when the key is present with an equal value; Contains runs first, so
			// its type check keeps the cast after it from seeing a key of another type.
			return Contains (item) && dict.Remove ((TKeyInput) item.Key);
		}

		public int Count
		{
			get { return dict.Count; }
		}

		public bool IsReadOnly
		{
			// Goes through the non-generic IDictionary view, since Dictionary exposes IsReadOnly
			// only by explicit interface implementation.
			get { return ((IDictionary) dict).IsReadOnly; }
		}

		#endregion

		#region IEnumerable[KeyValuePair[TKeyOutput, TValueOutput]] implementation

		/// <summary>
		/// Each pair is rebuilt with the output types as it is yielded; changing the dictionary
		/// during enumeration makes the underlying enumerator throw.
		/// </summary>
		public IEnumerator<KeyValuePair<TKeyOutput, TValueOutput>> GetEnumerator ()
		{
			foreach (var each in dict)
				yield return new KeyValuePair<TKeyOutput, TValueOutput> (each.Key, each.Value);
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			foreach (var each in dict)
				yield return new KeyValuePair<TKeyOutput, TValueOutput> (each.Key, each.Value);
		}

		#endregion
	}
}
