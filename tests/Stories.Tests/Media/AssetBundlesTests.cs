/*
 * Exercises AssetBundleManagerStandard against zip files written into the streaming-assets folder
 * AssetBundles/android. One zip, named "android" after its folder, holds an AssetBundleManifest
 * JSON that lists each bundle's hash and dependencies. The other zips hold the bundles' assets and
 * are registered in an AssetBundlesConfig. A test writes its files first, then creates the
 * manager, initializes it and loads bundles, stepping engine frames with RunUntil until the
 * callbacks fire.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using GarraVel.AssetBundles;
using UnityEngine;
using Xunit;

namespace Stories.Tests.Media
{
	public class AssetBundlesTests : EngineTest
	{
		/// <summary>
		/// Every manifest entry carries this same hash value.
		/// </summary>
		const string HASH = "0123456789abcdef0123456789abcdef";
		readonly string folder;
		readonly AssetBundlesConfig config;

		public AssetBundlesTests()
		{
			folder = Path.Combine(Application.streamingAssetsPath, "AssetBundles", "android");
			Directory.CreateDirectory(folder);
			config = ScriptableObject.CreateInstance<AssetBundlesConfig>();
			// Bundle writes into entriesDictionary, so the dictionary is prepared here, before any
			// bundle is added.
			config.manifestInApp = true;
			config.CreateDictionary();
		}

		/// <summary>Writes a bundle (a zip of its assets, the stand-in's format) and lists it in the config.</summary>
		void Bundle(string name, params string[] pathsAndTexts)
		{
			using (var zip = ZipFile.Open(Path.Combine(folder, name), ZipArchiveMode.Create))
			{
				// pathsAndTexts must hold pairs: an entry path followed by that entry's text.
				for (int i = 0; i < pathsAndTexts.Length; i += 2)
				{
					// UTF-8 without a byte-order mark keeps each asset's text exactly equal to the
					// expected strings.
					using (var writer = new StreamWriter(zip.CreateEntry(pathsAndTexts[i]).Open(), new UTF8Encoding(false)))
					{
						writer.Write(pathsAndTexts[i + 1]);
					}
				}
			}
			// The manifest bundle "android" is not a config entry. Every other bundle is listed
			// with the StreamingAssets destination.
			if (name != "android")
			{
				config.entriesDictionary[name] = new AssetBundlesConfig.AssetBundleConfigEntry { name = name, dest = AssetBundlesConfig.Destination.StreamingAssets };
			}
		}

		void Manifest(string bundlesJson)
		{
			Bundle("android", "AssetBundleManifest", "{\"bundles\":{" + bundlesJson + "}}");
		}

		static string Entry(string name, params string[] dependencies)
		{
			// For example, Entry("books", "shared") gives
			// "books":{"hash":"…","dependencies":["shared"]}, and with no dependencies the array
			// is empty ([]).
			return "\"" + name + "\":{\"hash\":\"" + HASH + "\",\"dependencies\":[" + (dependencies.Length > 0 ? "\"" + string.Join("\",\"", dependencies) + "\"" : "") + "]}";
		}

		AssetBundleManagerStandard InitializedManager()
		{
			var manager = new AssetBundleManagerStandard(config);
			manager.Initialize();
			// The test fails if initialization has not finished within the RunUntil limit.
			Assert.True(EngineHost.RunUntil(() => manager.IsInitialized, 10));
			return manager;
		}

		[Fact]
		public void BundleLoadsWithItsDependencyAndHandsOutATextAsset()
		{
			Manifest(Entry("books", "shared") + "," + Entry("shared"));
			Bundle("books", "Assets/Books/book1.json", "{\"Title\":\"Night\"}");
			Bundle("shared", "Assets/Shared/names.txt", "Anna");
			var manager = InitializedManager();
			IAssetBundle loaded = null;

			manager.LoadBundle("books", ab => loaded = ab);
			Assert.True(EngineHost.RunUntil(() => loaded != null, 20));

			// Assets are looked up by file name alone, with no folder or extension: "book1" finds
			// Assets/Books/book1.json.
			Assert.Equal("{\"Title\":\"Night\"}", (loaded.LoadAsset("book1") as TextAsset).text);
			// Loading "books" also loaded its dependency "shared", without a separate call.
			Assert.True(manager.IsBundleLoaded("shared"));
			Assert.Equal("Anna", (manager.GetLoadedBundleByName("shared").LoadAsset("names") as TextAsset).text);
			Assert.False(manager.IsLoadingInProgress);
		}

		[Fact]
		public void LoadedAssetsAreKeptByFileNameWhenAFolderNameHasADot()
		{
			Manifest(Entry("covers"));
			// The folder name "Book1.Covers" contains a dot, yet the provider must still key the
			// asset by its file name, "cover".
			Bundle("covers", "Assets/Book1.Covers/cover.txt", "front");
			var manager = InitializedManager();
			IAssetBundle loaded = null;
			manager.LoadBundle("covers", ab => loaded = ab);
			Assert.True(EngineHost.RunUntil(() => loaded != null, 20));
			var assets = new Stories.BasicLoadedAssetsProvider();

			assets.ProcessBundle(loaded);

			Assert.Equal("front", assets.GetObject<TextAsset>("cover").text);
		}

		[Fact]
		public void VariantWithTheHighestPriorityIsChosen()
		{
			// Both variants are listed in the manifest, but only the ui.sd file is written. With
			// sd set first in the variants, the name "ui" is remapped to ui.sd.
			Manifest(Entry("ui.hd") + "," + Entry("ui.sd"));
			Bundle("ui.sd", "Assets/UI/size.txt", "small");
			config.SetVariants(new[] { "sd", "hd" });
			var manager = InitializedManager();
			IAssetBundle loaded = null;

			manager.LoadBundle("ui", ab => loaded = ab);
			Assert.True(EngineHost.RunUntil(() => loaded != null, 20));

			Assert.Equal("ui.sd", manager.GetRemapedBundleNameWithVariant("ui"));
			Assert.Equal("small", (loaded.LoadAsset("size") as TextAsset).text);
		}

		[Fact]
		public void MissingBundleFileFailsAndUnknownNameThrows()
		{
			Manifest(Entry("books"));
			// This replaces the entry with one that has no destination set, and no file is written
			// for it, so the load reports an error that names the bundle.
			config.entriesDictionary["books"] = new AssetBundlesConfig.AssetBundleConfigEntry { name = "books" };
			var manager = InitializedManager();
			string error = null;

			manager.LoadBundle("books", null, e => error = e);
			Assert.True(EngineHost.RunUntil(() => error != null, 20));

			Assert.Contains("books", error);
			Assert.False(manager.IsBundleLoadOrBeingLoaded("books"));
			// A name that is not in the config throws KeyNotFoundException at once, before any
			// frame is stepped.
			Assert.Throws<KeyNotFoundException>(() => manager.LoadBundle("chapters"));
		}

		[Fact]
		public void MissingManifestFailsInitialization()
		{
			var manager = new AssetBundleManagerStandard(config);
			string error = null;

			manager.Initialize(null, e => error = e);
			// No manifest bundle is written, so initialization must report an error. The RunUntil
			// result is ignored because the asserts below check the outcome.
			EngineHost.RunUntil(() => error != null, 10);

			Assert.NotNull(error);
			Assert.False(manager.IsInitialized);
		}

		[Fact]
		public void SecondBundleLoadsWhenItsDependencyIsAlreadyLoaded()
		{
			Manifest(Entry("books", "shared") + "," + Entry("chapters", "shared") + "," + Entry("shared"));
			Bundle("books", "Assets/Books/book1.json", "{}");
			Bundle("chapters", "Assets/Chapters/ch1.json", "{}");
			Bundle("shared", "Assets/Shared/names.txt", "Anna");
			var manager = InitializedManager();
			IAssetBundle books = null, chapters = null;

			manager.LoadBundle("books", ab => books = ab);
			Assert.True(EngineHost.RunUntil(() => books != null, 20));
			// "shared" is already loaded by the first request. The second load must still complete
			// and leave no loading in progress.
			manager.LoadBundle("chapters", ab => chapters = ab);
			Assert.True(EngineHost.RunUntil(() => chapters != null, 20));

			Assert.False(manager.IsLoadingInProgress);
		}
	}
}
