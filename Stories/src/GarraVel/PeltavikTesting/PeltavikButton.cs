/*
 * Inspector data naming a UI button for Peltavik reports: a required name, an optional list name
 * with optional index suffixing, an optional RectTransform that sets the reported size, and Text
 * labels joined by a separator. The class declares fields only, no methods.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace GarraVel.PeltavikTesting
{
    /// <summary>
    /// Marks a UI button so it can be reported to the Peltavik testing system under a given name.
    /// </summary>
    public class PeltavikButton : MonoBehaviour
    {
        [Header("Required:")]
        [Tooltip("ButtonName is the name by which this button will be recognizable in Peltavik system")]
        public string buttonName;

        [Header("Optional:")]
        [Tooltip("Optional ListName is a name for a list containing same set of buttons - for example some scroll lists with big amount of instantiated, same buttons")]
        public string optionalListName;
        [Tooltip("Optional ListAddIndex - checking this option will add a index to each button name if ListName is also defined. Than the name for all buttons will be unique, determined by the position on the list - ButtonName_00, ButtonName_01 etc.")]
        public bool optionalListAddIndex = true;
        [Tooltip("Optional CustomRectTransform - should be used if you want to specify custom node for button size purposes")]
        public RectTransform customRectTransform;

        [Header("Optional labels:")]
        [Tooltip("One or more labels that text will be used for raporting to VGRAT")]
        public List<Text> labels = new List<Text>();
        [Tooltip("If using more than one label (above) it will be used for combining them")]
        public string labelSeparator = ": ";

        //for using with ListAddIndex
        [HideInInspector]
        private bool customIndex = false;
        [HideInInspector]
        private string customIndexString = null;

        //for private use
        private Selectable selectable;
    }
}
