/*
 * Component holding only a private serialized screen name, set in the inspector.
 */
using UnityEngine;

namespace peltavik.helper
{
    public class QSScreen : MonoBehaviour
    {
        [SerializeField] private string ScreenName;

    }
}
