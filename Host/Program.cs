// The start: does the engine's part for the game's first scene and no more. It points the
// engine stand-in's folders at a data folder, creates the first scene's objects with the settings the
// scene gives them, activates them in scene order (Bootstrap first) and runs frames, printing the log,
// with the replacement server of the outside servers (stubs/LocalServer) running beside it.
//   Host [--data DIR] [--frames N]    (DIR defaults to <temp>/Stories; without N it runs until quit)
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using AppTemplateMaxi;
using Garravel.Console;
using GarraVel;
using GarraVel.AssetBundles;
using GarraVel.SFX;
using SpilGames.Unity;
using Stories;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

static class Program
{
	static void Main(string[] args)
	{
		string data = Path.Combine(Path.GetTempPath(), "Stories");
		int frames = -1;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--data")
				data = Path.GetFullPath(args[i + 1]);
			else if (args[i] == "--frames")
				frames = int.Parse(args[i + 1]);
		}

		Application.persistentDataPath = Path.Combine(data, "persistent");
		Application.temporaryCachePath = Path.Combine(data, "cache");
		Application.dataPath = AppContext.BaseDirectory;
		// The player's version (Host.csproj <Version>): the bundles are served under AssetBundles/<version>/.
		Application.version = typeof(Program).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion.Split('+')[0];

		// The outside servers the game names answer from this machine, on the port that Data/NetworkHosts.json and
		// Resources/ZallezoConfig.json name; the server ends with the program.
		LocalServer.Server.Start(Path.Combine(AppContext.BaseDirectory, "LocalServer"), 8789);
		foreach (GameObject go in FirstScene(new Uri(Path.Combine(AppContext.BaseDirectory, "AssetBundles")).AbsoluteUri))
			go.SetActive(true);

		for (int frame = 0; !EngineHost.QuitRequested && (frames < 0 || frame < frames); frame++)
			EngineHost.Step();
		// At the frame limit the app is closed as a player closes it (OnApplicationQuit, PlayerPrefs saved), and
		// its process ends whatever threads the game left running (UnityLogToFile's writer).
		Application.Quit();
		Environment.Exit(0);
	}

	/// <summary>The first scene's objects (Bootstrap first), created inactive, in the order the scene activates them;
	/// the asset bundles are served from <paramref name="bundlesUrl"/>/&lt;version&gt;/.</summary>
	internal static List<GameObject> FirstScene(string bundlesUrl)
	{
		ComponentsProvider provider = ScriptableObject.CreateInstance<ComponentsProvider>();

		AssetBundlesConfig bundles = ScriptableObject.CreateInstance<AssetBundlesConfig>();
		bundles.includeAppVersionInUrl = true;
		bundles.compression = AssetBundlesConfig.CompressionType.LZ4;
		SetField(bundles, "_urlRemoteBasePath", bundlesUrl);
		SetField(bundles, "entries", new AssetBundlesConfig.StringAssetBundleConfigEntryDictionary());

		GameObject root = Inactive("Bootstrap", null);
		GameObject spilObject = Inactive("SpilSDK", root);
		Spil spil = spilObject.AddComponent<Spil>();
		Bootstrap bootstrap = root.AddComponent<Bootstrap>();
		bootstrap.applicationType = Bootstrap.ApplicationType.MULTI_SCENE;
		bootstrap.componentsProvider = provider;
		bootstrap.assetBubdleConfig = bundles;
		bootstrap.spil = spil;

		// The action manager lives in the first scene and goes along with Bootstrap across scene loads.
		GameObject actions = Inactive("ActionManager", root);
		actions.AddComponent<ActionManager>();

		GameObject popups = Inactive("Popups", root);
		PopupManager popupManager = popups.AddComponent<PopupManager>();
		popupManager.popupsLayer = new GameObject("PopupsLayer", typeof(RectTransform));
		popupManager.popupsLayer.transform.SetParent(popups.transform, false);
		PopupFactory popupFactory = popups.AddComponent<PopupFactory>();
		popupFactory.popupPrefabs = new List<PopupFactory.StringGameObjectPair>
		{
			PopupPrefab<InitializationErrorPopup>(StoriesPopups.InitializationErrorPopup),
			PopupPrefab<ErrorLoadingChapterPopup>(StoriesPopups.ChapterLoadErrorPopup),
			PopupPrefab<ConnectionErrorPopup>(StoriesPopups.ConnectionErrorPopup),
		};
		popupFactory.dynamicLoadedPopups = new List<PopupFactory.StringStringPair>();
		PopupManagerSetup popupSetup = popups.AddComponent<PopupManagerSetup>();
		popupSetup.popupMoveInCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		popupSetup.popupMoveOutCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		Registerer(popups, provider, popupManager, popupFactory);

		// The console goes along with Bootstrap too, on its own canvas; its prefab starts hidden.
		GameObject console = Inactive("SmartConsole", root);
		console.AddComponent<Canvas>();
		SmartConsoleManager consoleManager = console.AddComponent<SmartConsoleManager>();
		consoleManager.componentProvider = provider;
		consoleManager.smartConsolePrefab = Inactive("SmartConsolePrefab", null).AddComponent<SmartConsole>();
		UnityEngine.Object.DontDestroyOnLoad(consoleManager.smartConsolePrefab.gameObject); // an asset, as the popup prefabs
		consoleManager.canvasTransform = console.transform;

		GameObject sounds = Inactive("SoundManager", null);
		AudioMixer mixer = new AudioMixer();
		foreach (string volume in new[] { "masterVolume", "soundVolume", "musicVolume" })
			mixer.SetFloat(volume, 0f);
		SoundManager soundManager = sounds.AddComponent<SoundManager>();
		soundManager.masterMixer = mixer;
		soundManager.soundGroup = new AudioMixerGroup { audioMixer = mixer };
		soundManager.musicGroup = new AudioMixerGroup { audioMixer = mixer };
		soundManager.soundMixer = ScriptableObject.CreateInstance<SoundVolumeMixer>();
		soundManager.soundList = ScriptableObject.CreateInstance<SoundList>();
		foreach (StoriesSounds sound in Enum.GetValues(typeof(StoriesSounds)))
			soundManager.soundList.sounds.Add(new SoundListEntry { id = SFXUtils.EnumToString(sound), sounds = new List<AudioClip> { AudioClip.Create(sound.ToString(), 44100, 1, 44100, false) } });
		Registerer(sounds, provider, soundManager);

		GameObject resolution = Inactive("ResolutionDetector", null);
		ResolutionDetector detector = resolution.AddComponent<ResolutionDetector>();
		detector.matchStrategy = MatchStrategy.PreferClosest;
		detector.setList = new[] { Resolutions(GeneralPlatform.Android), Resolutions(GeneralPlatform.iOS), Resolutions(GeneralPlatform.Standalone) };

		return new List<GameObject> { root, spilObject, actions, popups, console, sounds, resolution };
	}

	static GameObject Inactive(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		return go;
	}

	internal static void Registerer(GameObject go, ComponentsProvider provider, params MonoBehaviour[] components)
	{
		GameComponentRegisterer registerer = go.AddComponent<GameComponentRegisterer>();
		registerer.componentProvider = provider;
		registerer.components = components;
	}

	/// <summary>A popup prefab: the popup with its message text as a child.</summary>
	static PopupFactory.StringGameObjectPair PopupPrefab<T>(StoriesPopups name) where T : StoriesBasePopup
	{
		GameObject prefab = Inactive(name.ToString(), null);
		UnityEngine.Object.DontDestroyOnLoad(prefab); // an asset, not a scene object: scene loads leave it
		T popup = prefab.AddComponent<T>();
		GameObject message = new GameObject("Message");
		message.transform.SetParent(prefab.transform, false);
		typeof(T).GetField("errorMessage").SetValue(popup, message.AddComponent<Text>());
		return new PopupFactory.StringGameObjectPair { Key = name.ToString(), Value = prefab };
	}

	static ResolutionDescriptionSet Resolutions(GeneralPlatform platform)
	{
		return new ResolutionDescriptionSet
		{
			platform = platform,
			descriptions = new[]
			{
				new ResolutionDescription { prefix = "hd", minMaxTextureSize = 2048, minDeviceMemory = 1024, targetScreenHeight = 1080, fallbackPrefixes = new[] { "hd", "sd" } },
				new ResolutionDescription { prefix = "sd", minMaxTextureSize = 1024, minDeviceMemory = 512, targetScreenHeight = 720, fallbackPrefixes = new[] { "sd" } },
			}
		};
	}

	/// <summary>A private serialized field, set as the scene's data would set it.</summary>
	static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
}
