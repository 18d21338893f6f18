/*
 * Builds the Unity configuration. The constructor turns a dictionary of Zallezo settings into an
 * ALSettings object and picks either an in-memory or a SQLite archive and database factory. The
 * explicit IALConfig members then hand these out, creating the device util and log printer lazily.
 * App info is persisted in PlayerPrefs under short keys: LoadCurrentAppInfo merges stored values
 * into an info object when the stored app ID matches, and StoreCurrentAppInfo writes them through
 * a main-thread delegate. That delegate must be registered with SetDelegate before storing, or
 * nothing is written.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace BranoVex.Unity
{
	
	internal class ALConfigUnity : IALConfig
	{
		// define some static keys used in PlayerPrefs
		private const string APPINFO_KEY_APISECRET 		= "AL1";
		private const string APPINFO_KEY_ID 				= "AL2";
		private const string APPINFO_KEY_BASELANGUAGE 	= "AL3";
		private const string APPINFO_KEY_VERSION 			= "AL4";
		private const string APPINFO_KEY_COLLECTMISSING 	= "AL5";
		private const string APPINFO_KEY_DRAFTMODE 		= "AL6";
		private const string APPINFO_KEY_LAST_MAU 		= "AL7";
		private const string APPINFO_KEY_LANGUAGE			= "AL8";
		private const string APPINFO_KEY_FIRSTSUCCESS		= "AL9";
		private const string APPINFO_KEY_DRAFTMODEACTIVE	= "AL10";
		
		private IALDeviceUtil deviceUtil;
		private IALArchive archive;
		private IALDBFactory aldbFactory;
		
		private ALSettings settings = new ALSettings();
		
		/// <summary>
		/// Static, so one printer is shared by every instance; the getter creates it on first use.
		/// </summary>
		internal static IALLogPrinter alLogPrinter = null;
		
		/// <summary>
		/// The delegate that runs an action on Unity's main thread; ExecuteOnMainThread looks it up
		/// by this type in map.
		/// </summary>
		internal delegate void ExecuteOnMainthreadDelegateType(Action function);

		/// <summary>
		/// Holds a value and marks IsDone once Value has been set, even when it is set to default.
		/// </summary>
		internal class RetVal<T>
		{
			private T _value;
			private bool _isDone;
      
			public RetVal()
			{
			}
      
			public T Value
			{
				get { return _value; }

				set
				{
					_value = value;
					_isDone = true;
				}
			}

			public bool IsDone 
			{
				get 
				{ 
					return _isDone; 
				}
			}
		}
	
		// delegates for developers to enable special features
		private Dictionary<Type,object> map = new Dictionary<Type,object>();
		
		
		public ALConfigUnity (Dictionary<string, string> settingsDict)
		{
					// read the configuration from the dictionary.
			foreach (KeyValuePair<string, string> setting in settingsDict)
			{
				switch (setting.Key)
				{
					case "ZallezoHost":
						settings.Host = setting.Value;
						break;
					case "ZallezoLogLevel":
						settings.LogLevel = setting.Value;
						break;
					case "ZallezoSettingsFilename":
						settings.SettingsFileName = setting.Value;
						break;
					case "ZallezoUpdateGroups":
						// Each comma-separated group is trimmed, so "a, b" gives a and b.
						string[] groups = setting.Value.Split(',');
						if(groups.Length > 0) 
						{
							settings.UpdateGroups = new List<string>();
							foreach (string group in groups)
							{
								settings.UpdateGroups.Add(group.Trim());
							}
						}
						break;
					case "ZallezoUpdateLanguages":
						string[] languages = setting.Value.Split(',');
						if(languages.Length > 0) 
						{
							settings.UpdateLanguages = new List<string>();
							for (int index=0; index < languages.Length; index++) 
							{
								string lang = languages[index];
								// Languages are normalised through the device util, which the
								// property creates here on first use. Example: " en_us" becomes
								// en-US.
								settings.UpdateLanguages.Add(((IALConfig)this).ALDeviceUtil.GetZallezoIsoFormat(lang.Trim()));
							}
						}
						break;
					case "ZallezoTimeoutIntervalForRequest":
						try 
						{
							// A non-numeric value is logged, and the timeout keeps its previous
							// value.
							settings.TimeOutForRequest = Int32.Parse(setting.Value);
						} catch(Exception e) {
							ALLog.Error("Could not parse settings value!");
							ALLog.Debug(@"Error : {0}", e);
						}
						break;
					case "ZallezoUseMemDB":
						// Only the exact lowercase string true enables it.
						settings.UseMemDB = setting.Value.Equals("true")?true:false;
						break;
				}
			}

			settings.DataPath = Application.persistentDataPath;
			settings.SettingsFilePath = Application.streamingAssetsPath;
			
			// WebGL always uses the in-memory archive and database; other platforms use them only
			// when ZallezoUseMemDB is true.
			if(Application.platform == RuntimePlatform.WebGLPlayer || settings.UseMemDB) {
				ALLog.Info ("Using In-Memory DB.");
				archive = new ALArchiveUnityMemDB();
				aldbFactory = new ALDBFactoryMem();
			} else {
				ALLog.Info ("Using Sqlite DB.");
				archive = new ALArchiveUnity();
				aldbFactory = new ALDBFactorySQLite();
			}

		}		
		// - IALConfig DI methods
		#region IALConfig implementation
		IALDeviceUtil IALConfig.ALDeviceUtil {
			
			get {
				if(deviceUtil == null) {
					deviceUtil = new ALDeviceUtilUnity();
				}
				return deviceUtil;
			}
			
		}
		
		IALArchive IALConfig.ALArchive {
			
			get {
				return archive;
			}
			
		}
		
		IALDBFactory IALConfig.ALDBFactory {
			
			get {
				return aldbFactory;
			}
			
		}
		
		IALLogPrinter IALConfig.ALLogPrinter {
			get {
				if(alLogPrinter == null) {
					alLogPrinter = new ALLogPrinterUnity();
				}
				return alLogPrinter;
			}
		}
		
		
		ALSettings IALConfig.Settings {
			
			get {
				return settings;
			}
			
		}
		
		T IALConfig.GetDelegate<T>()
		{
			// Returns the delegate stored for T, or null when none is set. A T that is not a
			// delegate type throws.
			Type requestedType = typeof(T);
			if (!requestedType.IsSubclassOf(typeof(Delegate))) {
				throw new InvalidOperationException(typeof(T).Name + " is not a delegate type");
			}
			object d = null;
			map.TryGetValue(requestedType, out d);
			if(d != null) {
				return (T) Convert.ChangeType(d, requestedType);
			}
			return default(T);
		}
		
		void IALConfig.SetDelegate<T>(T delegateImpl)
		{
			 Type requestedType = typeof(T);
			if (!requestedType.IsSubclassOf(typeof(Delegate))) {
				throw new InvalidOperationException(requestedType.Name + " is not a delegate type");
			}
			// Replaces any delegate already stored for the same type. GetDelegate treats a stored
			// null as absent.
			map[requestedType] = delegateImpl;
		}
		
		ALAppInfo IALConfig.LoadCurrentAppInfo (ALAppInfo info)
		{
			
			if(info == null) {
				info = new ALAppInfo();
			}
			// Returns info untouched in the editor, when no app ID is stored, or when the stored
			// ID differs from info.AppId.
			if (Zallezo.IsCalledFromEditor) 
			{
				return info;
			}
			
			string savedAppId = null;
			
			try {
				savedAppId = PlayerPrefs.GetString (APPINFO_KEY_ID);
				
				if (string.IsNullOrEmpty (savedAppId)) {
					ALLog.Debug ("No app ID stored. First start?");
					return info;
				}
				
				if (!savedAppId.Equals (info.AppId)) {
					ALLog.Warn ("Locally stored app ID does not match settingsFile app ID, ignoring stored info. Stored: {0}. Settings: {1}", savedAppId, info.AppId);
					return info;
				}
				
				int storedVersion = PlayerPrefs.GetInt (APPINFO_KEY_VERSION);
				// Example: stored version 3 and settings version 4 set UpdateCache. The stored
				// base language, version and flags are then not copied, so the settings-file
				// values win.
				if(info.AppVersion > storedVersion) {
					ALLog.Warn ("Locally stored AppVersion older then settingsFile AppVersion, updating cache. Stored: {0}. Settings: {1}", storedVersion, info.AppVersion);
					info.UpdateCache = true;
				}
				
			} catch(Exception e) {
				ALLog.Error ("Error : {0} for value {1}", e , APPINFO_KEY_ID);
				return info;
			}
				
				// Once the IDs match, the secret, chosen language, MAU and the two state flags are
				// restored whatever UpdateCache is.
				info.ApiSecret = PlayerPrefs.GetString (APPINFO_KEY_APISECRET);
				info.AppId = savedAppId;
			
			if(!info.UpdateCache) 
			{			
				info.BaseLanguage = PlayerPrefs.GetString (APPINFO_KEY_BASELANGUAGE);
				info.AppVersion = PlayerPrefs.GetInt (APPINFO_KEY_VERSION);
				info.CollectMissingEnabled = PlayerPrefs.GetInt (APPINFO_KEY_COLLECTMISSING) == 1 ? true : false;
				info.DraftModeEnabled = PlayerPrefs.GetInt (APPINFO_KEY_DRAFTMODE) == 1 ? true : false;
			}
			
			info.ChosenLanguage = PlayerPrefs.GetString(APPINFO_KEY_LANGUAGE);
			
			try {
                // MAU is kept as a string because PlayerPrefs has no 64-bit integer setter. A bad
                // value is logged, and LastMAU keeps its value.
                string raw = PlayerPrefs.GetString(APPINFO_KEY_LAST_MAU);
                if (!string.IsNullOrEmpty(raw))
                {
                    info.LastMAU = Int64.Parse(raw);
                }
            } catch (Exception e) {
                ALLog.Debug("Error : {0} for value {1}", e , APPINFO_KEY_LAST_MAU);
            }
			
			info.FirstSuccesfulLocalizeCall = (PlayerPrefs.GetInt (APPINFO_KEY_FIRSTSUCCESS, 0) == 1) ? true : false;
			info.DraftModeActive = (PlayerPrefs.GetInt (APPINFO_KEY_DRAFTMODEACTIVE, 0) == 1) ? true : false;
			
			ALLog.Debug("ALConfig LoadAppInfo result "+info.ToString());
			
			return info;
		}
		
		void IALConfig.StoreCurrentAppInfo (ALAppInfo info)
		{
			if(info == null) {
				ALLog.Error("StoreCurrentAppInfo called with null object!");
				return;
			}

			ALLog.Debug("StoreCurrentAppInfo called{0}{1}", Environment.NewLine, info.ToString());

			// PlayerPrefs calls belong on Unity's main thread, so every write is wrapped in this
			// action. A null ChosenLanguage and a LastMAU of 0 or less leave the stored values
			// alone. The two flags are written only when true, so this method never sets them back
			// to 0.
			Action action = () => {
				PlayerPrefs.SetString (APPINFO_KEY_APISECRET, info.ApiSecret);
				PlayerPrefs.SetString (APPINFO_KEY_ID, info.AppId);
				PlayerPrefs.SetString (APPINFO_KEY_BASELANGUAGE, info.BaseLanguage);
				PlayerPrefs.SetInt (APPINFO_KEY_VERSION, info.AppVersion);
				PlayerPrefs.SetInt (APPINFO_KEY_COLLECTMISSING, info.CollectMissingEnabled ? 1 : 0);
				PlayerPrefs.SetInt (APPINFO_KEY_DRAFTMODE, info.DraftModeEnabled ? 1 : 0);
				if (info.ChosenLanguage != null) {
					PlayerPrefs.SetString (APPINFO_KEY_LANGUAGE, info.ChosenLanguage);
				}
				if (info.LastMAU > 0)
				{
					PlayerPrefs.SetString (APPINFO_KEY_LAST_MAU, info.LastMAU.ToString());
				}
				
				if(info.FirstSuccesfulLocalizeCall) {
					PlayerPrefs.SetInt (APPINFO_KEY_FIRSTSUCCESS, info.FirstSuccesfulLocalizeCall ? 1 : 0);
				}
				if(info.DraftModeActive) {
					PlayerPrefs.SetInt (APPINFO_KEY_DRAFTMODEACTIVE, info.DraftModeActive ? 1 : 0);
				}
				ALLog.Verbose ("AppInfo stored " + info.AppId + "!");
			};

			ExecuteOnMainThread(action);
		}
		#endregion
		
		private bool ExecuteOnMainThread (Action action)
		{
			
			// Returns false, and the action does not run, when no ExecuteOnMainthreadDelegateType
			// has been registered.
			var executeOnMainthread = ((IALConfig)this).GetDelegate<ExecuteOnMainthreadDelegateType>();
			if (executeOnMainthread != null)
			{
				executeOnMainthread.Invoke(action);
				return true;
			}
			return false;
		}
		
	}
}
