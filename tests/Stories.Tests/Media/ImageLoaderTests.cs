/*
 * Loads images from file URLs through the ImageLoader singleton. Each test clears Spil's static
 * instance field and adds a new Spil component, then writes small files into dataFolder. Loading
 * finishes across frames, so the tests step with MediaScene.StepUntil until the onImageLoaded
 * event reports the URL.
 */
using System;
using System.IO;
using SpilGames.Unity;
using Stories.Tests.Framework;
using UnityEngine;
using Xunit;

namespace Stories.Tests.Media
{
	public class ImageLoaderTests : EngineTest
	{
		[Fact]
		public void ImageFromAFileUrlBecomesACachedSprite()
		{
			// The static is cleared first so that the new Spil component becomes the instance.
			Fields.SetStatic(typeof(Spil), "instance", null);
			new GameObject("Spil").AddComponent<Spil>();
			Directory.CreateDirectory(dataFolder);
			string file = Path.Combine(dataFolder, "cover_wide.png");
			File.WriteAllBytes(file, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
			string url = new Uri(file).AbsoluteUri;
			var loader = ImageLoader.instance;
			Sprite got = null;
			loader.onImageLoaded += (sprite, loadedUrl) => { if (loadedUrl == url) got = sprite; };

			loader.LoadImage(url, new Vector2(0.5f, 0.5f), 100f, "covers");
			Assert.True(MediaScene.StepUntil(() => got != null));

			// The sprite's texture is 512 pixels wide, and the normalized pivot of 0.5 becomes 0.5
			// × 512 = 256 pixels.
			Assert.Equal(512, got.texture.width);
			Assert.Equal(new Vector2(256f, 256f), got.pivot);
			Assert.Same(got, loader.GetLoadedImage(url));

			// A URL that is already cached raises onImageLoaded during the LoadImage call itself,
			// so got is set without stepping a frame.
			got = null;
			loader.LoadImage(url, Vector2.zero, 100f, "covers");
			Assert.NotNull(got);

			// ClearGroup drops the images cached under "covers", so the cached lookup now returns
			// null.
			loader.ClearGroup("covers");
			Assert.Null(loader.GetLoadedImage(url));
		}

		/// <summary>Three images (two load at a time); the third is asked for again while it loads.</summary>
		[Fact]
		public void QueuedImageAskedForAgainWhileItLoadsLoadsOnce()
		{
			Fields.SetStatic(typeof(Spil), "instance", null);
			new GameObject("Spil").AddComponent<Spil>();
			Directory.CreateDirectory(dataFolder);
			string[] urls = new string[3];
			for (int i = 0; i < urls.Length; i++)
			{
				string file = Path.Combine(dataFolder, "cover" + i + ".png");
				File.WriteAllBytes(file, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
				urls[i] = new Uri(file).AbsoluteUri;
			}
			var loader = ImageLoader.instance;
			var loaded = new System.Collections.Generic.List<string>();
			var errors = new System.Collections.Generic.List<string>();
			loader.onImageLoaded += (sprite, loadedUrl) => loaded.Add(loadedUrl);
			Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(text); };

			foreach (string url in urls)
				loader.LoadImage(url, Vector2.zero, 100f);
			// Two loads run at once and the third waits in the queue until a slot frees.
			Assert.True(MediaScene.StepUntil(() => loaded.Count > 0)); // the third starts in the frame the first load ends
			// The URL is asked for again while it is queued or loading, and must not start a
			// second load. Assert.Single checks that it is reported only once.
			loader.LoadImage(urls[2], Vector2.zero, 100f);
			Assert.True(MediaScene.StepUntil(() => loaded.Count == 3));
			// This waits a further 0.5 s to catch late errors. The result is ignored because the
			// next assert checks the error list.
			MediaScene.StepUntil(() => errors.Count > 0, 0.5);

			Assert.Empty(errors);
			Assert.Single(loaded, urls[2]);
		}
	}
}
