/*
 * Runs an AssetBundlesDownloader for a serialized list of bundle names and chains instances
 * through next. Awake builds the downloader and links next back to this instance, so in Start only
 * the instance without a predecessor begins. Each one, once finished or found to have nothing to
 * do, marks itself Completed and starts its next. Downloader callbacks are logged where they
 * report errors and raised again as events.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GarraVel.AssetBundles {
    public class AssetBundlesDownloaderBehaviour : MonoBehaviour {
        [SerializeField]
        AssetBundlesDownloaderBehaviour next = null;
        [SerializeField]
        List<string> assetBundles = null;
        IAssetBundleManager assetBundleManager = null;
        AssetBundlesDownloader downloader;
        AssetBundlesDownloaderBehaviour prev;

        public event System.Action onDownloadStart;
        public event System.Action onDownloadFinish;
        public event System.Action<float> onProgressChange;
        public event System.Action<string, long> onError;
        public event System.Action onResumeAfterError;

        public bool Completed { get; private set; }

        void Awake () {
            if (assetBundleManager == null) throw new MissingReferenceException ("assetBundleManager");
            // AvailableSpaceInBytes becomes the downloader's free-space provider.
            downloader = new AssetBundlesDownloader (assetBundleManager, assetBundles, AvailableSpaceInBytes);
            // Relies on every Awake running before any Start, so prev is already set when the head
            // of the chain is chosen.
            if (next) next.prev = this;
        }

        void Start () {
            if (prev == null) {
                StartDownloading ();
            }
        }

        void OnDestroy () {
            onDownloadStart = null;
            onDownloadFinish = null;
            onProgressChange = null;
        }

        public void StartDownloading () {
            if (downloader.SomethingToDownload) {
                DataUtils.SafeCall (onDownloadStart);
                // Scheduler.Instance hosts the coroutines instead of this component.
                downloader.Start (Scheduler.Instance, OnFinish, OnError, OnResumeAfterError, OnProgressUpdate, AssetBundlesDownloader.TimeoutSettings.StandardSettings);
            } else {
                OnFinishImmediate ();
            }
        }

        /// <summary>
        /// Used when nothing needs downloading: neither onDownloadStart nor onDownloadFinish is
        /// raised, but the chain still advances.
        /// </summary>
        void OnFinishImmediate () {
            PerformFinishActions ();
        }

        void OnFinish () {
            DataUtils.SafeCall (onDownloadFinish);
            PerformFinishActions ();
        }

        void OnError (string error, long code) {
            Debug.LogError (name + " Error: " + error + ", code: " + code);
            DataUtils.SafeCall (onError, error, code);
        }

        void OnResumeAfterError () {
            Debug.LogError (name + " OnResumeAfterError");
            DataUtils.SafeCall (onResumeAfterError);
        }

        void OnProgressUpdate (float progress) {
            DataUtils.SafeCall (onProgressChange, progress);
        }

        void PerformFinishActions () {
            Completed = true;
            if (next) next.StartDownloading ();
        }

        public static long AvailableSpaceInBytes () {
            return 0;
        }
    }
}
