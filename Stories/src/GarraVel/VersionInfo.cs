/*
 * MonoBehaviour that loads the VersionInfoSource asset from Resources on Awake and keeps it. The
 * static loader can also be called without the component.
 */
using UnityEngine;

namespace GarraVel
{
    /// <summary>
    /// Component for build version access.
    /// </summary>
    public class VersionInfo : MonoBehaviour
    {
        public static readonly char[] VERSION_NUMBER_SEPARATORS = new char[] { '.' };
        public const string VERSION_INFO_SOURCE_ASSET_PATH = "Data/VersionInfo";
        protected VersionInfoSource versionInfo;

        public static VersionInfoSource GetDefaultVersionInfo()
        {
            // Null when no asset of that type exists at the path.
            return Resources.Load(VERSION_INFO_SOURCE_ASSET_PATH, typeof(VersionInfoSource)) as VersionInfoSource;
        }

        private void Awake()
        {
            versionInfo = GetDefaultVersionInfo();
            // Outside the editor a missing asset leaves the field null without any log.
            if (Application.isEditor && versionInfo == null)
            {
                Debug.LogError("Can't load version info from asset: '" + VERSION_INFO_SOURCE_ASSET_PATH + "'.");
            }
        }
    }
}
