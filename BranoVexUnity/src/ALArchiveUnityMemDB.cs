/*
 * Unpacks a tar archive, loaded as a Unity TextAsset, into a static dictionary of byte arrays
 * keyed by the full path each entry would have under dataDir/Zallezo, and gunzips entries whose
 * names end in .gz. CreateFilesAndDirectories fills that dictionary. LoadAppInfo and
 * ALDBFactoryMem then look files up through ReadFile, so they find nothing until an unpack has
 * succeeded. LoadAppInfo throws FileNotFoundException when app.zallezo is missing. The dictionary
 * is static, so every instance sees the same files, and each access takes a lock on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using BranoVex.IO.Compression;

namespace BranoVex.Unity
{
	/// <summary>
	/// Unpacks the tar settings archive from Resources into memory instead of the data directory
	/// (WebGL, or the ZallezoUseMemDB setting). Files are kept by the path they would have on disk;
	/// ALDBFactoryMem reads the language files from here.
	/// </summary>
	internal class ALArchiveUnityMemDB : IALArchive
	{
		/// <summary>
		/// These follow the standard tar header layout: 512-byte blocks, a 100-byte name at offset
		/// 0, a 12-byte octal size at 124 and a one-byte type flag at 156.
		/// </summary>
		private const int ALTAR_BLOCK_SIZE       = 512;
		private const int ALTAR_TYPE_POSITION    = 156;
		private const int ALTAR_NAME_SIZE        = 100;
		private const int ALTAR_SIZE_POSITION    = 124;
		private const int ALTAR_SIZE_SIZE        = 12;

		private const string ZALLEZO_DIR_NAME     = "Zallezo";
		private const string ZALLEZO_APPINFO_NAME = "app.zallezo";

		/// <summary>
		/// Keys are built with Path.Combine exactly as CreateFilesAndDirectories builds them, so a
		/// lookup must combine the same parts in the same order.
		/// </summary>
		private static readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

		public ALArchiveUnityMemDB ()
		{
		}

		/// <summary>
		/// The unpacked file at path, or null.
		/// </summary>
		internal static byte[] ReadFile (string path)
		{
			lock(files) {
				byte[] data;
				files.TryGetValue(path, out data);
				return data;
			}
		}

		#region IALArchive implementation

		public ALAppInfo LoadAppInfo (string dataDir, string settingsFilePath, string settingsFileName, ALAppInfo info = null)
		{
			string path = Path.Combine(Path.Combine(dataDir, ZALLEZO_DIR_NAME), ZALLEZO_APPINFO_NAME);
			byte[] data = ReadFile(path);
			if(data == null) {
				throw new FileNotFoundException("No app info unpacked", path);
			}
			string json = Encoding.UTF8.GetString(data);
			// If the JSON cannot be parsed, the error is logged and info comes back as it stands,
			// which is null when the caller passed none.
			try {
				if(info != null) {
					JsonUtility.FromJsonOverwrite(json, info);
				} else {
					info = JsonUtility.FromJson<ALAppInfo>(json);
				}
			} catch(Exception ex) {
				ALLog.Error("Error trying to read AppInfo from string! {0}", ex);
			}
			return info;
		}

		public string GetDatabaseDir (string dataDir, string appId)
		{
			return Path.Combine(Path.Combine(dataDir, ZALLEZO_DIR_NAME), appId);
		}

		public bool CreateFilesAndDirectories (string dataDir, string settingsFileDir, string settingsFileName, bool skipExistingDirectories)
		{
			TextAsset textAsset = Resources.Load<TextAsset>(settingsFileName);
			if(textAsset == null || textAsset.bytes == null) {
				ALLog.Error ("Failed to load SettingsFile! {0}", settingsFileName);
				return false;
			}
			byte[] tar = textAsset.bytes;
			string root = Path.Combine(dataDir, ZALLEZO_DIR_NAME);
			// Entries are collected here and merged only after the whole archive has parsed. An
			// archive that fails part way therefore leaves the files unpacked earlier untouched.
			var unpacked = new Dictionary<string, byte[]>();

			// The loop needs a full header block. A shorter tail is ignored.
			for(int offset = 0; offset + ALTAR_BLOCK_SIZE <= tar.Length; ) {
				char type = (char) tar[offset + ALTAR_TYPE_POSITION];
				// A zero type byte marks the all-zero blocks that end a tar archive; they are
				// stepped over one block at a time.
				if(type == '\0') {
					offset += ALTAR_BLOCK_SIZE;
					continue;
				}
				int size;
				try {
					// The size is octal ASCII padded with spaces or NULs. For example,
					// "00000001750" parses as 1000.
					size = Convert.ToInt32(Field(tar, offset + ALTAR_SIZE_POSITION, ALTAR_SIZE_SIZE).Trim(), 8);
				} catch(Exception e) {
					ALLog.Error ("Error 103 - Archive Error: {0}", e);
					return false;
				}
				int dataStart = offset + ALTAR_BLOCK_SIZE;
				// The check is written as a subtraction so that it cannot overflow, and so that
				// Array.Copy never reads past the archive.
				if(size < 0 || size > tar.Length - dataStart) {
					ALLog.Error ("Error 103 - Archive Error: entry of {0} bytes at {1} passes the end of the archive", size, offset);
					return false;
				}
				switch (type) {
					case '0':
						string name = Field(tar, offset, ALTAR_NAME_SIZE);
						if(name.StartsWith("./")) {
							name = name.Substring(2);
						}
						byte[] data = new byte[size];
						Array.Copy(tar, dataStart, data, 0, size);
						// The extension is removed and the contents are inflated, so "en.json.gz"
						// is stored as "en.json" holding plain JSON.
						if(name.EndsWith(".gz")) {
							name = name.Substring(0, name.LastIndexOf("."));
							data = Gunzip(data);
						}
						string path = Path.Combine(root, name);
						// Like on disk: files in subdirectories that are already there are kept.
						if(!(skipExistingDirectories && name.Contains("/") && ReadFile(path) != null)) {
							unpacked[path] = data;
						}
						break;
					// Links, directories and pax headers are not stored, but their data blocks are
					// still skipped by the offset step below.
					case '1': case '2': case '3': case '4': case '5': case '6': case '7':
					case 'x': case 'g':
						break;
					default:
						ALLog.Error ("Error 106 - Archive invalid block type {0}", (byte) type);
						return false;
				}
				// Data is padded to whole blocks. A size of 1000 rounds up to 2 blocks, so the
				// next header is at dataStart + 1024. A size of 0 puts it right at dataStart.
				offset = dataStart + ((size + ALTAR_BLOCK_SIZE - 1) / ALTAR_BLOCK_SIZE) * ALTAR_BLOCK_SIZE;
			}

			// Paths that are already present are overwritten, and paths not in this archive are
			// kept.
			lock(files) {
				foreach(KeyValuePair<string, byte[]> file in unpacked) {
					files[file.Key] = file.Value;
				}
			}
			ALLog.Debug ("Unpacked {0} files into memory", unpacked.Count);
			return true;
		}

		#endregion

		// A NUL-terminated ASCII field of a tar header.
		private static string Field (byte[] tar, int position, int length)
		{
			// The scan stops at the first NUL or at the field's length, whichever comes first.
			int end = position;
			while(end < position + length && tar[end] != 0) {
				end++;
			}
			return Encoding.UTF8.GetString(tar, position, end - position);
		}

		private static byte[] Gunzip (byte[] data)
		{
			using(var source = new MemoryStream(data))
			using(var gzip = new GZipStream(source, CompressionMode.Decompress, true))
			using(var result = new MemoryStream()) {
				gzip.CopyTo(result);
				return result.ToArray();
			}
		}
	}
}
