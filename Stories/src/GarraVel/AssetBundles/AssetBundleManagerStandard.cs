/*
 * Bundles and a manifest marked in-app load from file and the rest download, chosen by the
 * config's IsInApp and manifestInApp flags.
 */
namespace GarraVel.AssetBundles
{
    public class AssetBundleManagerStandard : AssetBundleManager
        <
        AssetBundleLoadFromFileOperation,
        AssetBundleDownloadOperation,
        AssetBundleManifestLoadFromFileOperation,
        AssetBundleManifestDownloadOperation,
        AssetBundleLoadSceneQueueOperation
        >
    {
        public AssetBundleManagerStandard(AssetBundlesConfig abc) : base(abc)
        {
        }
    }
}
