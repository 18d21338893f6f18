/*
 * Empty component whose only effect is requiring a RectTransform on its GameObject.
 */
using UnityEngine;

namespace peltavik.helper
{
    [RequireComponent(typeof(RectTransform))]
    public class QSTextBoxProvider : MonoBehaviour
    {
    }
}
