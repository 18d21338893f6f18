/*
 * Turns a horizontal drag on the image into a swipe callback, and a tap with little horizontal
 * movement into a click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Stories
{
    public class UISwipeImage : MonoBehaviour, IEndDragHandler, IDragHandler, IBeginDragHandler, IPointerClickHandler
    {
        public Image image;

        public System.Action swipeLeft;
        public System.Action swipeRight;
        public System.Action onClick;

        public float swipeDelta = 15.0f;

        void Awake()
        {
            // Falls back to an Image on the same object when none is assigned.
            if (image == null)
                image = GetComponent<Image>();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {

        }

        /// <summary>
        /// The EventSystem chooses its drag target by looking for IDragHandler, so without this
        /// empty method OnEndDrag would never be called.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            Vector3 moveDelta = eventData.position - eventData.pressPosition;

            // The sign of x decides the direction. With the default swipeDelta of 15, a move of
            // +20 calls swipeRight, -20 calls swipeLeft, and 10 calls neither. Vertical movement
            // is not considered.
            if (moveDelta.x > swipeDelta)
            {
                if (swipeRight != null)
                    swipeRight();
            }
            else if (moveDelta.x < -swipeDelta && swipeLeft != null)
            {
                swipeLeft();
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Vector3 moveDelta = eventData.position - eventData.pressPosition;

            // A release that moved more than swipeDelta sideways is treated as a swipe, not a
            // click. For example, a move of 20 fires no click.
            if (moveDelta.x <= swipeDelta && moveDelta.x >= -swipeDelta && onClick != null)
            {
                onClick();
            }
        }
    }
}
