using GarraVel.AssetBundles;

namespace GarraVel.LevelSelection
{
    /// <summary>
    /// Bundles that load and unload as the map scrolls; PerformUpdate is called while scrolling.
    /// </summary>
    public interface IDynamicDependencies
    {
        IAssetBundleDependencies Dependencies { get; }

        bool IsInitialized { get; }

        bool IsLoading { get; }

        bool AreLoaded { get; }

        bool PossibleAreLoaded { get; }

        void Init(IAssetBundleManager abm, int levelIndex);

        bool PerformUpdate();
    }
}
