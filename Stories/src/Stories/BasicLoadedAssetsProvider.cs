/*
 * Keeps the assets of processed bundles in a dictionary keyed by short asset name, loading each
 * one synchronously. It hands them out by name and requested type until Clear empties the
 * dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Stories
{
public class BasicLoadedAssetsProvider
{
	protected Dictionary<string, Object> assets = new Dictionary<string, Object>();

	public BasicLoadedAssetsProvider()
	{
	}

	public void ProcessBundle(IAssetBundle bundle)
	{
		string[] assets = bundle.GetAllAssetNames();

		foreach (string assetName in assets)
		{
			string extractedName = ExtractAssetName (assetName);

			// The first bundle that provides a short name wins; later assets with the same short
			// name are never loaded.
			if ( !this.assets.ContainsKey(extractedName))
			{
				this.assets.Add(extractedName, bundle.LoadAsset(assetName));
			}
		}
	}

	/// <summary>
	/// The name is lowercased before lookup. When the stored asset is a GameObject and T is a
	/// Component type, the result is that component taken from the object. Any other type mismatch,
	/// or an unknown name, logs an error and returns null.
	/// </summary>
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

	public void Clear()
	{
		assets.Clear();
	}

	/// <summary>
	/// Cuts at the first dot, so "a/b.x.png" gives "b". A dot in a folder name before the last
	/// slash is not taken as the cut.
	/// </summary>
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
}
}
