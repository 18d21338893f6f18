/*
 * Every bundle uses the same smart load operation whether in-app or remote, while an in-app
 * manifest loads from file and otherwise downloads.
 */
using UnityEngine;

namespace GarraVel.AssetBundles
{
    public class AssetBundleManagerSmart : AssetBundleManager
        <
        AssetBundleSmartLoadOperation,
        AssetBundleSmartLoadOperation,
        AssetBundleManifestLoadFromFileOperation,
        AssetBundleManifestDownloadOperation,
        AssetBundleLoadSceneQueueOperation
        >
    {
        public AssetBundleManagerSmart(AssetBundlesConfig config) : base(config)
        {
        }
    }
}
