/*
 * Unpacks a tar-style archive, loaded from Unity Resources as a TextAsset, into a Zallezo folder
 * under the data directory, and reads app info JSON from that folder. The public
 * CreateFilesAndDirectories wraps the asset bytes in a MemoryStream. The stream overload checks
 * that the length fits an int. The private overload then walks the stream in 512-byte blocks,
 * reading each header's type, name and octal size through helpers that seek to an absolute
 * position and set Position back to 0. File entries are copied out by WriteFileData, which also
 * expands names ending in .gz and deletes the compressed copy. Since every helper seeks before it
 * reads, the stream must be seekable.
 */
using System;
using System.IO;
using UnityEngine;
using BranoVex.IO.Compression;

namespace BranoVex.Unity
{
	internal class ALArchiveUnity : IALArchive
	{
		/// <summary>
		/// Header layout: each record is a 512-byte block, the name fills the first 100 bytes, the
		/// size is 12 bytes of octal text at byte 124, and the type flag is the byte at 156.
		/// </summary>
		private const int ALTAR_BLOCK_SIZE       = 512;
		private const int ALTAR_TYPE_POSITION    = 156;
		private const int ALTAR_NAME_POSITION    = 0;
		private const int ALTAR_NAME_SIZE        = 100;
		private const int ALTAR_SIZE_POSITION    = 124;
		private const int ALTAR_SIZE_SIZE        = 12;
		private const int ALTAR_MAX_BLOCK_LOAD_IN_MEMORY = 100;
		
		private const int ALTAR_MAXSIZE          = 51200;
		
		/// <summary>
		/// Every path built here sits under dataDir/Zallezo.
		/// </summary>
		private const string ZALLEZO_DIR_NAME              = "Zallezo";
		private const string ZALLEZO_APPINFO_NAME          = "app.zallezo";	// name of the info file to store
		private const string ZALLEZO_RESOURCE_DATA_SUBDIR  = "Data";

		public ALArchiveUnity ()
		{
		}

		#region IALArchive implementation

		public ALAppInfo LoadAppInfo (string dataDir, string settingsFilePath, string settingsFileName, ALAppInfo info = null)
		{
			string resource = string.Empty;
			// there should be a app.zallezo file with a finished language response from our server
						
			string path = Path.Combine(Path.Combine(dataDir, ZALLEZO_DIR_NAME), ZALLEZO_APPINFO_NAME);
			// File.ReadAllText throws if app.zallezo is missing, and nothing here catches that, so
			// the exception reaches the caller.
			resource = System.IO.File.ReadAllText(path);
			info = loadAppInfoFromString(resource, info);
			return info;
		}
		
		
		// parse the json string and load it into our AppInfo
		private ALAppInfo loadAppInfoFromString(string appInfoString, ALAppInfo info = null)
		{
            // With an existing info object, the JSON overwrites only the fields it contains and
            // keeps the rest; otherwise a new object is built. On a parse error the exception is
            // logged and info is returned unchanged, which may be null.
            try
            {
				if(info != null) 
				{
	                JsonUtility.FromJsonOverwrite(appInfoString, info);
	            } else {
	                info = JsonUtility.FromJson<ALAppInfo>(appInfoString);
	            }
            }
            catch(Exception ex)
            {
            		ALLog.Error("Error trying to read AppInfo from string! {0}", ex);
            }
            return info;
		}
		
		
		// return the location for language files on this platform
		public string GetDatabaseDir (string dataDir, string appId)
		{
			// Example: dataDir D and appId abc give D/Zallezo/abc, the folder next to app.zallezo.
			return Path.Combine(Path.Combine(dataDir, ZALLEZO_DIR_NAME), appId);
		}
		
		
		public bool CreateFilesAndDirectories (string dataDir, string settingsFileDir, string settingsFileName, bool skipExistingDirectories) 
		{
			
			var sw = new System.Diagnostics.Stopwatch();
			sw.Start();
			
			bool success = false;
			// create the zallezo file structure
			string fullPath = Path.Combine(dataDir, ZALLEZO_DIR_NAME);
			if(!Directory.Exists(fullPath))
			{
				Directory.CreateDirectory(fullPath);
			}
			
			ALLog.Debug ("Executing platform independent CreateFilesAndDirectories.", null);

			Stream settingsFileStream = null;
			try {
				try {
					// The settings archive comes from Resources by name, not from settingsFileDir.
					// If the asset is missing, the catch below leaves settingsFileStream null, and
					// the method logs the failure and returns false.
					TextAsset textAsset = Resources.Load<TextAsset>(settingsFileName);
					if(textAsset == null) {
					ALLog.Debug ("settings file not found! {0}", settingsFileName);
					}
					settingsFileStream = new MemoryStream(textAsset.bytes);
				} catch(Exception e) {
					ALLog.Error ("Error loading file from Resources {0}", e);
				}
				
				if(settingsFileStream != null) {
					success = CreateFilesAndDirectories(fullPath, settingsFileStream, skipExistingDirectories);
				} else {
					ALLog.Error ("Failed to load SettingsFile!");
				}
			} finally {
				// The MemoryStream is disposed whether unpacking returns or throws.
				if(settingsFileStream != null) {
					settingsFileStream.Dispose();
				}
			}
			
			sw.Stop();
			ALLog.Debug ("CreateFilesAndDirectories finished in {0} with {1} ", sw.ElapsedMilliseconds, success);
			
			return success;
		}
		
		
		/// <summary>
		/// Checks the length first because all offsets below are ints. A Length getter that throws
		/// IOException, or a length above Int32.MaxValue, gives false. IO and format errors while
		/// parsing, such as a non-octal size field, are logged and turned into false; other
		/// exceptions propagate.
		/// </summary>
		internal bool CreateFilesAndDirectories (string destPath, Stream tarInputStream, bool skipExistingDirectories) {
			// we need to know the total file size to read the correct number of bytes!
	        long length;
	        try {            
	        	length = tarInputStream.Length;
	        } catch(IOException ioex) {
				ALLog.Error ("Error 101 - File does not exist: {0}", ioex, ioex);
				return false;
	        }
	        if(length > Int32.MaxValue) {
				ALLog.Error ("Error 102 - File Too Big. Max Allowed: {0}", Int32.MaxValue / 1024.0);
				return false;
	        }
	        int size = (int) length;
			bool success = false;
			try {
				success = CreateFilesAndDirectories(destPath, tarInputStream, size, skipExistingDirectories);
			} catch(IOException ioex) {
				ALLog.Error ("Error 103 - Archive Error: {0}", ioex, ioex);
			} catch(FormatException fex) {
				ALLog.Error ("Error 103 - Archive Error: {0}", fex, fex);
			}
			return success;
		}
		
		
		/// <summary>
		/// Reads one header per iteration, starting at offset 0, until offset reaches size. blocks
		/// counts the header plus the data blocks the entry owns, and offset advances by
		/// blocks*512. Returns false at the first unknown type flag, true otherwise.
		/// </summary>
		private bool CreateFilesAndDirectories (string path, Stream tarStream, int size, bool skipExistingDirectories) {
				ALLog.Debug ("CreateFilesAndDirectories called path: {0}, size: {1}", path, size);
				
				int offset = 0;
				
				while (offset < size) {
				// default: one empty block
				// update: empty is also 512 bytes
				int blocks = 1;

				// The byte at offset+156 is mapped by Convert.ToChar to the type letters matched
				// below.
				byte typeByte = this.TypeForFile(tarStream, offset);
				switch (Convert.ToChar(typeByte)) {
					case '0':
						ALLog.Debug ("Type : file");
						string nameString = this.NameForFile(tarStream, offset);
						
						// './' should just be skipped
						if(nameString.StartsWith("./"))
						{
							// Strips the leading ./ so the entry lands directly under path.
							nameString = nameString.Substring(2);
						}
						
						var filepath = System.IO.Path.Combine(path, nameString);
						
						int fileSize = this.SizeForFile(tarStream, offset);
						// A zero-size file owns only its header block, so blocks stays 1 and an
						// empty file is created.
						if (fileSize == 0) {
							ALLog.Error ("Error 104 - Archive empty_file - {0}", filepath);
							System.IO.File.Create(filepath);
						} else {						
							// Data is padded to whole blocks. Example: fileSize 1000 gives
							// (999/512)+1 = 2 data blocks, so blocks is 3 and offset advances 1536
							// bytes.
							blocks += (((int) fileSize - 1) / ALTAR_BLOCK_SIZE) + 1;
							
							bool fileExists = false;
							// With skipExistingDirectories set, a nested entry (name containing /)
							// is kept as it is if it, or its unpacked .gz target, already exists.
							// Otherwise a name starting with a dot is skipped, and any other file
							// is rewritten.
							if(skipExistingDirectories && nameString.Contains("/"))
							{
								if(System.IO.File.Exists(filepath)) 
								{
									fileExists = true;
								}
								// gzip files may already be unpacked
								if(filepath.EndsWith(".gz"))
								{
									// Example: a/b.txt.gz gives a/b.txt, the name WriteFileData
									// extracts to.
									string destPath = filepath.Substring(0, filepath.LastIndexOf("."));
									if(System.IO.File.Exists(destPath)) 
									{
										fileExists = true;
									}
								}
							} else if(nameString.StartsWith ("."))
							{
								fileExists = true;
							}
							
							if(!fileExists) {
								// The file data starts right after its 512-byte header.
								this.WriteFileData(tarStream, offset+ALTAR_BLOCK_SIZE, (int)fileSize, filepath);
							}

						}
						break;
						
					case '5':
						ALLog.Debug ("Type : directory");
						string name = this.NameForFile(tarStream, offset);
						
						// Entries naming the archive root itself are ignored, since path already
						// exists.
						if(!name.Equals("./") && !name.Equals (".")) {
						
							// some files contain './' some dont ? strip the dot
							if(name.StartsWith("./"))
							{
								name = name.Substring(2);
							}
							
							var path2 = Path.Combine(path, name);
							
							bool dirExists = false;
							
							// Only nested directories are checked first. CreateDirectory does
							// nothing for a directory that already exists, so skipping it changes
							// no result.
							if(skipExistingDirectories && name.Contains("/") && Directory.Exists(path2)) {
								dirExists = true;
							}
							
							if(!dirExists) {
								Directory.CreateDirectory(path2);
							}
						}
						
						break;
						
					// An all-zero header advances one block. The loop ends only when offset
					// reaches size, so trailing zero blocks are walked through one by one.
					case '\0':
						// Skip (probably EOF)
						ALLog.Debug ("Type : nullblock");
						break;
						
					case 'x':
						ALLog.Debug ("Type : headerblock");
						// Moves past two blocks in total: the header and one following block.
						blocks++;
						break;
						
					case '1':
					case '2':
					case '3':
					case '4':
					case '6':
					case '7':
					case 'g':
							// Other known type flags are not extracted, but their size field still
							// decides how many data blocks to skip. Example: size 600 gives
							// Ceiling(600/512.0) = 2, so blocks becomes 3.
							ALLog.Error ("Error 105 - Archive unsupported block");
							// Skip past the data of the unsupported entry
							int fileSize2 = this.SizeForFile(tarStream, offset);
							blocks += (int)Math.Ceiling(fileSize2 / 512.0);
						break;
						
					default:
						ALLog.Error ("Error 106 - Archive invalid block type {0}", typeByte);
						return false;
				}
				
				offset += blocks * ALTAR_BLOCK_SIZE;
				}
				return true;
		}
		
		
		#endregion

		#region tar parsing functions
			private byte TypeForFile (Stream tarStream, int offset)
			{
				tarStream.Position = offset + ALTAR_TYPE_POSITION;
				// ReadByte returns -1 past the end. The byte cast turns that into 255, which the
				// switch rejects as an invalid type.
				Byte type = (byte)tarStream.ReadByte ();
				tarStream.Position = 0; // a bit of a hack to inject some cleanup
				return type;
			}
			
			
			private string NameForFile (Stream tarStream, int offset) {
				// Decodes UTF-8 up to the first zero byte. A name that fills all 100 bytes has no
				// terminator and is taken whole.
				byte[] source = this.DataForFile(tarStream, offset, ALTAR_NAME_SIZE);
				
				int zeroIndex = 0;
				for (zeroIndex = 0; zeroIndex < source.Length && source[zeroIndex] != 0; zeroIndex++) {
				}
	
				// Encoding method may be required
				System.Text.Encoding encod = System.Text.Encoding.UTF8;
				string str = encod.GetString(source, 0, zeroIndex);
				
				return str;
			}
			
			
			private int SizeForFile (Stream tarStream, int offset) {
				// The 12-byte field is cut at the first zero byte, trimmed of spaces and parsed as
				// base 8. Example: 00000001750 becomes 1000.
				byte[] source = this.DataForFile(tarStream, offset + ALTAR_SIZE_POSITION, ALTAR_SIZE_SIZE);
				
				// Encoding method may be required
				System.Text.Encoding encod = System.Text.Encoding.UTF8;
				
				int zeroIndex = 0;
				for (zeroIndex = 0; zeroIndex < source.Length && source[zeroIndex] != 0; zeroIndex++) {
				}
				string str = encod.GetString(source, 0, zeroIndex);
				str = str.Trim();
				// Throws FormatException on an empty or non-octal field, which the caller above
				// reports as an archive error.
				return Convert.ToInt32(str, 8);
			}
			
			
			/// <summary>
			/// Replaces any file at path and copies length bytes from location in reads of up to
			/// 2048 bytes. Names ending in .gz are then decompressed to the name without .gz, and
			/// the compressed file is deleted.
			/// </summary>
			private void WriteFileData (Stream tarStream, int location, int length, string path) {
				ALLog.Debug ("Writing File : stream location: {0}, length: {1}, path: {2}", location, length, path);
				
				if(System.IO.File.Exists(path)) {
					System.IO.File.Delete(path);
				}
				tarStream.Position = location;
				var newStream = System.IO.File.Create(path);
				if(newStream != null) {
					
					int numPerPass = 2048;
					
					// A Read that returns 0 before length is reached means the archive is cut short.
					while (length > 0) {
						int readSize = Math.Min(numPerPass, length);
						byte[] block = new byte[readSize];
	
						int bytesRead = 0;
						bytesRead = tarStream.Read(block, 0, readSize);
						if (bytesRead == 0) { newStream.Dispose(); throw new EndOfStreamException("Archive ends inside " + path); }
						
						newStream.Write(block, 0, bytesRead);
	
						location += bytesRead;
						length -= bytesRead;
					}
				
					newStream.Dispose();
				}
			
				tarStream.Position = 0; // a bit of a hack to inject some cleanup
				
				if(path.EndsWith(".gz"))
				{
					string destPath = path.Substring(0, path.LastIndexOf("."));
					ExtractFromFile(destPath, path);
					System.IO.File.Delete(path);
				}
			}
			
			
			/// <summary>
			/// Decompresses filePath into destPath, replacing any existing destPath, in 2048-byte
			/// chunks until Read returns 0.
			/// </summary>
			void ExtractFromFile (string destPath, string filePath)
			{
				if(System.IO.File.Exists(destPath)) {
					System.IO.File.Delete(destPath);
				}
				var destStream = System.IO.File.Create(destPath);
				Stream sourceFile = System.IO.File.OpenRead(filePath);
	
				Stream sourceStream = new GZipStream(sourceFile, CompressionMode.Decompress, true);
				int count = 2048;
				byte[] data = new byte[count];
				int bytes = 0;
				
				while (( bytes = sourceStream.Read(data, 0, count)) > 0)
				{
					destStream.Write(data,0,bytes);
				}
				sourceFile.Close();
				destStream.Close();
			}
			
			
			private void ExtractFileData (Stream tarStream, int location, int length, string path) {
			
				if(System.IO.File.Exists(path)) {
					System.IO.File.Delete(path);
				}
				tarStream.Position = location;
			
				byte[] data;
				int numPerPass = 2048;
				data = new byte[length];
				byte[] block = new byte[numPerPass];
				
				MemoryStream memStream = null;
				Stream decompressStream = null;
				
				//create a new output stream
				var newStream = System.IO.File.Create(path);
				memStream = new System.IO.MemoryStream(data);
				decompressStream = new GZipStream(memStream, CompressionMode.Decompress, true);

				if(newStream != null) {
					
					while (length > 0) {
						int readSize = Math.Min(numPerPass, length);
	
						int bytesRead = 0;
						bytesRead = tarStream.Read(data, 0, readSize);
						int bytesWritten = decompressStream.Read(block, 0, readSize);
						while(bytesWritten > 0) {
							newStream.Write(block, 0, bytesWritten);
							bytesWritten = decompressStream.Read(block, 0, bytesWritten);
						}
						
						location += bytesRead;
						length -= bytesRead;
					}
				
					memStream.Dispose();
					decompressStream.Dispose();
					newStream.Dispose();
					
					tarStream.Position = 0; // a bit of a hack to inject some cleanup
				}
			}
			
			
			private byte[] DataForFile (Stream tarStream, int location, int length) {
				// Bytes past the end of the stream stay zero. NameForFile and SizeForFile read
				// those zeros as the end of the field.
				byte[] source = new byte[length];
				tarStream.Position = location;
				tarStream.Read(source, 0, length);
				tarStream.Position = 0; // a bit of a hack to inject some cleanup
				return source;
			}

		#endregion

	}

}
