/*
 * Downloads one asset bundle over HTTP with UnityWebRequest inside a coroutine and wraps the
 * result as an IAssetBundle. The URL comes from the config and can carry the entry's build
 * timestamp; the config entry also drives the timeout and byte-based progress. The coroutine sets
 * IsDone before checking for errors, so failure and success both end with IsDone true, and then it
 * calls onFail or onSuccess. Destroy refuses to run while a created request has not finished.
 */
using System;
using System.Collections;
using GarraVel.Debugging;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Networking;

namespace GarraVel.AssetBundles
{
	/// <summary>
	/// Download operation.
    /// Should be operable within CoroutineManager.
    /// All network code goes here.
	/// </summary>
	public class AssetBundleDownloadOperation : AssetBundleLoadOperation
	{
		protected UnityWebRequest _request;

		/// <summary>
		/// Copied from the config in InitInernally; when true the URL gets "_" plus the entry's
		/// buildTimeStamp, e.g. a bundle path ending "intro" with stamp 42 becomes ".../intro_42".
		/// </summary>
		protected bool addTimeStampToBundles;

		private float progress;

		protected override void InitInernally(string bundleName, AssetBundlesConfig config, Action<IAssetBundle> onSuccess, Action<string> onFail)
		{
			base.InitInernally(bundleName, config, onSuccess, onFail);
			addTimeStampToBundles = config.addTimeStampToBundles;
		}

        protected override IEnumerator StartLoadingInternal()
        {
            var url = (config.GetFullPathToBundle(bundleName));
            if (addTimeStampToBundles)
            {
            	if (config.entriesDictionary.ContainsKey(bundleName))
				{
					entry = config.entriesDictionary[bundleName];
					url = url + "_" + entry.buildTimeStamp;
				}
            }

            using (_request = UnityWebRequest.GetAssetBundle(url, _hash, 0))
            {
            	// Timeout is fileSize in MB times timeoutSecondsPerMb, with 300 s as the floor: a
            	// 200,000,000-byte file at 4.28 s/MB gives 856 s, while a 50 MB file gives 214 so
            	// 300 is used.
            	if (entry != null)
            		_request.timeout = (int) Mathf.Max(300f, entry.fileSize/1e6f*config.timeoutSecondsPerMb);
            	else
            		_request.timeout = 300;
				
                var asyncOperation = _request.Send();

                while (!asyncOperation.isDone)
                {
                	// With an entry, progress is downloaded bytes over fileSize, e.g. 30,000,000
                	// of 120,000,000 gives 0.25.
                	if (entry != null)
                		progress = Convert.ToSingle(_request.downloadedBytes)/Convert.ToSingle(entry.fileSize);
                	else
                		progress = _request.downloadProgress;
					
                    yield return null;
                }

                progress = 1;

                IsDone = true;

                // Check errors
                if (_request.IsError())
                {
                    error = _request.error;
                    if (onFail != null)
                        onFail.Invoke(_request.error);
                    yield break;
                }

                var ab = DownloadHandlerAssetBundle.GetContent(_request);

                if (ab == null)
                {
                    var msg = "Bundle: " + url + " is null!";
                    error = msg;
                    Debug.LogError(this + " -> Init: " + msg);
                    if (onFail != null)
                    {
                        onFail.Invoke(msg);
                    }
                    yield break;
                }

                assetBundle = new AssetBundleAdapter(ab);

                if (onSuccess != null)
                    onSuccess(assetBundle);
            }
        }

		public override float GetDownloadProgress()
		{
			return progress;
		}

        
        public override void Destroy()
        {
        	if (_request != null)
        	{
        		if (!IsDone) // during loading, we can't destroy yet
        		{
					Debug.LogError(this.GetDebugName() + "Can't destroy not finished request!");
        			return;
        		}
        	}
        	base.Destroy();
        }
	}
}
