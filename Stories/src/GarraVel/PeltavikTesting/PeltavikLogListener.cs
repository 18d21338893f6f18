/*
 * Declares an empty component with no fields or methods.
 */
using UnityEngine;

namespace GarraVel.PeltavikTesting
{
    public class PeltavikLogListener : MonoBehaviour
    {
    }
}
