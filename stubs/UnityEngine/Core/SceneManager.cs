// Stand-in for the Unity engine (UnityEngine.SceneManagement: Scene, SceneManager, LoadSceneMode): scenes are named
// containers of root GameObjects; a loaded scene starts empty (no scene files), a single-mode load destroys the
// objects of the old scenes except the DontDestroyOnLoad ones; loads finish on a later frame, with events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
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

		public int handle { get { return m_Handle; } }
		public string name { get { var d = Data; return d != null ? d.Name : null; } }
		public string path { get { var d = Data; return d != null ? "Assets/Scenes/" + d.Name + ".unity" : null; } }
		public int buildIndex { get { var d = Data; return d != null ? d.BuildIndex : -1; } }
		public bool isLoaded { get { var d = Data; return d != null && d.Loaded; } }
		public bool isDirty { get { return false; } }
		public bool IsValid() { return Data != null; }

		public int rootCount { get { return GetRootGameObjects().Length; } }

		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> list = new List<GameObject>();
			GetRootGameObjects(list);
			return list.ToArray();
		}

		public void GetRootGameObjects(List<GameObject> rootGameObjects)
		{
			rootGameObjects.Clear();
			foreach (GameObject go in Engine.AllGameObjects())
				if (go.transform.parent == null && go.m_Scene.m_Handle == m_Handle) rootGameObjects.Add(go);
		}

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
			public int BuildIndex;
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
		static readonly List<string> s_BuildScenes = new List<string>();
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
			s_BuildScenes.Clear();
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
			s_DontDestroy = new SceneData { Handle = ++s_NextHandle, Name = "DontDestroyOnLoad", BuildIndex = -1, Loaded = true };
			SceneData first = NewScene(s_FirstSceneName);
			s_Active = first.Handle;
		}

		internal static void RenameFirstScene(string name)
		{
			if (s_Scenes.Count == 1 && s_BuildScenes.Count == 1)
			{
				s_Scenes[0].Name = name;
				s_BuildScenes[0] = name;
			}
		}

		static SceneData NewScene(string name)
		{
			int index = s_BuildScenes.IndexOf(name);
			if (index < 0)
			{
				s_BuildScenes.Add(name);
				index = s_BuildScenes.Count - 1;
			}
			SceneData d = new SceneData { Handle = ++s_NextHandle, Name = name, BuildIndex = index, Loaded = true };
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

		public static int sceneCount { get { return s_Scenes.Count; } }
		public static int sceneCountInBuildSettings { get { return s_BuildScenes.Count; } }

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

		public static Scene GetSceneAt(int index) { return new Scene(s_Scenes[index].Handle); }

		public static Scene GetSceneByName(string name)
		{
			foreach (SceneData d in s_Scenes)
				if (d.Name == name) return new Scene(d.Handle);
			return new Scene(0);
		}

		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			foreach (SceneData d in s_Scenes)
				if (d.BuildIndex == buildIndex) return new Scene(d.Handle);
			return new Scene(0);
		}

		static string NameOf(int buildIndex)
		{
			if (buildIndex < 0 || buildIndex >= s_BuildScenes.Count)
			{
				Debug.LogError("Scene with build index: " + buildIndex + " couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			return s_BuildScenes[buildIndex];
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			s_Pending.Add(new PendingLoad { Name = sceneName, Mode = mode, Op = null });
		}

		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			string n = NameOf(sceneBuildIndex);
			if (n != null) LoadScene(n, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			s_Pending.Add(new PendingLoad { Name = sceneName, Mode = mode, Op = op });
			return op;
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			string n = NameOf(sceneBuildIndex);
			return n != null ? LoadSceneAsync(n, mode) : null;
		}

		public static bool UnloadScene(string sceneName) { return UnloadNow(GetSceneByName(sceneName)); }
		public static bool UnloadScene(int sceneBuildIndex) { return UnloadNow(GetSceneByBuildIndex(sceneBuildIndex)); }
		public static bool UnloadScene(Scene scene) { return UnloadNow(scene); }

		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadAsync(GetSceneByName(sceneName)); }
		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadAsync(GetSceneByBuildIndex(sceneBuildIndex)); }
		public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadAsync(scene); }

		static AsyncOperation UnloadAsync(Scene scene)
		{
			SceneData d = scene.Data;
			if (d == null || d == s_DontDestroy || s_Scenes.Count <= 1) return null;
			AsyncOperation op = new AsyncOperation();
			s_PendingUnloads.Add(new KeyValuePair<Scene, AsyncOperation>(scene, op));
			return op;
		}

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

		public static Scene CreateScene(string sceneName)
		{
			Scene s = new Scene(NewScene(sceneName).Handle);
			return s;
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
				Time.LevelLoaded();
				activeSceneChanged?.Invoke(old, scene);
			}
			sceneLoaded?.Invoke(scene, mode);
		}
	}
}
