using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace BranoVex.Unity
{
	/// <summary>
	/// Keeps the strings in memory, starting from the language files ALArchiveUnityMemDB unpacked.
	/// </summary>
	internal class ALDBFactoryMem : IALDBFactory
	{
		private readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();

		public ALDBFactoryMem ()
		{
		}

		public Dictionary<string, string> LoadStrings (string databaseDir, string language)
		{
			return new Dictionary<string, string>(Table(databaseDir, language));
		}

		public void StoreStrings (string databaseDir, string language, Dictionary<string, string> strings)
		{
			Dictionary<string, string> table = Table(databaseDir, language);
			foreach(KeyValuePair<string, string> entry in strings) {
				table[entry.Key] = entry.Value;
			}
		}

		private Dictionary<string, string> Table (string databaseDir, string language)
		{
			string path = LanguageFilePath(databaseDir, language);
			Dictionary<string, string> table;
			if(!languages.TryGetValue(path, out table)) {
				byte[] data = ALArchiveUnityMemDB.ReadFile(path);
				table = data != null ? ParseStrings(Encoding.UTF8.GetString(data)) : new Dictionary<string, string>();
				languages[path] = table;
			}
			return table;
		}

		/// <summary>
		/// The language file of the settings archive: databaseDir/&lt;language&gt;.json.
		/// </summary>
		internal static string LanguageFilePath (string databaseDir, string language)
		{
			return Path.Combine(databaseDir, language + ".json");
		}

		/// <summary>
		/// A language file is one JSON object of key/string pairs.
		/// </summary>
		internal static Dictionary<string, string> ParseStrings (string json)
		{
			return JsonSerializer.Deserialize<Dictionary<string, string>>(json) ?? new Dictionary<string, string>();
		}
	}
}
