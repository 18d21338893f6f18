using System.IO;

namespace GarraVel.AssetBundles
{
    /// <summary>
    /// Joins and converts paths: local paths use the file-system separator, remote ones (URLs) use
    /// '/'.
    /// </summary>
    public static class PathExtensions
    {
        private static readonly char[] separators = { '/', '\\' };

        public static string CombineLocalPath(string a, string b)
        {
            return Combine(a, b, Path.DirectorySeparatorChar);
        }

        /// <summary> With normalize, every separator in the result is made local. </summary>
        public static string CombineLocalPath(string a, string b, bool normalize)
        {
            string path = CombineLocalPath(a, b);
            return normalize ? path.ToLocalPath() : path;
        }

        public static string CombineRemotePath(string a, string b)
        {
            return Combine(a, b, '/');
        }

        /// <summary> With normalize, every separator in the result becomes '/'. </summary>
        public static string CombineRemotePath(string a, string b, bool normalize)
        {
            string path = CombineRemotePath(a, b);
            return normalize ? path.ToRemotePath() : path;
        }

        public static string ToRemotePath(this string path)
        {
            return path.Replace('\\', '/');
        }

        public static string ToLocalPath(this string path)
        {
            char separator = Path.DirectorySeparatorChar;
            return path.Replace('/', separator).Replace('\\', separator);
        }

        /// <summary>
        /// One separator between the parts, whatever separators they end or start with.
        /// </summary>
        private static string Combine(string a, string b, char separator)
        {
            if (string.IsNullOrEmpty(a))
            {
                return b;
            }
            if (string.IsNullOrEmpty(b))
            {
                return a;
            }
            return a.TrimEnd(separators) + separator + b.TrimStart(separators);
        }
    }
}
