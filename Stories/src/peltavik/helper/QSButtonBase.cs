using UnityEngine;

namespace peltavik.helper
{
    /// <summary>
    /// Base class for Peltavik buttons. CheckVisibility is serialized for the inspector only.
    /// </summary>
    public abstract class QSButtonBase : MonoBehaviour
    {
        [SerializeField]
        private bool CheckVisibility;
    }
}
