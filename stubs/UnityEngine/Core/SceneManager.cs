// Stand-in for the Unity engine (UnityEngine.SceneManagement: Scene, SceneManager, LoadSceneMode): scenes are named
// containers of root GameObjects; a loaded scene starts empty (no scene files), a single-mode load destroys the
// objects of the old scenes except the DontDestroyOnLoad ones; loads finish on a later frame, with events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Scene handles come from one counter starting at 1, so the handle 0 that GetSceneByName gives
	/// for an unknown name is invalid, and the DontDestroyOnLoad scene is kept outside s_Scenes.
	/// LoadScene and LoadSceneAsync only queue a request, which ProcessPending finishes after any
	/// queued unloads. A single-mode load fires sceneUnloaded, then activeSceneChanged, then
	/// sceneLoaded. Reset also drops every event subscriber.
	/// </summary>
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene : IEquatable<Scene>
	{
		internal int m_Handle;

		internal Scene(int handle) { m_Handle = handle; }

		internal SceneManager.SceneData Data { get { return SceneManager.Find(m_Handle); } }

		public string name { get { var d = Data; return d != null ? d.Name : null; } }
		public bool IsValid() { return Data != null; }

		public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_Handle == rhs.m_Handle; }
		public static bool operator !=(Scene lhs, Scene rhs) { return lhs.m_Handle != rhs.m_Handle; }
		public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
		public override bool Equals(object other) { return other is Scene && Equals((Scene)other); }
		public override int GetHashCode() { return m_Handle; }
		public override string ToString() { return name ?? "(invalid scene)"; }
	}

	public static class SceneManager
	{
		internal sealed class SceneData
		{
			public int Handle;
			public string Name;
			public bool Loaded;
		}

		sealed class PendingLoad
		{
			public string Name;
			public LoadSceneMode Mode;
			public AsyncOperation Op;
			public int Frames;
		}

		internal static string s_FirstSceneName = "Main";
		static readonly List<SceneData> s_Scenes = new List<SceneData>();
		static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
		static readonly List<KeyValuePair<Scene, AsyncOperation>> s_PendingUnloads = new List<KeyValuePair<Scene, AsyncOperation>>();
		static SceneData s_DontDestroy;
		static int s_NextHandle;
		static int s_Active;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		static SceneManager() { Reset(); }

		internal static void Reset()
		{
			s_Scenes.Clear();
			s_Pending.Clear();
			s_PendingUnloads.Clear();
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
			s_DontDestroy = new SceneData { Handle = ++s_NextHandle, Name = "DontDestroyOnLoad", Loaded = true };
			SceneData first = NewScene(s_FirstSceneName);
			s_Active = first.Handle;
		}

		static SceneData NewScene(string name)
		{
			SceneData d = new SceneData { Handle = ++s_NextHandle, Name = name, Loaded = true };
			s_Scenes.Add(d);
			return d;
		}

		internal static SceneData Find(int handle)
		{
			if (s_DontDestroy != null && handle == s_DontDestroy.Handle) return s_DontDestroy;
			foreach (SceneData d in s_Scenes)
				if (d.Handle == handle) return d;
			return null;
		}

		internal static Scene DontDestroyScene { get { return new Scene(s_DontDestroy.Handle); } }

		public static Scene GetActiveScene() { return new Scene(s_Active); }

		public static bool SetActiveScene(Scene scene)
		{
			SceneData d = scene.Data;
			if (d == null || d == s_DontDestroy || !d.Loaded) return false;
			if (d.Handle == s_Active) return true;
			Scene old = GetActiveScene();
			s_Active = d.Handle;
			activeSceneChanged?.Invoke(old, scene);
			return true;
		}

		public static Scene GetSceneByName(string name)
		{
			foreach (SceneData d in s_Scenes)
				if (d.Name == name) return new Scene(d.Handle);
			return new Scene(0);
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			s_Pending.Add(new PendingLoad { Name = sceneName, Mode = mode, Op = null });
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			s_Pending.Add(new PendingLoad { Name = sceneName, Mode = mode, Op = op });
			return op;
		}

		public static bool UnloadScene(string sceneName) { return UnloadNow(GetSceneByName(sceneName)); }

		static bool UnloadNow(Scene scene)
		{
			SceneData d = scene.Data;
			if (d == null || d == s_DontDestroy || !s_Scenes.Contains(d)) return false;
			if (s_Scenes.Count <= 1)
			{
				Debug.LogWarning("Unloading the last loaded scene " + d.Name + " is not supported.");
				return false;
			}
			Engine.DestroyScene(scene);
			d.Loaded = false;
			s_Scenes.Remove(d);
			if (s_Active == d.Handle) SetActiveScene(new Scene(s_Scenes[0].Handle));
			sceneUnloaded?.Invoke(scene);
			return true;
		}

		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			if (go == null || !scene.IsValid()) throw new ArgumentException("MoveGameObjectToScene needs a GameObject and a valid scene.");
			if (go.transform.parent != null)
			{
				Debug.LogError("Gameobject is not a root in a scene");
				return;
			}
			go.m_Scene = scene;
		}

		/// <summary>Runs at the start of each frame: finishes loads and unloads asked for earlier.</summary>
		internal static void ProcessPending()
		{
			foreach (var u in s_PendingUnloads.ToArray())
			{
				s_PendingUnloads.Remove(u);
				UnloadNow(u.Key);
				u.Value.Complete();
			}
			foreach (PendingLoad p in s_Pending.ToArray())
			{
				if (p.Op != null)
				{
					p.Frames++;
					if (p.Frames == 1)
					{
						// An async load reports fixed progress, 0.5 after its first frame and 0.9
						// from the second, and finishes on the second frame at the earliest,
						// unlike Unity, where progress follows the actual loading work.
						p.Op.progress = 0.5f;
						continue;
					}
					p.Op.progress = 0.9f;
					if (!p.Op.allowSceneActivation) continue;
				}
				s_Pending.Remove(p);
				Load(p.Name, p.Mode);
				if (p.Op != null) p.Op.Complete();
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (SceneData d in s_Scenes.ToArray())
				{
					Scene s = new Scene(d.Handle);
					Engine.DestroyScene(s);
					d.Loaded = false;
					s_Scenes.Remove(d);
					sceneUnloaded?.Invoke(s);
				}
			}
			SceneData nd = NewScene(name);
			Scene scene = new Scene(nd.Handle);
			if (mode == LoadSceneMode.Single)
			{
				Scene old = new Scene(s_Active);
				s_Active = nd.Handle;
				activeSceneChanged?.Invoke(old, scene);
			}
			sceneLoaded?.Invoke(scene, mode);
		}
	}
}
