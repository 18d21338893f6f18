using System.Collections.Generic;

namespace BranoVex.Unity
{
	/// <summary>
	/// The SDK's runtime settings, filled by ALConfigUnity from the settings dictionary.
	/// </summary>
	internal class ALSettings
	{
		/// <summary>Base URL of the backend, for example http://127.0.0.1:8789.</summary>
		public string Host;
		/// <summary>verbose, debug, info, warn, error or none.</summary>
		public string LogLevel;
		/// <summary>Resources name (without extension) of the settings archive.</summary>
		public string SettingsFileName;
		public string DataPath;
		public string SettingsFilePath;
		public List<string> UpdateGroups;
		public List<string> UpdateLanguages;
		/// <summary>Seconds; 0 uses the default.</summary>
		public int TimeOutForRequest;
		public bool UseMemDB;
	}
}
