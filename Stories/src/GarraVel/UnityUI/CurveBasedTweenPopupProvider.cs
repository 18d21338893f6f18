/*
 * Slides a popup container between a point one parent-height above its resting place and the
 * resting place itself, driven by an animation curve over normalized time. MoveIn2D and MoveOut2D
 * store the start and end points, the duration, the curve, the target and the completion callback
 * in shared fields, then schedule UpdateAnimation on the Scheduler. UpdateAnimation runs each tick
 * until the duration elapses, and then unschedules itself and invokes the callback. Because the
 * fields are shared, a later MoveIn2D or MoveOut2D call replaces the target and callback of an
 * earlier one. Cancel2D only unschedules the tick and never invokes the callback.
 */
using System;
using UnityEngine;
namespace GarraVel.UnityUI
{
    /// <summary>
    /// Fully customizeable popup tween provider based on animation curves.
    /// </summary>
    public sealed class CurveBasedTweenPopupProvider : BasePopupTweenProvider
    {
        // Animation curves.
        private readonly AnimationCurve inAnimation;
        private readonly AnimationCurve outAnimation;
        private readonly float moveInDuration;
        private readonly float moveOutDuration;
        
        /// <summary>
        /// Tween which controls popup showing and hiding.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public CurveBasedTweenPopupProvider(
            AnimationCurve inAnimation,
            AnimationCurve outAnimation,
            float moveInDuration = 0.5f,
            float moveOutDuration = 0.5f)
        {
            if (inAnimation == null)
            {
                throw new ArgumentOutOfRangeException("inAnimation", "is null");
            }
            
            if (outAnimation == null)
            {
                throw new ArgumentOutOfRangeException("outAnimation", "is null");
            }
            
            // Durations must be positive because UpdateAnimation divides elapsed time by them.
            if (moveInDuration <= 0)
            {
                throw new ArgumentOutOfRangeException("moveInDuration", "is smaller or equal to 0");
            }
            
            if (moveOutDuration <= 0)
            {
                throw new ArgumentOutOfRangeException("moveOutDuration", "is smaller or equal to 0");
            }
            
            this.inAnimation = inAnimation;
            this.outAnimation = outAnimation;
            this.moveInDuration = moveInDuration;
            this.moveOutDuration = moveOutDuration;
        }
        
        protected override void MoveIn2D(GameObject popupGameObject, RectTransform popupRectTransform, Vector2 parentSize, Action onComplete = null)
        {
            // The base MoveIn has already sized the container to the parent, so the popup starts
            // one full parent height above zero and slides down to the origin.
            popupRectTransform.localPosition = 
                    animStartPosition = new Vector3(0, parentSize.y);
            animEndPosition = Vector3.zero;
            
            animTimeSoFar = 0;
            animTimeTotal = moveInDuration;
            
            currentAnimation = inAnimation;

            this.popupRectTransform = popupRectTransform;
            this.onComplete = onComplete;
            
            Scheduler.Instance.Schedule(UpdateAnimation);
        }
        
        protected override void MoveOut2D(GameObject popupGameObject, RectTransform popupRectTransform, Vector2 parentSize, Action onComplete = null)
        {
            // Move-out starts wherever the popup currently sits, so interrupting a move-in still
            // produces a continuous slide upward.
            animStartPosition = popupRectTransform.localPosition;
            animEndPosition = new Vector3(0, parentSize.y);
            
            animTimeSoFar = 0;
            animTimeTotal = moveOutDuration;
            
            currentAnimation = outAnimation;
            
            this.popupRectTransform = popupRectTransform;
            this.onComplete = onComplete;
            
            Scheduler.Instance.Schedule(UpdateAnimation);
        }
        
        protected override void Cancel2D(GameObject popupGameObject, RectTransform popupRectTransform)
        {
            Scheduler.Instance.Unschedule(UpdateAnimation);
        }
        
        private void UpdateAnimation()
        {
            // If the target has been destroyed, the tick stops without calling onComplete.
            if (popupRectTransform == null)
            {
                Scheduler.Instance.Unschedule(UpdateAnimation);
                return;
            }

            animTimeSoFar += Time.smoothDeltaTime;
            
            // The curve's value scales the start-to-end offset. For example, with a parent height
            // of 800 on move-in, 0.25 s into 0.5 s the curve is evaluated at 0.5; if it returns
            // 0.5, y = 800 + 0.5 × (0 − 800) = 400.
            popupRectTransform.localPosition = animStartPosition +
                currentAnimation.Evaluate(animTimeSoFar / animTimeTotal) * (animEndPosition - animStartPosition);
            
            // The last tick can pass a ratio slightly above 1, so the popup lands exactly on the
            // end point only if the curve yields 1 there.
            if (animTimeSoFar >= animTimeTotal)
            {
                Scheduler.Instance.Unschedule(UpdateAnimation);
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }

        private RectTransform popupRectTransform;
        private AnimationCurve currentAnimation;
        private Vector3 animStartPosition;
        private Vector3 animEndPosition;
        private float animTimeSoFar;
        private float animTimeTotal;
        private Action onComplete;
    }
}
