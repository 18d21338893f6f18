/*
 * Profile always reads as an empty JSON object, and assigned values are discarded.
 */
using UnityEngine;

namespace peltavik.helper
{
    public class QSProfileProvider : MonoBehaviour
    {
        public string Profile { get => "{}"; set => _ = 0; }
    }
}
