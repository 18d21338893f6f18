namespace BranoVex.Unity
{
	/// <summary>
	/// Unpacks the settings archive shipped with the app and reads the app info from it.
	/// </summary>
	internal interface IALArchive
	{
		ALAppInfo LoadAppInfo(string dataDir, string settingsFilePath, string settingsFileName, ALAppInfo info = null);

		/// <summary>
		/// The directory that holds the language data of an app.
		/// </summary>
		string GetDatabaseDir(string dataDir, string appId);

		/// <summary>
		/// Unpacks the archive settingsFileName into dataDir; false when it could not be read.
		/// </summary>
		bool CreateFilesAndDirectories(string dataDir, string settingsFileDir, string settingsFileName, bool skipExistingDirectories);
	}
}
