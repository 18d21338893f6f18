using System.Collections.Generic;

namespace BranoVex.Unity
{
	/// <summary>
	/// The string store of an app: one key/value table per language, filled first from the
	/// language files unpacked from the settings archive (&lt;language&gt;.json in the database directory).
	/// </summary>
	internal interface IALDBFactory
	{
		/// <summary>
		/// All strings of a language; empty when the language has none.
		/// </summary>
		Dictionary<string, string> LoadStrings(string databaseDir, string language);

		/// <summary>
		/// Stores newer strings of a language over the ones kept.
		/// </summary>
		void StoreStrings(string databaseDir, string language, Dictionary<string, string> strings);
	}
}
