using UnityEngine;
using UnityEngine.UI;

namespace GarraVel.PeltavikTesting
{
    /// <summary>
    /// Marks a text box for Peltavik reporting by name, with an optional list grouping.
    /// </summary>
    public class PeltavikTextBox : MonoBehaviour
    {
        public string textBoxName;
        public string optionalListName;
    }
}
