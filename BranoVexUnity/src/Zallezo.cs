using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BranoVex.Unity
{
	/// <summary>
	/// The SDK facade. On first use it reads the settings dictionary (Resources/ZallezoConfig, a JSON
	/// object of Zallezo* settings), unpacks the settings archive it names into the data directory,
	/// loads app.zallezo and opens the strings of the device language (or the base language).
	/// Update asks the backend at ZallezoHost for newer strings.
	/// </summary>
	public static class Zallezo
	{
		private const string CONFIG_RESOURCE_NAME     = "ZallezoConfig";
		private const string SIGNATURE_HEADER         = "X-Zallezo-Signature";
		private const int DEFAULT_TIMEOUT_SECONDS     = 30;

		private static readonly object startLock = new object();
		private static bool started;
		private static bool initialized;

		private static IALConfig config;
		private static ALAppInfo appInfo;
		private static string databaseDir;
		private static string currentLanguage;
		private static Dictionary<string, string> strings = new Dictionary<string, string>();

		private static readonly HttpClient httpClient = new HttpClient();
		private static readonly ConcurrentQueue<Action> mainThreadQueue = new ConcurrentQueue<Action>();
		private static int mainThreadId;
		private static MainThreadPump pump;

		/// <summary>
		/// True once the settings archive is unpacked and the strings are open.
		/// </summary>
		public static bool Initialized
		{
			get {
				StartUp();
				return initialized;
			}
		}

		/// <summary>
		/// True in the editor outside play mode, where nothing is kept in PlayerPrefs.
		/// </summary>
		public static bool IsCalledFromEditor
		{
			get {
				return Application.isEditor && !Application.isPlaying;
			}
		}

		/// <summary>
		/// The string for key in the current language, or defaultValue when it has none.
		/// </summary>
		public static string GetString (string key, string defaultValue)
		{
			StartUp();
			string value;
			if(key != null && strings.TryGetValue(key, out value) && !string.IsNullOrEmpty(value)) {
				return value;
			}
			return defaultValue;
		}

		/// <summary>
		/// As GetString(key, defaultValue), with {0}, {1}... filled from args.
		/// </summary>
		public static string GetString (string key, string defaultValue, params object[] args)
		{
			string value = GetString(key, defaultValue);
			if(value == null || args == null || args.Length == 0) {
				return value;
			}
			try {
				return string.Format(value, args);
			} catch(FormatException e) {
				ALLog.Warn ("Could not format the string of {0}: {1}", key, e.Message);
				return value;
			}
		}

		/// <summary>
		/// Fetches the groups and languages of the settings; see Update(groups, languages, onComplete).
		/// </summary>
		public static void Update (Action<bool> onComplete)
		{
			Update(null, null, onComplete);
		}

		/// <summary>
		/// Asks the backend for the newest strings of groups in languages (the settings' lists when
		/// null), keeps them, and calls onComplete on the main thread with true when they came.
		/// Without an answer the strings stay as they are and onComplete gets false.
		/// </summary>
		public static void Update (List<string> groups, List<string> languages, Action<bool> onComplete)
		{
			StartUp();
			EnsurePump();
			if(!initialized || string.IsNullOrEmpty(config.Settings.Host)) {
				ALLog.Warn ("Update skipped: Zallezo is not initialized or has no host.");
				mainThreadQueue.Enqueue(() => Complete(onComplete, false));
				return;
			}
			ALSettings settings = config.Settings;
			List<string> requestGroups = Clean(groups != null && groups.Count > 0 ? groups : settings.UpdateGroups);
			List<string> requestLanguages = Clean(languages != null && languages.Count > 0 ? languages : settings.UpdateLanguages);
			if(requestLanguages.Count == 0) {
				requestLanguages.Add(currentLanguage);
			}
			for(int index = 0; index < requestLanguages.Count; index++) {
				requestLanguages[index] = config.ALDeviceUtil.GetZallezoIsoFormat(requestLanguages[index]);
			}

			string pathAndQuery = "/v1/apps/" + Uri.EscapeDataString(appInfo.AppId) + "/strings"
				+ "?languages=" + Uri.EscapeDataString(string.Join(",", requestLanguages.ToArray()))
				+ "&groups=" + Uri.EscapeDataString(string.Join(",", requestGroups.ToArray()))
				+ "&version=" + appInfo.AppVersion;
			Uri uri;
			if(!Uri.TryCreate(settings.Host.TrimEnd('/') + pathAndQuery, UriKind.Absolute, out uri)) {
				ALLog.Error ("Update skipped: invalid host {0}", settings.Host);
				mainThreadQueue.Enqueue(() => Complete(onComplete, false));
				return;
			}
			string signature = config.ALDeviceUtil.Hmac(pathAndQuery, appInfo.ApiSecret);
			int timeout = settings.TimeOutForRequest > 0 ? settings.TimeOutForRequest : DEFAULT_TIMEOUT_SECONDS;
			ALLog.Debug ("Update requesting {0}", uri);

			Task.Run(async () => {
				string body = null;
				string error = null;
				try {
					using(var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeout)))
					using(var request = new HttpRequestMessage(HttpMethod.Get, uri)) {
						request.Headers.Add(SIGNATURE_HEADER, signature);
						using(HttpResponseMessage response = await httpClient.SendAsync(request, cancel.Token)) {
							if(response.IsSuccessStatusCode) {
								body = await response.Content.ReadAsStringAsync();
							} else {
								error = "HTTP " + (int) response.StatusCode;
							}
						}
					}
				} catch(Exception e) {
					error = e.Message;
				}
				mainThreadQueue.Enqueue(() => {
					if(error != null) {
						ALLog.Warn ("Update from {0} failed: {1}", settings.Host, error);
					}
					Complete(onComplete, body != null && ApplyUpdate(body));
				});
			});
		}

		private static void StartUp ()
		{
			if(started) {
				return;
			}
			lock(startLock) {
				if(started) {
					return;
				}
				started = true;
				mainThreadId = Thread.CurrentThread.ManagedThreadId;
				try {
					initialized = Initialize();
				} catch(Exception e) {
					ALLog.Error ("Zallezo could not start: {0}", e);
				}
			}
		}

		private static bool Initialize ()
		{
			TextAsset configAsset = Resources.Load<TextAsset>(CONFIG_RESOURCE_NAME);
			if(configAsset == null) {
				ALLog.Error ("Settings file {0} not found in Resources!", CONFIG_RESOURCE_NAME);
				return false;
			}
			var settingsDict = JsonSerializer.Deserialize<Dictionary<string, string>>(configAsset.text);
			config = new ALConfigUnity(settingsDict);
			config.SetDelegate<ALConfigUnity.ExecuteOnMainthreadDelegateType>(RunOnMainThread);
			ALSettings settings = config.Settings;
			ALLog.Settings = settings;

			IALArchive archive = config.ALArchive;
			if(!archive.CreateFilesAndDirectories(settings.DataPath, settings.SettingsFilePath, settings.SettingsFileName, true)) {
				ALLog.Error ("Could not unpack the settings archive {0}!", settings.SettingsFileName);
				return false;
			}
			ALAppInfo info = archive.LoadAppInfo(settings.DataPath, settings.SettingsFilePath, settings.SettingsFileName);
			if(info == null || string.IsNullOrEmpty(info.AppId)) {
				ALLog.Error ("The settings archive holds no app info!");
				return false;
			}
			info = config.LoadCurrentAppInfo(info);
			databaseDir = archive.GetDatabaseDir(settings.DataPath, info.AppId);
			if(info.UpdateCache) {
				// A newer settings archive replaces the strings kept from the older one.
				ALLog.Info ("Replacing the kept strings with those of app version {0}.", info.AppVersion);
				if(Directory.Exists(databaseDir)) {
					Directory.Delete(databaseDir, true);
				}
				if(!archive.CreateFilesAndDirectories(settings.DataPath, settings.SettingsFilePath, settings.SettingsFileName, false)) {
					return false;
				}
				info.UpdateCache = false;
			}
			appInfo = info;
			config.StoreCurrentAppInfo(info);

			string language = !string.IsNullOrEmpty(info.ChosenLanguage) ? info.ChosenLanguage : config.ALDeviceUtil.DeviceLanguage;
			foreach(string candidate in new string[] { language, config.ALDeviceUtil.GetShortLang(language), info.BaseLanguage }) {
				if(string.IsNullOrEmpty(candidate)) {
					continue;
				}
				Dictionary<string, string> loaded = config.ALDBFactory.LoadStrings(databaseDir, candidate);
				if(loaded.Count > 0) {
					currentLanguage = candidate;
					strings = loaded;
					break;
				}
			}
			if(currentLanguage == null) {
				ALLog.Warn ("No strings for language {0} or the base language {1}.", language, info.BaseLanguage);
				currentLanguage = language;
			}
			ALLog.Info ("Zallezo started: app {0}, language {1}, {2} strings.", info.AppId, currentLanguage, strings.Count);
			return true;
		}

		// The backend answers with one JSON object per language: {"en": {"KEY": "text", ...}, ...}.
		private static bool ApplyUpdate (string body)
		{
			try {
				var update = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(body);
				if(update == null) {
					return false;
				}
				foreach(KeyValuePair<string, Dictionary<string, string>> language in update) {
					if(language.Value == null) {
						continue;
					}
					config.ALDBFactory.StoreStrings(databaseDir, language.Key, language.Value);
					if(language.Key == currentLanguage) {
						foreach(KeyValuePair<string, string> entry in language.Value) {
							strings[entry.Key] = entry.Value;
						}
					}
				}
				appInfo.LastMAU = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				appInfo.FirstSuccesfulLocalizeCall = true;
				config.StoreCurrentAppInfo(appInfo);
				ALLog.Info ("Update received {0} languages.", update.Count);
				return true;
			} catch(Exception e) {
				ALLog.Error ("Could not read the update: {0}", e);
				return false;
			}
		}

		private static List<string> Clean (List<string> values)
		{
			var result = new List<string>();
			if(values != null) {
				foreach(string value in values) {
					if(!string.IsNullOrEmpty(value) && !result.Contains(value.Trim())) {
						result.Add(value.Trim());
					}
				}
			}
			return result;
		}

		private static void Complete (Action<bool> onComplete, bool success)
		{
			if(onComplete != null) {
				onComplete(success);
			}
		}

		// Work from other threads (the answer of the backend, storing app info) runs on the main thread.
		private static void RunOnMainThread (Action action)
		{
			if(Thread.CurrentThread.ManagedThreadId == mainThreadId) {
				action();
			} else {
				mainThreadQueue.Enqueue(action);
			}
		}

		private static void EnsurePump ()
		{
			if(pump == null) {
				var pumpObject = new GameObject("Zallezo");
				UnityEngine.Object.DontDestroyOnLoad(pumpObject);
				pump = pumpObject.AddComponent<MainThreadPump>();
			}
		}

		private static void RunQueued ()
		{
			Action action;
			while(mainThreadQueue.TryDequeue(out action)) {
				try {
					action();
				} catch(Exception e) {
					ALLog.Error ("Error in a Zallezo callback: {0}", e);
				}
			}
		}

		/// <summary>
		/// Runs the queued main-thread work every frame.
		/// </summary>
		private sealed class MainThreadPump : MonoBehaviour
		{
			private void Update ()
			{
				RunQueued();
			}
		}
	}
}
