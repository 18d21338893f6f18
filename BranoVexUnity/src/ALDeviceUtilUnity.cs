/*
 * Collects device and app facts from Unity once, in the constructor, into plain fields that the
 * IALDeviceUtil properties return and let callers overwrite. It also maps Unity's SystemLanguage
 * to ISO codes through a static table built on first use. Other helpers normalise language tags
 * into short and Zallezo forms and compute lowercase hex HMAC-SHA256 signatures. The bundle
 * identifier is read by reflection from whichever of the identifier or bundleIdentifier properties
 * the running Application type has.
 */
using System;
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.CompilerServices;

namespace BranoVex.Unity
{
	internal class ALDeviceUtilUnity : IALDeviceUtil
	{
		// all device related information
		private string deviceModel;
		private string genuine;
		private string platform;
		private string operatingSystem;
		private string deviceName;
		private string bundleIdentifier;
		private string bundleVersion;
		
		private string did;
		private string deviceLocale;
		private string resolution;
		private string _deviceLanguage;
		private string _deviceLanguageLong;
		
		/// <summary>
		/// Captured once, when the object is created.
		/// </summary>
		private bool isDebugBuild = Debug.isDebugBuild;

		internal ALDeviceUtilUnity ()
		{
			UpdateCurrentLanguage();
			
			this.deviceModel = UnityEngine.SystemInfo.deviceType + "/" + UnityEngine.SystemInfo.deviceModel;
			this.deviceName = UnityEngine.SystemInfo.deviceName;
			this.operatingSystem = "Unity " + UnityEngine.SystemInfo.operatingSystem;
			this.platform = "unity " + Application.unityVersion+" "+Application.platform;
			this.genuine = Application.genuine ? "YES" : "NO";

                // On unity there are 3 kinds of BundleIdentifier. One for the Player Settings, one for iOS and a non existing one for OS X.
                // We support the Player Settings Bundle Identifiers.
			try {
				// identifier is tried first. A null result or a MissingMethodException falls back
				// to bundleIdentifier, and if neither property exists the field stays null.
				bundleIdentifier = Application_identifier("identifier");
				if(bundleIdentifier == null) {
					bundleIdentifier = Application_identifier("bundleIdentifier");
				}
			} catch (MissingMethodException) {
				bundleIdentifier = Application_identifier("bundleIdentifier");
			}
			
			this.bundleVersion = Application.version;

			this.did = UnityEngine.SystemInfo.deviceUniqueIdentifier;
			this.deviceLocale = Application.systemLanguage.ToString();
			this.resolution = UnityEngine.Screen.currentResolution.ToString();
		}
		
		/// <summary>
		/// Resolves a type name in three steps: Type.GetType, then an assembly named after the text
		/// before the first dot, then every assembly already loaded. Returns null if none of them
		/// knows the name. Example: A.B.C first tries to load assembly A; load failures are
		/// swallowed.
		/// </summary>
		public static Type GetTypeFromString(string TypeName)
		{
			Type t = Type.GetType(TypeName);
			
			if (t != null)
				return t;
			
			if (TypeName.Contains("."))
			{
				var AssemblyName = TypeName.Substring(0, TypeName.IndexOf('.'));
				System.Reflection.Assembly a = null;
				try {
					a = Assembly.Load(AssemblyName);
				} catch (Exception) {
				}
				
				if (a != null)
				{
					t = a.GetType(TypeName);
				
					if (t != null)
						return t;
				}
			}
			
			Assembly[] xassemblies = AppDomain.CurrentDomain.GetAssemblies();
			
			foreach (Assembly xassembly in xassemblies)
			{
				if (xassembly == null)
					continue;

				t = xassembly.GetType(TypeName);
				
				if (t != null)
					return t;
			}
			
			return null;
		}
		
		public bool DebugMode 
		{
			get 
			{
				return isDebugBuild;
			}
		}

		/// <summary>
		/// Reads a static string property of UnityEngine.Application by name, or returns null when
		/// no such property exists.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private string Application_identifier(string identifierName) {
			Type t = typeof(UnityEngine.Application);
			PropertyInfo pInfo = t.GetProperty(identifierName); // might raise MissingMethodException
			if(pInfo != null)
			{
				object pValue = pInfo.GetValue(null, null);
				return (string)pValue;
			}
			return null;
		}

		// returns the ISO language code for a Unity system language, example: de
		protected string getISOFromUnity(SystemLanguage lang)
		{
			// The table is static and built on the first call. Languages not in it, such as
			// SystemLanguage.Unknown, give null.
			if(unityLanguages == null) {
				Dictionary<SystemLanguage, string> langDict = new Dictionary<SystemLanguage, string>();
				langDict.Add(SystemLanguage.Afrikaans, "af");
				langDict.Add(SystemLanguage.Arabic, "ar");
				langDict.Add(SystemLanguage.Basque, "eu");
				langDict.Add(SystemLanguage.Belarusian, "be");
				langDict.Add(SystemLanguage.Bulgarian, "bg");
				langDict.Add(SystemLanguage.Catalan, "ca");
				langDict.Add(SystemLanguage.Chinese, "zh");
				langDict.Add(SystemLanguage.ChineseSimplified, "zh-Hans");
				langDict.Add(SystemLanguage.ChineseTraditional, "zh-Hant");
				langDict.Add(SystemLanguage.Czech, "cs");
				langDict.Add(SystemLanguage.Danish, "da");
				langDict.Add(SystemLanguage.Dutch, "nl");
				langDict.Add(SystemLanguage.English, "en");
				langDict.Add(SystemLanguage.Estonian, "et");
				langDict.Add(SystemLanguage.Faroese, "fo");
				langDict.Add(SystemLanguage.Finnish, "fi");
				langDict.Add(SystemLanguage.French, "fr");
				langDict.Add(SystemLanguage.German, "de");
				langDict.Add(SystemLanguage.Greek, "el");
				langDict.Add(SystemLanguage.Hebrew, "he");
				langDict.Add(SystemLanguage.Hungarian, "hu");
				langDict.Add(SystemLanguage.Icelandic, "is");
				langDict.Add(SystemLanguage.Indonesian, "id");
				langDict.Add(SystemLanguage.Italian, "it");
				langDict.Add(SystemLanguage.Japanese, "ja");
				langDict.Add(SystemLanguage.Korean, "ko");
				langDict.Add(SystemLanguage.Latvian, "lv");
				langDict.Add(SystemLanguage.Lithuanian, "lt");
				langDict.Add(SystemLanguage.Norwegian, "no");
				langDict.Add(SystemLanguage.Polish, "pl");
				langDict.Add(SystemLanguage.Portuguese, "pt");
				langDict.Add(SystemLanguage.Romanian, "ro");
				langDict.Add(SystemLanguage.Russian, "ru");
				langDict.Add(SystemLanguage.SerboCroatian, "sr");
				langDict.Add(SystemLanguage.Slovak, "sk");
				langDict.Add(SystemLanguage.Slovenian, "sl");
				langDict.Add(SystemLanguage.Spanish, "es");
				langDict.Add(SystemLanguage.Swedish, "sv");
				langDict.Add(SystemLanguage.Thai, "th");
				langDict.Add(SystemLanguage.Turkish, "tr");
				langDict.Add(SystemLanguage.Ukrainian, "uk");
				langDict.Add(SystemLanguage.Vietnamese, "vi");
				unityLanguages = langDict;
			}
			string iso = null;
			unityLanguages.TryGetValue(lang, out iso);
			return iso;
		}

        protected string getSystemLangFromUnity()
		{			
			// Example: SystemLanguage.German gives de.
			return getISOFromUnity(Application.systemLanguage);
		}
		
		private static Dictionary<SystemLanguage, string> unityLanguages = null;
		
		#region IALDeviceUtil implementation
		
		public string DeviceModel {
			get {
				return deviceModel;
			}
			
			set {
				deviceModel = value;
			}
		
		}
		
		public string Genuine {
			get {
				return genuine;
			}
			
			set {
				genuine = value;
			}
		
		}
		
		public string Platform {
			get {
				return platform;
			}
			
			set {
				platform = value;
			}
		
		}
		
		public string OperatingSystem {
			get {
				return operatingSystem;
			}
			
			set {
				operatingSystem = value;
			}
		
		}
		
		public string DeviceName {
			get {
				return deviceName;
			}
			
			set {
				deviceName = value;
			}
		
		}
		
		public string BundleIdentifier {
			get {
				return bundleIdentifier;
			}
			
			set {
				bundleIdentifier = value;
			}
		
		}
		
		public string BundleVersion {
			get {
				return bundleVersion;
			}
			
			set {
				bundleVersion = value;
			}
		
		}
		
		public string Did {
			get {
				return did;
			}
			
			set {
				did = value;
			}
		
		}
		
		public string DeviceLocale {
			get {
				return deviceLocale;
			}
			
			set {
				deviceLocale = value;
			}
		
		}
		
		public string DeviceLanguage {
			get {
				return _deviceLanguage;
			}
			
			set {
				_deviceLanguage = value;
			
			}
		
		}
		
		public string DeviceLanguageLong {
			get {
				return _deviceLanguageLong;
			}
			
			set {
				_deviceLanguageLong = value;
			}
		
		}
		
		public string Resolution {
			get {
				return resolution;
			}
			
			set {
				resolution = value;
			}
		}
		
		public int ScreenWidth {
		    get {
		        // Read from the main camera on every access, so it follows resizes; it needs a
		        // camera tagged MainCamera.
		        return Camera.main.pixelWidth;
		    }
		}
		
		public int ScreenHeight {
		    get {
		        return Camera.main.pixelHeight;
		    }
		}
		
		
		public void UpdateCurrentLanguage (string iso = null)
		{
			try {
				// With no argument the language comes from the Unity system language. An unmapped
				// system language ends in the catch, and both values become en.
				iso = iso != null ? iso : getSystemLangFromUnity();
				
				DeviceLanguage = iso != null ? iso : iso.Substring(0, 2);
				DeviceLanguageLong = iso;
			} catch (Exception e) {
				ALLog.Warn ("Could not UpdateCurrentLanguage! Error: " + e.Message);
				this.DeviceLanguage = "en";
				this.DeviceLanguageLong = "en";
			}
		
		}
		
		#endregion
		
		public string GetShortLang(string languageLong)
        {
            if (languageLong == null) return null;
            // Example: pt_BR and pt-br both give pt; null gives null.
            string[] splitter = languageLong.Split(new char[]{'-', '_'});
           	return splitter[0].ToLower();
        }

		public string GetZallezoIsoFormat (string language)
		{
			if (language == null) return null;
			// Lowercases the language part and formats the region: two-letter parts in upper case,
			// longer ones in title case. Examples: en_us gives en-US and zh-hant gives zh-Hant.
			// Parts after the second are dropped.
			string[] splitter = language.Split(new char[]{'-', '_'});
		
			if (splitter.Length > 1) 
			{
				string l = splitter[1].ToUpper();
				if (l.Length > 2) 
				{
					l = char.ToUpper(l[0]) + l.Substring(1).ToLower();
				}
				return splitter[0].ToLower () + "-" + l;
			}
			return splitter[0].ToLower();
		}
		
		
		public String Hmac(String message, String secret) 
		{
			// The key is the UTF-8 bytes of secret, with null treated as empty. The 32-byte digest
			// becomes 64 lowercase hex characters once BitConverter's dashes are removed.
			if (secret == null) 
			{
			 	secret = String.Empty;
			}
			UTF8Encoding encoding = new UTF8Encoding();
			byte[] keyBytes = encoding.GetBytes(secret);
			byte[] messageBytes = encoding.GetBytes(message);
			using (HMACSHA256 hmacsha256 = new System.Security.Cryptography.HMACSHA256(keyBytes)) 
			{
				byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);
				String hash = BitConverter.ToString(hashmessage).Replace("-", String.Empty).ToLower();
				return hash;
			}
		}
	}
}
