/*
 * Finds a field by name on a type or any of its base types, public or not, static or instance, and
 * reads or writes it; an unknown name throws MissingFieldException.
 */
using System;
using System.Reflection;

namespace Stories.Tests.Framework
{
	/// <summary>
	/// Sets and reads private fields (a scene's [SerializeField] values, a class's static state) by name.
	/// </summary>
	public static class Fields
	{
		const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		public static void Set(object target, string name, object value)
		{
			Find(target.GetType(), name).SetValue(target, value);
		}

		public static void SetStatic(Type type, string name, object value)
		{
			Find(type, name).SetValue(null, value);
		}

		public static T Get<T>(object target, string name)
		{
			return (T)Find(target.GetType(), name).GetValue(target);
		}

		static FieldInfo Find(Type type, string name)
		{
			// GetField on a type does not return private fields declared on its base types, so the
			// loop walks up the chain itself.
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, ANY);
				if (field != null)
				{
					return field;
				}
			}
			throw new MissingFieldException(type.Name, name);
		}
	}
}
