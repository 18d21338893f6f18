/*
 * Downloads images through the Spil SDK, turns each one into a Sprite and caches it by url. No
 * more than two downloads run at once, and further requests wait in order. LoadImage records the
 * pivot and pixels-per-unit for a url, then either starts the download or queues it.
 * OnImageLoaded, which Init subscribes to the SDK event, builds the sprite, notifies onImageLoaded
 * and starts the next queued url. Each url is also filed under a named group, so ClearGroup can
 * drop a set of cached sprites together.
 */
using System.Collections.Generic;
using UnityEngine;
using GarraVel;
using SpilGames.Unity;

namespace Stories
{
	public class ImageLoader : GarraVel.MonoSingleton<ImageLoader>
	{
		/// <summary>
		/// Cap on concurrent downloads: if A, B and C are requested, A and B start at once and C
		/// waits in loadingQueue until one of them finishes.
		/// </summary>
		protected const int MAX_LOADED_ASSETS = 2;
		public System.Action<Sprite, string> onImageLoaded;
		public Dictionary<string, Sprite> textures = new Dictionary<string, Sprite>();
		public Dictionary<string, List<string>> groups = new Dictionary<string, List<string>>();

		/// <summary>
		/// Urls whose download has started but not yet finished; its count is what
		/// MAX_LOADED_ASSETS limits.
		/// </summary>
		protected List<string> loadedAssets = new List<string>();
		protected List<string> loadingQueue = new List<string>();
		protected Dictionary<string, LoadData> loadData = new Dictionary<string, LoadData>();

		public override void Init() {
			dontDestroyOnLoad = true;
			base.Init();
			Spil.Instance.OnImageLoaded += OnImageLoaded;
		}

		/// <summary>
		/// A cached url is reported to onImageLoaded at once, synchronously; a url that is already
		/// downloading or queued is ignored, so the pivot and group of the repeated request are
		/// dropped.
		/// </summary>
		public void LoadImage(string url, Vector2 pivot, float pixelsPerUnit, string group  = "default") {
			if(textures.ContainsKey(url)) {
				if(onImageLoaded != null) {
					onImageLoaded(textures[url], url);
				}
			} else {
				if(loadingQueue.Contains(url) || loadedAssets.Contains(url)) {
					return;
				}
				if(!groups.ContainsKey(group)) {
					groups.Add(group, new List<string>());
				}
				groups[group].Add(url);
				if(!loadData.ContainsKey(url)) {
					loadData.Add(url, new LoadData(url, pivot, pixelsPerUnit));
				}
				if(loadedAssets.Count < MAX_LOADED_ASSETS) {
					loadedAssets.Push(url);
					Spil.Instance.LoadImage(this, url, 512, 512, TextureFormat.RGB24);
				} else {
					loadingQueue.Add(url);
				}
			}
		}

		public Sprite GetLoadedImage(string url) {
			if(textures.ContainsKey(url)) {
				return textures[url];
			}
			return null;
		}

		private void OnImageLoaded(Texture2D image, string localPath) {
			LoadData data = loadData[localPath];
			loadData.Remove(localPath);
			Sprite sprite = Sprite.Create(image, new Rect(0,0, image.width, image.height), data.pivot, data.pixelsPerUnit);
			textures.SetElement(localPath, sprite);
			loadedAssets.Remove(localPath);
			if(onImageLoaded != null) {
				onImageLoaded(sprite, localPath);
			}
			if(loadedAssets.Count < MAX_LOADED_ASSETS && loadingQueue.Count > 0) {
				string nextUrl = loadingQueue.PopFirst();
				loadedAssets.Push(nextUrl);
				Spil.Instance.LoadImage(this, nextUrl, 512, 512, TextureFormat.RGB24);
			}
		}

		public void Clear() {
			textures.Clear();
			groups.Clear();
		}

		public void ClearGroup(string group) {
			if(groups.ContainsKey(group)) {
				foreach(var url in groups[group]) {
					textures.Remove(url);
				}
				groups.Remove(group);
			} else {
				Debug.LogError("Trying to clear unknown group " + group);
			}
		}

		protected struct LoadData
		{
			public string url;
			public Vector2 pivot;
			public float pixelsPerUnit;
			
			public LoadData(string url, Vector2 pivot, float pixelPerUnit)
			{
				this.url = url;
				this.pivot = pivot;
				this.pixelsPerUnit = pixelPerUnit;
			}
		}

	}
}
