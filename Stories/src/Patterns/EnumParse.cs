using System;

namespace Patterns
{
	/// <summary>
	/// Typed, case-sensitive Enum.Parse; throws for a name T lacks.
	/// </summary>
	public static class EnumParse<T> where T : struct
	{
		public static T Parse(string value)
		{
			return (T)Enum.Parse(typeof(T), value);
		}
	}
}
