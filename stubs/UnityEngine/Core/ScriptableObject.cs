// Stand-in for the Unity engine (UnityEngine.ScriptableObject): data objects made with CreateInstance,
// which get Awake and OnEnable at once, and OnDisable/OnDestroy when destroyed.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject()
		{
			Engine.s_ScriptableObjects.Add(this);
		}

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = CreateSilently(type);
			if (so != null) SendCreated(so);
			return so;
		}

		internal static ScriptableObject CreateSilently(Type type)
		{
			if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
			{
				Debug.LogError("Instance of " + type + " couldn't be created.");
				return null;
			}
			try
			{
				return (ScriptableObject)Activator.CreateInstance(type, true);
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				throw e.InnerException ?? e;
			}
		}

		internal static void SendCreated(ScriptableObject so)
		{
			Messages.Send(so, "Awake");
			if (!so.m_Destroyed) Messages.Send(so, "OnEnable");
		}
	}
}
