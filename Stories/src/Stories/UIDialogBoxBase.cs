/*
 * Shared base for story dialog boxes. Init stores the typing speed, records the anchored position
 * used by UpdatePosition and hides the haze images, while subclasses supply text, show, animation
 * and skip behaviour. SetHazingEffect fades the haze images in or out and records whether the
 * effect is on and its colour. Hide turns the effect off without animation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    public abstract class UIDialogBoxBase : MonoBehaviour
    {
        public Color hazingColor { get; protected set; }

        public Action<UIDialogBoxBase> onShowComplete;

        public Vector2 childSpeakerOffset;

        public Image[] hazeEffects;

        protected Vector2 initPosition;
        protected bool hasHazingEffect;

        /// <summary>
        /// Characters per second; Init and SetCharactersPerSecond overwrite this default of 25.
        /// </summary>
        public float textCharsPerSecond = 25;

        public abstract void SetSpeakerName(string locKey);
        public abstract void SetText(string text);
        public abstract void Show(bool useLongAnimation);
        public abstract void ShowHeader(bool value);

        public virtual void Hide()
        {
            SetHazingEffect(false, false);
        }

        public virtual void Init(float textCharsPerSecond)
        {
            this.textCharsPerSecond = textCharsPerSecond;

            // Captured at Init, so UpdatePosition offsets from the layout position at that moment.
            initPosition = ((RectTransform) transform).anchoredPosition;
            foreach (var image in hazeEffects)
            {
                image.gameObject.SetActive(false);
            }
        }

        public virtual void SetCharactersPerSecond(float charactersPerSecond)
        {
            textCharsPerSecond = charactersPerSecond;
        }

        /// <summary>
        /// A child speaker shifts the box by childSpeakerOffset from the Init position; e.g. an
        /// init position of (0, 100) with an offset of (40, -20) gives (40, 80).
        /// </summary>
        public virtual void UpdatePosition(bool isChild)
        {
            ((RectTransform) transform).anchoredPosition = !isChild ? initPosition : initPosition + childSpeakerOffset;
        }

        public virtual void SetHazingEffect(bool value, bool animate, Color? color = null)
        {
            foreach (var image in hazeEffects)
            {
                image.gameObject.SetActive(value);

                var colorTween = image.GetComponent<TweenImageColor>();
                var movementTween = image.GetComponent<TweenScale>();
                if (colorTween != null)
                {
                    if (value)
                    {
                        // Turning on again with the colour already in place returns without
                        // restarting the tween or changing the stored state.
                        if (hasHazingEffect && hazingColor == color.Value)
                        {
                            return;
                        }

                        colorTween.endColor = color.Value;
                        // The fade starts from the image's current colour, so a change of colour
                        // blends from what is already on screen.
                        colorTween.startColor = image.color;

                        colorTween.Reset();
                        if (animate)
                        {
                            colorTween.StartIn();
                        }
                        else
                        {
                            colorTween.FastForwardIn(false);
                        }
                    }
                    else
                    {
                        // Turning off when no haze is recorded returns before touching the tween
                        // or the stored state.
                        if (!hasHazingEffect)
                        {
                            return;
                        }

                        colorTween.startColor = image.color;
                        // Fading out keeps the RGB values and tweens alpha to 0.
                        colorTween.endColor = new Color(image.color.r, image.color.g, image.color.b, 0);

                        if (animate)
                        {
                            colorTween.StartIn();
                        }
                        else
                        {
                            colorTween.FastForwardIn(false);
                        }
                    }
                }

                if (movementTween)
                {
                    if (value)
                    {
                        movementTween.StartIn();
                    }
                    else
                    {
                        movementTween.Stop(false, false);
                    }
                }
            }

            // A null colour keeps the previously stored hazingColor, as when switching the effect
            // off.
            if (color != null)
            {
                hazingColor = color.Value;
            }

            hasHazingEffect = value;
        }

        public abstract bool IsAnimating();

        public abstract void SkipAnimations();

        public virtual void SetBookmark(bool isPlaced, bool animate)
        {
        }
    }
}
