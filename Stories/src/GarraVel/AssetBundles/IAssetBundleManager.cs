using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarraVel.AssetBundles
{
    /// <summary>
    /// Loads, caches and unloads asset bundles (local or remote, with variants and dependencies)
    /// as its AssetBundlesConfig describes.
    /// </summary>
    public interface IAssetBundleManager
    {
        AssetBundlesConfig config { get; }

        AssetBundleManifest manifest { get; }

        /// <summary> True once the manifest is loaded. </summary>
        bool IsInitialized { get; }

        /// <summary> Loads the manifest. </summary>
        AssetBundleManifestLoadOperation Initialize(Action<IAssetBundle> onSuccess = null, Action<string> onFail = null);

        AssetBundleOperation LoadBundle(string bundleName, Action<IAssetBundle> onSuccess = null, Action<string> onFail = null, GetDepEnum getDepEnum = GetDepEnum.ALL, bool waitForDep = true, List<string> depList = null);

        TQueue LoadBundlesWithQueue<TQueue>(List<string> bundleNames, Action<IAssetBundle> onSuccess = null, Action<string> onFail = null) where TQueue : AssetBundleLoadQueueOperation;

        /// <summary> The names with their variants applied, without repeats. </summary>
        List<string> RemapAndDistinctBundleNames(IList<string> bundleNames);

        string GetRemapedBundleNameWithVariant(string assetBundleName);

        /// <summary> The loaded bundle, or null. </summary>
        IAssetBundle GetLoadedBundleByName(string bundleName);

        void UnloadBundle(string bundleName, bool unloadAssets = false);

        bool IsBundleLoaded(string bundleName);

        bool IsBundleBeingLoaded(string bundleName);
    }
}
