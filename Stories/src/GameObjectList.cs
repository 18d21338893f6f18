/*
 * Looks up prefabs by string key from a serialized list of links, rebuilding a dictionary from the
 * list on enable and again on every GetObject call, so list edits take effect at once; links with
 * an empty key or no prefab are skipped, and a repeated key keeps its first prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectList : ScriptableObject
{
	[System.Serializable]
	public class Link
	{
		public string key = string.Empty;
		public GameObject prefab;
	}

	public List<Link> list;

	private Dictionary<string, GameObject> dict;

	private void OnEnable()
	{
		ProvideDict();
	}

	public GameObject GetObject(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return null;
		}

		ProvideDict();

		GameObject outObj = null;

		if (dict != null)
		{
			dict.TryGetValue(key, out outObj);
		}

		return outObj;
	}

	private void ProvideDict()
	{
		// A null or empty list leaves the previous dictionary, or null, in place.
		if (list != null && list.Count > 0)
		{
			dict = new Dictionary<string, GameObject>(list.Count);

			foreach (Link link in list)
			{
				if (!string.IsNullOrEmpty(link.key) && link.prefab != null && !dict.ContainsKey(link.key))
				{
					dict.Add(link.key, link.prefab);
				}
			}
		}
	}
}
