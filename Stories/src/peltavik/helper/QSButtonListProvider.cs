/*
 * Component holding only a private serialized list name, set in the inspector.
 */
using UnityEngine;

namespace peltavik.helper
{
    public class QSButtonListProvider : MonoBehaviour
    {
        [SerializeField] private string ListName;
    }
}
