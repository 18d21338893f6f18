// Stand-in for the Unity engine's player loop (no Unity type of its own): the live objects, message methods found by
// reflection (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationFocus,
// OnApplicationPause, OnApplicationQuit), activation, deferred destruction, and EngineHost, the entry the start program and tests drive frames with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>Drives the stand-in engine: frames, reset, quit (for the start program and tests only).</summary>
	public static class EngineHost
	{
		/// <summary>Seconds of game time one frame lasts.</summary>
		public static float FrameTime { get; } = 1f / 60f;

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; set; }

		/// <summary>Raised at the start of every frame, before Start/Update.</summary>
		public static event Action BeforeUpdate;

		/// <summary>Folder Resources.Load reads from (default: "Resources" beside the program).</summary>
		public static string ResourcesPath
		{
			get { return Resources.s_Root; }
			set { Resources.s_Root = value; Resources.ClearCache(); }
		}

		/// <summary>Sends OnApplicationFocus(focus) to the active behaviours.</summary>
		public static void SetApplicationFocus(bool focus) { Engine.Broadcast("OnApplicationFocus", focus); }

		/// <summary>Sends OnApplicationPause(paused) to the active behaviours: the app goes to the background or comes back.</summary>
		public static void SetApplicationPaused(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }

		/// <summary>The device presses a key: it is down in the next frame only (Input.GetKey/GetKeyDown).</summary>
		public static void PressKey(KeyCode key) { Input.Press(key); }

		public static void Step() { Engine.Step(); }

		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !QuitRequested; i++) Engine.Step();
		}

		public static bool RunUntil(Func<bool> cond, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (cond()) return true;
				if (QuitRequested) return false;
				Engine.Step();
			}
			return cond();
		}

		/// <summary>Destroys every object and clears scenes, time and events: a fresh engine.</summary>
		public static void Reset()
		{
			Engine.Reset();
			BeforeUpdate = null;
			QuitRequested = false;
		}

		/// <summary>Runs an action at the start of the next frame (any thread may call it).</summary>
		internal static void OnNextFrame(Action a) { Engine.OnNextFrame(a); }

		internal static void RaiseBeforeUpdate()
		{
			Action a = BeforeUpdate;
			if (a == null) return;
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	/// <summary>Message methods by name, private and inherited ones included.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly object s_Lock = new object();

		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			lock (s_Lock)
			{
				MethodInfo found;
				if (s_Cache.TryGetValue(key, out found)) return found;
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition)
						{
							found = m;
							break;
						}
					if (found != null) break;
				}
				s_Cache[key] = found;
				return found;
			}
		}

		internal static object Call(Object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		/// <summary>Calls a no-argument message if the object's class declares it; a returned IEnumerator runs as a coroutine.</summary>
		internal static void Send(Object target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, 0);
			if (m == null) return;
			IEnumerator e = Call(target, m, null) as IEnumerator;
			MonoBehaviour mb = target as MonoBehaviour;
			// Unlike Unity, where Awake and OnEnable cannot be coroutines, any sent message that
			// returns an IEnumerator starts a coroutine here, Awake and OnEnable included, if the
			// behaviour is active and enabled.
			if (e != null && mb != null && mb.isActiveAndEnabled) Coroutines.Start(mb, e);
		}
	}

	internal static class Engine
	{
		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
		static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<Action> s_NextFrame = new List<Action>();
		static float s_FixedAccumulator;
		static bool s_QuitHandled;
		internal static bool InEndOfFrame;
		internal static bool InFrame;
		internal static Thread s_MainThread = Thread.CurrentThread;

		internal static void RegisterGameObject(GameObject go) { s_GameObjects.Add(go); }

		internal static IEnumerable<GameObject> AllGameObjects()
		{
			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed) yield return go;
		}

		internal static void OnNextFrame(Action a)
		{
			lock (s_NextFrame) s_NextFrame.Add(a);
		}

		// ---- components and activation ----
		internal static void AddRequiredComponents(GameObject go, Type type)
		{
			foreach (object attr in type.GetCustomAttributes(true))
			{
				if (attr.GetType().Name != "RequireComponent") continue;
				foreach (FieldInfo f in attr.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					AddIfMissing(go, f.GetValue(attr) as Type);
				foreach (PropertyInfo p in attr.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
					if (p.PropertyType == typeof(Type) && p.GetIndexParameters().Length == 0) AddIfMissing(go, p.GetValue(attr) as Type);
			}
		}

		static void AddIfMissing(GameObject go, Type t)
		{
			if (t == null || t.IsAbstract || !typeof(Component).IsAssignableFrom(t)) return;
			if (go.GetComponent(t) == null) go.AddComponent(t);
		}

		internal static void RegisterBehaviour(MonoBehaviour mb) { s_Behaviours.Add(mb); }

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			s_Behaviours.Add(mb);
			if (c.gameObject.activeInHierarchy) AwakeAndEnable(mb);
		}

		/// <summary>Awake (first time the object is active) then OnEnable when enabled.</summary>
		internal static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || !mb.gameObject.activeInHierarchy) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Messages.Send(mb, "Awake");
			}
			if (!mb.m_Destroyed && mb.m_Enabled && mb.gameObject.activeInHierarchy)
				Messages.Send(mb, "OnEnable");
		}

		internal static void HierarchyActiveChanged(GameObject go, bool active)
		{
			List<GameObject> objs = new List<GameObject>();
			CollectSubtree(go, objs, true);
			foreach (GameObject o in objs)
			{
				foreach (Component c in o.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed) continue;
					if (active)
					{
						if (o.activeInHierarchy) AwakeAndEnable(mb);
					}
					else
					{
						Coroutines.StopAllOf(mb);
						if (mb.m_Awoken && mb.m_Enabled) Messages.Send(mb, "OnDisable");
					}
				}
			}
		}

		/// <summary>The object and its descendants (only those whose own flag is on when activeOnly).</summary>
		static void CollectSubtree(GameObject go, List<GameObject> list, bool activeOnly)
		{
			list.Add(go);
			foreach (Transform t in go.m_Transform.m_Children.ToArray())
				if (!activeOnly || t.gameObject.m_ActiveSelf) CollectSubtree(t.gameObject, list, activeOnly);
		}

		internal static void BehaviourEnabledChanged(Behaviour b, bool enabled)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null) return;
			if (enabled) AwakeAndEnable(mb);
			else if (mb.m_Awoken) Messages.Send(mb, "OnDisable");
		}

		internal static void Broadcast(string message, object arg)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.isActiveAndEnabled || !mb.m_Awoken) continue;
				MethodInfo m = Messages.Find(mb.GetType(), message, arg == null ? 0 : 1);
				if (m != null) Messages.Call(mb, m, arg == null ? null : new[] { arg });
			}
		}

		internal static bool SendMessageTo(GameObject go, string methodName, object value)
		{
			if (go.m_Destroyed || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				MethodInfo m = value != null ? Messages.Find(mb.GetType(), methodName, 1) ?? Messages.Find(mb.GetType(), methodName, 0)
					: Messages.Find(mb.GetType(), methodName, 0) ?? Messages.Find(mb.GetType(), methodName, 1);
				if (m == null) continue;
				received = true;
				Messages.Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
			}
			return received;
		}

		// ---- finding ----
		internal static IEnumerable<Object> FindObjects(Type type)
		{
			if (type == typeof(GameObject) || type.IsAssignableFrom(typeof(GameObject)))
				foreach (GameObject go in AllGameObjects())
					if (go.activeInHierarchy) yield return go;
			if (type != typeof(GameObject))
			{
				foreach (GameObject go in AllGameObjects())
				{
					if (!go.activeInHierarchy) continue;
					foreach (Component c in go.m_Components.ToArray())
						if (GameObject.Matches(c, type)) yield return c;
				}
				foreach (ScriptableObject so in s_ScriptableObjects.ToArray())
					if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
			}
		}

		// ---- destruction ----
		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (obj.m_DestroyPending) return;
			obj.m_DestroyPending = true;
			s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void ProcessDestroys()
		{
			for (int pass = 0; pass < 8; pass++)
			{
				List<Object> due = new List<Object>();
				float now = Time.time;
				for (int i = 0; i < s_PendingDestroy.Count; i++)
					if (s_PendingDestroy[i].Value <= now) { due.Add(s_PendingDestroy[i].Key); s_PendingDestroy.RemoveAt(i); i--; }
				if (due.Count == 0) return;
				foreach (Object o in due) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			obj.m_DestroyPending = true;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				DestroyComponent(c);
				return;
			}
			ScriptableObject so = obj as ScriptableObject;
			if (so != null)
			{
				Messages.Send(so, "OnDisable");
				Messages.Send(so, "OnDestroy");
				s_ScriptableObjects.Remove(so);
			}
			obj.MarkDestroyed();
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_Awoken && mb.m_Enabled && mb.gameObject.activeInHierarchy) Messages.Send(mb, "OnDisable");
				Coroutines.StopAllOf(mb);
				Invokes.Cancel(mb, null);
				if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
				s_Behaviours.Remove(mb);
			}
			if (c.gameObject != null) c.gameObject.m_Components.Remove(c);
			c.MarkDestroyed();
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> all = new List<GameObject>();
			CollectSubtree(go, all, false);
			foreach (GameObject o in all) o.m_DestroyPending = true;
			if (go.activeInHierarchy)
				foreach (GameObject o in all)
				{
					if (!o.activeInHierarchy) continue;
					foreach (Component c in o.m_Components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && !mb.m_Destroyed && mb.m_Awoken && mb.m_Enabled) Messages.Send(mb, "OnDisable");
					}
				}
			foreach (GameObject o in all)
				foreach (Component c in o.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed) continue;
					Coroutines.StopAllOf(mb);
					Invokes.Cancel(mb, null);
					if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
				}
			Transform parent = go.m_Transform.m_Parent;
			if (parent != null) parent.m_Children.Remove(go.m_Transform);
			foreach (GameObject o in all)
			{
				foreach (Component c in o.m_Components)
					if (c is MonoBehaviour) s_Behaviours.Remove((MonoBehaviour)c);
				o.MarkDestroyed();
				s_GameObjects.Remove(o);
			}
		}

		/// <summary>Destroys every object of a scene right away (scene unload).</summary>
		internal static void DestroyScene(Scene scene)
		{
			foreach (GameObject go in AllGameObjects())
				if (go.m_Transform.m_Parent == null && go.m_Scene == scene) DestroyNow(go);
		}

		// ---- the frame ----
		internal static void Step()
		{
			s_MainThread = Thread.CurrentThread;
			InFrame = true;
			try
			{
				Time.BeginFrame(EngineHost.FrameTime);
				Input.BeginFrame();
				Action[] actions;
				lock (s_NextFrame)
				{
					actions = s_NextFrame.ToArray();
					s_NextFrame.Clear();
				}
				foreach (Action a in actions)
				{
					try { a(); }
					catch (Exception e) { Debug.LogException(e); }
				}
				try { SceneManager.ProcessPending(); }
				catch (Exception e) { Debug.LogException(e); }
				EngineHost.RaiseBeforeUpdate();

				s_FixedAccumulator += Time.deltaTime;
				// Catch-up is capped at 8 FixedUpdate steps a frame, and more than one step of
				// leftover time is then dropped, where Unity bounds catch-up by
				// Time.maximumDeltaTime instead. With fixedDeltaTime 0.02 and 0.2 s accumulated, 8
				// steps run and the 0.04 left over is reset to 0.
				for (int i = 0; i < 8 && s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f; i++)
				{
					s_FixedAccumulator -= Time.fixedDeltaTime;
					StartPass();
					UpdatePass("FixedUpdate");
				}
				if (s_FixedAccumulator > Time.fixedDeltaTime) s_FixedAccumulator = 0f;

				StartPass();
				UpdatePass("Update");
				Invokes.Tick();
				Coroutines.Tick();
				UpdatePass("LateUpdate");

				InEndOfFrame = true;
				Coroutines.TickEndOfFrame();
				InEndOfFrame = false;

				ProcessDestroys();
				if (EngineHost.QuitRequested) HandleQuit();
			}
			finally
			{
				InEndOfFrame = false;
				InFrame = false;
				Time.EndFrame();
			}
		}

		static void StartPass()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Started || mb.m_Destroyed || !mb.m_Awoken || !mb.isActiveAndEnabled) continue;
				mb.m_Started = true;
				Messages.Send(mb, "Start");
			}
		}

		static void UpdatePass(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Started || mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
				MethodInfo m = Messages.Find(mb.GetType(), message, 0);
				if (m != null) Messages.Call(mb, m, null);
			}
		}

		/// <summary>Application.Quit: OnApplicationQuit to the behaviours, PlayerPrefs written.</summary>
		internal static void HandleQuit()
		{
			if (s_QuitHandled) return;
			s_QuitHandled = true;
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken) Messages.Send(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		internal static void Reset()
		{
			foreach (GameObject go in AllGameObjects())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
				{
					try { DestroyNow(go); }
					catch (Exception e) { Debug.LogException(e); }
				}
			foreach (ScriptableObject so in s_ScriptableObjects.ToArray())
			{
				try { DestroyNow(so); }
				catch (Exception e) { Debug.LogException(e); }
			}
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_ScriptableObjects.Clear();
			s_PendingDestroy.Clear();
			lock (s_NextFrame) s_NextFrame.Clear();
			s_FixedAccumulator = 0f;
			s_QuitHandled = false;
			Coroutines.Clear();
			Invokes.Clear();
			Time.Reset();
			Input.Reset();
			SceneManager.Reset();
			Resources.Reset();
			PlayerPrefs.DropCache();
			Application.ResetEvents();
			Debug.Reset();
		}
	}
}
