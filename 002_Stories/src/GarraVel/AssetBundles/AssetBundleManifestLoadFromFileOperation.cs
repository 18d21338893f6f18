using System.Collections;
using UnityEngine;
using UnityEngine.Networking;


namespace GarraVel.AssetBundles
{
	/// <summary>
	/// Loads the manifest bundle straight from a local file path, with no retry.
	/// </summary>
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
				if (onFail != null)
					onFail(this + " Couldn't load bundle from: " + url);

                // On failure IsDone stays false, so WaitUntilDone never finishes.
                yield break;
			}

			IsDone = true;
		}

	}
}
