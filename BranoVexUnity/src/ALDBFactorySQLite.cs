/*
 * Stores strings in strings.db inside the database directory. Every call opens its own connection,
 * creating the directory and the table when needed, and disposes it before returning. LoadStrings
 * first merges the language's unpacked JSON file without overwriting existing rows, then reads
 * every row of that language. StoreStrings writes with overwrite. Both writes go through Store in
 * a single transaction.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

namespace BranoVex.Unity
{
	/// <summary>
	/// Keeps the strings in a SQLite file in the database directory. A language's strings from its
	/// language file unpacked from the settings archive are added on load where it has no row yet,
	/// so rows stored by an update stay.
	/// </summary>
	internal class ALDBFactorySQLite : IALDBFactory
	{
		private const string DB_FILE_NAME = "strings.db";

		public ALDBFactorySQLite ()
		{
		}

		public Dictionary<string, string> LoadStrings (string databaseDir, string language)
		{
			using(SqliteConnection connection = Open(databaseDir)) {
				// The language file is merged on every load. Keys that already have a row keep
				// their stored value, and keys new in the file are added.
				string languageFile = ALDBFactoryMem.LanguageFilePath(databaseDir, language);
				if(File.Exists(languageFile)) {
					ALLog.Debug ("Filling language {0} from {1}", language, languageFile);
					Store(connection, language, ALDBFactoryMem.ParseStrings(File.ReadAllText(languageFile)), false);
				}
				var strings = new Dictionary<string, string>();
				using(SqliteCommand command = connection.CreateCommand()) {
					command.CommandText = "SELECT key, value FROM strings WHERE language = $language";
					command.Parameters.AddWithValue("$language", language);
					using(SqliteDataReader reader = command.ExecuteReader()) {
						while(reader.Read()) {
							strings[reader.GetString(0)] = reader.GetString(1);
						}
					}
				}
				return strings;
			}
		}

		public void StoreStrings (string databaseDir, string language, Dictionary<string, string> strings)
		{
			using(SqliteConnection connection = Open(databaseDir)) {
				Store(connection, language, strings, true);
			}
		}

		private static SqliteConnection Open (string databaseDir)
		{
			// This creates the directory if it is missing and does nothing if it exists.
			// Initialize can delete the database directory before strings are loaded.
			Directory.CreateDirectory(databaseDir);
			var builder = new SqliteConnectionStringBuilder();
			builder.DataSource = Path.Combine(databaseDir, DB_FILE_NAME);
			// With pooling off, disposing the connection closes the database file rather than
			// keeping it open in a pool.
			builder.Pooling = false;
			var connection = new SqliteConnection(builder.ToString());
			connection.Open();
			using(SqliteCommand command = connection.CreateCommand()) {
				// The (language, key) primary key is what lets INSERT OR IGNORE and INSERT OR
				// REPLACE decide per key whether a row is kept or replaced.
				command.CommandText = "CREATE TABLE IF NOT EXISTS strings (language TEXT NOT NULL, key TEXT NOT NULL, value TEXT NOT NULL, PRIMARY KEY (language, key))";
				command.ExecuteNonQuery();
			}
			return connection;
		}

		/// <summary>
		/// With replace the given strings win over the kept rows, without it the kept rows win.
		/// </summary>
		private static void Store (SqliteConnection connection, string language, Dictionary<string, string> strings, bool replace)
		{
			// One transaction makes the batch all-or-nothing. If an exception escapes before
			// Commit, disposing the transaction rolls it back. One command is reused, and only its
			// parameter values change.
			using(SqliteTransaction transaction = connection.BeginTransaction())
			using(SqliteCommand command = connection.CreateCommand()) {
				command.Transaction = transaction;
				command.CommandText = (replace ? "INSERT OR REPLACE" : "INSERT OR IGNORE") + " INTO strings (language, key, value) VALUES ($language, $key, $value)";
				SqliteParameter languageParameter = command.Parameters.Add("$language", SqliteType.Text);
				SqliteParameter keyParameter = command.Parameters.Add("$key", SqliteType.Text);
				SqliteParameter valueParameter = command.Parameters.Add("$value", SqliteType.Text);
				foreach(KeyValuePair<string, string> entry in strings) {
					// Null entries are skipped because every column is NOT NULL.
					if(entry.Key == null || entry.Value == null) {
						continue;
					}
					languageParameter.Value = language;
					keyParameter.Value = entry.Key;
					valueParameter.Value = entry.Value;
					command.ExecuteNonQuery();
				}
				transaction.Commit();
			}
		}
	}
}
