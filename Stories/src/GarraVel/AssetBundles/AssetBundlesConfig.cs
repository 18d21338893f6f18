using System;
using System.Linq;
using GarraVel.Debugging;
using UnityEngine;
using System.IO;
using UnityEngine.Assertions;
using UnityEngine.Networking;
using GarraVel.AssetBundles;
using Object = UnityEngine.Object;



namespace GarraVel.AssetBundles
{
	/// <summary>
	/// Asset bundles config, usually created in a build pipeline.
	/// </summary>
	public class AssetBundlesConfig : ScriptableObject
	{
		/* save as file in a build pipeline, and named AssetBundlesConfig.asset (while building the pipeline). */

		#region ctor, and build pipeline constructor helpers.

		public readonly string platformName;

		/// <summary>
		/// The numeric values are serialized, so reordering or renumbering changes what existing
		/// assets deserialize to.
		/// </summary>
		[Serializable]
		public enum StorageType
		{
			Local,
			FTP,
			S3 = 10,
		}

		/// <summary>
		/// Remote bundles are downloaded from the remote storage, the others are read from StreamingAssets.
		/// </summary>
		public enum Destination
		{
			StreamingAssets,
			Remote
		}

		public enum CompressionType
		{
			NONE,
			LZMA,
			LZ4
		}


		/// <summary>
		/// Stored only; nothing shown here branches on it.
		/// </summary>
		public StorageType remoteStorageType;

		/// <summary>
		/// Indicate if we should write manifest file to Application.streamingAssetsPath, or not.
		/// </summary>
		public bool manifestInApp;

		/// <summary>
		/// Issue caused by platform: File.GetLastWriteTime(file) doesn't work on some platforms, doesn't work if you rebuild, with the same system date.
		///     so it causes, AssetBundle.LoadFromFile fail with the following exception: "Unable to read bundle 'consume_1-android.unity3d'"
		/// A solution is download @url_timeStamp, timeStamp is the time when AB was built.
		/// Bundle name remains in bundleName.
		/// </summary>
		public bool addTimeStampToBundles;

		/// <summary>
		/// If we should add AppVersion to bundles folder path.
		/// This may be required, because apple doesn't support replacing files, only clean install allows to replace a bundle, while removing old bundles and fast repeated installs.
		/// If true: {platform}/{appVersion}/{fileName}
		/// If false: {platform}/{fileName}
		/// </summary>
		public bool includeAppVersionInUrl = true;

		/// <summary>
		/// Download timeout budget per megabyte of fileSize; AssetBundleDownloadOperation never
		/// goes below 300 seconds.
		/// </summary>
		public float timeoutSecondsPerMb = 4.28f;

		public CompressionType compression;

		/// <summary>
		/// This can be used for replacing online version of manifest online when needed, eg. Just update this before the build pipeline.
		///
		/// Used in BuildManifest and AssetBundlesConfig.GetFullPathToManifest()
		/// </summary>
		public string manifestCustomId = string.Empty;

		[NonSerialized] protected bool useLocalUrl;

		/// <summary>
		/// Base url of the remote bundles storage.
		/// </summary>
		[UnityEngine.SerializeField] private string _urlRemoteBasePath;

		/// <summary>
		/// Used instead of _urlRemoteBasePath only while useLocalUrl is set.
		/// </summary>
		private string _urlLocalBasePath = string.Empty;

		[UnityEngine.SerializeField] private StringAssetBundleConfigEntryDictionary entries;

		public static readonly string PLATFORM_NAME_OSX = "osx";
		public static readonly string PLATFORM_NAME_WIN = "win";
		public static readonly string PLATFORM_NAME_ANDROID = "android";
		public static readonly string PLATFORM_NAME_IOS = "ios";

		/// <summary>
		/// If you don't want to download all bundles remotely, this may help you to create more chunks of the builds.
		/// There is a chance bundles didn't download due to change in a path, so filtering may speed up the process.
		/// </summary>
		[SerializeField] private string _bundlesNameFilter = string.Empty;

		private string _urlStreamingAssets = string.Empty;
		private string[] _variants = new string[] { };

		public string bundlesNameFilter { get { return _bundlesNameFilter; } }
		/// <summary>
		/// The readonly platformName is fixed to android here, so every path and manifest name
		/// below uses "android".
		/// </summary>
		public AssetBundlesConfig()
		{
			platformName = PLATFORM_NAME_ANDROID;
		}

		public void SetRemoteBasePath(string url)
		{
			Debug.Log(this.GetDebugName() + "SetDownloadURL: " + url);
			this._urlRemoteBasePath = url;
		}

		/// <summary>
		/// urlRemoteBasePath combined with RelativeBundlesPath.
		/// </summary>
		public string UrlRemoteFullPath
		{
			get
			{
				// Fails loudly instead of building a relative URL that would only fail later at
				// download time.
				if (string.IsNullOrEmpty(urlRemoteBasePath))
				{
					throw new UnityException("_urlRemoteBasePath" + " should be specified.");
				}

				return PathExtensions.ToRemotePath(Path.Combine(urlRemoteBasePath, RelativeBundlesPath));
			}
		}

		/// <summary>
		/// Eg. 1.1.13/platform
		/// </summary>
		public string RelativeBundlesPath
		{
			get
			{
				// Example: version 1.1.13 gives "1.1.13/android"; otherwise just "android".
				if (includeAppVersionInUrl)
					return Path.Combine(Application.version, platformName);

				return platformName;
			}
		}

		public string UrlStreamingAssetsPath
		{
			get
			{
				// Cached after the first call, so a change to streamingAssetsPath afterwards is
				// not picked up.
				if (string.IsNullOrEmpty(_urlStreamingAssets))
				{
					_urlStreamingAssets = GetStreamingAssetsURLToBundles();
				}

				return _urlStreamingAssets.ToLocalPath();
			}
		}

		public string[] variants
		{
			get { return _variants; }
		}

		public string GetRelativePath()
		{
			return Path.Combine("AssetBundles", platformName);
		}

		public string GetStreamingAssetsRelativePath()
		{
			return Path.Combine("Assets" + Path.DirectorySeparatorChar + "StreamingAssets", GetRelativePath());
		}

		/// <summary>
		/// This is required, so we can differenciate old version bundles from the new version ones.
		/// </summary>
		public void SetVariants(string[] variants)
		{
			this._variants = variants;
		}

		/// <summary>
		/// Example: manifestCustomId "_b2" gives manifest name "android_b2"; an empty id gives
		/// "android".
		/// </summary>
		public string GetManifestName()
		{
			return platformName + manifestCustomId;
		}

		/// <summary>
		/// full string ready to use - manifest path
		/// Path.Combine(UrlStreamingAssetsPath, platformName)
		/// Or
		/// Path.Combine(UrlRemoteFullPath, platformName + manifestId)
		/// </summary>
		public string GetFullPathToManifest()
		{
			if (manifestInApp)
				return Path.Combine(UrlStreamingAssetsPath, GetManifestName());
			else
				return Path.Combine(UrlRemoteFullPath, GetManifestName());
		}

		/// <summary>
		/// True if the bundle is downloaded remotely, false if it is in the StreamingAssets dir.
		/// </summary>
		public bool IsRemote(string bundleName)
		{
			// The filter result is discarded, so a name outside the filter is still looked up.
			ValidateBundlePathWithFilter(bundleName);

			// An unknown bundle name throws instead of returning a default destination.
			if (entriesDictionary.ContainsKey(bundleName) == false)
				throw new UnityException(this.GetDebugName() + "Doesn't contain: " + bundleName + " entry in entriesDict");

			var entry = entriesDictionary[bundleName];

			return entry.IsRemote;
		}

		public string GetFullPathToBundle(string bundleName)
		{
			ValidateBundlePathWithFilter(bundleName);

			if (entriesDictionary.ContainsKey(bundleName) == false)
				throw new UnityException(this.GetDebugName() + "Doesn't contain: " + bundleName + " entry in entriesDict");

			AssetBundleConfigEntry entry = entriesDictionary[bundleName];

			// Remote bundles resolve under the versioned remote path, all others under
			// StreamingAssets.
			if (entry.IsRemote)
			{
				return Path.Combine(UrlRemoteFullPath, bundleName);
			}
			return Path.Combine(UrlStreamingAssetsPath, bundleName);
		}

		/// <summary>
		/// Be careful Manifest is not included.
		/// </summary>
		public AssetBundleConfigEntry GetConfigEntry(string bundleName)
		{
			ValidateBundlePathWithFilter(bundleName);

			if (entriesDictionary.ContainsKey(bundleName) == false)
				throw new UnityException(this.GetDebugName() + "Doesn't contain: " + bundleName + " entry in entriesDict");

			return entriesDictionary[bundleName];
		}

		/// <summary>
		/// For non-android platforms return form of file://fullpath,
		///     while on android returns not full form, because Application.streamingAssetsPath points to: jar:file://... so we don't need to return
		///     true value for it.
		/// </summary>
		public string GetStreamingAssetsURLToBundles(bool includeProtocol = false)
		{
			string url = PathExtensions.CombineRemotePath(UnityEngine.Application.streamingAssetsPath,
				GetRelativePath(), true);

			if (includeProtocol)
			{
				// only 3 / for non-android platforms, as streamingAssetsPath doesn't contain / in android.
				return (url[0] != '/' ? "file:///" : "file://") + url;
			}

			return url;
		}

		public StringAssetBundleConfigEntryDictionary entriesDictionary
		{
			get { return entries; }
		}

		/// <summary>
		/// Splits asset_bundle.variant name into a string array.
		/// </summary>
		public static string[] SplitAssetBundleNameAndVariantName(string assetBundleName)
		{
			// "name.variant" yields two parts; a name with more dots yields more than two.
			var splittedArray = assetBundleName.Split('.');
			return splittedArray;
		}

		public static bool IsVariant(string assetBundleName)
		{
			// Any dot counts, so a name with a dot that is not a variant separator is also treated
			// as a variant.
			return assetBundleName.Contains(".");
		}

		public string urlRemoteBasePath
		{
			get
			{
				// optionally change url path for debugging
				return useLocalUrl ? _urlLocalBasePath : _urlRemoteBasePath;
			}
		}

		#endregion


		#region private methods

		private bool ValidateBundlePathWithFilter(string bundlePath)
		{
			// An empty filter lets every bundle name through.
			if (string.IsNullOrEmpty(_bundlesNameFilter)) return true; // not using the filter

			if (bundlePath.Contains(_bundlesNameFilter))
				return true;
			return false;
		}

		private bool ValidateUrl(string url)
		{
			if (!url.Contains("://"))
			{
				return false;
			}
			return true;
		}

		#endregion

		public void CreateDictionary()
		{
			// Leaves an existing dictionary untouched so entries filled by the build pipeline
			// survive.
			if (entries == null)
				entries = new StringAssetBundleConfigEntryDictionary();
		}

		[System.Serializable]
		public class AssetBundleConfigEntry
		{
			public string name;
			public Destination dest;

			/// <summary>
			/// Size in bytes (internal req's are uint).
			/// </summary>
			public int fileSize;

			/// <summary>
			/// Helps us to calculate progress of decompressing existing bundle.
			/// Initial size, preCompressed/processed when included in android build.
			/// </summary>
			public int uncompressedFileSize;

			public bool extractBinaries;

			/// <summary>
			/// If true value was stored in non-volatile AssetBundles storage. (NOT CACHE!), must be careful here as well, loads slower.
			/// </summary>
			public bool persistentStore;

			/// <summary>
			/// Help us to validate timestamp, if bundle was updated on the server.
			/// </summary>
			public long buildTimeStamp;

			public bool IsRemote
			{
				get { return dest == Destination.Remote; }
			}

			public bool IsInApp
			{
				get { return dest == Destination.StreamingAssets; }
			}
		}

		[System.Serializable]
		public class StringAssetBundleConfigEntryDictionary : SerializableDict<string, AssetBundleConfigEntry>
		{
		}
	}
}
