using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Debug = UnityEngine.Debug;

namespace GarraVel.AssetBundles
{
    // This class manage asset bundles across entire game.
    public class AssetBundleManager<
        TLoadBundleLocal,
        TLoadBundleRemote,
        TLoadManifestLocal,
        TLoadManifestRemote,
        TLoadSceneAsyncQueued
        > :
        IAssetBundleManager
        where TLoadBundleLocal : AssetBundleLoadOperation
        where TLoadBundleRemote : AssetBundleLoadOperation
        where TLoadManifestLocal : AssetBundleManifestLoadOperation
        where TLoadManifestRemote : AssetBundleManifestLoadOperation
        where TLoadSceneAsyncQueued : AssetBundleLoadSceneQueueOperation
    {
        #region fields

        // AssetBundleManifest inside manifest asset bundle.
        // Contains asset bundle dependencies information.
        protected AssetBundleManifest _manifest;

        /// <summary>
        /// Cached result of manifest.GetAllAssetBundles(), filled by SetManifest or lazily by the
        /// property getter.
        /// </summary>
        protected string[] _cachedAllAssetBundlesIncludingVariants;

        /// <summary>
        /// Maps a bundle name without its variant suffix to the full name of the chosen variant,
        /// for example "ui" to "ui.hd".
        /// </summary>
        protected Dictionary<string, string> _cachedBundleNamesRemapedWithVariants;

        // Asset bundles is been loading.
        // When asset is not null we can start using it (getting prefabs).
        protected readonly List<string> bundlesBeingLoaded = new List<string>();

        // Asset bundles has already downloaded.
        protected readonly Dictionary<string, IAssetBundle> bundlesLoaded = new Dictionary<string, IAssetBundle>();

        /// <summary>
        /// Maps a remapped bundle name to the distinct objects holding it; an entry with an empty
        /// list counts as not retained.
        /// </summary>
        protected readonly Dictionary<string, List<object>> bundlesRetained = new Dictionary<string, List<object>>();
        #endregion fields
        //-------------------------------------------------------------------
        #region public methods
        public AssetBundleManager()
        {
            // Without a config argument a fresh default AssetBundlesConfig asset is created, so
            // config is never null after construction.
            SetConfig(ScriptableObject.CreateInstance<AssetBundlesConfig>());
        }
        public AssetBundleManager(AssetBundlesConfig config)
        {
            SetConfig(config);
        }
        /// <summary>
        /// Configuration for asset bundles.
        /// </summary>
        public virtual AssetBundlesConfig config { get; protected set; }

        /// <summary>
        /// Is AssetBundleManager initialized?
        /// </summary>
        public virtual bool IsInitialized { get { return _manifest != null; } }

        /// <summary>
        /// Would wait until initialized
        /// </summary>
        public IEnumerator WaitUntilInitialized()
        {
            // Polls once per frame; this never ends if the manifest load fails, so pair it with an
            // onFail handler.
            while (!IsInitialized)
                yield return null;
        }

        /// <summary>
        /// Asset bundle manifest.
        /// </summary>
        public virtual AssetBundleManifest manifest { get { return _manifest; } }

        /// <summary>
        /// The manifest must be assigned before both caches are built, because the remap cache
        /// reads _manifest directly.
        /// </summary>
        protected virtual void SetManifest(AssetBundleManifest manifest)
        {
            _manifest = manifest;
            CacheAllAssetBundlesWithVariant(manifest);
            CacheAllBundleNamesRemapedWithVariants();
        }

        /// <summary>
        /// All Asset bundles names including variants.
        /// </summary>
        public string[] AllAssetBundlesIncludingVariants
        {
            get
            {
                // A null manifest here throws inside CacheAllAssetBundlesWithVariant, so this is
                // only valid after initialization.
                if (_cachedAllAssetBundlesIncludingVariants == null)
                    CacheAllAssetBundlesWithVariant(_manifest);
                return _cachedAllAssetBundlesIncludingVariants;
            }
        }

        protected void CacheAllAssetBundlesWithVariant(AssetBundleManifest abm)
        {
            _cachedAllAssetBundlesIncludingVariants = abm.GetAllAssetBundles();
        }

        /// <summary>
        /// Is any bundle processing now?
        /// </summary>
        public virtual bool IsLoadingInProgress
        {
            get { return bundlesBeingLoaded.Count != 0; }
        }

        /// <summary>
        /// Get bundles which have in process now.
        /// </summary>
        public virtual List<string> BundlesBeingLoaded { get { return bundlesBeingLoaded; } }

        /// <summary>
        /// Get loaded bundles.
        /// </summary>
        public virtual Dictionary<string, IAssetBundle> BundlesLoaded { get { return bundlesLoaded; } }

        /// <summary>
        /// Retained bundles.
        /// </summary>
        protected Dictionary<string, List<object>> BundlesRetained { get { return bundlesRetained; } }

        /// <summary>
        /// Retain asset bundle. 
        /// </summary>
        /// <param name="bundleName">Bundle name</param>
        public virtual void RetainBundle(string bundleName, object causer)
        {
            // All retain bookkeeping is keyed by the remapped variant name, so "ui" and "ui.hd"
            // share one entry; unknown names throw KeyNotFoundException.
            bundleName = GetRemapedBundleNameWithVariant(bundleName);
            List<object> refs;
            if (!bundlesRetained.ContainsKey(bundleName))
            {
                refs = new List<object>();
                refs.Add(causer);
                bundlesRetained.Add(bundleName, refs);
            }
            else
            {
                refs = bundlesRetained[bundleName];
                // The same causer counts only once, so repeated retains need just one release.
                if (!refs.Contains(causer))
                    refs.Add(causer);
            }
        }

        /// <summary>
        /// Release asset bundle.
        /// </summary>
        /// <param name="bundleName">Bundle name</param>
        public virtual void ReleaseBundle(string bundleName, object causer)
        {
            bundleName = GetRemapedBundleNameWithVariant(bundleName);
            if (!bundlesRetained.ContainsKey(bundleName))
                return; // If someone else release it before we did.

            List<object> refs = bundlesRetained[bundleName];
            // Only the first matching causer is removed, which is enough because RetainBundle
            // never stores duplicates.
            int id = refs.IndexOf(causer);
            if (id < 0)
                return;

            refs.RemoveAt(id);
        }

        /// <summary>
        /// Forced to release asset bundle.
        /// </summary>
        /// <param name="bundleName">Bundle name</param>
        public virtual void ReleaseBundle(string bundleName)
        {
            // Drops every holder at once, whoever retained it.
            bundleName = GetRemapedBundleNameWithVariant(bundleName);
            if (!bundlesRetained.ContainsKey(bundleName))
                return; // If someone else release it before we did.

            bundlesRetained.Remove(bundleName);
        }

        /// <summary>
        /// Is asset bundle actual retained?
        /// </summary>
        /// <param name="bundleName">Bundle name</param>
        public virtual bool IsBundleRetained(string bundleName)
        {
            bundleName = GetRemapedBundleNameWithVariant(bundleName);
            if (!bundlesRetained.ContainsKey(bundleName))
                return false;

            List<object> refs = bundlesRetained[bundleName];
            if (refs.Count == 0)
                return false;

            // Null holders are pruned in place, so this query also mutates the list; i is stepped
            // back to revisit the shifted element.
            for (int i = 0; i < refs.Count; i++)
            {
                var r = refs[i];
                if (r == null)
                {
                    refs.RemoveAt(i);
                    i--;
                }
            }

            if (refs.Count == 0)
                return false;

            return true;
        }


        /// <summary>
        /// Set manager configurationConfiguration for asset bundles.
        /// </summary>
        public virtual void SetConfig(AssetBundlesConfig config)
        {
            this.config = config;
        }

        /// <summary>
        /// Initialize AssetBundleManager.
        /// Call this method before usage of AssetBundleManager.
        /// </summary>
        /// <returns>Download manifest operation.</returns>
        public virtual AssetBundleManifestLoadOperation Initialize(System.Action<IAssetBundle> onSuccess = null, Action<string> onFail = null)
        {
            // Checked first, because the manifest URL and variant list are both read from config.
            if (config == null)
                throw new UnassignedReferenceException("Config dynamic must not be null");

            // A second call returns null instead of an operation, so callers must handle null.
            if (IsInitialized)
                return null;

            if (config.manifestInApp)
            {
                return LoadManifest<TLoadManifestLocal>(onSuccess, onFail);
            }
            else
            {
                return LoadManifest<TLoadManifestRemote>(onSuccess, onFail);
            }
        }

        /// <summary>
        /// Initialize AssetBundleManager.
        /// Call this method before usage of AssetBundleManager.
        /// </summary>
        /// <returns>Download manifest operation.</returns>
        public virtual TLoadManifest Initialize<TLoadManifest>(System.Action<IAssetBundle> onSuccess = null, Action<string> onFail = null) where TLoadManifest : AssetBundleManifestLoadOperation
        {
            if (config == null)
                throw new UnassignedReferenceException("Config dynamic must not be null");
            if (IsInitialized)
                return null;
            return LoadManifest<TLoadManifest>(onSuccess, onFail);
        }

        /// <summary>
        /// Unload unity resources.
        /// </summary>
        public virtual void Deinitialize()
        {
            // After this the config must be set again before Initialize, or it throws; cached name
            // maps are kept.
            config = null;
            _manifest = null;
        }

        /// <summary>
        /// Load asset bundle manifest from remote or local storage.
        /// </summary>
        public virtual TLoad LoadManifest<TLoad>(System.Action<IAssetBundle> onSuccess = null, Action<string> onFail = null) where TLoad : AssetBundleManifestLoadOperation
        {
            // The manifest bundle is stored in bundlesLoaded under its full URL, not under a
            // bundle name.
            var url = config.GetFullPathToManifest();
            Debug.Log("fullPathToManifest:" + url);
            var abdo = (TLoad)AssetBundleOperation.CreateOperation<TLoad>(null, config, (ab) =>
            {
                SetManifest((AssetBundleManifest)ab.LoadAsset("AssetBundleManifest"));
                // A later manifest load from the same URL replaces the earlier entry.
                bundlesLoaded[url] = ab;
                if (onSuccess != null)
                    onSuccess(ab);
            }, (err) =>
            {
                if (onFail != null)
                    onFail(err);
            });
            abdo.StartLoading();
            return abdo;
        }

        /// <summary>
        /// Automatically selects remote or local asset bundle and load it according to the given options.
        /// </summary>
        /// <param name="bundleName">Bundle name to load.</param>
        /// <returns>Asset bundle download operation.</returns>
        public virtual AssetBundleOperation LoadBundle(string bundleName, System.Action<IAssetBundle> onSuccess = null, Action<string> onFail = null, GetDepEnum getDepEnum = GetDepEnum.ALL, bool waitForDep = true, List<string> depList = null)
        {
            // Throws if the remapped name has no entry in config.entriesDictionary.
            bundleName = GetRemapedBundleNameWithVariant(bundleName);
            AssetBundleLoadOperation abdo;
            if (config.entriesDictionary[bundleName].IsInApp)
            {
                abdo = LoadBundle<TLoadBundleLocal>(bundleName, onSuccess, onFail, getDepEnum, waitForDep, depList);
            }
            else
            {
                abdo = LoadBundle<TLoadBundleRemote>(bundleName, onSuccess, onFail, getDepEnum, waitForDep, depList);
            }
            return abdo;
        }

        /// <summary>
        /// Load asset bundle from a remote or local URL.
        /// </summary>
        /// <param name="bundleName">Asset bundle name to load.</param>
        /// <returns>Return null is asset bundle already processing.</returns>
        public virtual T LoadBundle<T>(string bundleName, System.Action<IAssetBundle> onSuccess = null, Action<string> onFail = null, GetDepEnum getDepEnum = GetDepEnum.ALL, bool waitForDep = true, List<string> depList = null) where T : AssetBundleLoadOperation
        {
            bundleName = GetRemapedBundleNameWithVariant(bundleName);
            // With GetDepEnum.NONE there is nothing to wait for, so waitForDep is forced off.
            waitForDep = getDepEnum == GetDepEnum.NONE ? false : waitForDep;
            if (getDepEnum == GetDepEnum.ALL)
            {
                // With ALL, any caller-supplied depList is replaced by the manifest's full
                // dependency list.
                depList = GetAllDependencies(bundleName);
            }
            else if (getDepEnum == GetDepEnum.NONE && depList != null)
            {
                // With NONE, the caller's own list is cleared in place.
                depList.Clear();
            }
            if (depList == null)
            {
                depList = new List<string>(0);
            }
            // Dependencies already loaded are not loaded again and get no slot in deps.
            depList.RemoveAll(bundlesLoaded.ContainsKey);
            AssetBundleLoadOperation[] deps = new AssetBundleLoadOperation[depList.Count];
            // Dependencies are loaded either with all their own dependencies or with none; any
            // other mode is collapsed to NONE.
            getDepEnum = getDepEnum == GetDepEnum.ALL ? getDepEnum : GetDepEnum.NONE;
            for (int index = 0; index < depList.Count; index++)
            {
                var depBundleName = depList[index];
                // Dependencies absent from the config are skipped, leaving a null slot in deps.
                if (!config.entriesDictionary.ContainsKey(depBundleName))
                    continue;
                if (config.entriesDictionary[depBundleName].IsInApp)
                {
                    // Each dependency load returns null if it is already in progress, which also
                    // leaves a null slot in deps.
                    deps[index] = LoadBundle<TLoadBundleLocal>(depBundleName, null, null, getDepEnum, true, null);
                }
                else
                {
                    deps[index] = LoadBundle<TLoadBundleRemote>(depBundleName, null, null, getDepEnum, true, null);
                }
            }

            // The duplicate check runs after dependency loads were started, so those are still
            // kicked off even when this call returns null.
            if (bundlesBeingLoaded.Contains(bundleName))
            {
                return null;
            }

            bundlesBeingLoaded.Add(bundleName);

            // The hash comes from the manifest, so this requires Initialize to have completed.
            Hash128 hash = _manifest.GetAssetBundleHash(bundleName);
            T abdo = null;
            abdo = (T)AssetBundleOperation.CreateOperation<T>(bundleName, config, (ab) =>
            {
                bundlesBeingLoaded.Remove(bundleName);
                // Add throws if the bundle is already in bundlesLoaded; only in-progress
                // duplicates are guarded against, not completed ones.
                bundlesLoaded.Add(bundleName, ab);
                // abdo is captured by reference and assigned before StartLoading, so it is set
                // when this callback runs.
                if (!waitForDep || abdo.AreDependenciesDownloaded())
                {
                    if (onSuccess != null)
                        onSuccess(ab);
                }
                else
                {
                    abdo.WaitForDependenciesDownloaded(() =>
                    {
                        if (onSuccess != null)
                            onSuccess(ab);
                    });
                }
            }, (err) =>
            {
                bundlesBeingLoaded.Remove(bundleName);
                if (onFail != null)
                    onFail(err);
            });
            abdo.Init(hash, deps, null);
            abdo.StartLoading();
            return abdo;
        }

        private void FilterToOnlyNewBundles(ref List<string> bundleNames)
        {
            // Matched by IAssetBundle.name against the loaded values, and by key against the
            // in-progress list.
            var alreadyLoadedOrBeingLoaded = new List<string>(bundleNames.Where((curBundleName) =>
           {
               // Copied into a separate list first because bundleNames cannot be modified while
               // the query enumerates it.
               return bundlesLoaded.Values.Any((bundle) => bundle.name.Equals(curBundleName)) || BundlesBeingLoaded.Contains(curBundleName);
           }));
            foreach (var bundle in alreadyLoadedOrBeingLoaded)
            {
                bundleNames.Remove(bundle);
            }
        }

        private List<string> GetAllDependencies(string bundleName)
        {
            var bundlesFromManifest = _manifest.GetAllDependencies(bundleName);
            // Several manifest names can remap to one variant name, so duplicates are dropped.
            var output = new List<string>(bundlesFromManifest.Length);
            for (int i = 0; i < bundlesFromManifest.Length; i++)
            {
                var name = bundlesFromManifest[i];
                name = GetRemapedBundleNameWithVariant(name);
                if (!output.Contains(name))
                    output.Add(name);
            }

            return output;
        }

        public virtual List<string> RemapAndDistinctBundleNames(IList<string> bundleNames)
        {
            if (bundleNames == null)
                return null;
            for (int i = 0; i < bundleNames.Count; i++)
            {
                // Overwrites the caller's list entries in place before returning a new distinct
                // list.
                bundleNames[i] = GetRemapedBundleNameWithVariant(bundleNames[i]);
            }
            return bundleNames.Distinct().ToList();
        }

        /// <summary>
        /// Load all dependencies & asset bundles by name into queue.
        /// </summary>
        /// <param name="bundleNames">All bundles including </param>
        public virtual TQueue LoadBundleWithQueue<TQueue>(string bundleName, Action<IAssetBundle> onSuccess = null, Action<string> onFail = null, GetDepEnum getDepsEnum = GetDepEnum.ALL, List<string> bundleNames = null) where TQueue : AssetBundleLoadQueueOperation
        {
            // Remapping runs before the ALL branch, which then discards the caller's list anyway.
            bundleNames = RemapAndDistinctBundleNames(bundleNames);
            AssetBundleLoadQueueOperation assetBundleQueueOperation = (AssetBundleLoadQueueOperation)AssetBundleOperation.CreateOperation<TQueue>("BundlesQueue", config, onSuccess, onFail);
            if (getDepsEnum == GetDepEnum.ALL)
            {
                bundleNames = GetAllDependencies(GetRemapedBundleNameWithVariant(bundleName));
            }
            else if (getDepsEnum == GetDepEnum.NONE && bundleNames != null)
            {
                bundleNames.Clear();
            }
            if (bundleNames == null)
            {
                bundleNames = new List<string>();
            }
            // Only dependencies are filtered; the main bundle is appended afterwards, so it is
            // queued even if already loaded.
            FilterToOnlyNewBundles(ref bundleNames);
            bundleNames.Add(bundleName);

            for (int index = 0; index < bundleNames.Count; index++)
            {
                var curBundleName = GetRemapedBundleNameWithVariant(bundleNames[index]);
                // No duplicate check here, unlike LoadBundle, so a concurrent LoadBundle of the
                // same name sees it as in progress.
                bundlesBeingLoaded.Add(curBundleName);
                AssetBundleLoadOperation assetBundleLoadOperation;
                if (config.entriesDictionary[curBundleName].IsInApp)
                {
                    assetBundleLoadOperation = (AssetBundleLoadOperation)AssetBundleOperation.CreateOperation<TLoadBundleLocal>(curBundleName, config, null, null);
                }
                else
                {
                    assetBundleLoadOperation = (AssetBundleLoadOperation)AssetBundleOperation.CreateOperation<TLoadBundleRemote>(curBundleName, config, null, null);
                }
                assetBundleLoadOperation.onSuccess = (ab) =>
                {
                    bundlesBeingLoaded.Remove(curBundleName);
                    // Add throws if the bundle was already loaded by another path.
                    bundlesLoaded.Add(curBundleName, ab);
                };
                assetBundleLoadOperation.onFail = (er) =>
                {
                    bundlesBeingLoaded.Remove(curBundleName);
                };
                // Queued loads get no dependency operations; queue order alone provides
                // dependencies before the main bundle.
                assetBundleLoadOperation.Init(_manifest.GetAssetBundleHash(curBundleName), null, assetBundleQueueOperation.transform);
                assetBundleQueueOperation.Enqueue(assetBundleLoadOperation);
            }
            assetBundleQueueOperation.StartLoading();
            return (TQueue)assetBundleQueueOperation;
        }

        /// <summary>
        /// Load all dependencies & asset bundles by name into queue.
        /// </summary>
        /// <param name="bundleNames">All bundles including </param>
        public virtual TQueue LoadBundlesWithQueue<TQueue>(List<string> bundleNames, Action<IAssetBundle> onSuccess = null, Action<string> onFail = null) where TQueue : AssetBundleLoadQueueOperation
        {
            // Every name is queued unfiltered, so already loaded names make bundlesLoaded.Add
            // throw on success.
            AssetBundleLoadQueueOperation assetBundleQueueOperation = (AssetBundleLoadQueueOperation)AssetBundleOperation.CreateOperation<TQueue>("BundlesQueue", config, onSuccess, onFail);
            for (int index = 0; index < bundleNames.Count; index++)
            {
                var curBundleName = GetRemapedBundleNameWithVariant(bundleNames[index]);
                bundlesBeingLoaded.Add(curBundleName);
                AssetBundleLoadOperation assetBundleLoadOperation;
                if (config.entriesDictionary[curBundleName].IsInApp)
                {
                    assetBundleLoadOperation = (AssetBundleLoadOperation)AssetBundleOperation.CreateOperation<TLoadBundleLocal>(curBundleName, config, null, null);
                }
                else
                {
                    assetBundleLoadOperation = (AssetBundleLoadOperation)AssetBundleOperation.CreateOperation<TLoadBundleRemote>(curBundleName, config, null, null);
                }
                assetBundleLoadOperation.onSuccess = (ab) =>
                {
                    bundlesBeingLoaded.Remove(curBundleName);
                    bundlesLoaded.Add(curBundleName, ab);
                };
                assetBundleLoadOperation.onFail = (er) =>
                {
                    bundlesBeingLoaded.Remove(curBundleName);
                };
                assetBundleLoadOperation.Init(_manifest.GetAssetBundleHash(curBundleName), null, assetBundleQueueOperation.transform);
                assetBundleQueueOperation.Enqueue(assetBundleLoadOperation);
            }
            assetBundleQueueOperation.StartLoading();
            return (TQueue)assetBundleQueueOperation;
        }


        /// <summary>
        /// Builds an operation whose callbacks only update the loading and loaded bookkeeping.
        /// </summary>
        protected virtual TLoad CreateOperation<TLoad>(string bundleName, Action<IAssetBundle> onSuccess, Action<string> onFail) where TLoad : AssetBundleLoadOperation
        {
            var abdo = (TLoad)AssetBundleOperation.CreateOperation<TLoad>(bundleName, config,
                 (ab) =>
                 {
                     bundlesBeingLoaded.Remove(bundleName);
                     bundlesLoaded.Add(bundleName, ab);
                 },
                (er) =>
                {
                    bundlesBeingLoaded.Remove(bundleName);
                });
            return abdo;
        }

        /// <summary>
        /// Load scene.
        /// Remark: Always download local. If you need remote scenes you can split then as scene is dependency, it will be downloaded with bundle scene
        /// </summary>
        public virtual AssetBundleLoadOperation LoadScene(string sceneBundleName, LoadSceneMode loadMode, Action<IAssetBundle> onSceneLoaded = null, Action<string> onFail = null, GetDepEnum getDepEnum = GetDepEnum.ALL, List<string> depList = null)
        {
            // Looked up without remapping, so the name must match the config key exactly.
            var abb = config.entriesDictionary[sceneBundleName];
            if (abb.IsInApp)
            {
                return LoadScene<TLoadBundleLocal>(sceneBundleName, loadMode, onSceneLoaded, onFail, getDepEnum, depList);
            }
            else
            {
                return LoadScene<TLoadBundleRemote>(sceneBundleName, loadMode, onSceneLoaded, onFail, getDepEnum, depList);
            }
        }

        /// <summary>
        /// Load scene.
        /// Remark: Always download local. If you need remote scenes you can split then as scene is dependency, it will be downloaded with bundle scene
        /// </summary>
        public virtual T LoadScene<T>(string sceneBundleName, LoadSceneMode loadMode, Action<IAssetBundle> onSceneLoaded = null, Action<string> onFail = null, GetDepEnum getDepsEnum = GetDepEnum.ALL, List<string> depList = null) where T : AssetBundleLoadOperation
        {
            return LoadBundle<T>(sceneBundleName, (ab) =>
            {
                var scenePathsList = ab.GetAllScenePaths();
                if (scenePathsList == null || scenePathsList.Length == 0)
                {
                    if (onFail != null)
                        onFail("Bundle: " + sceneBundleName + " doesn't contain any scenes!");
                    // A bundle without scenes is unloaded with its objects and forgotten so a
                    // later load can add it again.
                    ab.Unload(true);
                    bundlesLoaded.Remove(sceneBundleName);
                    return;
                }
                LoadScenesInternal(scenePathsList, loadMode);
                if (onSceneLoaded != null)
                {
                    onSceneLoaded(ab);
                }
            }, onFail, getDepsEnum, true, depList);
        }


        public TQueue LoadSceneQueued<TQueue>(string sceneBundleName, LoadSceneMode loadMode, Action<IAssetBundle> onSceneLoaded = null, Action<string> onFail = null, GetDepEnum getDepEnum = GetDepEnum.ALL, List<string> depNames = null)
            where TQueue : AssetBundleLoadQueueOperation
        {
            return LoadBundleWithQueue<TQueue>(sceneBundleName, (ab) =>
            {
                var scenePathsList = ab.GetAllScenePaths();
                if (scenePathsList == null || scenePathsList.Length == 0)
                {
                    if (onFail != null)
                        onFail("Bundle: " + sceneBundleName + " doesn't contain any scenes!");
                    // Unlike LoadScene, the name is not removed from bundlesLoaded here.
                    ab.Unload(true);
                    return;
                }
                LoadScenesInternal(scenePathsList, loadMode);
                if (onSceneLoaded != null)
                {
                    onSceneLoaded(ab);
                }
            }, onFail, getDepEnum, depNames);
        }


        public AssetBundleLoadSceneQueueOperation LoadSceneAsyncQueued(string sceneBundleName, List<string> sceneNames, LoadSceneMode loadMode, Action<IAssetBundle> onSceneLoaded = null, Action<string> onFail = null, GetDepEnum getDepEnum = GetDepEnum.ALL, List<string> depNames = null)
        {
            // The scene queue operation receives the callbacks directly; sceneNames is not passed
            // on.
            var assetBundleQueueOperation = LoadBundleWithQueue<TLoadSceneAsyncQueued>(sceneBundleName, onSceneLoaded, onFail, getDepEnum, depNames);
            return (AssetBundleLoadSceneQueueOperation)assetBundleQueueOperation;
        }

        protected virtual void LoadScenesInternal(string[] scenePaths, LoadSceneMode loadMode)
        {
            foreach (var scenePath in scenePaths)
            {
                LoadSceneInternal(scenePath, loadMode);
                // In Single mode each load replaces the previous scene, so only the first scene
                // path is opened.
                if (loadMode == LoadSceneMode.Single)
                    break;
            }
        }

        protected virtual void LoadSceneInternal(string scenePath, LoadSceneMode loadMode)
        {
            SceneManager.LoadScene(scenePath, loadMode);
        }

        protected virtual bool DoesBundleContainScene(IAssetBundle ab, string sceneBundleName)
        {
            string[] scenePaths = ab.GetAllScenePaths();
            foreach (string path in scenePaths)
            {
                // Compares whole scene paths, so a bare scene name will not match.
                if (path.Equals(sceneBundleName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does selected bundle exists inside Manifest?
        /// Remark: this Manifest should be added into project assets.
        /// </summary>
        public virtual bool DoesManifestContainBundleInfo(string bundleName)
        {
            if (!IsInitialized)
                return false;
            // Compares against full manifest names, so a name without its variant suffix is not
            // found.
            string[] bundles = _manifest.GetAllAssetBundles();
            foreach (string bName in bundles)
            {
                if (bName.Equals(bundleName))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Compile AllAssetBundlesIncludingVariants and manifest.GetAllAssetBundlesWithVariant() 
        /// to Dictionary which contains remmaping AssetBundleName -> AssetBundleNameWithVariant.
        /// </summary>
        protected virtual void CacheAllBundleNamesRemapedWithVariants()
        {
            _cachedBundleNamesRemapedWithVariants = new Dictionary<string, string>();
            var bundlesWithoutVariant = AllAssetBundlesIncludingVariants;
            var bundlesWithVariant = _manifest.GetAllAssetBundlesWithVariant();
            foreach (var bundleWithoutVariant in bundlesWithoutVariant)
            {
                // Everything after the first dot is dropped, so "a.b.hd" keys as "a".
                var path = bundleWithoutVariant.Split('.')[0];
                if (_cachedBundleNamesRemapedWithVariants.ContainsKey(path))
                    continue; // If we have already add it.
                var oritinalBundleName = RemapVariantName(path, bundlesWithVariant);
                _cachedBundleNamesRemapedWithVariants.Add(path, oritinalBundleName);
            }
        }

        /// <summary>
        /// Remaps bundle name without variant to bundle name with variant, 
        /// so that bundleName is appropriate for variant from config settings.
        /// </summary>
        protected virtual string RemapVariantName(string assetBundleNameWithoutVariant, string[] bundlesWithVariant)
        {
            string assetBundleName = assetBundleNameWithoutVariant;
            // initializes with a new value that is greater than any possible variant index
            int highestVariantIndex = int.MaxValue;
            // initializes with an index that doesn't point to any bundle
            int variantIndex = -1;
            for (int i = 0; i < bundlesWithVariant.Length; i++)
            {
                var likelyBundleName = bundlesWithVariant[i];
                var splittedumberBundleName = likelyBundleName.Split('.');
                var likelyBundleNameWithoutVariant = splittedumberBundleName[0];
                // Assumes every name from GetAllAssetBundlesWithVariant contains a dot; one
                // without throws IndexOutOfRangeException.
                var likelyBundleVariant = splittedumberBundleName[1];
                if (likelyBundleNameWithoutVariant != assetBundleName)
                    continue;
                // A variant's position in config.variants is its priority; lower index wins, for
                // example variants {"hd","sd"} picks "ui.hd" over "ui.sd".
                var variantIndicator = Array.IndexOf(config.variants, likelyBundleVariant);
                if (variantIndicator == -1)
                {
                    // make variant index greater than any possible variant like to take this variant next to current.
                    variantIndicator = System.Int32.MaxValue - 1;
                }
                if (variantIndicator < highestVariantIndex)
                {
                    highestVariantIndex = variantIndicator;
                    variantIndex = i;
                }
            }
            if (variantIndex != -1)
                return bundlesWithVariant[variantIndex];

            // asset bundle name doesn't contain any variant.
            return assetBundleNameWithoutVariant;
        }

        /// <summary>
        /// Since we remove extension on saving asset bundle.
        /// We have to provide remaping to bundle with extension (to avoid dictionary duplication).
        /// </summary>
        public virtual string GetRemapedBundleNameWithVariant(string assetBundleName)
        {
            // Strips the last dot segment, so "ui.hd" and "ui" both look up "ui"; a name with more
            // dots keeps its earlier parts and may miss.
            int extIndex = assetBundleName.LastIndexOf('.');
            if (extIndex >= 0)
                assetBundleName = assetBundleName.Remove(extIndex);
            // Before SetManifest has run this dictionary is null and the lookup throws
            // NullReferenceException.
            if (!_cachedBundleNamesRemapedWithVariants.ContainsKey(assetBundleName))
                throw new KeyNotFoundException("Can't find key: " + assetBundleName);
            return _cachedBundleNamesRemapedWithVariants[assetBundleName];
        }

        /// <summary>
        /// Get a loaded AssetBundle, or null if it's not loaded yet.
        /// </summary>
        public virtual IAssetBundle GetLoadedBundleByName(string bundleName)
        {
            bundleName = GetRemapedBundleNameWithVariant(bundleName);
            IAssetBundle bundle;
            if (bundlesLoaded.TryGetValue(bundleName, out bundle))
                return bundle;

            return null;
        }

        /// <summary>
        /// Unload all loaded AssetBundles and clear retained and loaded bundles.
        /// When you want to release unmanaged resources, do not call it from destructor.
        /// </summary>
        /// <param name="unloadAllObjects">Unload allLoadedObjects in "true" or unload only "AssetBundle.isStreamedSceneAssetBundle" in "false"</param>
        public virtual void UnloadAllBundles(bool unloadAllObjects)
        {
            foreach (var ab in bundlesLoaded.Values)
            {
                ab.Unload(unloadAllObjects);
            }
            // Retain records are cleared too, so retained bundles are unloaded here, unlike
            // UnloadBundle.
            BundlesRetained.Clear();
            bundlesLoaded.Clear();
        }

        /// <summary>
        /// Unload an AssetBundle and destroy all assets that were loaded from it.
        /// Except Retained bundles.
        /// AssetBundle will be also removed from bundlesLoaded.
        /// When you want to release unmanaged resources, do not call it from destructor.
        /// </summary>
        /// <param name="bundleName">AssetBundle name.</param>
        /// <param name="unloadAssets">Unload AssetBundle.LoadAsset objects in "true" or unload only "AssetBundle.isStreamedSceneAssetBundle" in "false"</param>
        public virtual void UnloadBundle(string bundleName, bool unloadAssets)
        {
            bundleName = GetRemapedBundleNameWithVariant(bundleName);
            // Retained bundles are refused, and this check also prunes null holders.
            if (IsBundleRetained(bundleName))
            {
                Debug.LogError(Debugging.DebugName.GetDebugName(this) + "Cannot unload bundle: " + bundleName + " because it's retained.");
                return;
            }
            IAssetBundle bundle;
            if (bundlesLoaded.TryGetValue(bundleName, out bundle))
            {
                bundle.Unload(unloadAssets);
                bundlesLoaded.Remove(bundleName);
            }
        }

        protected virtual IEnumerator HasAlreadyLoadedBundlesCoroutine(string[] bundleNames)
        {
            // wait until all bundles are completely downloaded
            while (!HasAlreadyLoadedBundles(bundleNames))
            {
                // Polls ten times a second; names are checked raw, without variant remapping.
                yield return new WaitForSeconds(0.1f);
            }
            yield return null;
        }

        protected virtual bool HasAlreadyLoadedBundles(string[] bundleNames)
        {
            foreach (var b in bundleNames)
            {
                bool has = false;
                if (bundlesLoaded.ContainsKey(b)) has = true;
                if (!has) return false;
            }

            return true;
        }

        /// <summary>
        /// Is asset bundle loaded at the time?
        /// </summary>
        public virtual bool IsBundleLoaded(string bundleName)
        {
            bundleName = GetRemapedBundleNameWithVariant(bundleName);
            if (bundlesLoaded.ContainsKey(bundleName))
                return true;
            return false;
        }

        /// <summary>
        /// Is asset bundle being loaded at the time?
        /// </summary>
        public virtual bool IsBundleBeingLoaded(string bundleName)
        {
            bundleName = GetRemapedBundleNameWithVariant(bundleName);
            return bundlesBeingLoaded.Contains(bundleName);
        }

        /// <summary>
        /// Is asset bundle loaded or being loaded at the time?
        /// </summary>
        public bool IsBundleLoadOrBeingLoaded(string bundleName)
        {
            bundleName = GetRemapedBundleNameWithVariant(bundleName);
            return bundlesLoaded.ContainsKey(bundleName) || bundlesBeingLoaded.Contains(bundleName);
        }
        #endregion public methods

        #region deprecated
        /// <summary>
        /// Load asset bundle manifest from remote storage.
        /// </summary>
        [Obsolete("Use LoadManifest instead.")]
        public virtual TLoad DownloadManifest<TLoad>(Action<IAssetBundle> onSuccess = null, Action<string> onFail = null) where TLoad : AssetBundleManifestLoadOperation
        {
            return LoadManifest<TLoad>(onSuccess, onFail);
        }

        /// <summary>
        /// Load asset bundle from a remote or local URL.
        /// </summary>
        /// <param name="bundleName">Asset bundle name to download.</param>
        /// <returns>Return null is asset bundle already processing.</returns>
        [Obsolete("Use LoadBundle instead.")]
        public virtual T DownloadBundle<T>(string bundleName, Action<IAssetBundle> onSuccess = null, Action<string> onFail = null, GetDepEnum getDepEnum = GetDepEnum.ALL, bool waitForDep = true, List<string> depList = null) where T : AssetBundleLoadOperation
        {
            return LoadBundle<T>(bundleName, onSuccess, onFail, getDepEnum, waitForDep, depList);
        }

        [Obsolete("Use LoadBundle instead.")]
        public virtual AssetBundleOperation DownloadBundle(string bundleName, Action<IAssetBundle> onSuccess = null, Action<string> onFail = null, GetDepEnum getDepEnum = GetDepEnum.ALL, bool waitForDep = true, List<string> depList = null)
        {
            return LoadBundle(bundleName, onSuccess, onFail, getDepEnum, waitForDep, depList);
        }


        /// <summary>
        /// Download all dependencies & asset bundles by name into queue.
        /// </summary>
        /// <param name="bundleNames">All bundles including </param>
        [Obsolete("Use LoadBundleWithQueue instead.")]
        public virtual TQueue DownloadBundleWithQueue<TQueue>(string bundleName, Action<IAssetBundle> onSuccess = null, Action<string> onFail = null, GetDepEnum getDepsEnum = GetDepEnum.ALL, List<string> bundleNames = null) where TQueue : AssetBundleLoadQueueOperation
        {
            return LoadBundleWithQueue<TQueue>(bundleName, onSuccess, onFail, getDepsEnum, bundleNames);
        }

        /// <summary>
        /// Download all dependencies & asset bundles by name into queue.
        /// </summary>
        /// <param name="bundleNames">All bundles including </param>
        [Obsolete("Use LoadBundlesWithQueue instead.")]
        public virtual TQueue DownloadBundlesWithQueue<TQueue>(List<string> bundleNames, Action<IAssetBundle> onSuccess = null, Action<string> onFail = null) where TQueue : AssetBundleLoadQueueOperation
        {
            return LoadBundlesWithQueue<TQueue>(bundleNames, onSuccess, onFail);
        }
        #endregion deprecated
    }

}
