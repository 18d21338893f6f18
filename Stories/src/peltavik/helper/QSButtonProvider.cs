/*
 * Sealed QSButtonBase subclass adding no members and requiring a RectTransform.
 */
using UnityEngine;

namespace peltavik.helper
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class QSButtonProvider : QSButtonBase
    {

    }
}
