// Stand-in for the Unity engine (UnityEngine.Application, RuntimePlatform, SystemLanguage):
// real writable data folders (settable), the platform (a fact of the device, settable; default LinuxPlayer),
// build facts, log events, OpenURL, Quit.
using System;
using System.IO;
using System.Threading;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		XBOX360 = 10,
		PS3 = 9,
		Android = 11,
		NaCl = 12,
		LinuxPlayer = 13,
		FlashPlayer = 15,
		WebGLPlayer = 17,
		WSAPlayerX86 = 18,
		WSAPlayerX64 = 19,
		WSAPlayerARM = 20,
		WP8Player = 21,
		BlackBerryPlayer = 22,
		TizenPlayer = 23,
		PSP2 = 24,
		PS4 = 25,
		PSM = 26,
		XboxOne = 27,
		SamsungTVPlayer = 28,
		WiiU = 30,
		tvOS = 31
	}

	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
		Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
		Greek = 16, Hebrew = 17, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
		Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
		Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
		Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41,
		Hungarian = 18
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;

		static readonly string s_Root = Path.Combine(Path.GetTempPath(), "UnityStandIn");
		static string s_PersistentDataPath;
		static string s_TemporaryCachePath;
		static string s_StreamingAssetsPath;
		static string s_DataPath;
		[ThreadStatic] static bool s_InLogEvent;

		static string Folder(ref string field, string fallback)
		{
			if (field == null) field = fallback;
			Directory.CreateDirectory(field);
			return field;
		}

		/// <summary>
		/// Read-only in Unity; here each folder path is settable, and the getter creates the
		/// folder, defaulting to one under the temp directory.
		/// </summary>
		public static string persistentDataPath
		{
			get { return Folder(ref s_PersistentDataPath, Path.Combine(s_Root, "persistent")); }
			set { s_PersistentDataPath = value; PlayerPrefs.DropCache(); }
		}

		public static string temporaryCachePath
		{
			get { return Folder(ref s_TemporaryCachePath, Path.Combine(s_Root, "cache")); }
			set { s_TemporaryCachePath = value; }
		}

		public static string dataPath
		{
			get { return Folder(ref s_DataPath, Path.Combine(s_Root, "Data")); }
			set { s_DataPath = value; }
		}

		public static string streamingAssetsPath
		{
			get { return Folder(ref s_StreamingAssetsPath, Path.Combine(dataPath, "StreamingAssets")); }
			set { s_StreamingAssetsPath = value; }
		}

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

		public static bool isMobilePlatform
		{
			get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.TizenPlayer || platform == RuntimePlatform.WP8Player; }
		}

		/// <summary>
		/// Fixed values here, where Unity reports the real state: never the editor, always playing
		/// and genuine.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool genuine { get { return true; } }

		public static string version { get; set; } = "1.0";
		public static string identifier { get; } = "com.DefaultCompany.Stories";
		public static string productName { get; } = "Stories";
		public static string unityVersion { get { return "2017.4.0f1"; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// Only logs the URL, where Unity opens it with the device's browser or handler.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		/// <summary>
		/// Unlike Unity's player, the process keeps running: only the flag is set, and
		/// OnApplicationQuit goes out now or, inside a frame, at that frame's end.
		/// </summary>
		public static void Quit()
		{
			EngineHost.QuitRequested = true;
			if (!Engine.InFrame) Engine.HandleQuit();
		}

		internal static void RaiseLog(string message, string stack, LogType type)
		{
			if (s_InLogEvent) return;
			s_InLogEvent = true;
			try
			{
				LogCallback threaded = logMessageReceivedThreaded;
				if (threaded != null) threaded(message, stack, type);
				LogCallback main = logMessageReceived;
				if (main != null && Thread.CurrentThread == Engine.s_MainThread) main(message, stack, type);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("Exception in a log callback: " + e);
			}
			finally
			{
				s_InLogEvent = false;
			}
		}

		internal static void ResetEvents()
		{
			logMessageReceived = null;
			logMessageReceivedThreaded = null;
		}
	}
}
