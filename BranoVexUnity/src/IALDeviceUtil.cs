namespace BranoVex.Unity
{
	/// <summary>
	/// Device and locale facts for the SDK, and request signing.
	/// </summary>
	internal interface IALDeviceUtil
	{
		/// <summary>
		/// The device language as a Zallezo ISO code, for example "en" or "zh-Hans".
		/// </summary>
		string DeviceLanguage { get; set; }

		string GetShortLang(string languageLong);
		string GetZallezoIsoFormat(string language);
		string Hmac(string message, string secret);
	}
}
