// Stand-in for the Unity engine (UnityEngine.AssetBundle, AssetBundleCreateRequest,
// AssetBundleRequest, AssetBundleManifest, Caching). Bundle format, the plainest working form:
// - A bundle is a zip archive of its assets, stored by path (e.g. "Assets/Books/book1.json").
//   An asset is found by its full path, its file name, or its file name without extension,
//   ignoring case; GetAllAssetNames gives the paths in lower case, as Unity does.
// - Assets are made from the entry by extension: .png/.jpg/.jpeg/.tga/.psd give a blank
//   Texture2D (a PNG's size read from its header), or a Sprite over it when a Sprite is asked for;
//   .wav/.ogg/.mp3/.aif/.aiff give an AudioClip (a WAV's length from its header, else 1 s);
//   .prefab gives an empty GameObject named after the file; .unity entries are the bundle's scene
//   paths; an entry named "AssetBundleManifest" (no extension) is the manifest; anything else
//   (.txt, .json, .bytes, ...) is a TextAsset holding the bytes.
// - The manifest bundle holds one entry "AssetBundleManifest" with the JSON
//   {"bundles":{"<bundle name>":{"hash":"<32 hex digits>","dependencies":["<bundle name>", ...]}}}.
// Async loads finish on a later frame (or at once when their result is read, as in Unity).
// Caching: bundles fetched by UnityWebRequest.GetAssetBundle with a hash or version are kept under
// Application.temporaryCachePath/UnityCache/<file name of the URL>/<hash>.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd" };
		static readonly string[] AudioExtensions = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };
		const string ManifestEntry = "AssetBundleManifest";

		readonly List<string> paths = new List<string>();
		readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		AssetBundle() { }

		/// <summary>Reads a zip archive; null when the data is not one.</summary>
		internal static AssetBundle FromBytes(byte[] data, string bundleName)
		{
			if (data == null) return null;
			try
			{
				var bundle = new AssetBundle();
				using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
				{
					foreach (var entry in zip.Entries)
					{
						if (entry.FullName.EndsWith("/")) continue;
						var path = entry.FullName.Replace('\\', '/');
						using (var s = entry.Open())
						using (var ms = new MemoryStream())
						{
							s.CopyTo(ms);
							bundle.entries[path] = ms.ToArray();
						}
						bundle.paths.Add(path);
					}
				}
				bundle.name = bundleName ?? string.Empty;
				return bundle;
			}
			catch (InvalidDataException)
			{
				Debug.LogError("Failed to read data for the AssetBundle '" + bundleName + "'.");
				return null;
			}
		}

		public static AssetBundle LoadFromFile(string path) { return LoadFromFile(path, 0); }

		public static AssetBundle LoadFromFile(string path, uint crc)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			return FromBytes(File.ReadAllBytes(path), Path.GetFileName(path));
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(() => LoadFromFile(path)); }

		public static AssetBundle LoadFromMemory(byte[] binary) { return FromBytes(binary, string.Empty); }

		static bool IsScene(string path) { return path.EndsWith(".unity", StringComparison.OrdinalIgnoreCase); }

		public string[] GetAllAssetNames()
		{
			return paths.FindAll(p => !IsScene(p)).ConvertAll(p => p.ToLowerInvariant()).ToArray();
		}

		public string[] GetAllScenePaths() { return paths.FindAll(IsScene).ToArray(); }

		public bool Contains(string name) { return Find(name) != null; }

		/// <summary>The entry path named by a full path or a file name, with or without extension, any case.</summary>
		string Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			var n = name.Replace('\\', '/');
			var ic = StringComparison.OrdinalIgnoreCase;
			foreach (var p in paths) if (!IsScene(p) && string.Equals(p, n, ic)) return p;
			foreach (var p in paths) if (!IsScene(p) && string.Equals(Path.ChangeExtension(p, null), n, ic)) return p;
			foreach (var p in paths) if (!IsScene(p) && string.Equals(Path.GetFileName(p), n, ic)) return p;
			foreach (var p in paths) if (!IsScene(p) && string.Equals(Path.GetFileNameWithoutExtension(p), n, ic)) return p;
			return null;
		}

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

		public Object LoadAsset(string name, Type type)
		{
			if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
			var path = Find(name);
			return path == null ? null : Make(path, type ?? typeof(Object));
		}

		public Object[] LoadAllAssets(Type type)
		{
			var result = new List<Object>();
			foreach (var p in paths)
			{
				if (IsScene(p)) continue;
				var o = Make(p, type);
				if (o != null) result.Add(o);
			}
			return result.ToArray();
		}

		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			return new AssetBundleRequest(() => { var o = LoadAsset(name, type); return o == null ? new Object[0] : new[] { o }; });
		}

		public AssetBundleRequest LoadAllAssetsAsync<T>() { return LoadAllAssetsAsync(typeof(T)); }
		public AssetBundleRequest LoadAllAssetsAsync(Type type) { return new AssetBundleRequest(() => LoadAllAssets(type)); }

		/// <summary>Unloads the bundle; with true the assets loaded from it are destroyed too.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (var o in loaded.Values)
					if (o != null) DestroyImmediate(o, true);
			loaded.Clear();
			entries.Clear();
			paths.Clear();
			DestroyImmediate(this, true);
		}

		/// <summary>The asset at path as the asked type (or its natural type for Object); null when it is not one.</summary>
		Object Make(string path, Type type)
		{
			var ext = Path.GetExtension(path).ToLowerInvariant();
			var assetName = Path.GetFileNameWithoutExtension(path);
			Object asset;
			if (Array.IndexOf(ImageExtensions, ext) >= 0)
			{
				var tex = (Texture2D)Cached(path, "texture", () => MakeTexture(assetName, entries[path]));
				asset = type == typeof(Sprite)
					? Cached(path, "sprite", () => { var s = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f)); s.name = assetName; return s; })
					: tex;
			}
			else if (Array.IndexOf(AudioExtensions, ext) >= 0)
				asset = Cached(path, "audio", () => MakeClip(assetName, ext, entries[path]));
			else if (ext == ".prefab")
				asset = Cached(path, "prefab", () => { var go = new GameObject(assetName); DontDestroyOnLoad(go); return go; });
			else if (ext.Length == 0 && string.Equals(assetName, ManifestEntry, StringComparison.OrdinalIgnoreCase))
				asset = Cached(path, "manifest", () => AssetBundleManifest.Parse(System.Text.Encoding.UTF8.GetString(entries[path])));
			else
				asset = Cached(path, "text", () => new TextAsset(assetName, entries[path]));

			var go2 = asset as GameObject;
			if (go2 != null && typeof(Component).IsAssignableFrom(type)) return go2.GetComponent(type);
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}

		Object Cached(string path, string kind, Func<Object> make)
		{
			Object o;
			var key = kind + ":" + path;
			if (!loaded.TryGetValue(key, out o) || o == null)
			{
				o = make();
				loaded[key] = o;
			}
			return o;
		}

		internal static Texture2D MakeTexture(string assetName, byte[] data)
		{
			int w = 2, h = 2;
			// A PNG's IHDR gives width and height as big-endian ints at bytes 16 and 20.
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			}
			var tex = new Texture2D(w, h);
			tex.name = assetName;
			return tex;
		}

		static AudioClip MakeClip(string assetName, string ext, byte[] data)
		{
			int channels = 2, frequency = 44100, samples = 44100;
			// A PCM WAV: channels, rate and bits in the fmt chunk, length from the data chunk.
			if (ext == ".wav" && data.Length >= 44 && data[0] == 'R' && data[8] == 'W')
			{
				channels = Math.Max(1, (int)BitConverter.ToUInt16(data, 22));
				frequency = Math.Max(1, BitConverter.ToInt32(data, 24));
				int bytesPerSample = Math.Max(1, BitConverter.ToUInt16(data, 34) / 8);
				for (int i = 12; i + 8 <= data.Length; )
				{
					int size = BitConverter.ToInt32(data, i + 4);
					if (data[i] == 'd' && data[i + 1] == 'a' && data[i + 2] == 't' && data[i + 3] == 'a')
					{
						samples = Math.Max(1, size / (channels * bytesPerSample));
						break;
					}
					if (size < 0) break;
					i += 8 + size + (size & 1);
				}
			}
			return AudioClip.Create(assetName, samples, channels, frequency, false);
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		Func<AssetBundle> load;
		AssetBundle result;

		internal AssetBundleCreateRequest(Func<AssetBundle> load)
		{
			this.load = load;
			EngineHost.OnNextFrame(Finish);
		}

		void Finish()
		{
			if (isDone) return;
			result = load();
			load = null;
			Complete();
		}

		/// <summary>Null when the bundle could not be loaded. Reading it early finishes the load at once.</summary>
		public AssetBundle assetBundle { get { Finish(); return result; } }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		Func<Object[]> load;
		Object[] result = new Object[0];

		internal AssetBundleRequest(Func<Object[]> load)
		{
			this.load = load;
			EngineHost.OnNextFrame(Finish);
		}

		void Finish()
		{
			if (isDone) return;
			result = load() ?? new Object[0];
			load = null;
			Complete();
		}

		/// <summary>Reading these early finishes the load at once, as in Unity.</summary>
		public Object asset { get { Finish(); return result.Length > 0 ? result[0] : null; } }
		public Object[] allAssets { get { Finish(); return result; } }
	}

	/// <summary>The bundle list with hashes and dependencies, read from the manifest bundle's JSON.</summary>
	public class AssetBundleManifest : Object
	{
		readonly List<string> bundles = new List<string>();
		readonly Dictionary<string, Hash128> hashes = new Dictionary<string, Hash128>();
		readonly Dictionary<string, string[]> dependencies = new Dictionary<string, string[]>();

		AssetBundleManifest() { }

		internal static AssetBundleManifest Parse(string json)
		{
			var manifest = new AssetBundleManifest();
			manifest.name = "AssetBundleManifest";
			var root = JObject.Parse(json);
			var list = root["bundles"] as JObject;
			if (list == null) return manifest;
			foreach (var p in list.Properties())
			{
				manifest.bundles.Add(p.Name);
				var hash = p.Value["hash"];
				manifest.hashes[p.Name] = hash != null ? Hash128.Parse((string)hash) : new Hash128();
				var deps = p.Value["dependencies"] as JArray;
				manifest.dependencies[p.Name] = deps != null ? deps.ToObject<string[]>() : new string[0];
			}
			return manifest;
		}

		public string[] GetAllAssetBundles() { return bundles.ToArray(); }

		/// <summary>The bundles named with a variant ("name.variant").</summary>
		public string[] GetAllAssetBundlesWithVariant() { return bundles.FindAll(b => b.Contains(".")).ToArray(); }

		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			Hash128 h;
			return assetBundleName != null && hashes.TryGetValue(assetBundleName, out h) ? h : new Hash128();
		}

		public string[] GetDirectDependencies(string assetBundleName)
		{
			string[] d;
			return assetBundleName != null && dependencies.TryGetValue(assetBundleName, out d) ? (string[])d.Clone() : new string[0];
		}

		/// <summary>Every bundle the named one needs, directly or through others.</summary>
		public string[] GetAllDependencies(string assetBundleName)
		{
			var result = new List<string>();
			var stack = new Stack<string>(GetDirectDependencies(assetBundleName));
			while (stack.Count > 0)
			{
				var d = stack.Pop();
				if (d == assetBundleName || result.Contains(d)) continue;
				result.Add(d);
				foreach (var dd in GetDirectDependencies(d)) stack.Push(dd);
			}
			return result.ToArray();
		}
	}

	public static class Caching
	{
		internal static string CachePath(string url, Hash128 hash)
		{
			var file = url ?? string.Empty;
			int q = file.IndexOfAny(new[] { '?', '#' });
			if (q >= 0) file = file.Substring(0, q);
			file = Path.GetFileName(file.Replace('\\', '/').TrimEnd('/'));
			return Path.Combine(Application.temporaryCachePath, "UnityCache", file, hash.ToString());
		}

		/// <summary>Whether that version of the bundle (keyed by the URL's file name) was downloaded before.</summary>
		public static bool IsVersionCached(string url, Hash128 hash)
		{
			return File.Exists(CachePath(url, hash));
		}

		internal static void Store(string url, Hash128 hash, byte[] data)
		{
			try
			{
				var path = CachePath(url, hash);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, data);
			}
			catch (IOException e) { Debug.LogWarning("Caching: " + e.Message); }
			catch (UnauthorizedAccessException e) { Debug.LogWarning("Caching: " + e.Message); }
		}
	}
}
