/*
 * Sets the screen to rotate automatically between portrait and upside-down portrait, with both
 * landscape orientations turned off, as soon as the component awakes.
 */
using UnityEngine;

namespace GarraVel
{
    public class Autorotation : MonoBehaviour
    {
        private void Awake()
        {
            UpdateAutoRotationSettings();
        }

        private void UpdateAutoRotationSettings()
        {
            Screen.orientation = ScreenOrientation.AutoRotation;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
        }
    }
}
