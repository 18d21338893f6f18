/*
 * Loads the manifest bundle from the local path in config with AssetBundle.LoadFromFileAsync and
 * wraps it in an AssetBundleAdapter before calling onSuccess. On failure it stores an error and
 * calls onFail; IsDone is set on both paths.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;


namespace GarraVel.AssetBundles
{
	public class AssetBundleManifestLoadFromFileOperation : AssetBundleManifestLoadOperation
	{

		protected AssetBundleCreateRequest _request;

		protected override IEnumerator StartLoadingInternal()
		{
			string url = config.GetFullPathToManifest();

			AssetBundleCreateRequest abcr = AssetBundle.LoadFromFileAsync(url);
			yield return abcr;
			if (abcr.assetBundle != null)
			{
                assetBundle = new AssetBundleAdapter(abcr.assetBundle);
				if (onSuccess != null)
					onSuccess(assetBundle);
			}
			else
			{
				error = "Can't load from file " + url;
				if (onFail != null)
					onFail(this + " Couldn't load bundle from: " + url);

                // On failure IsDone is still set, so WaitUntilDone finishes.
                IsDone = true;
                yield break;
			}

			IsDone = true;
		}

	}
}
