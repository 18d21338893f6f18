using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarraVel.AssetBundles
{
    /// <summary>
    /// The bundles a piece of scene content needs, loaded and unloaded on demand.
    /// </summary>
    public interface IAssetBundleDependencies
    {
        event EventHandler<BundlesEventArgs> BundlesLoaded;

        event EventHandler<BundlesEventArgs> BundlesUnloaded;

        IList<string> Dependencies { get; }

        IAssetBundleManager AssetBundleManager { get; }

        bool AreLoading { get; }

        bool AreLoadedOrLoading { get; }

        bool AreDependenciesLoaded { get; }

        bool ArePossibleDependenciesLoaded { get; }

        bool IsAnyLoaded { get; }

        bool IsInitialized { get; }

        Transform transform { get; }

        void Init(IAssetBundleManager abm);

        /// <summary> Runs until the bundles (and those of the children) are loaded. </summary>
        Coroutine LoadDependencies();

        void UnloadDependencies(bool unloadAssets = false);
    }
}
