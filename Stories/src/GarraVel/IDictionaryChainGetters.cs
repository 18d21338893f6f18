/*
 * Reads a value from nested IDictionary and IList structures by a path of keys. Every key but the
 * last indexes a dictionary directly, or a list after conversion to int. The last key selects the
 * value, which is converted to T if possible. Any missing step, bad index or failed cast returns
 * the default.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace GarraVel
{
	public static class IDictionaryChainGetters
	{
		public static string GetGenericString(this IDictionary dictionary, params object[] keys)
		{
			// With string.Empty as the default, a missing path yields "" while a present null
			// value yields null.
			object obj = GetGeneric<object>(dictionary, keys, string.Empty);
			return (obj != null) ? obj.ToString() : null;
		}

		public static T GetGeneric<T>(this IDictionary dictionary, object[] keys, T defaultValue)
		{
			if ((dictionary == null) || (dictionary.Count <= 0) || (keys == null) || (keys.Length <= 0))
			{
				return defaultValue;
			}

			object obj = dictionary;
			for (int i = 0, iend = keys.Length - 1; i < iend; ++i)
			{
				object key = keys[i];

				if (obj is IDictionary)
				{
					// A missing key yields null through the non-generic indexer, and the next step
					// then returns the default.
					obj = ((IDictionary)obj)[key];
				}
				else if (obj is IList)
				{
					try
					{
						int index = Convert.ToInt32(key);
						obj = ((IList)obj)[index];
					}
					catch (Exception)
					{
						return defaultValue;
					}
				}
				else
				{
					return defaultValue;
				}
			}

			var iDictionary = obj as IDictionary;
			if (iDictionary != null)
			{
				object key = keys[keys.Length - 1];

				if (iDictionary.Contains(key))
				{
					object value;
					try
					{
						// Convert.ChangeType turns e.g. a stored long 5 into int 5; if it fails,
						// the raw value is cast instead.
						value = Convert.ChangeType(iDictionary[key], typeof(T));
					}
					catch (Exception)
					{
						value = iDictionary[key];
					}

					try
					{
						return (T)value;
					}
					catch (Exception)
					{
						return defaultValue;
					}
				}
				else
				{
					return defaultValue;
				}
			}

			var iList = obj as IList;
			if (iList != null)
			{
				T value;
				try
				{
					int index = Convert.ToInt32(keys[keys.Length - 1]);
					object result = iList[index];

					try
					{
						result = Convert.ChangeType(result, typeof(T));
					}
					catch (Exception)
					{
					}

					value = (T)result;
				}
				catch (Exception)
				{
					value = defaultValue;
				}

				return value;
			}
			else
			{
				return defaultValue;
			}
		}
    }
}
