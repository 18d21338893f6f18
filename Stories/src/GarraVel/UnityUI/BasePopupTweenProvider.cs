using System;
using UnityEngine;
namespace GarraVel.UnityUI
{
    /// <summary>
    /// Base tween for UI Popup which helps fix RectTransform.
    /// </summary>
    public abstract class BasePopupTweenProvider : IPopupTweenProvider
    {
        /// <summary>
        /// Begin to animate Popup when it starts to move in.
        /// </summary>
        protected abstract void MoveIn2D(
            GameObject popupGameObject,
            RectTransform popupRectTransform,
            Vector2 parentSize,
            Action onComplete = null
        );
        
        /// <summary>
        /// Begin to animate Popup when it starts to move out.
        /// </summary>
        protected abstract void MoveOut2D(
            GameObject popupGameObject,
            RectTransform popupRectTransform,
            Vector2 parentSize,
            Action onComplete = null
        );

        /// <summary>
        /// Cancel animation tween.
        /// </summary>
        protected abstract void Cancel2D(GameObject popupGameObject, RectTransform popupRectTransform);
        
        /// <summary>
        /// Initialize popup tween.
        /// </summary>
        public virtual void Initialize()
        {
        }
        
        /// <summary>
        /// Cleanup popup tween.
        /// </summary>
        public virtual void Cleanup()
        {
        }

        /// <summary>
        /// Begin to move popup in.
        /// </summary>
        public virtual void MoveIn(GameObject popupGameObject, Action onComplete)
        {
            if (popupGameObject == null)
            {
                return;
            }
            
            // The container is stretched to fill its parent so the slide distance equals the
            // parent height.
            var popupRectTransform = popupGameObject.GetOrCreateComponent<RectTransform>();
            // Assumes the container already has a parent; the manager parents it before any tween.
            var parentRectTransform = popupRectTransform.parent.GetOrCreateComponent<RectTransform>();
            var parentSize = parentRectTransform.rect.size;
            
            popupRectTransform.anchorMin = Vector3.zero;
            popupRectTransform.anchorMax = Vector3.one;
            popupRectTransform.pivot = Vector2.one * 0.5f;
            
            popupRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, parentSize.x);
            popupRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, parentSize.y);
            // Starts one parent-height below; a subclass may override this start point.
            popupRectTransform.localPosition = new Vector3(0, -parentSize.y);
            
            // Activated only after positioning so the first visible frame is already off screen.
            popupGameObject.SetActive(true);
            
            MoveIn2D(popupGameObject, popupRectTransform, parentSize, onComplete);
        }
        
        /// <summary>
        /// Begin to move popup out.
        /// </summary>
        public virtual void MoveOut(GameObject popupGameObject, Action onComplete)
        {
            if (popupGameObject == null)
            {
                return;
            }
            var popupRectTransform = popupGameObject.GetOrCreateComponent<RectTransform>();
            var parentRectTransform = popupRectTransform.parent.GetOrCreateComponent<RectTransform>();
            var parentSize = parentRectTransform.rect.size;
            
            MoveOut2D(popupGameObject, popupRectTransform, parentSize, onComplete);
        }
        
        /// <summary>
        /// Cancel popup tween.
        /// </summary>
        public virtual void Cancel(GameObject popupGameObject)
        {
            if (popupGameObject == null)
            {
                return;
            }
            var popupRectTransform = popupGameObject.GetOrCreateComponent<RectTransform>();
            Cancel2D(popupGameObject, popupRectTransform);
        }
    }
}
