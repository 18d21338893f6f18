/*
 * Asset data holding the version text, revision and bundle identifier, plus a lazily parsed
 * numeric form of the version. GetVersionNumber and GetVersionCode both run Parse on first use,
 * then return cached results held in non-serialized fields.
 */
using System.Text.RegularExpressions;
using UnityEngine;

namespace GarraVel
{
    /// <summary>
    /// Scriptable object class for version code and version name access.
    /// </summary>
    public class VersionInfoSource : ScriptableObject
    {
        public string version;
        public string revision;
        public string bundleIdentifier;
        [System.Obsolete]
        public int revisionNumber;
        [System.NonSerialized]
        private string versionNumber;
        [System.NonSerialized]
        private int versionCode;
        [System.NonSerialized]
        private bool parsed;

        /// <summary>
        /// Text after the last dot, or the whole identifier when it has none; e.g. "a.b.Game" gives
        /// "Game".
        /// </summary>
        public string bundleAppName { get { return this.bundleIdentifier.Substring(this.bundleIdentifier.LastIndexOf('.') + 1); } }

        /// <summary>
        /// Returns the version followed by the revision in brackets, marked as debug in debug builds.
        /// </summary>
        public string GetVersionText()
        {
            string t = this.version + " (" + this.revision + ")";
            if (UnityEngine.Debug.isDebugBuild) t += " debug";
            return t;
        }

        public string GetVersionNumber()
        {
            if (!parsed)
            {
                Parse();
            }

            return versionNumber;
        }

        public int GetVersionCode()
        {
            if (!parsed)
            {
                Parse();
            }

            return versionCode;
        }

        private void Parse()
        {
            versionNumber = string.Empty;
            versionCode = 0;
            // Set before parsing and never cleared, so later changes to version aren't picked up.
            // The cache fields aren't serialized, so a freshly loaded asset parses again.
            parsed = true;

            char[] _verSeparators = VersionInfo.VERSION_NUMBER_SEPARATORS;

            // The first run of dotted digits wins: "v2.10 beta" yields "2.10". No match leaves an
            // empty string and 0.
            Match m = Regex.Match(version, "([0-9]+(\\.[0-9]+)*)");
            if (m.Success)
            {
                versionNumber = m.Groups[0].Value;

                string[] versions = versionNumber.Split(_verSeparators, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < versions.Length; i++)
                {
                    // Each part shifts the code two decimal places, so "1.2.3" gives
                    // ((1*100)+2)*100+3 = 10203.
                    versionCode *= 100;
                    versionCode += int.Parse(versions[i]);
                }
            }
        }
    }
}
