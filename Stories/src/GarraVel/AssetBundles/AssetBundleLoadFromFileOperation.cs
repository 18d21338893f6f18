/*
 * Loads a bundle from the path the config gives, using AssetBundle.LoadFromFileAsync, wraps it in
 * AssetBundleAdapter and reports through onSuccess or onFail; IsDone is set on both outcomes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace GarraVel.AssetBundles
{
	public class AssetBundleLoadFromFileOperation : AssetBundleLoadOperation
	{
		protected AssetBundleCreateRequest _request;

		protected override IEnumerator StartLoadingInternal()
		{
			var url = config.GetFullPathToBundle(bundleName);

			var abcr = AssetBundle.LoadFromFileAsync(url);
			_request = abcr;
			yield return abcr;

			if (abcr.assetBundle != null)
			{
				assetBundle = new AssetBundleAdapter(abcr.assetBundle);
				if (onSuccess != null)
					onSuccess(assetBundle);
			}
			else
			{
				// Set so that a queue running this operation sees the failure when it checks
				// error.
				error = "Can't load from file " + url;
				if (onFail != null)
					onFail(this + " Couldn't load bundle from: " + url);
				IsDone = true;
				yield break;
			}
			
			// Reached only on success; a failed load sets IsDone in its own branch.
			IsDone = true;
		}

		public override float GetDownloadProgress()
		{
			// Before StartLoadingInternal stores the request, progress reads 0.
			if (_request == null)
				return 0;
			
			return _request.progress;
		}
	}
}
