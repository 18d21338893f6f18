/*
 * Shows one map background chunk whose sprite comes from an asset bundle. Awake subscribes to the
 * IAssetBundleDependencies component on the same object. On load, a coroutine loads the first
 * asset of the first named bundle as a Sprite and puts it on the Image. On unload, the sprite is
 * cleared. The chunk's index is its place in the parent MapChunksGrid list.
 */
using System.Collections;
using System.Collections.Generic;
using GarraVel.AssetBundles;
using UnityEngine;
using UnityEngine.UI;

namespace GarraVel.LevelSelection {
	[RequireComponent(typeof(IAssetBundleDependencies))]
	public class MapChunk : MonoBehaviour {
		private MapChunksGrid _mapChunksGrid;
		public MapChunksGrid MapChunksGrid {
			get {
				if (_mapChunksGrid == null) {
					_mapChunksGrid = GetComponentInParent<MapChunksGrid>();
				}
				return _mapChunksGrid;
			}
		}
		/// <summary>
		/// Found again on every read; -1 when the grid's list doesn't contain this chunk.
		/// </summary>
		public int MapIndex {
			get {
				List<MapChunk> mc = MapChunksGrid.MapChunks;
				return mc.IndexOf(this);
			}
		}

		#region Asset Bundle Dependencies
		private IAssetBundleDependencies dependencies;

		private void Awake() {
			Dependencies.BundlesLoaded += OnBundlesLoaded;
			Dependencies.BundlesUnloaded += OnBundlesUnloaded;
		}
		private void OnBundlesUnloaded(object sender, BundlesEventArgs e) {
			Image img = MainBackgroundImage;
			img.sprite = null;
		}
		private void OnBundlesLoaded(object sender, BundlesEventArgs e) {
			// Only the first bundle name in the event is used. If that bundle isn't loaded,
			// nothing happens.
			IAssetBundle ab = Dependencies.AssetBundleManager.GetLoadedBundleByName(e.bundleNames[0]);
			if (ab != null) {
				AttachTextures(ab);
			}
		}

		public IAssetBundleDependencies Dependencies {
			get {
				if (dependencies == null) {
					dependencies = GetComponent<IAssetBundleDependencies>();
				}
				return dependencies;
			}
		}

		public void AttachTextures (IAssetBundle ab) {
			if (ab != null)
				StartCoroutine(AttachTexturesInternal(ab));
		}
		/// <summary>
		/// Attach first textures in order to export main map texture. But don't export others in case there are more then one texture.
		/// </summary>
		private IEnumerator AttachTexturesInternal(IAssetBundle ab) {
			string[] textureAssetNames = ab.GetAllAssetNames();

			if (textureAssetNames.Length == 0) {
				Debug.LogWarning("No assets in bundle: " + ab.name);
				yield break;
			}

			string textureAssetName = textureAssetNames[0];
			IAssetBundleRequest req = ab.LoadAssetAsync<Sprite>(textureAssetName);
			// Checks once per frame until the async load finishes.
			while (!req.isDone)
				yield return null;
			
			Image img = MainBackgroundImage;
			img.sprite = (Sprite)req.asset;
			img.enabled = false; img.enabled = true; // Forces Image component to re-render with new texture
		}
		#endregion
		
		private Image image;
		public Image MainBackgroundImage {
			get {
				if (image == null) {
					image = GetComponent<Image>();
				}
				return image;
			}
		}
		public Sprite MainBackgroundSprite {
			get {
				Image img = MainBackgroundImage;
				return img.sprite;
			}
		}

		/// <summary>
		/// Becomes false again after an unload, because the unload handler clears the sprite.
		/// </summary>
		public bool IsLoaded    { get { return MainBackgroundImage != null && MainBackgroundSprite != null; } }
	}
}
