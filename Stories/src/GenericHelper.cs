/*
 * Dictionary helpers: SetElement adds or overwrites a key, and GetElement returns default(V), such
 * as null or 0, for a missing key.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GenericHelper
{
	public static void SetElement<K, V>(this Dictionary<K, V> dictionary, K key, V value)
	{
		if(dictionary.ContainsKey(key))
			dictionary[key] = value;
		else
			dictionary.Add(key, value);
	}

	public static V GetElement<K, V>(this Dictionary<K, V> dictionary, K key)
	{
		return dictionary.ContainsKey(key) ? dictionary[key] : default(V);
	}
}
