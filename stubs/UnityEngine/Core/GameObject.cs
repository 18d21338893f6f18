// Stand-in for the Unity engine (UnityEngine.GameObject, SendMessageOptions): components, activation with
// OnEnable/OnDisable down the hierarchy, lookups by class/base/interface, tag, layer, scene, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		[ThreadStatic] internal static GameObject s_Constructing;

		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal Scene m_Scene;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false, null) { }

		public GameObject(string name, params Type[] components) : this(name, false, components) { }

		internal GameObject(string name, bool rect, Type[] components)
		{
			this.name = name;
			m_Scene = SceneManager.GetActiveScene();
			bool wantsRect = rect;
			if (components != null)
				foreach (Type t in components)
					if (t == typeof(RectTransform)) wantsRect = true;
			m_Transform = (Transform)CreateComponent(wantsRect ? typeof(RectTransform) : typeof(Transform));
			m_Components.Add(m_Transform);
			Engine.RegisterGameObject(this);
			if (components != null)
				foreach (Type t in components)
					if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }

		/// <summary>
		/// Any int is stored as the layer. Unity's setter instead rejects values outside 0 to 31
		/// with an error, because an object can only be in one of the 32 layers.
		/// </summary>
		public int layer { get; set; }

		public string tag
		{
			get { return m_Tag; }
			// Any non-empty string is stored as the tag, and null or empty becomes "Untagged".
			// Unity instead throws a UnityException when the tag is not defined in the project's
			// tag list.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public Scene scene
		{
			get
			{
				Transform root = m_Transform != null ? m_Transform.root : null;
				return root != null && !ReferenceEquals(root.gameObject, this) ? root.gameObject.m_Scene : m_Scene;
			}
		}

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed) return false;
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.gameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			bool after = activeInHierarchy;
			if (before != after)
				Engine.HierarchyActiveChanged(this, after);
		}

		// ---- components ----
		internal Component CreateComponent(Type type)
		{
			GameObject prev = s_Constructing;
			s_Constructing = this;
			try
			{
				return (Component)Activator.CreateInstance(type, true);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException ?? e;
			}
			finally
			{
				s_Constructing = prev;
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (m_Destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
					return ReplaceTransform();
				Debug.LogError("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
				return null;
			}
			Engine.AddRequiredComponents(this, componentType);
			Component c = CreateComponent(componentType);
			m_Components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		RectTransform ReplaceTransform()
		{
			Transform old = m_Transform;
			RectTransform rt = (RectTransform)CreateComponent(typeof(RectTransform));
			rt.TakeOver(old);
			m_Components[m_Components.IndexOf(old)] = rt;
			m_Transform = rt;
			old.MarkDestroyed();
			return rt;
		}

		internal static bool Matches(Component c, Type type)
		{
			return (object)c != null && !c.m_Destroyed && type.IsInstanceOfType(c);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (Matches(c, type)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			GetComponents(list);
			return list.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_Components)
				if (Matches(c, typeof(T))) results.Add((T)(object)c);
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			for (int i = 0; i < m_Transform.m_Children.Count; i++)
			{
				GameObject child = m_Transform.m_Children[i].gameObject;
				if (!includeInactive && !child.m_ActiveSelf) continue;
				c = child.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			List<Component> found = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, found);
			foreach (Component c in found) results.Add((T)(object)c);
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_Components)
				if (Matches(c, type)) found.Add(c);
			for (int i = 0; i < m_Transform.m_Children.Count; i++)
			{
				GameObject child = m_Transform.m_Children[i].gameObject;
				if (!includeInactive && !child.m_ActiveSelf) continue;
				child.CollectInChildren(type, includeInactive, found);
			}
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		// ---- messages ----
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.SendMessageTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			List<GameObject> targets = new List<GameObject>();
			CollectActive(targets);
			foreach (GameObject go in targets)
				received |= Engine.SendMessageTo(go, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		internal void CollectActive(List<GameObject> list)
		{
			if (!activeInHierarchy) return;
			list.Add(this);
			foreach (Transform c in m_Transform.m_Children.ToArray())
				c.gameObject.CollectActive(list);
		}

		// ---- static finds ----
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string path = name.TrimStart('/');
			string first = path;
			string rest = null;
			int slash = path.IndexOf('/');
			if (slash >= 0) { first = path.Substring(0, slash); rest = path.Substring(slash + 1); }
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (rest == null)
				{
					if (go.name == name) return go;
				}
				else if (go.m_Transform.m_Parent == null && go.name == first)
				{
					Transform t = go.m_Transform.Find(rest);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
			}
			return null;
		}

		internal override void MarkDestroyed()
		{
			base.MarkDestroyed();
			foreach (Component c in m_Components) c.MarkDestroyed();
		}
	}
}
