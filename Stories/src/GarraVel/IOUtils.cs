/*
 * Path, URL and file-system helpers built on System.IO and Unity's Application and Debug. Most
 * Safe methods wrap one File or Directory call, catch only IOException and its subclasses,
 * optionally log, and return false, null, an empty array or DateTime.MinValue instead of throwing;
 * other exception types still propagate. A file's update time is the later of its UTC creation and
 * last-write times. SortByUpdateTime and LimitFilesToLatest use it to order paths oldest first and
 * delete the oldest beyond a limit.
 */
using GarraVel;
using System;
using System.IO;
using UnityEngine;


namespace GarraVel
{
    public static class IOUtils {

        public const string UNITY_DIRECTORY_SEPARATOR = "/";
        public const char UNITY_DIRECTORY_SEPARATOR_CHAR = '/';

        public readonly static string[] ALL_SUPPORTED_DIRECTORY_SEPARATORS = new string[] { UNITY_DIRECTORY_SEPARATOR, @"\" };
        public readonly static char[] ALL_SUPPORTED_DIRECTORY_SEPARATOR_CHARS = new char[] { UNITY_DIRECTORY_SEPARATOR_CHAR, '\\' };

        /// <summary>
        /// Joins with "/" unless a already ends or b already starts with one: ("a","b") gives "a/b"
        /// and ("a/","b") gives "a/b"; if either side is null or empty, the other is returned
        /// unchanged.
        /// </summary>
        public static string CombineUnityPath(string a, string b) {
            var aL = !string.IsNullOrEmpty(a) ? a.Length : 0;
            var bL = !string.IsNullOrEmpty(b) ? b.Length : 0;
            if (aL > 0 && bL > 0) {
                if (a[aL - 1] == UNITY_DIRECTORY_SEPARATOR_CHAR || b[0] == UNITY_DIRECTORY_SEPARATOR_CHAR)
                    return a + b;
                return a + UNITY_DIRECTORY_SEPARATOR_CHAR + b;
            }
            return aL > 0 ? a : b;
        }

        public static string FormGetURL(string basePath, string[] keys, string[] values) {
            if (keys.Length != values.Length) throw new System.ArgumentException("Keys and values arrays must have this same length.");

            if (keys.Length <= 0) return basePath;

            var result = basePath + "?";
            var s = string.Empty;

            for (int i = 0, count = keys.Length; i < count; i++) {
                result += s;
                result += WWW.EscapeURL(keys[i]);
                result += "=";
                result += WWW.EscapeURL(values[i]);
                // Pairs after the first are joined with "&".
                s = "&";
            }

            return result;
        }

        /// <summary>
        /// Creates each level in turn rather than in one call, and accepts both separators.
        /// </summary>
        public static void CreateDirectory(string path) {
            if (Directory.Exists(path))
                return;

            var parts = path.Split(ALL_SUPPORTED_DIRECTORY_SEPARATOR_CHARS);

            if (parts.Length > 0) {
                var current = parts[0];
                // A leading separator yields an empty first part, so the root is seeded with a
                // separator character taken from the path; e.g. "/a/b" splits to "", "a", "b" and
                // is built as "/", "/a", "/a/b".
                if (current.Length == 0) {

                    var lid = path.LastIndexOfAny(ALL_SUPPORTED_DIRECTORY_SEPARATOR_CHARS);
                    current = path.Substring(lid, 1);
                }

                var i = 1;
                var l = parts.Length;

                while (true) {
                    try {
                        if (!Directory.Exists(current)) {
                            Directory.CreateDirectory(current);
                        }
                    }
                    catch (UnauthorizedAccessException ex) {
                        if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
                            Debug.LogException(ex);
                    }
                    // Exits after the last part has been tried; an empty trailing part from a
                    // final separator combines to the same path.
                    if (i >= l) break;

                    current = Path.Combine(current, parts[i++]);
                }
            }
        }

        /// <summary>
        /// Deletes the directory with its contents, then recreates it empty; IOExceptions from
        /// either step are ignored and not reported.
        /// </summary>
        public static void CleanDirectory(string path) {

            try {
                if (Directory.Exists(path))
                    Directory.Delete(path, true);

            }
            catch (System.IO.IOException) {

            }

            try {
                CreateDirectory(path);
            }
            catch (System.IO.IOException) {

            }
        }

        /// <summary>
        /// Case-insensitive suffix test on the whole path; "img.PNG" matches ".png", and an empty
        /// extension always matches.
        /// </summary>
        public static bool HasPathOneOfExtensions(string path, params string[] extensions) {
            int pathLength = path.Length;
            for (int i = 0, count = extensions.Length; i < count; i++) {
                int length = extensions[i].Length;
                if (pathLength >= length) {
                    if (string.Compare(extensions[i], 0, path, pathLength - length, length, StringComparison.OrdinalIgnoreCase) == 0) {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool SafeSaveFile(string path, byte[] data, bool verboseLog = false) {
            return false;
        }

        /// <summary>
        /// Returns null when the read throws an IOException, so callers must check for null.
        /// </summary>
        public static byte[] SafeLoadFile(string path, bool verboseLog = false) {

            try { return File.ReadAllBytes(path); }
            catch (System.IO.IOException ex) {
                if (verboseLog) Debug.LogError("File '" + path + "' read fail with exception: " + ex);
            }

            return null;
        }

        public static bool SafeSaveFile(string path, string[] lines, bool verboseLog = false) {

            try { File.WriteAllLines(path, lines); }
            catch (System.IO.IOException ex) {
                if (verboseLog) Debug.LogError("File '" + path + "' write fail with exception: " + ex);
                return false;
            }

            return true;
        }

        public static bool SafeSaveFile(string path, string text, bool verboseLog = false) {

            try { File.WriteAllText(path, text); }
            catch (System.IO.IOException ex) {
                if (verboseLog) Debug.LogError("File '" + path + "' write fail with exception: " + ex);
                return false;
            }
            return true;
        }

        public static bool SafeFileDelete(string path, bool verboseError = false) {

            try { File.Delete(path); }
            catch (System.IO.IOException ex) {
                if (verboseError) Debug.LogError("Removing file '" + path + "' fail with exception: " + ex);
                return false;
            }
            return true;
        }

        public static bool SafeFileCopy(string pathSource, string pathDestination, bool overwrite = false, bool verboseError = false) {

            try { File.Copy(pathSource, pathDestination, overwrite); }
            catch (System.IO.IOException ex) {
                if (verboseError) Debug.LogError(string.Format("File copy from '{0}' to '{1}' fail with exception: {2}", pathSource, pathDestination, ex.Message));
                return false;
            }
            return true;
        }

        public static string[] SafeGetDirectoryFiles(string path, bool verboseError = false) {
            try { return Directory.GetFiles(path); }
            catch (System.IO.IOException ex) {
                if (verboseError) Debug.LogException(ex);
            }
            return new string[0];
        }

        public static string[] SafeGetDirectoryFiles(string path, string searchPattern, bool verboseError = false) {
            try { return Directory.GetFiles(path, searchPattern); }
            catch (System.IO.IOException ex) {
                if (verboseError) Debug.LogException(ex);
            }
            return new string[0];
        }

        public static DateTime SafeGetFileUpdateTime(string path, bool verboseError = false) {
            try {
                var fileInfo = new FileInfo(path);
                var time = fileInfo.UpdateTime();
                return time;
            }
            catch (System.IO.IOException ex) {
                if (verboseError) Debug.LogException(ex);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Takes the later of the last-write and creation times, both in UTC.
        /// </summary>
        public static DateTime UpdateTime(this FileInfo fileInfo) {
            var lastWrite = fileInfo.LastWriteTimeUtc;
            var creation = fileInfo.CreationTimeUtc;
            var time = lastWrite > creation ? lastWrite : creation;
            return time;
        }

        #region url & path

        /// <summary>
        /// The trailing separator makes Uri treat basePath as a directory; without it, the last
        /// base segment is treated as a file and reappears in the result.
        /// </summary>
        public static string MakeRelativePath(string basePath, string absolutePath) {
            if (!basePath.EndsWith("/") && !basePath.EndsWith("\\")) {
                basePath += "/";
            }

            Uri baseUri = new Uri(basePath);
            Uri yourAbsolutePath = new Uri(absolutePath);
            var yourRelativeUri = baseUri.MakeRelativeUri(yourAbsolutePath);
            return yourRelativeUri + "";
        }

        /// <summary>
        /// Empty segments from leading, trailing or doubled separators are dropped, e.g. "/a//b/"
        /// gives "a", "b".
        /// </summary>
        public static string[] SplitPath(string path) {
            return path.Split(ALL_SUPPORTED_DIRECTORY_SEPARATOR_CHARS, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string TrimPath(string path) {
            return path.Trim(ALL_SUPPORTED_DIRECTORY_SEPARATOR_CHARS);
        }

        /// <summary>
        /// Escapes only spaces and tabs; GetURLForPath and GetPathForURL use this pair, so those
        /// two characters round-trip.
        /// </summary>
        public static string EscapeForURL(string value) {
            return value.Replace(" ", "%20").Replace("\t", "%09");
        }

        public static string UnescapeFromURL(string value) {
            return value.Replace("%20", " ").Replace("%09", "\t");
        }

        public static string GetURLForPath(string path) {
            if (path.Contains("://")) return path;
            return "file" + "://" + EscapeForURL(path);

        }

        public static string GetPathForURL(string path) {

            const string SCHEME = "://";

            var start = path.IndexOf(SCHEME);

            if (start < 0) {
                return path;
            }

            return UnescapeFromURL(path.Substring(start + SCHEME.Length));

        }

        public static string GetStreamingAssetsPath(string relativePath) {
            return Path.Combine(Application.streamingAssetsPath, relativePath);
        }

        #endregion
        #region files

        /// <summary>
        /// Sorts the caller's array in place, oldest first. A file whose time cannot be read keeps
        /// DateTime.MinValue and sorts to the front.
        /// </summary>
        public static void SortByUpdateTime(string[] paths, bool verboseError = false) {
            int count = paths.Length;
            if (count < 2)
                return;

            var times = new DateTime[count];
            for (int i = 0; i < count; i++) {
                try {
                    var fileInfo = new FileInfo(paths[i]);
                    var time = fileInfo.UpdateTime();
                    times[i] = time;
                }
                catch (IOException ex) {
                    if (verboseError) Debug.LogException(ex);
                }
            }

            // Sorts the times as keys and reorders the paths in step with them.
            Array.Sort(times, paths);

        }

        /// <summary>
        /// Keeps the maximum newest files and deletes the rest; e.g. five paths with maximum 3
        /// deletes the two oldest. The passed array is reordered as a side effect.
        /// </summary>
        public static void LimitFilesToLatest(string[] paths, int maximum, bool verboseError = false, bool useCreationTimeInsteadOfLastModificationTime = false) {
            if (maximum < 1)
                throw new ArgumentOutOfRangeException("maximum", "must be bigger than 0");

            if (paths == null || paths.Length <= maximum)
                return;

            // The creation-time branch orders by File.GetCreationTimeUtc alone; the default branch
            // uses UpdateTime, and its read errors are not logged.
            if (useCreationTimeInsteadOfLastModificationTime)
                Array.Sort(Array.ConvertAll(paths, File.GetCreationTimeUtc), paths);
            else
                SortByUpdateTime(paths, false);

            // After the ascending sort the oldest files are at the front, so the first Length
            // minus maximum entries are deleted.
            for (int i = 0, removedCount = paths.Length - maximum; i < removedCount; i++) {
                SafeFileDelete(paths[i], verboseError);
            }

        }

        #endregion

    }

}
