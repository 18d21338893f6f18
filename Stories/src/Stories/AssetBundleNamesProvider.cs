/*
 * Works out which asset bundle ids must be loaded for a book chapter or for a set of sounds,
 * reading all data from the GameConfig held in GameComponents. For a chapter, the list starts with
 * the chapter's own bundle. It then adds the chapter's required bundles or, when there are none,
 * every bundle of the book, or else the book's single bundleId. Sound names are lowercased and
 * looked up in the config's soundMap, which GameConfig.Init builds.
 */
using GarraVel;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stories
{


public class AssetBundleNamesProvider
{
	protected GameComponents gameComponents;

	public AssetBundleNamesProvider(GameComponents gameComponents)
	{
		this.gameComponents = gameComponents;
	}	


	/// <summary>
	/// Returns an empty list when there is no GameConfig or the book id is unknown. A missing
	/// chapter is logged, and the book-wide fallback is still added. Example: a chapter with bundle
	/// "c1" and requiredBundles {"x","y"} gives ["c1","x","y"].
	/// </summary>
	public List<string> GetBundlesForBook(string bookId, int chapter)
	{
		List<string> list = new List<string>();

		GameConfig config = gameComponents.TryGet<GameConfig>();

		if (config != null)
		{

			GameConfigBookDefinition book = config.GetBook(bookId);
			if (book != null)
			{

				// Add the chapter bundle
				GameConfigChapterDefinition chapterConfig = book.GetChapterConfig(chapter);
				if (chapterConfig == null) 
				{
					Debug.LogError("Config for book " + bookId + " chapter "+chapter+ " not found!" );
				}
				else if (chapterConfig.chapterBundle != null && !String.IsNullOrEmpty(chapterConfig.chapterBundle.bundleId))
					list.Add(chapterConfig.chapterBundle.bundleId);
				else 
				{
					Debug.LogError("No chapter book bundle found!" );
				}

				// Add the required bundles for this chapter
				if (chapterConfig != null && chapterConfig.requiredBundles != null && chapterConfig.requiredBundles.Length > 0 )
				{
					foreach ( string requiredBundle in chapterConfig.requiredBundles)
					{
						list.Add(requiredBundle);
					}
				}
				else 
				{
					// Add all bundles of the book as fallback
					GameConfigBundleDefinition[] allBundles = book.bundles;

					if (allBundles != null && allBundles.Length > 0)
					{
						foreach (GameConfigBundleDefinition bundle in allBundles)
						{
							list.Add(bundle.bundleId);
						}
					} 
					else 
					{
						// Even normal books should have a bundle with one entry
						list.Add(book.bundleId);
					}
				}
			}
			else 
			{
				Debug.LogError("Config for book " + bookId + " not found!" );
			}
		}

		return list;
	}

	public List<string> GetBundlesForSounds(List<string> sounds)
	{
		List<string> result = new List<string>();

		GameConfig config = gameComponents.TryGet<GameConfig>();

		foreach ( string sound in sounds)
		{
			// The lookup uses the lowercased name, so a map key only matches if it is stored in
			// lower case. Unknown names are logged and skipped, so the result can be shorter than
			// the input.
			string lowerifiedTheName = sound.ToLower();

			if (config.soundMap.ContainsKey(lowerifiedTheName))
			{
				result.Add(config.soundMap[lowerifiedTheName].bundleId);
			}
			else 
			{
				Debug.LogError("Unknown sound requested " + sound);
			}
		}

		return result;
	}

}
}
