using UnityEngine;

namespace GarraVel.Unity {
    public static class InputExtended {

        /// <summary>
        /// Check if touch or mouse button click event has been started.
        /// </summary>
        public static bool HasJustStartedTouchingOrClicked(int fingerOrButtonIndex) {
            // When touches exist, fingerOrButtonIndex selects a touch and must be below
            // Input.touchCount, otherwise GetTouch throws.
            Touch t;
            if (Input.touchCount > 0) {
                t = Input.GetTouch(fingerOrButtonIndex);
                if (t.phase == TouchPhase.Began) return true;
            }
            // Also reached when touches exist but the selected touch has not just begun.
            if (Input.GetMouseButtonDown(fingerOrButtonIndex)) return true;
            return false;
        }

        /// <summary>
        /// Get touch or mouse button position.
        /// </summary>
        /// <returns>The touch or click position.</returns>
        /// <param name="fingerOrButtonIndex">Finger or button index.</param>
        public static Vector2 GetTouchOrClickPosition(int fingerOrButtonIndex) {
            Touch t;
            if (Input.touchCount > 0) {
                // Indexing past the touch count throws. With no touch and no pressed button, (0,
                // 0) is returned.
                t = Input.touches[fingerOrButtonIndex];
                return t.position;
            }
            if (Input.GetMouseButton(fingerOrButtonIndex)) return Input.mousePosition;
            return new Vector2(0, 0);
        }
    
    }

}
