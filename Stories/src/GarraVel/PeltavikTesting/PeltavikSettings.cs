using GarraVel.PeltavikTesting;
using UnityEngine;

namespace GarraVel.PeltavikTesting
{
    /// <summary>
    /// Holds the game name used for Peltavik. The version always comes from Application.version.
    /// </summary>
    [CreateAssetMenu(menuName = "GarraVel/Peltavik/PeltavikSettings")]
    public class PeltavikSettings : ScriptableObject
    {
        public string gameName = string.Empty;

        public string ApplicationVersion { get {return Application.version;} }
    }
}
