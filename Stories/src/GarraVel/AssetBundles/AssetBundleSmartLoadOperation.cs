/*
 * Loads one content bundle by choosing between four sources according to its config entry. A
 * remote bundle kept in the persistent store is loaded from disk when its saved hash matches the
 * inherited _hash. Otherwise it is downloaded as raw bytes, saved with that hash and loaded from
 * memory. A remote bundle without persistence goes through Unity's cache keyed by _hash. A local
 * persistent bundle is first copied from StreamingAssets into the store, and any other local
 * bundle is read straight from StreamingAssets. The loaders report through OnSuccess or OnFail,
 * and progress feeds GetDownloadProgress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarraVel.Debugging;
using UnityEngine;
using UnityEngine.Networking;

namespace GarraVel.AssetBundles
{
    public class AssetBundleSmartLoadOperation : AssetBundleLoadOperation
       
    {
        /// <summary>
        /// This field hides the inherited entry property, so reads in this class see the value set
        /// in StartLoadingInternal.
        /// </summary>
        protected AssetBundlesConfig.AssetBundleConfigEntry entry;

        protected override IEnumerator StartLoadingInternal()
            {
                
				entry = config.GetConfigEntry(bundleName);
				
				IEnumerator enumerator = null;
                if(entry.IsRemote)
                {
                    if (entry.persistentStore) //persistent
					{
						PersistentStore.CreateDirectoryForPersistentFiles(bundleName);
						// Passing true requires both the hash file and the bundle file to exist,
						// not only the hash file.
						if (PersistentStore.PersistentFileExistsAndIsValid(bundleName, _hash,true))
						{
						    enumerator = LoadFromPersistentStore();
						}
						else // create persistent file from downloaded
						{
						   enumerator = DownloadToPersistentStoreAndLoad();
						}
					}
					else //cache
					{
					    // Checks Unity's cache for this URL under _hash; a hit means
					    // GetAssetBundle can serve the bundle without downloading it.
					    if (Caching.IsVersionCached(config.GetFullPathToBundle(bundleName), _hash))
						{
						    enumerator = LoadFromCache();
						}
						else
						{
						   enumerator = DownloadToCacheAndLoad();
						}
					}
				}
                else //streaming assets local
				{
				    if (entry.persistentStore)
					{
						PersistentStore.CreateDirectoryForPersistentFiles(bundleName);
						if (PersistentStore.PersistentFileExistsAndIsValid(bundleName, _hash,true))
					    {
						   enumerator = LoadFromPersistentStore();
					    }
					    else
					    {
						    enumerator = SaveToPersistentStoreAndLoad();
					    }
					}
					else // StreamingAssets
					{
						enumerator = LoadFromSreamingAssets();
					}
				}

                // Yielding each Current passes the inner coroutine's async operations up to Unity,
                // so the runner still waits on them.
                while(enumerator.MoveNext())
				{
					yield return enumerator.Current;
				}
                // One more frame passes after the chosen loader finishes.
                yield return null;
            }

        private float progress;

        public override float GetDownloadProgress()
        {
            return progress;
        }

        /// <summary>
        /// Refuses until IsDone is set, which happens through OnSuccess, OnFail or the loaders' own
        /// assignments.
        /// </summary>
        public override void Destroy()
        {
            if (IsDone)
                base.Destroy();
            else
                Debug.LogError("Can't destroy not finished request! "+bundleName);
        }

		protected IEnumerator LoadFromPersistentStore()
		{
			string path = PersistentStore.PathToPersistentBundle(bundleName);
			AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(path);
			// Copies the load progress every frame so GetDownloadProgress moves while the file is
			// read.
			while(!request.isDone)
			{
				progress = request.progress;
				yield return null;
			}
					
			progress = 1;
				// The Unity object check treats a null or destroyed bundle as false.
				if (request.assetBundle)
				{
					OnSuccess(new AssetBundleAdapter(request.assetBundle));
				}
				else
				{
					OnFail("Can't load bundle from persistent store, path="+path);
				}
		}
		
		protected IEnumerator DownloadToPersistentStoreAndLoad()
		{
			
            string url = config.GetFullPathToBundle(bundleName);
			
            AssetBundlesConfig.AssetBundleConfigEntry entry = config.GetConfigEntry(bundleName);

                
            // A plain Get is used, not GetAssetBundle, because the raw bytes are needed to write
            // the persistent file.
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                // Timeout in seconds; DownloadToCacheAndLoad uses the same 90 and LoadFromCache
                // uses 30.
                request.timeout = 90;
                var operation = request.Send();
                yield return operation;
                if (!operation.isDone)
                {
                    progress = 0.9f*Convert.ToSingle(request.downloadedBytes)/Convert.ToSingle(entry.fileSize);
                    yield return null;
                }
                        
                // Saving and loading run synchronously right after this within the same frame, so
                // anything polling IsDone resumes only after OnSuccess or OnFail has run.
                IsDone = true;
                progress = 1;
                // Success needs both no transport error and a status that IsStatusOk accepts.
                if (!request.IsError() && IsStatusOk(request.responseCode))
                {
                    byte[] data = request.downloadHandler.data;
                    // A null or empty result means both the bundle file and the hash file were
                    // written.
                    string error = PersistentStore.SaveToPersistentFromMemory(data, bundleName, _hash);
                    if (string.IsNullOrEmpty(error))
                    {
                            // Loads from the bytes already in memory instead of reading the new
                            // file back.
                            GetBundleFromMemory(data);
                        }
                        else
                        {
                            OnFail(error);
                        }
                    }
                    else
                    {
                        OnFail(request.error + ", responseCode=" + request.responseCode);
                    }
            }
            
		}


		protected IEnumerator LoadFromCache()
		{
			string url = config.GetFullPathToBundle(bundleName);
			
            AssetBundlesConfig.AssetBundleConfigEntry entry = config.GetConfigEntry(bundleName);

                
            // With the same _hash that Caching.IsVersionCached matched, the request is served from
            // the cache.
            using (UnityWebRequest request = UnityWebRequest.GetAssetBundle(url, _hash, 0))
            {
                request.timeout = 30;
                var operation = request.Send();
                yield return operation;
                if (!operation.isDone)
                {
                    progress = Convert.ToSingle(request.downloadedBytes)/Convert.ToSingle(entry.fileSize);
                    yield return null;
                }
                        
                IsDone = true;
                progress = 1;
                if (!request.IsError() && IsStatusOk(request.responseCode))

                {
                    GetBundleFromBundleRequest(request);
                }
                else
                {
                    OnFail(request.error + ", responseCode=" + request.responseCode);
                }
            }
            
		}
		
		protected IEnumerator DownloadToCacheAndLoad()
		{
			string url = config.GetFullPathToBundle(bundleName);
			
            AssetBundlesConfig.AssetBundleConfigEntry entry = config.GetConfigEntry(bundleName);

                
            // GetAssetBundle stores the download in Unity's cache under _hash, so the next run
            // takes LoadFromCache.
            using (UnityWebRequest request = UnityWebRequest.GetAssetBundle(url, _hash, 0))
            {
                request.timeout = 90;
                var operation = request.Send();
                yield return operation;
                if (!operation.isDone)
                {
                    progress = Convert.ToSingle(request.downloadedBytes)/Convert.ToSingle(entry.fileSize);
                    yield return null;
                }
                        
                IsDone = true;
                progress = 1;
                if (!request.IsError() && IsStatusOk(request.responseCode))
                {
                    GetBundleFromBundleRequest(request);
                }
                else
                {
                    OnFail(request.error + ", responseCode=" + request.responseCode);
                }
            }
		}

		/// <summary>
		/// Reads straight from the config path; progress is not updated here.
		/// </summary>
		protected IEnumerator LoadFromSreamingAssets()
		{
            string path = config.GetFullPathToBundle(bundleName);
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(path);
                while(!request.isDone)
                {
                    yield return null;
                }
					
                if (request.assetBundle)
                {
                    OnSuccess(new AssetBundleAdapter(request.assetBundle));
                }
                else
                {
                    OnFail("Can't load bundle from streaming assets, path="+path);
                }
		}
		
		protected IEnumerator SaveToPersistentStoreAndLoad()
		{
			// The store yields null while waiting and null or empty on success, and a non-empty
			// message on failure.
			IEnumerator<string> enumerator = PersistentStore.SaveToPersistentFromStreamingAssets(bundleName, config, _hash);
			
			while(enumerator.MoveNext())
			{
			    string error = enumerator.Current;

			    if(string.IsNullOrEmpty(error))
				{
					// Waits one frame per step of the copy.
					yield return null;
				}
			    else
				{
				    OnFail(error);
				    break;
				}
			}

            // After the copy loop, the bundle is loaded from the persistent file it wrote.
            IEnumerator enumerator2 = LoadFromPersistentStore();

            // LoadFromPersistentStore yields only null, so yielding null here keeps the same frame
            // pacing.
            while(enumerator2.MoveNext())
            {
                yield return null;
            }
            
		}
		
		protected void GetBundleFromBundleRequest(UnityWebRequest request)
		{
            // Takes the bundle that DownloadHandlerAssetBundle built from the response.
            AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(request);
			if(bundle)
			{
			    OnSuccess(new AssetBundleAdapter(bundle));
			}
			else
			{
			    OnFail("Bundle: "+request.url+" is null!");
			}
		}
		
		protected void GetBundleFromMemory(byte[] data)
		{
            // Loads synchronously from the byte array just downloaded.
            AssetBundle bundle = AssetBundle.LoadFromMemory(data);
			if(bundle)
			{
			    OnSuccess(new AssetBundleAdapter(bundle));
			}
			else
			{
			    OnFail("Bundle: "+bundleName+" can't be loaded from memory!");
			}
		}
		
		protected bool IsStatusOk(long code)
		{
			// Any 2xx code passes, e.g. 200 or 204, and so does 0; 304 or 404 fails.
			if(code == 0 || (code >= 200 && code <= 299))
			{
					return true;
			}
			return false;
		}
    }
}
