using GarraVel.AssetBundles;

namespace GarraVel.LevelSelection
{
    /// <summary>
    /// Loads the dynamic dependencies of a whole map.
    /// </summary>
    public interface IDynamicDependenciesLoader
    {
        bool AreLoaded { get; }

        void Init(IAssetBundleManager abm, int levelIndex);
    }
}
