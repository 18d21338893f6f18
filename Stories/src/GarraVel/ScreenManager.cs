/*
 * Checks the screen shape on each FixedUpdate, in edit mode too. On a portrait/landscape change it
 * forces canvases to update, raises OrientationChanged at once, and raises
 * OrientationChangedFrameLate from a coroutine at the end of that frame. The static ratio
 * constants and Ratio give width over height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GarraVel
{
    [ExecuteInEditMode]
    public class ScreenManager : MonoBehaviour
    {
        public enum Orientation { PORTRAIT, LANDSCAPE };
        public delegate void OrientationChangedEventHandler(Orientation orientation);

        public event OrientationChangedEventHandler OrientationChanged;
        public event OrientationChangedEventHandler OrientationChangedFrameLate;

        void OnScreenOrientationChanged(Orientation orientation)
        {
            if (OrientationChanged == null)
                return;
            OrientationChanged(orientation);
        }

        /// <summary>
        /// Starts as PORTRAIT, so a landscape screen raises both events on the first FixedUpdate.
        /// </summary>
        private Orientation _orientation;

        public Orientation GetCurrentOrientation()
        {
            // A square screen counts as portrait.
            return (Screen.width > Screen.height) ? Orientation.LANDSCAPE : Orientation.PORTRAIT;
        }
    
        void FixedUpdate()
        {
            Orientation o = GetCurrentOrientation();
            if (o != _orientation)
            {
                _orientation = o;
                // Canvases are rebuilt before the immediate event, so its handlers see the new
                // size.
                Canvas.ForceUpdateCanvases();
                OnScreenOrientationChanged(_orientation);

                StartCoroutine(InformOrientationChangedFrameLate());
            }
        }

        IEnumerator InformOrientationChangedFrameLate()
        {
            // Sends the orientation stored at the end of the frame, after rendering.
            yield return new WaitForEndOfFrame();
            if (OrientationChangedFrameLate != null)
            {
                OrientationChangedFrameLate(_orientation);
            }
        }

        /// <summary>
        /// E.g. 1920x1080 gives Ratio 1.78, equal to RatioLandscapeHD.
        /// </summary>
        public static float RatioPortaitHD { get { return (9f / 16f); } }
        public static float RatioPortaitTraditional { get { return (3f / 4f); } }

        public static float RatioLandscapeHD { get { return (16f / 9f); } }
        public static float RatioLandscapeTraditional { get { return (4f / 3f); } }

        public float Ratio
        {
            get
            {
                return (float)Screen.width / (float)Screen.height;
            }
        }
    }
}
