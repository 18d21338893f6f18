// Stand-in for the Unity engine (UnityEngine.JsonUtility, ISerializationCallbackReceiver): JSON with Unity's
// serialization rules (public and [SerializeField] fields incl. inherited ones, no properties, no dictionaries,
// nested [Serializable] classes, arrays and List<T>, enums as numbers, UnityEngine.Object references left out,
// OnBeforeSerialize/OnAfterDeserialize called), built on Newtonsoft.Json with a contract resolver.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityContractResolver(),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			FloatFormatHandling = FloatFormatHandling.Symbol,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			NullValueHandling = NullValueHandling.Include,
			MaxDepth = 64
		};

		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			if (obj is Object && !(obj is MonoBehaviour) && !(obj is ScriptableObject) && !((Object)obj))
				return "";
			CheckRoot(obj.GetType());
			JsonSerializer s = JsonSerializer.Create(s_Settings);
			using (StringWriter sw = new StringWriter())
			using (JsonTextWriter w = new JsonTextWriter(sw))
			{
				if (prettyPrint)
				{
					w.Formatting = Formatting.Indented;
					w.Indentation = 4;
				}
				s.Serialize(w, obj);
				w.Flush();
				return sw.ToString();
			}
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == null) throw new ArgumentNullException("type");
			if (typeof(Object).IsAssignableFrom(type))
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			CheckRoot(type);
			try
			{
				return JsonConvert.DeserializeObject(json, type, s_Settings);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
			if (string.IsNullOrEmpty(json)) return;
			CheckRoot(objectToOverwrite.GetType());
			try
			{
				JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}

		static void CheckRoot(Type t)
		{
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum || t.IsArray || typeof(System.Collections.IEnumerable).IsAssignableFrom(t) && t.Namespace != null && t.Namespace.StartsWith("System"))
				throw new ArgumentException("JSON must represent an object type.");
		}

		// ---- Unity's serialization rules (also used by Instantiate) ----

		/// <summary>A field Unity serializes by its declaration: public or [SerializeField], not static/readonly/[NonSerialized].</summary>
		internal static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (f.Name.EndsWith(">k__BackingField", StringComparison.Ordinal)) return f.IsDefined(typeof(SerializeField), true);
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return IsSerializableType(f.FieldType, true, 0);
		}

		/// <summary>A type Unity can store in a field: primitives, enums, strings, engine structs, [Serializable]
		/// classes/structs, one-dimensional arrays and List&lt;T&gt; of those, and (when allowed) Object references.</summary>
		internal static bool IsSerializableType(Type t, bool allowObjectRefs, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			if (typeof(Object).IsAssignableFrom(t)) return allowObjectRefs;
			if (depth > 1) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), allowObjectRefs, depth + 1) && !IsContainer(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type el = t.GetGenericArguments()[0];
				return IsSerializableType(el, allowObjectRefs, depth + 1) && !IsContainer(el);
			}
			return IsSerializableCustom(t);
		}

		static bool IsContainer(Type t) { return t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)); }

		internal static bool IsSerializableCustom(Type t)
		{
			if (t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.", StringComparison.Ordinal))) return false;
			if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
			return t.IsSerializable;
		}

		sealed class UnityContractResolver : DefaultContractResolver
		{
			protected override JsonContract CreateContract(Type objectType)
			{
				if (objectType.IsPrimitive || objectType.IsEnum || objectType == typeof(string) || objectType == typeof(decimal)
					|| objectType.IsArray || (objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(List<>))
					|| Nullable.GetUnderlyingType(objectType) != null || objectType == typeof(object))
					return base.CreateContract(objectType);
				return CreateObjectContract(objectType);
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract c = base.CreateObjectContract(objectType);
				c.Converter = null;
				c.ExtensionDataGetter = null;
				c.ExtensionDataSetter = null;
				if (c.DefaultCreator == null || c.CreatorParameters.Count > 0)
				{
					ConstructorInfo ctor = objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					c.DefaultCreator = ctor != null ? (Func<object>)(() => ctor.Invoke(null)) : () => RuntimeHelpers.GetUninitializedObject(objectType);
					c.DefaultCreatorNonPublic = false;
					c.OverrideCreator = null;
					c.CreatorParameters.Clear();
				}
				if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
				{
					c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
					c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
				}
				return c;
			}

			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = new List<MemberInfo>();
				HashSet<string> names = new HashSet<string>();
				for (Type t = objectType; t != null && t != typeof(object) && t != typeof(ValueType)
					&& t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
				{
					bool standInStruct = t.IsValueType && t.Assembly == typeof(Object).Assembly;
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						bool ok = standInStruct ? f.IsPublic && !f.IsStatic : IsSerializedField(f);
						// This skips every field that holds a UnityEngine.Object reference, or an
						// array or List of them, so such a field never appears in the JSON.
						// Unity's JsonUtility instead writes such a reference as an object
						// carrying its instance id.
						if (!ok || typeof(Object).IsAssignableFrom(ElementOf(f.FieldType))) continue;
						if (names.Add(f.Name)) members.Add(f);
					}
				}
				return members;
			}

			static Type ElementOf(Type t)
			{
				if (t.IsArray) return t.GetElementType();
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
				return t;
			}

			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
			{
				List<JsonProperty> list = new List<JsonProperty>();
				foreach (MemberInfo m in GetSerializableMembers(type))
				{
					FieldInfo f = (FieldInfo)m;
					JsonProperty p = new JsonProperty
					{
						PropertyName = f.Name,
						UnderlyingName = f.Name,
						PropertyType = f.FieldType,
						DeclaringType = f.DeclaringType,
						ValueProvider = new UnityFieldValueProvider(f),
						Readable = true,
						Writable = true,
						ObjectCreationHandling = ObjectCreationHandling.Replace
					};
					list.Add(p);
				}
				return list;
			}
		}

		/// <summary>Reads fields as Unity writes them: a null string as "", a null list/array as [].</summary>
		sealed class UnityFieldValueProvider : IValueProvider
		{
			readonly FieldInfo m_Field;

			public UnityFieldValueProvider(FieldInfo f) { m_Field = f; }

			public void SetValue(object target, object value) { m_Field.SetValue(target, value); }

			public object GetValue(object target)
			{
				object v = m_Field.GetValue(target);
				if (v != null) return v;
				Type t = m_Field.FieldType;
				if (t == typeof(string)) return "";
				if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
				// Unity has no null for a [Serializable] class field: it writes a default instance.
				if (!t.IsValueType && IsSerializableCustom(t) && !Nests(t, t, 0))
				{
					ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
				}
				return null;
			}

			/// <summary>Whether the type holds itself through its class fields (Unity stops such nesting at a depth limit).</summary>
			static bool Nests(Type t, Type root, int depth)
			{
				if (depth > 7) return true;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.FieldType.IsValueType && IsSerializedField(f) && IsSerializableCustom(f.FieldType) && (f.FieldType == root || Nests(f.FieldType, root, depth + 1)))
						return true;
				return false;
			}
		}
	}
}
