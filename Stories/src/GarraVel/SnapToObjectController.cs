/*
 * Moves this object to the point at fraction normalizedPathFactor on the line from source to
 * target, on the chosen axes only, then sets local z to 0. This runs on enable and every frame, in
 * edit mode too, while isUpdating is set.
 */
using UnityEngine;

namespace GarraVel
{
    [ExecuteInEditMode]
    public class SnapToObjectController : MonoBehaviour
    {
        public Transform source;
        public Transform target;
        public float normalizedPathFactor;
        public bool isUpdating;
        public bool controlX, controlY, controlZ;
        private bool _isLastChanceToUpdate = true;

        void OnEnable()
        {
            UpdatePositionSafely();
        }

        void Update()
        {
            // _isLastChanceToUpdate grants one more move on the first frame after isUpdating is
            // cleared, and is armed again once isUpdating is set.
            if (!isUpdating && _isLastChanceToUpdate)
            {
                _isLastChanceToUpdate = false;
                UpdatePosition();
            }
            else if (isUpdating && !_isLastChanceToUpdate)
            {
                _isLastChanceToUpdate = true;
            }
            
            UpdatePositionSafely();
        }

        void UpdatePositionSafely()
        {
            if (!isUpdating)
            {
                return;
            }
            UpdatePosition();
        }

        void UpdatePosition()
        {
            // t is not clamped: source (0,0,0), target (10,0,0) and t 1.5 give (15,0,0).
            Vector3 targetPos = LerpWithoutClamp(source.position, target.position, normalizedPathFactor);
            transform.position = new Vector3(
                !controlX ? transform.position.x : targetPos.x,
                !controlY ? transform.position.y : targetPos.y,
                !controlZ ? transform.position.z : targetPos.z
            );

            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
        }

        Vector3 LerpWithoutClamp(Vector3 A, Vector3 B, float t)
        {
            return A + (B - A) * t;
        }
    }
}
