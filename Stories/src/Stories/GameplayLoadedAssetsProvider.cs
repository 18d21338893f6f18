/*
 * Loads every asset of a bundle asynchronously inside a coroutine and stores each one under its
 * short name, reporting progress through onProgress. It registers audio files in the shared
 * SoundList and records the JSON asset's name as the book. AddBundle must run to completion before
 * GetBookJson or GetObject can see its assets. Clean empties the store but keeps bookName and the
 * registered sounds.
 */
using GarraVel;
using GarraVel.SFX;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stories
{
	
	
	
	public class GameplayLoadedAssetsProvider
	{
		public Action<float> onProgress;
		
		protected string bookName;

		protected float totalAssets;
		protected float loadedAssets;
		
		protected SoundList soundList;
		protected bool soundListProcessed;
		protected Dictionary<string, Object> assets = new Dictionary<string, Object>();
		
		public GameplayLoadedAssetsProvider(SoundList soundList)
		{
			this.soundList = soundList;
		}
		
		/// <summary>
		/// The counters restart on each call, so progress covers only the current bundle. Example:
		/// with 4 assets, onProgress receives 0.25, 0.5, 0.75 and 1. A bundle with no assets
		/// reports nothing.
		/// </summary>
		public IEnumerator AddBundle(IAssetBundle bundle)
		{
			totalAssets = 0;
			loadedAssets = 0;

			string[] assets = bundle.GetAllAssetNames();

			totalAssets += assets.Length;

			foreach (string assetName in assets)
			{
				string extractedName = ExtractAssetName(assetName);
				IAssetBundleRequest request = bundle.LoadAssetAsync(assetName);
				UnityEngine.Debug.LogWarning("START Loading Asset Bundle "+assetName +" async.");
				yield return request;
				UnityEngine.Debug.LogWarning("FINISHED Loading Asset Bundle "+assetName +" async.");
				// A duplicate short name keeps the first asset and logs an error, but the new
				// asset still goes through the book-name and sound checks below.
				if (this.assets.ContainsKey(extractedName))
				{
					Debug.LogError("Duplicate asset found! " + extractedName);
				}
				else
				{
					this.assets.Add(extractedName, request.asset);
				}


				if (assetName.EndsWith(".json"))
				{
					// If a bundle holds more than one JSON file, the last one loaded becomes the
					// book.
					bookName = extractedName;
				}
				
				if (assetName.EndsWith(".mp3") || assetName.EndsWith(".wav") || assetName.EndsWith(".ogg"))
				{
					ProcessSoundFile(assetName, request.asset);
				}

				loadedAssets ++;


				if(onProgress != null)
					onProgress(loadedAssets / totalAssets);
			}
		}

		/// <summary>
		/// The sound id is the loaded object's own name, not the extracted path name, and each
		/// entry holds exactly one clip.
		/// </summary>
		private void ProcessSoundFile(string assetName, Object asset)
		{
			SoundListEntry entry = new SoundListEntry();
            entry.id = asset.name;
            entry.sounds = new List<AudioClip>();

            entry.sounds.Add(asset as AudioClip);

            soundList.AddSound(entry, true);
			soundListProcessed = true;
		}
		
		/// <summary>
		/// Returns null when no JSON asset has been recorded or the stored asset is not a
		/// TextAsset.
		/// </summary>
		public string GetBookJson()
		{
			if (string.IsNullOrEmpty(bookName))
			{
				return null;
			}
			var textAssetOut = GetObject<TextAsset>(bookName);
			
			return textAssetOut == null ? null : textAssetOut.text;
		}
		
		public T GetObject<T>(string name) where T :Object
		{
			name = name.ToLower();
			
			if ( assets.ContainsKey(name))
			{
				Object obj = assets[name];
				if ( obj is T )
				{
					return obj as T;
				}
				else if (obj is GameObject && typeof(T).IsSubclassOf(typeof(Component))) {
					return ((GameObject)obj).GetComponent (typeof(T)) as T;
				} 
				else
				{
					Debug.LogError("Asset " + name + " is a "+ assets[name].GetType() + " but is accessed as " + typeof(T) );
					return null;
				}
			}
			else
			{
				Debug.LogError("Asset " + name + " has not been loaded in any bundle");
				
				return null;
			}
		}
		
		protected string ExtractAssetName(string name)
		{
			int startIndex = name.LastIndexOf("/") + 1;
			
			int endIndex = name.IndexOf(".", startIndex);
			
			if ( endIndex > -1 )
			{
				return name.Substring(startIndex, endIndex-startIndex);
			}
			
			return name.Substring(startIndex);
		}
		
		public void Clean()
		{
			assets.Clear();
		}
}
}
