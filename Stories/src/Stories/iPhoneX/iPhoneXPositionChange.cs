/*
 * In ProcessScreen, moves this object's RectTransform to the Inspector-set iPhoneXPosition; the
 * empty ApplyNotch replaces the base top inset with nothing.
 */
using UnityEngine;

namespace Stories.iPhoneX
{
    public class iPhoneXPositionChange : iPhoneXUIScreen
    {
        public Vector2 iPhoneXPosition;

        public override void ProcessScreen()
        {
            base.ProcessScreen();

            RectTransform rect = transform as RectTransform;
            rect.anchoredPosition = iPhoneXPosition;
        }

        public override void ApplyNotch()
        { }
    }
}
