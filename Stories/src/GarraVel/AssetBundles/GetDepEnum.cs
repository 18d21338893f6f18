namespace GarraVel.AssetBundles
{
    /// <summary>
    /// Whether loading a bundle also loads the bundles its manifest says it depends on.
    /// </summary>
    public enum GetDepEnum
    {
        ALL,
        NONE,
    }
}
