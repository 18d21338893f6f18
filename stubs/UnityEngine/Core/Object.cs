// Stand-in for the Unity engine (UnityEngine.Object, HideFlags): instance ids, names, Unity's null semantics
// (a destroyed object compares equal to null), Instantiate (hierarchy copy), Destroy, DontDestroyOnLoad, FindObjectOfType.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		/// <summary>
		/// Only DontSave is declared in this stub. Unity's HideFlags also has None,
		/// HideInHierarchy, HideInInspector, NotEditable, HideAndDontSave and further flags.
		/// </summary>
		DontSave = 52
	}

	public class Object
	{
		static int s_NextId;
		internal int m_InstanceID;
		internal bool m_Destroyed;
		internal bool m_DestroyPending;
		string m_Name = "";

		public Object()
		{
			m_InstanceID = -Interlocked.Increment(ref s_NextId);
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value ?? ""; }

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_InstanceID; }

		public override int GetHashCode() { return m_InstanceID; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object))
				return false;
			return CompareBaseObjects(this, o);
		}

		public override string ToString()
		{
			if (m_Destroyed) return "null";
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsNullLike(Object o) { return (object)o == null || o.m_Destroyed; }

		static bool CompareBaseObjects(Object a, Object b)
		{
			bool an = IsNullLike(a), bn = IsNullLike(b);
			if (an && bn) return true;
			if (an || bn) return false;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
		public static implicit operator bool(Object exists) { return !IsNullLike(exists); }

		// ---- Instantiate ----
		public static Object Instantiate(Object original)
		{
			CheckOriginal(original);
			return ObjectCloner.Clone(original, null, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Instantiate(original, parent, false);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			CheckOriginal(original);
			return ObjectCloner.Clone(original, parent, instantiateInWorldSpace, null, null);
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

		static void CheckOriginal(Object original)
		{
			if (IsNullLike(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
		}

		// ---- Destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNullLike(obj)) return;
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNullLike(obj)) return;
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNullLike(target)) return;
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.m_Scene = SceneManagement.SceneManager.DontDestroyScene;
		}

		// ---- Find ----
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindObjects(type))
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.FindObjects(typeof(T)))
				list.Add((T)o);
			return list.ToArray();
		}

		/// <summary>Called by the engine when the object goes away (after the messages); marks it null.</summary>
		internal virtual void MarkDestroyed() { m_Destroyed = true; }

		/// <summary>Engine-side state a clone made by MemberwiseClone must not share.</summary>
		internal Object CloneShallow()
		{
			Object o = (Object)MemberwiseClone();
			o.m_InstanceID = -Interlocked.Increment(ref s_NextId);
			o.m_Destroyed = false;
			o.m_DestroyPending = false;
			return o;
		}
	}
}
