/*
 * Resolves popup names to prefabs and turns them into Popup instances. Names come from three
 * tables: prefabs listed in the inspector, Resources paths listed in the inspector, and prefabs
 * registered at runtime. Initialize must run first: it fills the two inspector tables and stores
 * the PopupManager, and GetPrefab throws until then. Create and CheckPopup go through GetPrefab,
 * and Show passes the new instance with the stored manager to Popup.Show.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


namespace GarraVel
{
	public class PopupFactory : MonoBehaviour
	{
		private readonly Dictionary<string, GameObject> staticPrefabs = new Dictionary<string, GameObject>();
		/// <summary>
		/// Maps a popup name to a Resources path; GetPrefab calls Resources.Load with it on every
		/// lookup rather than keeping the loaded prefab.
		/// </summary>
		public readonly Dictionary<string, string> dynamicLoaded = new Dictionary<string, string>();
		private readonly Dictionary<string, GameObject> runtimeManagedPrefabs = new Dictionary<string, GameObject>();

		public List<StringGameObjectPair> popupPrefabs;
		public List<StringStringPair> dynamicLoadedPopups;

		public PopupManager popupManager
		{
			get;
			private set;
		}

		[Serializable]
		public class StringGameObjectPair : Pair<string, GameObject> { }
		[Serializable]
		public class StringStringPair : Pair<string, string> { }

		private bool isInitialized = false;

		/// <summary>
		/// Checks if a popup is registered and can be loaded in a specific build.
		/// </summary>
		/// <param name="name">Popup name.</param>
		/// <returns>If a popup can be loaded in a specific build.</returns>
		public bool CheckPopup(string name, Type type = null)
		{
			// Throws before Initialize, and may load from Resources just to answer the check.
			GameObject prefab = GetPrefab(name);
			if (prefab == null)
			{
				return false;
			}
			Popup popup = prefab.GetComponent<Popup>();
			if (popup == null)
			{
				return false;
			}
			// A null type accepts any Popup; otherwise subclasses of the given type also pass,
			// e.g. typeof(Popup) accepts every popup.
			return type == null || type.IsAssignableFrom(popup.GetType());
		}

		/// <summary>
		/// Creates a popup.
		/// </summary>
		/// <param name="name">Popup name.</param>
		/// <returns>An instance of a popup.</returns>
		public Popup Create(string name)
		{
			GameObject prefab = GetPrefab(name);

			if (prefab == null)
			{
				throw new Exception("Invalid popup name='" + name + "'");
			}

			// Outside the editor the prefab itself is deactivated, so the clone made below also
			// starts inactive.
			if (!Application.isEditor)
				prefab.SetActive(false);


			GameObject go = Instantiate(prefab);

			if (go == null)
			{
				throw new Exception("Invalid prefab for popup name name='" + name + "' - can't instantiate game object.");
			}

			Popup popup = go.GetComponent<Popup>();

			if (popup == null)
			{
				// The clone is destroyed before throwing so no stray object stays in the scene.
				Destroy(go);
				throw new Exception("Invalid prefab for popup name name='" + name + "' - can't get Popup component.");
			}

			return popup;
		}

		/// <summary>
		/// Creates and shows a popup.
		/// </summary>
		/// <param name="name">Popup name.</param>
		/// <param name="parentPopup">Popup that must be shown before this one or null for highest level popups.</param>
		/// <returns>An instance of a popup.</returns>
		public Popup Show(string name, Popup parentPopup = null)
		{
			Popup popup = Create(name);
			// The manager is set here, because Create would already have thrown if Initialize had
			// not run.
			popup.Show(this.popupManager, parentPopup);
			return popup;
		}

		public void Register(string name, GameObject prefab)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("Invalid name.");
			if (prefab == null)
				throw new ArgumentNullException("Invalid prefab.");

			// Dictionary.Add throws on a name already registered; call Unregister first to replace
			// a prefab.
			runtimeManagedPrefabs.Add(name, prefab);
		}

		public void Unregister(string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("Invalid name.");

			// Removing a name that was never registered does nothing.
			runtimeManagedPrefabs.Remove(name);
		}

		public void Initialize(PopupManager popupManager)
		{
			// Later calls are ignored, even with a different manager.
			if (isInitialized)
				return;

			isInitialized = true;

			this.popupManager = popupManager;

			if (popupPrefabs != null)
			{
				for (int i = 0, c = popupPrefabs.Count; i < c; ++i)
				{
					StringGameObjectPair prefab = popupPrefabs[i];

					// Entries with an empty key or no prefab are skipped; for duplicate keys the
					// first entry wins.
					if (string.IsNullOrEmpty(prefab.Key) || prefab.Value == null)
					{
						if (Debug.isDebugBuild)
						{
							Debug.LogError("Invalid entry (missing key or value) at index=" + i + " in Popup Factory at list Popup Prefabs.");
						}
						continue;
					}

					if (staticPrefabs.ContainsKey(prefab.Key))
					{
						if (Debug.isDebugBuild)
						{
							Debug.LogError("More than one element with key='" + prefab.Key + "' in Popup Factory at list Popup Prefabs.");
						}

						continue;
					}

					// The prefab is stored before the component check, so a prefab without a Popup
					// is still registered and Create will throw for it.
					staticPrefabs[prefab.Key] = prefab.Value;

					if (prefab.Value.GetComponent<Popup>() == null)
						Debug.LogError("Invalid entry at index=" + i + " in Popup Factory at list Popup Prefabs. Prefab does not contain Popup component.");

					if (!Application.isEditor)
						prefab.Value.SetActive(false);
				}
			}

			if (dynamicLoadedPopups != null)
			{
				for (int i = 0, c = dynamicLoadedPopups.Count; i < c; ++i)
				{
					StringStringPair popupEntry = dynamicLoadedPopups[i];

					// Only a null path is rejected; an empty path is accepted and simply loads
					// nothing.
					if (string.IsNullOrEmpty(popupEntry.Key) || popupEntry.Value == null)
					{
						if (Debug.isDebugBuild)
						{
							Debug.LogError("Invalid entry (missing key or value) at index=" + i + " in Popup Factory at list Dynamic Loaded Popups.");
						}
						continue;
					}

					if (dynamicLoaded.ContainsKey(popupEntry.Key))
					{
						if (Debug.isDebugBuild)
						{
							Debug.LogError("More than one element with key='" + popupEntry.Key + "' in Popup Factory at list Dynamic Loaded Popups.");
						}
						continue;
					}

					if (staticPrefabs.ContainsKey(popupEntry.Key) && Debug.isDebugBuild)
					{
						Debug.LogWarning("Popup with this same name was defined previously in Popup Prefabs, Dynamic Loaded Popups entry will obscure previous one.");
					}

					// GetPrefab tries this path before the static table and falls back to the
					// static prefab only when the load returns null.
					dynamicLoaded[popupEntry.Key] = popupEntry.Value;
				}
			}
		}

		/// <summary>
		/// Gets the prefab by popup name.
		/// </summary>
		/// <returns>The prefab.</returns>
		/// <param name="name">Popup name.</param>
		private GameObject GetPrefab(string name)
		{
			if (!isInitialized)
			{
				throw new InvalidOperationException("Popup factory is not initialized.");
			}

			GameObject result;

			// Lookup order is runtime, then Resources, then static. A runtime entry whose prefab
			// has been destroyed compares equal to null and falls through to the other tables.
			if (!runtimeManagedPrefabs.TryGetValue(name, out result) || result == null)
			{
				string dynamicPathToResource;
				if (dynamicLoaded.TryGetValue(name, out dynamicPathToResource))
				{
					result = Resources.Load<GameObject>(dynamicPathToResource);
				}

				if (result == null)
				{
					staticPrefabs.TryGetValue(name, out result);
				}
			}

			return result;
		}
	}
}
