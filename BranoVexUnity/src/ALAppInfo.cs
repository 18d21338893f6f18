using System;

namespace BranoVex.Unity
{
	/// <summary>
	/// Identity and configuration of the localized app: read from app.zallezo in the settings
	/// archive (JsonUtility, so public fields) and kept in PlayerPrefs by ALConfigUnity.
	/// </summary>
	[Serializable]
	internal class ALAppInfo
	{
		public string ApiSecret;
		public string AppId;
		public int AppVersion;
		public string BaseLanguage;
		public string ChosenLanguage;
		public bool CollectMissingEnabled;
		public bool DraftModeEnabled;
		public bool DraftModeActive;
		public bool FirstSuccesfulLocalizeCall;
		public long LastMAU;
		/// <summary>True when the settings archive is newer than the data kept on the device.</summary>
		public bool UpdateCache;

		public ALAppInfo ()
		{
		}

		// The secret is left out, since this is logged.
		public override string ToString ()
		{
			return "AppId: " + AppId + ", AppVersion: " + AppVersion + ", BaseLanguage: " + BaseLanguage
				+ ", ChosenLanguage: " + ChosenLanguage + ", CollectMissingEnabled: " + CollectMissingEnabled
				+ ", DraftModeEnabled: " + DraftModeEnabled + ", DraftModeActive: " + DraftModeActive
				+ ", FirstSuccesfulLocalizeCall: " + FirstSuccesfulLocalizeCall + ", LastMAU: " + LastMAU
				+ ", UpdateCache: " + UpdateCache;
		}
	}
}
