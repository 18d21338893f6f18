using UnityEngine;
using UnityEngine.Assertions;

namespace GarraVel.PeltavikTesting
{
    /// <summary>
    /// Describes a screen for Peltavik. Priority, which is expected in the range 0 to 10, decides
    /// which screen counts as the top one.
    /// </summary>
    public class PeltavikUniversalScreenInfo : MonoBehaviour
    {
        [Header("Settings")]
        [Tooltip("Screen name that will be reported in Peltavik")]
        public string screenName;
        [Tooltip("AutoUpdateButtons perform extra checking for new/missing buttons every second, should be used for the screens when things may change in time - for more static cases this could be disabled")]
        public bool autoUpdateButtonsEachSecond = false;

        [Tooltip("Priority is used for determining which screen (popup) is on the top. In some cases top screen will block everything beneath, and it is determined by the priority variable. We assume 0-10 prioryty range.")]
        public int priority = 5;
        /// <summary>
        /// When set, visible screens with a lower priority are not reported.
        /// </summary>
        [Tooltip("LockEverythingBelow determines if we do not report any other screen which is visible, but has lower priority than this")]
        public bool lockEverythingBelow = true;
    }
}
