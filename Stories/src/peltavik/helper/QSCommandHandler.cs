/*
 * Empty abstract MonoBehaviour base; any handling behavior comes from its subclasses.
 */
using UnityEngine;

namespace peltavik.helper
{
    public abstract class QSCommandHandler : MonoBehaviour
    {
    }
}
