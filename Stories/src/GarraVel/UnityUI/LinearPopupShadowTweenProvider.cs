/*
 * Fades a popup shadow in and out linearly by animating its CanvasGroup alpha. Initialize must run
 * before Show, Hide or HideInstantly, because they use the stored shadow and canvas group. Each
 * fade is a sequence of a value tween followed by a completion call, started through
 * _currentAction on the shadow object. The shadow is activated before fading in and deactivated
 * only after a fade-out completes or on HideInstantly.
 */
using System;
using UnityEngine;
namespace GarraVel.UnityUI
{
    /// <summary>
    /// Just linear fade in and fade out popup shadow.
    ///
    /// Could be used only with popup shadow prefab from UI scene.
    /// </summary>
    public sealed class LinearPopupShadowTweenProvider : IPopupShadowTweenProvider
    {
        private readonly float _fadeInDuration;
        private readonly float _fadeOutDuration;
        private GameObject _shadow;
        private CanvasGroup _shadowCanvasGroup;
        private ActionHolder _currentAction;

        /// <summary>
        /// Tween which controls popup shadow showing and hiding. 
        /// </summary>
        public LinearPopupShadowTweenProvider(float fadeInDuration =.3f, float fadeOutDuration =.3f)
        {
            // Durations must be positive; zero or negative values throw.
            if (fadeInDuration <= 0)
            {
                throw new ArgumentOutOfRangeException("fadeInDuration", "is smaller or equal to 0");
            }
            if (fadeOutDuration <= 0)
            {
                throw new ArgumentOutOfRangeException("fadeOutDuration", "is smaller or equal to 0");
            }
            
            _fadeInDuration = fadeInDuration;
            _fadeOutDuration = fadeOutDuration;
        }
        
        public void Initialize(GameObject shadow)
        {
            _shadow = shadow;
            _shadowCanvasGroup = shadow.GetComponent<CanvasGroup>();
            if (_shadowCanvasGroup == null)
            {
                // A shadow without a CanvasGroup is rejected, since every fade writes its alpha.
                throw new MissingComponentException("CanvasGroup");
            }
            
            // The shadow starts hidden, at alpha 0 and inactive.
            HideInstantly();
        }
        
        public void Cleanup()
        {
            _currentAction.CancelAction();
            _shadow = null;
            _shadowCanvasGroup = null;
        }

        public void Show(Action onComplete = null)
        {
            FadeTo(1, _fadeInDuration, onComplete);
        }
        
        public void Hide(Action onComplete = null)
        {
            FadeTo(0, _fadeOutDuration, onComplete);
        }
        
        public void HideInstantly()
        {
            _currentAction.CancelAction();
            _shadowCanvasGroup.alpha = 0;
            _shadow.SetActive(false);
        }

        private void FadeTo(float targetValue, float duration, Action onComplete)
        {
            // Only fades toward a visible alpha activate the object; a fade-out keeps it active
            // until its final call step.
            if (targetValue > 0)
            {
                _shadow.SetActive(true);
            }
            
            // The fade starts from the current alpha with the full duration, so a Hide
            // interrupting a Show at alpha 0.5 moves from 0.5 to 0 over the whole
            // _fadeOutDuration.
            var currentValue = _shadowCanvasGroup.alpha;
            var animation = Sequence.Get(
                UpdateValue.Get(currentValue, targetValue, duration,
                    delegate(float value)
                    {
                        // This guard is needed because Cleanup clears the canvas group while a
                        // tween may still be running.
                        if (_shadowCanvasGroup != null)
                        {
                            _shadowCanvasGroup.alpha = value;
                        }
                    },
                    false
                ),
                Call.Get(
                    delegate
                    {
                        _currentAction.Cleanup();
                        // Deactivation waits until the alpha tween has finished, so the fade-out
                        // stays visible.
                        if (targetValue <= 0)
                        {
                            _shadow.SetActive(false);
                        }
                        if (onComplete != null)
                        {
                            onComplete();
                        }
                    }
                )
            );
            _currentAction.StartAction(animation, _shadow);
        }
    }
}
