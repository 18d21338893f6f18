// Stand-in for the Unity engine's Object.Instantiate copy: a GameObject hierarchy is rebuilt with new components
// whose serialized fields (Unity's rules; all fields of engine stand-in types) are copied, containers and
// [Serializable] objects duplicated, and references to objects inside the copied hierarchy pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Clone works in two passes: CreateCopy builds every GameObject and component of the source
	/// hierarchy and records original-to-copy pairs in a reference-keyed map, and only then are
	/// fields copied, so a reference to any object inside the hierarchy already resolves to its
	/// copy. FieldsOf caches each type's field list under a lock, and CloneValue recurses through
	/// arrays, lists and serializable objects.
	/// </summary>
	internal static class ObjectCloner
	{
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
				return CloneAsset(original);

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CreateCopy(srcGo, null, map, pairs);
			root.name = srcGo.name + "(Clone)";

			foreach (var p in pairs)
			{
				if (p.Key is Transform) ((Transform)p.Value).CopyValuesFrom((Transform)p.Key);
				else CopyFields(p.Key, p.Value, map);
			}

			Transform rt = root.m_Transform;
			Vector3 worldPos = srcGo.transform.position;
			Quaternion worldRot = srcGo.transform.rotation;
			if (parent != null && !parent.m_Destroyed)
			{
				rt.m_Parent = parent;
				parent.m_Children.Add(rt);
			}
			if (position.HasValue)
			{
				rt.position = position.Value;
				rt.rotation = rotation.Value;
			}
			else if (worldSpace || parent == null)
			{
				rt.position = worldPos;
				rt.rotation = worldRot;
			}

			if (root.activeInHierarchy) Engine.HierarchyActiveChanged(root, true);
			return map[original];
		}

		static GameObject CreateCopy(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name, src.m_Transform is RectTransform, null);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			go.hideFlags = src.hideFlags;
			if (parent != null)
			{
				go.m_Transform.m_Parent = parent;
				parent.m_Children.Add(go.m_Transform);
			}
			map[src] = go;
			map[src.m_Transform] = go.m_Transform;
			pairs.Add(new KeyValuePair<Component, Component>(src.m_Transform, go.m_Transform));
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = go.CreateComponent(c.GetType());
				go.m_Components.Add(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.m_Transform.m_Children)
				CreateCopy(child.gameObject, go.m_Transform, map, pairs);
			// register behaviours only now: messages wait until every field is copied
			foreach (Component c in go.m_Components)
				if (c is MonoBehaviour) Engine.RegisterBehaviour((MonoBehaviour)c);
			return go;
		}

		static Object CloneAsset(Object original)
		{
			ScriptableObject so = original as ScriptableObject;
			if (so != null)
			{
				ScriptableObject copy = ScriptableObject.CreateSilently(original.GetType());
				CopyFields(original, copy, null);
				copy.name = original.name + "(Clone)";
				ScriptableObject.SendCreated(copy);
				return copy;
			}
			Object o = original.CloneShallow();
			o.name = original.name + "(Clone)";
			return o;
		}

		static bool IsEngineStandIn(Type t) { return t.Assembly == typeof(Object).Assembly; }

		static bool IsCoreBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
		}

		/// <summary>The fields Instantiate copies for a type (down to the core engine bases).</summary>
		static FieldInfo[] FieldsOf(Type type)
		{
			lock (s_Fields)
			{
				FieldInfo[] cached;
				if (s_Fields.TryGetValue(type, out cached)) return cached;
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && !IsCoreBase(t); t = t.BaseType)
				{
					bool standIn = IsEngineStandIn(t);
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || f.IsLiteral) continue;
						if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
						if (standIn || JsonUtility.IsSerializedField(f)) list.Add(f);
					}
				}
				cached = list.ToArray();
				s_Fields[type] = cached;
				return cached;
			}
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in FieldsOf(src.GetType()))
				f.SetValue(dst, CloneValue(f.GetValue(src), f.FieldType, map, 0));
			MonoBehaviour sm = src as MonoBehaviour;
			if (sm != null) ((MonoBehaviour)dst).m_Enabled = sm.m_Enabled;
			else if (src is Behaviour) ((Behaviour)dst).m_Enabled = ((Behaviour)src).m_Enabled;
		}

		static object CloneValue(object value, Type declared, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) return null;
			Type t = value.GetType();
			// Structs are returned as they are, so an array or list inside a struct field stays
			// shared between original and copy, unlike Unity, whose Instantiate gives the clone
			// new containers for a serialized struct.
			if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType) return value;
			Object uo = value as Object;
			if (uo != null)
			{
				Object mapped;
				if (map != null && map.TryGetValue(uo, out mapped)) return mapped;
				return value;
			}
			if (depth > 7 || value is Delegate || value is Type) return value;
			Array arr = value as Array;
			if (arr != null)
			{
				if (arr.Rank != 1) return value;
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CloneValue(arr.GetValue(i), t.GetElementType(), map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type el = t.GetGenericArguments()[0];
				if (typeof(Delegate).IsAssignableFrom(el)) return Activator.CreateInstance(t);
				IList src = (IList)value;
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object o in src) copy.Add(CloneValue(o, el, map, depth + 1));
				return copy;
			}
			if (IsEngineStandIn(t) || JsonUtility.IsSerializableCustom(t))
			{
				object copy;
				try { copy = Activator.CreateInstance(t, true); }
				catch (Exception) { copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}
	}
}
