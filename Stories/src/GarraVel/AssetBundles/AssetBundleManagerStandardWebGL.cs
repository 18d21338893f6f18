/*
 * Local and remote slots both hold download operations, so the config's in-app flags make no
 * difference to how bundles and the manifest load.
 */
namespace GarraVel.AssetBundles
{
    public class AssetBundleManagerStandardWebGL : AssetBundleManager
        <
        AssetBundleDownloadOperation,
        AssetBundleDownloadOperation,
        AssetBundleManifestDownloadOperation,
        AssetBundleManifestDownloadOperation,
        AssetBundleLoadSceneQueueOperation
        >
    {
        public AssetBundleManagerStandardWebGL(AssetBundlesConfig abc) : base(abc)
        {
        }
    }
}
