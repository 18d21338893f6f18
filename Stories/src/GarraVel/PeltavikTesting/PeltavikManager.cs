/*
 * Exposes the private static instance field through Instance, alongside a reference to the
 * settings asset.
 */
using UnityEngine;
using GarraVel.PeltavikTesting;

namespace GarraVel.PeltavikTesting
{
    public class PeltavikManager : MonoBehaviour
    {
        private static PeltavikManager instance;

        public PeltavikSettings peltavikSettings;

        public static PeltavikManager Instance { get {return instance;} }
    }
}
