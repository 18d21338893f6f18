/*
 * Downloads the asset bundle manifest with UnityWebRequest.GetAssetBundle and uses a counter kept
 * in PlayerPrefs as the cache version number. StartLoadingInternal reads the counter, derives the
 * one before it and requests the manifest. On success it stores counter + 1 for the next run and
 * calls onSuccess; on failure it sets error and IsDone and calls onFail. If the download fails
 * while the previous counter is lower, it retries once with that previous version, so a copy
 * cached under it can be served. Destroy refuses to run while the request is unfinished.
 */
using System.Collections;
using GarraVel.Debugging;
using UnityEngine;
using UnityEngine.Networking;

namespace GarraVel.AssetBundles
{
    public class AssetBundleManifestDownloadOperation : AssetBundleManifestLoadOperation
    {
        /// <summary>
        /// Kept in a field so Destroy can tell whether a request was started.
        /// </summary>
        protected UnityWebRequest _request;
        protected uint _downloadCounter;
        protected uint _prevDownloadCounter;
        /// <summary>
        /// Set before the retry so the nested call keeps the lowered counter instead of reading
        /// PlayerPrefs again.
        /// </summary>
        protected bool _isRetry;
        private float progress;

        protected const string ManifestHashKey = "manifestHash";

        protected override IEnumerator StartLoadingInternal()
        {
            string url = config.GetFullPathToManifest();
            if (!_isRetry)
            {
                _downloadCounter = GetManifestDownloadCounter();
                // The previous counter is one below the current one but never drops under zero: a
                // stored 3 gives 3 and 2, while a first run with nothing stored gives 0 and 0,
                // which rules out the retry.
                _prevDownloadCounter = _downloadCounter <= 0 ? _downloadCounter : (_downloadCounter-1);
            }

            // The counter is passed as the cache version, and a CRC of 0 skips the CRC check.
            using (_request = UnityWebRequest.GetAssetBundle(url, _downloadCounter, 0))
            {
                Debug.Log(this.GetDebugName()+"StartLoadingInternal - Start: " + url +" dl counter: "+_downloadCounter);

                yield return _request.Send();
                if (_request.IsError())
                {
                    Debug.Log(this.GetDebugName()+"Remote downloading failed.");

                    if (ShouldMakeOfflineAttempt()) 
                    {
                        Debug.Log(this.GetDebugName()+"Trying offline attempt...");
                        _request.Dispose();
                        // After this assignment both counters are equal, so
                        // ShouldMakeOfflineAttempt is false inside the nested call, and a second
                        // failure ends the operation instead of retrying again.
                        _downloadCounter = _prevDownloadCounter;
                        _isRetry = true;
                        yield return StartLoadingInternal();
                        yield break;
                    }

                    error = _request.error;
                    IsDone = true;
                    if (onFail != null)
                        onFail(_request.error);
                    Debug.LogError(this.GetDebugName()+"Downloading manifest err: "+_request.error);
                    yield break;
                }

                var ab = DownloadHandlerAssetBundle.GetContent(_request);
                if (ab == null)
                {
                    var err = "Bundle: " + url + " is null!";
                    error = err;
                    IsDone = true;
                    Debug.LogError(this + " -> Init: " + err);
                    if (onFail != null)
                        onFail(err);
                    yield break;
                }

                assetBundle = new AssetBundleAdapter(ab);
                Debug.Log(this.GetDebugName()+"StartLoadingInternal - Finished: " + assetBundle.name);
                if (onSuccess != null)
                {
                    // Storing counter + 1 makes the next run ask for a new version: loading with 3
                    // stores 4, and the next start requests 4 with 3 as the fallback.
                    CacheManifestDownloadCounter(_downloadCounter + 1);
                    onSuccess(assetBundle);
                }
                IsDone = true;
            }
        }

        protected virtual void CacheManifestDownloadCounter(uint dlCounter)
        {
            Debug.Log(this.GetDebugName()+"CacheManifestDownloadCounter: "+dlCounter);
            // The uint is stored as an int because PlayerPrefs holds ints;
            // GetManifestDownloadCounter casts it back.
            PlayerPrefs.SetInt(ManifestHashKey, (int)dlCounter);
            PlayerPrefs.Save();
        }

        protected virtual uint GetManifestDownloadCounter()
        {
            // A missing key gives counter 0.
            uint counter = PlayerPrefs.HasKey(ManifestHashKey) ? (uint)PlayerPrefs.GetInt(ManifestHashKey) : 0;
            Debug.Log(this.GetDebugName()+"GetManifestDownloadCounter: "+counter);
            return counter;
        }

        protected virtual bool ShouldMakeOfflineAttempt()
        {
            return _prevDownloadCounter < _downloadCounter;
        }

        protected override void Init(string url, System.Action<IAssetBundle> onSuccess = null, System.Action<string> onFail = null)
        {
            Debug.LogError(this.GetDebugName()+"Init -> This method should be automaticaly invoked before start loading probably. Currently unused.");
            base.Init(url, onSuccess, onFail);

            _downloadCounter = GetManifestDownloadCounter();
            // Same derivation as in StartLoadingInternal; the method logs an error on every call
            // before doing it.
            _prevDownloadCounter = _downloadCounter <= 0 ? _downloadCounter : (_downloadCounter-1);
        }

        public override void Destroy()
        {
            // Refuses to destroy while the request is still running; every way out of
            // StartLoadingInternal sets IsDone.
            if (_request != null && !IsDone)
            {
                Debug.LogError(this.GetDebugName()+"Can't destroy not finished request!");
                return;
            }
            base.Destroy();
        }
    }
}
