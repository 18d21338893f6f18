using UnityEngine;

namespace GarraVel
{
    [ExecuteInEditMode]
    public class NormalizedPositionController : MonoBehaviour
    {
        public bool isUpdating = false;
        public Vector2 normalizedPos;
        public bool controlX, controlY;
        public Vector2 offset = Vector2.zero;

        void OnEnable()
        {
            UpdatePosition();
        }

        void Update()
        {
            UpdatePosition();
        }

        /// <summary>
        /// Does nothing while isUpdating is false, even on enable.
        /// </summary>
        void UpdatePosition()
        {
            if (!isUpdating)
            {
                return;
            }
            // Normalized values are screen fractions: x 0.5 with offset 0.1 on a 1080-pixel-wide
            // screen gives 648.
            transform.position = new Vector2(
                !controlX ? transform.position.x : (normalizedPos.x + offset.x) * Screen.width,
                !controlY ? transform.position.y : (normalizedPos.y + offset.y) * Screen.height
            );
            // Rescales the controlled axes of the resulting local position by the parent's world scale and forces local z
            // to 0; this runs after the world position is set.
            transform.localPosition = new Vector3(
                controlX ? transform.localPosition.x * transform.parent.lossyScale.x : transform.localPosition.x,
                controlY ? transform.localPosition.y * transform.parent.lossyScale.y : transform.localPosition.y,
                0);
        }
        
    }
    
}
