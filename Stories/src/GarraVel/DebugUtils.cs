using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UDebug = UnityEngine.Debug;

namespace GarraVel
{
	/// <summary>
	/// Set of static helper functions related to debugging.
	/// </summary>
	public class DebugUtils
	{
		#region Private Data Members

		/// <summary>
		/// Lazily created and reused by every caller, so a string built from it is only valid until
		/// the next SharedLogBuilder call.
		/// </summary>
		private static StringBuilder sharedLogBuilder;
		
		#endregion

		#region Public Interface
		
		/// <summary>
		/// Return a shared (static) string builder that can be used quick manipulation of the
		/// log. Calling this function will clear the old line so it can be rebuilt.
		/// </summary>
		public static StringBuilder SharedLogBuilder()
		{
		    if (sharedLogBuilder == null)
		    {
		        sharedLogBuilder = new StringBuilder();
		    }
		    else
		    {
		        // Setting Length to 0 empties the builder but keeps its buffer, so repeated log
		        // lines avoid new allocations.
		        sharedLogBuilder.Length = 0;
		    }
		    
			return sharedLogBuilder;
		}
		
		/// <summary>
		/// Like Debug.Assert but throws a UnityException with the given message when the test fails.
		/// </summary>
		/// <seealso cref="http://docs.unity3d.com/ScriptReference/Debug.Assert.html"/>
		public static void Assert(bool test, string messageIfFalse)
		{
			// Unlike Debug.Assert, this runs in every build and stops execution by throwing.
			if( !test )
			{
				throw new UnityException(messageIfFalse);
			}
		}
		
		/// <summary>
		/// Checks valid can be used to check for null references. Alternatively you can use
		/// (object != null) as a valid check, this method just throws with the message for easier debugging.
		/// </summary>
		public static void AssertNull(object obj, string messageIfNull)
		{
			// Despite the name, this throws when obj IS null; it asserts the reference is present.
			if( obj == null )
			{
				throw new UnityException(messageIfNull);
			}
		}

		public static void WarningNull(object obj, string messageIfNull)
		{
			if (obj == null)
			{
				UDebug.LogWarning(messageIfNull);
			}
		}

		public static string GetCallerName()
		{
			// Frame 0 is this method and frame 1 its caller, so skipping 2 frames names the
			// caller's caller.
			StackFrame frame = new StackFrame(2, true);
			
			return frame.GetMethod().Name;
		}

		public static string Dump(object obj, bool stringifyUnknownTypes = false)
		{
			StringBuilder builder = new StringBuilder();
			DumpHelper(builder, obj, stringifyUnknownTypes);
			return builder.ToString();
		}
		
		/// <summary>
		/// Writes a JSON-like text recursively; there is no cycle check, so a list or dictionary
		/// that contains itself recurses until the stack overflows.
		/// </summary>
		private static void DumpHelper(StringBuilder builder, object obj, bool stringifyUnknownTypes)
		{
			if (obj == null)
			{
				builder.Append("null");
			}
			else if (obj is IDictionary)
			{
				builder.Append('{');
				var dict = (IDictionary)obj;
				// Null until the first element, so the separator goes before every element but the
				// first: [1,2,3].
				string comma = null;
				foreach (DictionaryEntry de in dict)
				{
					if (comma != null)
					{
						builder.Append(comma);
					}
					else
					{
						comma = ",";
					}
					DumpHelper(builder, de.Key, stringifyUnknownTypes);
					builder.Append(':');
					DumpHelper(builder, de.Value, stringifyUnknownTypes);
				}
				builder.Append('}');
			}
			else if (obj is IList)
			{
				builder.Append('[');
				var list = (IList)obj;
				string comma = null;
				foreach (var item in list)
				{
					if (comma != null)
					{
						builder.Append(comma);
					}
					else
					{
						comma = ",";
					}
					DumpHelper(builder, item, stringifyUnknownTypes);
				}
				builder.Append(']');
			}
			else if (obj is string)
			{
				builder.Append('"');
				// Only double quotes are escaped; backslashes and control characters go through
				// unchanged.
				builder.Append(((string)obj).Replace(@"""", @"\"""));
				builder.Append('"');
			}
			else if (obj is bool)
			{
				builder.Append(((bool)obj) ? "true" : "false");
			}
			else if (obj is float || obj is double)
			{
				builder.Append(DataUtils.SafeToDouble(obj, 0));
			}
			else if (obj is short || obj is int || obj is long)
			{
				builder.Append(DataUtils.SafeToLong(obj, 0));
			}
			else if (obj is ushort || obj is uint || obj is ulong)
			{
				builder.Append(DataUtils.SafeToUnsignedLong(obj, 0));
			}
			else if (obj is char)
			{
				builder.Append('\'');
				builder.Append((char)obj);
				builder.Append('\'');
			}
			else
			{
				// Types with no branch print as (Full.Type.Name), plus ="ToString()" when
				// stringifyUnknownTypes is set.
				builder.Append('(');
				builder.Append(obj.GetType().FullName);
				builder.Append(')');
				if (stringifyUnknownTypes)
				{
					builder.Append("=\"");
					builder.Append(obj.ToString().Replace(@"""", @"\"""));
					builder.Append('"');
				}
			}
		}

		#endregion

		#region Get Name In Scene Hierarchy

		/// <summary>
		/// Returns a string path composed of each Transform's name in the hierarchy.
		/// </summary>
		public static string GetNameInHierarchy(Transform transform)
		{
			return GetNameFromTransform(transform);
		}

		/// <summary>
		/// Returns a string path composed of each Transform's name in the hierarchy.
		/// </summary>
		public static string GetNameInHierarchy(GameObject gameObject)
		{
			return GetNameFromTransform(gameObject.transform);
		}

		/// <summary>
		/// Returns a string path composed of each Transform's name in the hierarchy and
		/// the attached component.
		/// </summary>
		public static string GetNameInHierarchy(Component component)
		{
			// component.name is the GameObject's name, not the component type, so it repeats the
			// last path segment.
			return GetNameFromTransform(component.transform) + " (component '" + component.name + "')";
		}
		
		/// <summary>
		/// If the object is a Transform or GameObject or Component then return the name in hierarchy,
		/// if it is null return "(null)", otherwise throw.
		/// </summary>
		public static string GetNameInHierarchy(object obj)
		{
			// Checked from most to least specific; Transform derives from Component and must be
			// tested first.
			if( obj is Transform )
			{
				return GetNameInHierarchy((Transform)obj);
			}
			else if( obj is GameObject )
			{
				return GetNameInHierarchy((GameObject)obj);
			}
			else if( obj is Component )
			{
				return GetNameInHierarchy((Component)obj);
			}
			else if (obj != null)
			{
				throw new UnityException("Unsupported object type.");
			}
			
			return "(null)";
		}
		
		/// <summary>
		/// Walks up to the root, prepending each name, so a child C under B under root A gives 'A'
		/// &gt; 'B' &gt; 'C'. A null t throws.
		/// </summary>
		private static string GetNameFromTransform(Transform t)
		{
			string path = string.Empty;
			while( true )
			{
				path = "'"+t.name+"'"+path;
				
				t = t.parent;
				if( t != null )
				{
					path = " > "+path;
				}
				else
				{
					break;
				}
			}
			
			return path;
		}
		
		#endregion
	}
}
