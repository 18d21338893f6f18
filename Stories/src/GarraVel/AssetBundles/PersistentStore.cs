/*
 * Static helpers for a per-bundle directory under Application.persistentDataPath, in the "assets"
 * subfolder followed by the bundle name. The directory holds the bundle file, named after the last
 * segment of the path, and a "hash" text file holding the Hash128 string it was saved under.
 * SaveToPersistentFromMemory writes both files, and PersistentFileExistsAndIsValid reads the hash
 * back and compares it. SaveToPersistentFromStreamingAssets fetches the bytes from StreamingAssets
 * before saving them. Errors come back as strings, with null meaning success.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace GarraVel.AssetBundles
{
    public static class PersistentStore
    {
        private const string persistentSubDirectory = "assets";

        public static bool PersistentFileExistsAndIsValid(string bundleName, Hash128 hash, bool checkMainFileExists = false)
        {
            string fullPathToDir = FullPathToPersistentDirectory(bundleName);
            // The hash file sits beside the bundle file in the same directory.
            string pathToFileWithHash = PathExtensions.CombineLocalPath(fullPathToDir, "hash");
            bool persistentFileWithHashExists = File.Exists(pathToFileWithHash);
            // The main file takes the directory's own last name, which matches the name
            // PathToPersistentBundle builds from Path.GetFileName of the bundle name.
            string pathToMainPersistentFile = PathExtensions.CombineLocalPath(fullPathToDir, Path.GetFileName(fullPathToDir));
            bool persistentFileExists = File.Exists(pathToMainPersistentFile);

            if (persistentFileWithHashExists)
            {
                // Without checkMainFileExists, a matching hash file alone counts as valid even if
                // the bundle file is gone.
                if (!checkMainFileExists || persistentFileExists)
                {
                    string hashFromPersistentFile = File.ReadAllText(pathToFileWithHash);
                    Hash128 fileHash = Hash128.Parse(hashFromPersistentFile);
                    // The stored hash must be valid and equal to the requested one; every other
                    // case returns false.
                    return fileHash.isValid && fileHash == hash;
                }
            }
            return false;
        }

        public static void CreateDirectoryForPersistentFiles(string bundleName)
        {
            string fullPathToNewDirectory = FullPathToPersistentDirectory(bundleName);
            // Failures are logged, not thrown, so callers carry on and any later write into the
            // directory reports its own error.
            if (!Directory.Exists(fullPathToNewDirectory))
            {
                try
                {
                    DirectoryInfo di = Directory.CreateDirectory(fullPathToNewDirectory);
                    if (!di.Exists)
                        Debug.LogError("Directory doesn't exist: "+fullPathToNewDirectory);
                    else
                        Debug.Log("Directory created: "+fullPathToNewDirectory);
                }
                catch (Exception e)
                {
                    Debug.LogError("Exception during creating directory for persistent files: "+e);
                }
            }
        }

        public static string FullPathToPersistentDirectory(string bundleName)
        {
            return PathExtensions.CombineLocalPath(Application.persistentDataPath, PathExtensions.CombineLocalPath(persistentSubDirectory, bundleName));
        }

        public static string PathToPersistentBundle(string bundleName)
        {
            string fileName = Path.GetFileName(bundleName);
            return PathToPersistentFileInBundle(bundleName, fileName);
        }

        public static string PathToPersistentFileInBundle(string bundleName, string persistentFileName)
        {
            string fullPathToDir = FullPathToPersistentDirectory(bundleName);
            return PathExtensions.CombineLocalPath(fullPathToDir, persistentFileName);
        }

        //param hash only for saving to file, not as a param to save
        public static string SaveToPersistentFromMemory(byte[] data, string bundleName, Hash128 hash)
        {
            // Returns null on success or an error message; null data is rejected before anything
            // is written.
            if (data == null)
                return "data is null: " + bundleName;

            string localPath = PathToPersistentBundle(bundleName);

            try { File.WriteAllBytes(localPath, data); }
            catch (Exception e) { return e.Message; }

            // The hash is written only after the bundle bytes are saved, so a matching hash file
            // implies the bundle write finished. If this second write fails, the old or missing
            // hash makes validation fail and the bundle is fetched again.
            string hashLocalPath = FullPathToPersistentDirectory(bundleName);
            hashLocalPath = PathExtensions.CombineLocalPath(hashLocalPath, "hash");

            try { File.WriteAllText(hashLocalPath, hash.ToString()); }
            catch (Exception e) { return e.Message; }

            return null;
		}

        /// <summary>
        /// Yields null each frame while the fetch runs, then one final string: the save result
        /// (null on success) or the request error with the status code.
        /// </summary>
        public static IEnumerator<string> SaveToPersistentFromStreamingAssets(string bundleName, AssetBundlesConfig config, Hash128 hash)
        {
            // Android reads StreamingAssets through WWW and accepts only status 200.
            if (Application.platform == RuntimePlatform.Android)
            {

                string url = PathExtensions.CombineRemotePath(config.GetStreamingAssetsURLToBundles(false), bundleName);
                using (WWW request = new WWW(url))
                {
                    while(!request.isDone)
                        yield return null;

                    int responseCode = request.GetStatusCode();
                    if(string.IsNullOrEmpty(request.error) && responseCode == 200)
                    {
                        yield return SaveToPersistentFromMemory(request.bytes, bundleName, hash);
                    }
                    else
                    {
                        yield return request.error.SafeToString()+", responseCode="+responseCode;
                    }
                }
            }
            else
            {
                string url = PathExtensions.CombineRemotePath(config.GetStreamingAssetsURLToBundles(true), bundleName);
                using (UnityWebRequest request = UnityWebRequest.Get(url))
                {
                    var operation = request.Send();
                    while(!operation.isDone)
                        yield return null;

                    int responseCode = (int)request.responseCode;
                    // Mobile platforms expect 200 here and others expect 0, e.g. a desktop build
                    // needs responseCode 0 before it saves.
                    int okCode = Application.isMobilePlatform ? 200 : 0;
                    if(!request.IsError() && responseCode == okCode)
                    {
                        yield return SaveToPersistentFromMemory(request.downloadHandler.data, bundleName, hash);
                    }
                    else
                    {
                        yield return request.error.SafeToString()+", responseCode="+responseCode;
                    }
                }
            }
        }
    }
}
