/*
 * Single-argument getters on IDataStore that forward to its two-argument overloads with fixed
 * fallback values: null for strings, false for bools and zero for each numeric type. When the
 * fallback applies is decided by the store.
 */
using UnityEngine;

namespace GarraVel
{
	public static class IDataStoreExtension
	{
		public static string GetString(this IDataStore store, string key)
		{
			return store.GetString(key, null);
		}

		public static bool GetBool(this IDataStore store, string key)
		{
			return store.GetBool(key, false);
		}

		public static int GetInt(this IDataStore store, string key)
		{
			return store.GetInt(key, 0);
		}

		public static long GetLong(this IDataStore store, string key)
		{
			return store.GetLong(key, 0L);
		}

		public static float GetFloat(this IDataStore store, string key)
		{
			return store.GetFloat(key, 0.0f);
		}

		public static double GetDouble(this IDataStore store, string key)
		{
			return store.GetDouble(key, 0.0);
		}
	}
}
