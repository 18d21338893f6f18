using System;

namespace BranoVex.Unity
{
	/// <summary>
	/// The SDK's dependency-injection root: platform services, settings, delegates set by the app,
	/// and the app info kept between starts.
	/// </summary>
	internal interface IALConfig
	{
		IALDeviceUtil ALDeviceUtil { get; }
		IALArchive ALArchive { get; }
		IALDBFactory ALDBFactory { get; }
		IALLogPrinter ALLogPrinter { get; }
		ALSettings Settings { get; }

		/// <summary>
		/// Returns the delegate registered for type T, or null.
		/// </summary>
		T GetDelegate<T>();
		void SetDelegate<T>(T delegateImpl);

		/// <summary>
		/// Merges the app info stored on the device into info (the one read from the settings archive).
		/// </summary>
		ALAppInfo LoadCurrentAppInfo(ALAppInfo info);
		void StoreCurrentAppInfo(ALAppInfo info);
	}
}
