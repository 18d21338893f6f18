/*
 * Downloads a set of asset bundles and installs them, placing some in persistent storage. The
 * constructor resolves each name through the manager and sorts every bundle into one of four
 * lists: remote downloads, cached bundles to extract, local bundles to extract, and local bundles
 * to copy. It also sums the bytes of work across those lists. Start runs two coroutines on a
 * caller-supplied MonoBehaviour: one downloads the remote jobs in order, retrying each until it
 * succeeds, then runs the three install lists; the other polls Progress every frame and reports
 * increases. Errors go out through NotifyError, and the next progress increase after an error
 * triggers the resume callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace GarraVel.AssetBundles {
    public class AssetBundlesDownloader : ICleanable {
        /// <summary>
        /// Sets per-request timeouts in seconds: either fixedTimeout, or, with dynamicTimeout, a
        /// value from bundle size divided by minimimAcceptableDownloadingSpeed (bytes per second),
        /// never below minimumTimeout.
        /// </summary>
        public class TimeoutSettings {
            public bool dynamicTimeout = true;
            public int minimimAcceptableDownloadingSpeed = 1024 * 64;
            public int minimumTimeout = 30;
            public int fixedTimeout = 90;

            /// <summary>
            /// Builds a new instance on each read, so a caller may change it without affecting
            /// other callers; fixedTimeout keeps its field default.
            /// </summary>
            public static TimeoutSettings StandardSettings => new TimeoutSettings {
                dynamicTimeout = true,
                minimimAcceptableDownloadingSpeed = 65536,
                minimumTimeout = 30
            };
        }

        /// <summary>
        /// One bundle's work item; extractBinary and persistentStore come from its config entry and
        /// decide whether it is unpacked into loose files or saved whole to persistent storage.
        /// </summary>
        private class Job {
            public string name;
            public string url;
            public Hash128 hash;
            public Set<int, int> size;
            public bool extractBinary;
            public bool persistentStore;
        }

        /// <summary>
        /// After construction holds only the remote bundles that must be fetched; index is the job
        /// being downloaded, and Progress counts every job before it as finished.
        /// </summary>
        List<Job> jobs;
        IAssetBundleManager assetBundleManager;
        int index;
        System.Action onResume;
        System.Action<float> onProgressUpdate;
        /// <summary>
        /// Last failure code and message; error stays set until the next progress increase clears
        /// it and fires onResume.
        /// </summary>
        long responseCode = 0;
        string error = null;
        Coroutine checkingProgressCoroutine;
        Coroutine downloadingCoroutine;
        MonoBehaviour coroutineContext = null;
        UnityWebRequest currentRequest;
        /// <summary>
        /// Screen sleep timeout saved by Start and restored either by Cleanup or at the end of the
        /// run; orgSleepTimeoutSet makes sure it is restored only once.
        /// </summary>
        int orgSleepTimeout;
        bool orgSleepTimeoutSet;
        int alreadyCached;
        System.Func<long> availableSpaceInBytes;
        /// <summary>
        /// Denominator of Progress, summed over all four lists; additionalJobsBytes is the share of
        /// finished install jobs.
        /// </summary>
        int wholeBytesToProcess;
        int additionalJobsBytes;
        List<Job> listToExtract = new List<Job> ();
        List<Job> listToExtractLocal = new List<Job> ();
        List<Job> listToSaveToPersistent = new List<Job> ();

        public bool downloadingAssets { get; private set; }
        public bool installingAssets { get; private set; }

        public AssetBundlesDownloader (IAssetBundleManager assetBundleManager, List<string> assetBundleNames,
                System.Func<long> availableSpaceInBytes = null, bool onlyLocalInstalling = false) {
            this.assetBundleManager = assetBundleManager;
            this.availableSpaceInBytes = availableSpaceInBytes;
            // Copies the caller's list so remapping and deduplication leave it untouched.
            var assetBundleNamesCopy = new List<string> (assetBundleNames);
            assetBundleNamesCopy = assetBundleManager.RemapAndDistinctBundleNames (assetBundleNamesCopy);
            jobs = new List<Job> (assetBundleNamesCopy.Count);
            for (var i = 0; i < assetBundleNamesCopy.Count; ++i) {
                var name = assetBundleManager.GetRemapedBundleNameWithVariant (assetBundleNamesCopy [i]);
                assetBundleNamesCopy [i] = name;
                var entry = assetBundleManager.config.GetConfigEntry (name);
                var job = new Job ();
                this.jobs.Add (job);
                job.name = name;
                job.url = assetBundleManager.config.GetFullPathToBundle (name);
                job.hash = assetBundleManager.manifest.GetAssetBundleHash (name);
                job.size = new Set<int, int> (entry.fileSize, entry.uncompressedFileSize);
                job.extractBinary = entry.extractBinaries;
                job.persistentStore = entry.persistentStore;
                // The persistent directory is created for every bundle with either flag, even one
                // later found to need no work.
                if (entry.extractBinaries || entry.persistentStore) {
                    PersistentStore.CreateDirectoryForPersistentFiles (name);
                }
            }

            // Classifies each bundle. Remote bundles with an existing valid extracted or stored
            // file count as cached. Otherwise, if Unity's cache holds the hash, they count as
            // cached and extractable ones are queued for extraction. Otherwise they become
            // download jobs. Local bundles go only to the extraction or copy list, and only when
            // their persistent file is missing or invalid.
            var tempJobs = new List<Job> ();
            for (var i = 0; i < jobs.Count; ++i) {
                var job = jobs [i];
                var persistentJobExists = job.extractBinary && PersistentStore.PersistentFileExistsAndIsValid (job.name, job.hash);
                var persistentStorageJobExists = job.persistentStore && PersistentStore.PersistentFileExistsAndIsValid (job.name, job.hash, true);
                if (assetBundleManager.config.IsRemote (job.name)) {
                    // A remote bundle with an empty url is left out of every list.
                    if (!string.IsNullOrEmpty (job.url)) {
                        if (job.extractBinary && persistentJobExists != false) {
                            alreadyCached += 1;
                        } else if (job.persistentStore && persistentStorageJobExists != false) {
                            alreadyCached += 1;
                        } else {
                            bool versionInCache = Caching.IsVersionCached (job.url, job.hash);
                            if (versionInCache) {
                                alreadyCached += 1;
                                // In this branch an extractBinary job never has a valid extracted
                                // file, since the first branch would have taken it.
                                if (job.extractBinary && persistentJobExists == false) {
                                    listToExtract.Add (job);
                                }
                            } else {
                                // With onlyLocalInstalling, a remote bundle missing from the cache
                                // is counted as cached and skipped rather than downloaded.
                                if (onlyLocalInstalling) {
                                    alreadyCached += 1;
                                } else {
                                    tempJobs.Add (job);
                                }
                            }
                        }
                    }
                } else {
                    // this asset bundle is already here, we will only copy it from StreamingAssets
                    if (job.extractBinary) {
                        if (persistentJobExists == false) {
                            listToExtractLocal.Add (job);
                        }
                    } else if (job.persistentStore && persistentStorageJobExists == false) {
                        listToSaveToPersistent.Add (job);
                    }
                }
            }
            // From here jobs lists only remote bundles to fetch. For example, three remote bundles
            // of which one is already cached leave two jobs.
            jobs = tempJobs;
            wholeBytesToProcess = 0;
            for (var i = 0; i < jobs.Count; ++i)
                wholeBytesToProcess += jobs [i].size.o1;
            for (var i = 0; i < listToExtract.Count; ++i)
                wholeBytesToProcess += listToExtract [i].size.o1;
            for (var i = 0; i < listToExtractLocal.Count; ++i)
                wholeBytesToProcess += listToExtractLocal [i].size.o1;
            for (var i = 0; i < listToSaveToPersistent.Count; ++i)
                wholeBytesToProcess += listToSaveToPersistent [i].size.o1;
        }

        /// <summary>
        /// False when all four lists are empty; Start then calls onFinish at once.
        /// </summary>
        public bool SomethingToDownload {
            get {
                return jobs.Count > 0 || listToExtract.Count > 0 || listToExtractLocal.Count > 0 || listToSaveToPersistent.Count > 0;
            }
        }

        /// <summary>
        /// Sums additionalJobsBytes, the job sizes before index and the bytes of the live request.
        /// For example, with a total of 1000, a first job of 400 done and 100 bytes of the second
        /// received, the result is 500 / 1000 = 0.5.
        /// </summary>
        public float Progress {
            get {
                var progress = additionalJobsBytes;
                for (var i = 0; i < index; ++i)
                    progress += jobs [i].size.o1;
                // Any exception from reading downloadedBytes is swallowed and the request's share
                // is left out.
                try {
                    progress += currentRequest != null ? (int) currentRequest.downloadedBytes : 0;
                } catch {
                }
                // With no bytes to process it reports 1, which ends CheckDownloadProgress on its
                // first pass.
                return wholeBytesToProcess != 0 ? (float) progress / (float) wholeBytesToProcess : 1.0f;
            }
        }

        /// <summary>
        /// Answers the same question as the constructor's classification, with one difference: a
        /// remote extractable bundle that sits in Unity's cache but has no valid extracted file
        /// returns false, where the constructor counts it as cached and queues extraction.
        /// </summary>
        public static bool IsCached (IAssetBundleManager assetBundleManager, string name) {
            name = assetBundleManager.GetRemapedBundleNameWithVariant (name);
            var hash = assetBundleManager.manifest.GetAssetBundleHash (name);
            var config = assetBundleManager.config;
            var entry = config.GetConfigEntry (name);
            var url = config.GetFullPathToBundle (name);
            var persistentJobExists = entry.extractBinaries && PersistentStore.PersistentFileExistsAndIsValid (name, hash);
            var persistentStorageJobExists = entry.persistentStore && PersistentStore.PersistentFileExistsAndIsValid (name, hash, true);

            if (config.IsRemote (name)) {
                if (entry.extractBinaries && persistentJobExists) {
                    return true;
                }
                if (entry.persistentStore && persistentStorageJobExists) {
                    return true;
                }
                var versionInCache = Caching.IsVersionCached (url, hash);
                if (versionInCache) {
                    return entry.extractBinaries ? persistentJobExists : true;
                }
                return false;
            } else {
                if (entry.extractBinaries) {
                    return persistentJobExists;
                } else if (entry.persistentStore) {
                    return persistentStorageJobExists;
                }
                return true;
            }
        }

        /// <summary>
        /// Requires something to download; otherwise it logs, calls onFinish and returns null. The
        /// returned coroutine is the download one, so a caller yielding on it waits for downloads
        /// and installs.
        /// </summary>
        public Coroutine Start (MonoBehaviour context, System.Action onFinish, System.Action<string, long> notifyError,
                System.Action onResume, System.Action<float> onProgressUpdate, TimeoutSettings timeout) {
            if (!SomethingToDownload) {
                Debug.LogError ("There is nothing to download.");
                DataUtils.SafeCall (onFinish);
                return null;
            }
            installingAssets = false;
            downloadingAssets = false;
            // The screen is kept awake for the whole run, and the previous setting is saved for
            // restoring.
            orgSleepTimeoutSet = true;
            orgSleepTimeout = Screen.sleepTimeout;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // A second call while the progress coroutine exists throws instead of starting twice.
            if (checkingProgressCoroutine == null) {
                this.onResume = onResume;
                this.onProgressUpdate = onProgressUpdate;
                coroutineContext = context;
                checkingProgressCoroutine = context.StartCoroutine (CheckDownloadProgress ());
                downloadingCoroutine = context.StartCoroutine (StartDownloadingInternal (onFinish, notifyError, timeout));
                return downloadingCoroutine;
            } else {
                throw new System.Exception ("Already Started.");
            }
        }

        /// <summary>
        /// Stops both coroutines and restores the sleep timeout. It does not call onFinish, so an
        /// interrupted run reports no completion.
        /// </summary>
        void ICleanable.Cleanup () {
            if (coroutineContext) {
                if (checkingProgressCoroutine != null) {
                    coroutineContext.StopCoroutine (checkingProgressCoroutine);
                }
                if (downloadingCoroutine != null) {
                    coroutineContext.StopCoroutine (downloadingCoroutine);
                }
                coroutineContext = null;
                onResume = null;
            }
            currentRequest = null;
            if (orgSleepTimeoutSet) {
                orgSleepTimeoutSet = false;
                Screen.sleepTimeout = orgSleepTimeout;
            }
        }

        /// <summary>
        /// Downloads jobs strictly one at a time in list order, then runs extraction from cache,
        /// extraction from StreamingAssets and copying to persistent storage, in that order.
        /// </summary>
        IEnumerator StartDownloadingInternal (System.Action onFinish, System.Action<string, long> notifyError, TimeoutSettings timeout) {
            downloadingAssets = true;
            index = 0;
            while (index < jobs.Count) {
                var job = jobs [index];
                if (!string.IsNullOrEmpty (job.url)) {
                    bool downloaded = false;
                    while (!downloaded) {
                        var bundleSize = job.size.o1;
                        // A negative value from the provider skips the space check. Otherwise the
                        // needed amount is both sizes rounded up to whole megabytes plus 50, times
                        // the factor below. If that exceeds the free space, the job is not
                        // attempted, error -2 is reported and the check repeats every second.
                        if (availableSpaceInBytes != null) {
                            var spaceAvailable = availableSpaceInBytes ();
                            if (spaceAvailable >= 0) {
                                var uncompressedBundleSize = job.size.o2;
                                long wholeSizeWithReserve = ((long) Mathf.CeilToInt (bundleSize / 1024f / 1024f) +
                                    Mathf.CeilToInt (uncompressedBundleSize / 1024f / 1024f) + 50) * 1024 * 1204;
                                if (wholeSizeWithReserve > spaceAvailable) {
                                    error = "No available space do download asset bundle. Available = " + spaceAvailable + " bytes, needed = " +
                                    wholeSizeWithReserve + " bytes.";
                                    responseCode = -2;
                                    downloaded = false;
                                    NotifyError (error, responseCode, notifyError);
                                    yield return new WaitForSeconds (1.0f);
                                    continue;
                                }
                            }
                        }
                        // Bundles for persistentStore are fetched as raw bytes so the data can be
                        // saved or loaded from memory; others go through GetAssetBundle with their
                        // hash and a CRC of 0, so Unity's cache is used.
                        using (var request = !job.persistentStore ? UnityWebRequest.GetAssetBundle (job.url, job.hash, 0) : UnityWebRequest.Get (job.url)) {
                            currentRequest = request;
                            // Example: a 5,000,000-byte bundle at 65536 bytes/s gives ceil(76.3) =
                            // 77 seconds, above the 30-second minimum, rounded up to 80. A
                            // 100,000-byte bundle gives 2, raised to 30.
                            if (timeout.dynamicTimeout) {
                                int t = Mathf.CeilToInt (bundleSize / (float) timeout.minimimAcceptableDownloadingSpeed);
                                t = Mathf.Max (timeout.minimumTimeout, t);
                                // round to upper 10 seconds, to make less differences between bundles
                                t = Mathf.CeilToInt (t / 10f) * 10;
                                request.timeout = t;
                            } else {
                                request.timeout = timeout.fixedTimeout;
                            }
                            var requestOperation = request.Send ();
                            yield return requestOperation;
                            // Waits one more frame if the operation is still not done after the
                            // yield.
                            if (!requestOperation.isDone) {
                                yield return null;
                            }
                            responseCode = request.responseCode;
                            // Success needs IsError() to report nothing and a 2xx code; 304 or
                            // 404, for instance, go to the error branch.
                            if (!request.IsError () && responseCode / 100 == 2) {
                                downloaded = true;
                                if (job.extractBinary || job.persistentStore) {
                                    // Extraction wins over saving when both flags are set. A
                                    // non-empty result marks the job as failed, so it is
                                    // downloaded again.
                                    var result = job.extractBinary ? ExtractBinary (request, job) :
                                        PersistentStore.SaveToPersistentFromMemory (request.downloadHandler.data, job.name, job.hash);
                                    if (!string.IsNullOrEmpty (result)) {
                                        NotifyError (result, responseCode, notifyError);
                                        downloaded = false;
                                    }
                                }
                            } else {
                                // A request without a transport error but with a non-2xx code gets
                                // a fixed message.
                                error = !request.IsError () ? "Other response code." : request.error;
                                NotifyError (error, responseCode, notifyError);
                                downloaded = false;
                            }
                        } // end of using
                        // A failed job is retried after one second with no retry limit, so the
                        // loop ends only on success or when the coroutine is stopped.
                        if (downloaded) {
                            yield return null;
                        } else {
                            yield return new WaitForSeconds (1.0f);
                        }
                    }
                }
                index++;
            }
            downloadingAssets = false;
            installingAssets = true;
            // index now covers all download jobs, so Progress starts the install phase from their
            // full size and adds each finished install job.
            additionalJobsBytes = 0;
            {
                var extractor = PerformAdditionalJobs (listToExtract, (job) => {
                    return ExtractBinaryFromCache (job);
                }, notifyError);
                // Each install enumerator is stepped by hand so its waits pass through this
                // coroutine and the phases run one after another.
                while (extractor.MoveNext ()) {
                    yield return extractor.Current;
                }
            }
            {
                var extractor = PerformAdditionalJobs (listToExtractLocal, (job) => {
                    return ExtractBinaryFromStreamingAssets (job);
                }, notifyError);
                while (extractor.MoveNext ()) {
                    yield return extractor.Current;
                }
            }
            {
                var extractor = PerformAdditionalJobs (listToSaveToPersistent, (job) => {
                    return PersistentStore.SaveToPersistentFromStreamingAssets (job.name, assetBundleManager.config, job.hash);
                }, notifyError);
                while (extractor.MoveNext ()) {
                    yield return extractor.Current;
                }
            }
            installingAssets = false;
            // onFinish runs before the sleep timeout is restored.
            DataUtils.SafeCall (onFinish);
            if (orgSleepTimeoutSet) {
                orgSleepTimeoutSet = false;
                Screen.sleepTimeout = orgSleepTimeout;
            }
            yield return null;
        }

        /// <summary>
        /// Runs each job through a fresh enumerator from getEnumerator. An empty yield waits a
        /// frame; a non-empty yield is stored, reported with code 0, and after one second the job
        /// restarts from scratch. A job counts toward progress only after an attempt ends without
        /// an error.
        /// </summary>
        IEnumerator PerformAdditionalJobs (List<Job> list, System.Func<Job, IEnumerator<string>> getEnumerator, System.Action<string, long> notifyError) {
            foreach(var job in list) {
                string error = null;
                do {
                    // A new enumerator per attempt, so a retry starts the job over rather than
                    // resuming it.
                    var extractor = getEnumerator (job);
                    while (extractor.MoveNext ()) {
                        error = extractor.Current;
                        if (!string.IsNullOrEmpty (error)) {
                            this.error = error;
                            NotifyError (error, 0, notifyError);
                            yield return new WaitForSeconds (1.0f);
                            // Abandons the failed attempt; the do-while condition then sees the
                            // error and retries.
                            break;
                        } else {
                            yield return null;
                        }
                    }
                    // try again to do the job
                } while (!string.IsNullOrEmpty (error));
                additionalJobsBytes += job.size.o1;
            }
        }

        /// <summary>
        /// Reports only strictly increasing progress and stops once Progress reaches 1.
        /// </summary>
        IEnumerator CheckDownloadProgress () {
            float newProgress = 0f;
            float previousProgress = 0f;
            while (newProgress < 1f) {
                newProgress = Progress;
                if (newProgress > previousProgress) {
                    OnProgressUpdate (previousProgress, newProgress);
                    previousProgress = newProgress;
                }
                yield return null;
            }
        }

        /// <summary>
        /// The first increase after any recorded error clears it and calls onResume once, then the
        /// new value is always passed on.
        /// </summary>
        void OnProgressUpdate (float previousProgress, float newProgress) {
            if (this.onResume != null) {
                if (!string.IsNullOrEmpty (error)) {
                    error = null;
                    responseCode = 0;
                    this.onResume ();
                }
            }
            if (onProgressUpdate != null) {
                onProgressUpdate (newProgress);
            }
        }

        /// <summary>
        /// Treats code -2, or a message containing "disk full" or "not enough" in any letter case,
        /// as a space problem.
        /// </summary>
        bool NotEnoughSpace (string error, long responseCode) {
            if (responseCode == -2) {
                return true;
            }
            var lError = error.ToLower ();
            if (lError.Contains ("disk full") || lError.Contains ("not enough")) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Space problems are always reported with code -2, whatever code the caller passed.
        /// </summary>
        void NotifyError (string error, long responseCode, System.Action<string, long> notifyError) {
            if (NotEnoughSpace (error, responseCode)) {
                responseCode = -2;
            }
            DataUtils.SafeCall (notifyError, error, responseCode);
        }

        /// <summary>
        /// Bundles fetched as raw bytes for persistentStore are loaded from memory; others come
        /// from the asset bundle download handler.
        /// </summary>
        string ExtractBinary (UnityWebRequest request, Job job) {
            AssetBundle ab;
            if (job.persistentStore) {
                ab = AssetBundle.LoadFromMemory (request.downloadHandler.data);
            } else {
                ab = DownloadHandlerAssetBundle.GetContent (request);
            }
            return ExtractBinary (ab, job);
        }

        /// <summary>
        /// Returns null on success or an error message, which callers treat as a failed attempt.
        /// </summary>
        string ExtractBinary (AssetBundle ab, Job job) {
            if (ab == null) {
                return "Asset bundle is null: " + job.name;
            }
            var extracted = false;
            foreach (var assetName in ab.GetAllAssetNames ()) {
                if (assetName.Contains (".bytes")) {
                    var bytesAsset = ab.LoadAsset<TextAsset> (assetName);
                    if (bytesAsset) {
                        // For example, an asset "assets/data/level1.bytes" is written as "level1"
                        // in the bundle's persistent directory.
                        var extractedFileName = Path.GetFileName (assetName).Replace (".bytes", string.Empty);
                        var extractedFileTargetPath = PersistentStore.PathToPersistentFileInBundle (job.name, extractedFileName);
                        try {
                            File.WriteAllBytes (extractedFileTargetPath, bytesAsset.bytes);
                            extracted = true;
                        } catch (System.Exception e) {
                            ab.Unload (true);
                            return e.Message;
                        }
                    }
                }
            }
            ab.Unload (true);
            // A bundle with no written .bytes asset is an error, even if nothing else went wrong.
            if (!extracted) {
                return "Asset bundle doesn't contain proper binaries";
            }

            // After all files are written, the bundle hash is stored as text in a file named
            // "hash" in the same directory.
            var hashPath = PersistentStore.FullPathToPersistentDirectory (
                job.name);
            hashPath = PathExtensions.CombineLocalPath (hashPath, "hash", true);
            try {
                File.WriteAllText (hashPath, job.hash.ToString ());
            } catch (System.Exception e) {
                ab.Unload (true);
                return e.Message;
            }
            return null;
        }

        /// <summary>
        /// Reloads the bundle through the cache using the same url and hash, then yields exactly
        /// one value: null on success or an error text.
        /// </summary>
        IEnumerator<string> ExtractBinaryFromCache (Job job) {
            using (var request = UnityWebRequest.GetAssetBundle (job.url, job.hash, 0)) {
                var requestOperation = request.Send ();
                // Wait until the download is done
                while (!requestOperation.isDone) {
                    yield return null;
                }
                responseCode = request.responseCode;
                // Here only a response code of 0 with no request error leads to extraction.
                if (!request.IsError () && responseCode == 0) {
                    error = ExtractBinary (request, job);
                } else {
                    error = DataUtils.SafeToString (request.error, string.Empty) + ", responseCode=" + responseCode;
                }
                yield return error;
            }
        }

        /// <summary>
        /// For local bundles, job.url holds the file path, so the bundle is loaded from disk. Waits
        /// at least one frame, then yields null on success or an error text.
        /// </summary>
        IEnumerator<string> ExtractBinaryFromStreamingAssets (Job job) {
            var request = AssetBundle.LoadFromFileAsync (job.url);
            yield return null;
            while (!request.isDone) {
                yield return null;
            }
            if (request.assetBundle != null) {
                yield return ExtractBinary (request.assetBundle, job);
            } else {
                yield return "Error during loading bundle from file: " + job.url;
            }
        }
    }
}
