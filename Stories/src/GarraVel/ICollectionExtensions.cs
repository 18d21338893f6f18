/*
 * Null-safe emptiness checks on non-generic ICollection: a null reference counts as empty, so the
 * two methods always return opposite results.
 */
using System.Collections;



namespace GarraVel
{
	public static class ICollectionExtensions
	{
		//---------------------------------------------------------------------------
		public static bool IsNullOrEmpty(this ICollection enumerable)
		{
			return (enumerable == null || enumerable.Count == 0);
		}
		
		
		//---------------------------------------------------------------------------
		public static bool IsNotNullOrEmpty(this ICollection collection)
		{
			return (collection != null && collection.Count > 0);
		}
	}
}
