/*
 * Wraps reflection: it finds types by full name across loaded assemblies, enumerates subtypes, and
 * invokes constructors, methods and properties by name, including non-public instance members.
 * FindType and SubTypes use the assembly array captured when the class is initialised, so
 * assemblies loaded later are seen only by FindTypeNotCached.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Collections;


namespace GarraVel
{
	public static class ReflectionUtils {
		
		#region Static methods
		/// <summary>
		/// Captured once at type initialisation and never refreshed.
		/// </summary>
		private static Assembly[] cached_assemblies = AppDomain.CurrentDomain.GetAssemblies();
		
		public static Type FindTypeNotCached(string typeName) {
			Type type = null;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				
				// Assembly.GetType returns null rather than throwing when the name is absent, so
				// the loop moves on; the first assembly in array order that defines the name wins.
				type = assembly.GetType(typeName);
				if (type != null) {
					return (type);
				}
			}

			return null;
		}
		
		public static Type FindType(string typeName) {

			Type type = null;
			foreach (Assembly assembly in cached_assemblies) {
				
				type = assembly.GetType(typeName);
				if (type != null) {
					return (type);
				}
			}
			
			return null;
		}
		
		
		public static IEnumerable<Type> SubTypes (Type baseType) {

			foreach (Assembly assembly in cached_assemblies) {
				
				var types = assembly.GetTypes();
				for (int i = 0, size = types.Length; i < size; i++)
				{
					var type = types[i];
					if (type != null) {
						// IsAssignableFrom also matches baseType itself and, when baseType is an
						// interface, the types that implement it.
						if (type.IsSubclassOf(baseType) || baseType.IsAssignableFrom(type)) {
							yield return type;
						}
					}
				}
			}
		}
		
		public static T Construct<T>(Type[] paramTypes, object[] paramValues) {
			var type = typeof (T);
			var info = type.GetConstructor(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance,
			                               null, paramTypes, null);
			// If no constructor matches paramTypes, GetConstructor returns null and this line
			// throws.
			return (T)info.Invoke(paramValues);
		}
		
		public static void CallMethod(object obj, string methodName, params object[] parameters) {
			
			Type type = obj.GetType();
			MethodInfo methodInfo = type.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Public |
			                                       						BindingFlags.Instance);
			methodInfo.Invoke(obj, parameters);
		}

		public static void SetPropertyValue(object obj, string propertyName, object value)
		{
			var type = obj.GetType();
			var prop = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			prop.SetValue(obj, value, null);
		}

		public static object GetPropertyValue(object obj, string propertyName)
		{
			var type = obj.GetType();
			var prop = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			return prop.GetValue(obj, null);
		}
		#endregion

	}
}
