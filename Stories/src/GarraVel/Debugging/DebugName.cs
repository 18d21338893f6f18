/*
 * Builds a log prefix from the object's runtime type name, for example "[Player]: ".
 */
using UnityEngine;

namespace GarraVel.Debugging
{
	public static class DebugName
	{
		public static string GetDebugName(this object obj)
		{
			return "[" + obj.GetType().Name + "]: ";
		}
	}
}
