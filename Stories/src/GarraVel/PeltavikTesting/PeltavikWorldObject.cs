/*
 * Inspector data for reporting a world object, rather than a UI element, as a tappable button: the
 * camera that projects it to the screen, its name, an optional list name and a tap size.
 */
using UnityEngine;

namespace GarraVel.PeltavikTesting
{
    public class PeltavikWorldObject : MonoBehaviour
    {
        [Tooltip("WorldCamera is a reference that has to be set by user, to determine proper position on the screen while reporting button to Peltavik system")]
        public Camera worldCamera;
        [Tooltip("ButtonName is the name by which this button will be recognizable in Peltavik system")]
        public string buttonName;
        [Tooltip("Optional ListName is a name for a list containing same set of buttons - for example some scroll lists with big amount of instantiated, same buttons")]
        public string optionalListName;
        [Tooltip("Size of a clickable button, should not be bigger than real world object that is simulates to tap")]
        public int size = 20;

    }
}
