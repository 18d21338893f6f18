/*
 * Typed reads and writes on string-keyed object dictionaries, where a null dictionary acts as
 * empty: reads return the default value and writes do nothing.
 */
using System.Collections.Generic;

namespace GarraVel
{
	public static class DictionaryExtensions
	{
		public static T GetObj<T> (this Dictionary<string, object> dict, string key) where T : class
		{
			return dict.GetObj (key, (T) null);
		}

		public static T GetObj<T> (this Dictionary<string, object> dict, string key, T defaultValue) where T : class
		{
			object val;
			if ((dict != null) && dict.TryGetValue (key, out val))
				return val as T;
			return defaultValue;
		}

		public static T GetVal<T> (this Dictionary<string, object> dict, string key)
		{
			return dict.GetVal (key, default (T));
		}

		public static T GetVal<T> (this Dictionary<string, object> dict, string key, T defaultValue)
		{
			object val;
			if ((dict != null) && dict.TryGetValue (key, out val))
				return (T) val;
			return defaultValue;
		}

		public static void SetVal (this Dictionary<string, object> dict, string key, object value)
		{
			if (dict != null)
			{
				// Replaces an existing entry or adds a new one; a null key makes the Dictionary
				// throw.
				if (dict.ContainsKey (key))
					dict[key] = value;
				else
					dict.Add (key, value);
			}
		}
	}
}
