/*
 * Controls how one story character looks on screen, drawn either as a UI image (Image or RawImage)
 * or as a Spine skeleton graphic. Init finds the scale and color tweens on the assigned renderer.
 * SetHighlight, ZoomIn, ZoomOut, FadeIn and FadeOut then start, skip or reset those tweens:
 * running them In gives the dimmed look, and running them Out or resetting them gives the
 * highlighted look. FadeIn and FadeOut report when a fade ends through onFadeComplete. For the
 * multi-object Spine renderer, SetAsMasked writes a stencil value into each renderer's material,
 * and it is applied again later while those renderers are still being created.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine.Unity.Modules;
using System;
using System.Collections.Generic;

namespace Stories
{
    /// <summary>
    /// Init must run before the highlight and zoom methods, because they use the tween references
    /// that Init fills in.
    /// </summary>
    public class UICharacter : MonoBehaviour
    {
        /// <summary>
        /// A concrete, non-generic subclass of the generic dictionary, so that Unity can serialize
        /// a map from Mood to AnimationData; no method here reads it.
        /// </summary>
        [Serializable]
        public class MoodAnimationDictionary : GarraVel.SerializableDict<Mood, UICharacter.AnimationData> 
        {
        };

        /// <summary>
        /// Inactive scale that SetCharacterSize uses for CharacterSize.NORMAL; CHILD uses 1 and
        /// MAX_HEIGHT uses inactiveMaxHeightScale.
        /// </summary>
        public float inactiveNormalScale = 0.97f;
        public float inactiveMaxHeightScale = 0.94f;

        /// <summary>
        /// Called with this character by OnFadeComplete when the image or Spine fade tween
        /// finishes; the container assigns a new handler before each fade.
        /// </summary>
        public Action<UICharacter> onFadeComplete;
        public Image image;
        public RawImage rawImage;
        public SkeletonGraphic spineObject;
        public SkeletonGraphicMultiObject spineMultiObject;

        public TweenScale zoomCharacterTween;

        /// <summary>
        /// Set by Init from the Image or RawImage; it stays null when neither is assigned or the
        /// object has no TweenScale.
        /// </summary>
        protected TweenScale imageTweenScale = null;
        public TweenImageColor imageTweenColor;
        /// <summary>
        /// Init does not look up the fade tweens, so they must be assigned in the inspector; the
        /// fades use the image one when it is present and the Spine one otherwise.
        /// </summary>
        public TweenImageColor imageTweenFade;
        
        protected TweenScale spineObjectTweenScale = null;
        public TweenSkeletonGraphicColor spineObjectTweenColor;
        public TweenSkeletonGraphicColor spineObjectTweenFade;

        /// <summary>
        /// Starts as true, so a first SetHighlight(true) returns at once and a first
        /// SetHighlight(false) does run.
        /// </summary>
        protected bool isHighlighted = true;

        protected bool inited = false;

        protected bool isMasked = false;

        [Serializable]
        public struct AnimationData
        {
            public AnimationReferenceAsset animationIn;
            public string animationInByName;
            public AnimationReferenceAsset animationOut;
            public string animationOutByName;
            public float delayTime;
        }

        public List<AnimationReferenceAsset> testAnimations = new List<AnimationReferenceAsset>();

        protected int currentTestAnimation = 0;

        /// <summary>
        /// The pending retry of SetAsMasked; the token passed to Abort cancels only that scheduled
        /// call.
        /// </summary>
        protected GarraVel.Sequence delayedCall;
        protected ulong delayedCallToken;

        /// <summary>
        /// The renderer count that Update saw last, used to notice when the Spine object creates
        /// new renderers.
        /// </summary>
        protected int canvasRendererCount = 0;

        protected CharacterSize size;

        /// <summary>
        /// Runs once, and later calls return immediately. If both image and rawImage are assigned,
        /// the rawImage tweens overwrite the image ones; in the same way, spineMultiObject
        /// overrides spineObject.
        /// </summary>
        public void Init()
        {
            if (inited)
            {
                return;
            }

            if (image != null)
            {
                imageTweenScale = image.GetComponent<TweenScale>();
                imageTweenColor = image.GetComponent<TweenImageColor>();
            }

            if (rawImage != null)
            {
                imageTweenScale = rawImage.GetComponent<TweenScale>();
                imageTweenColor = rawImage.GetComponent<TweenImageColor>();
            }

            if (spineObject != null)
            {
                spineObjectTweenScale = spineObject.GetComponent<TweenScale>();
                spineObjectTweenColor = spineObject.GetComponent<TweenSkeletonGraphicColor>();
            }

            if (spineMultiObject != null)
            {
                spineObjectTweenScale = spineMultiObject.GetComponent<TweenScale>();
                spineObjectTweenColor = spineMultiObject.GetComponent<TweenSkeletonGraphicColor>();
            }

            inited = true;
        }
        
        /// <summary>
        /// value false dims the character by running the color tweens In, plus the scale tweens
        /// when changeScale is true. value true brings it back by running them Out, or by calling
        /// Reset when skipTween is set. skipTween jumps straight to the end instead of animating. A
        /// call with the current value returns at once, so a running tween is not restarted.
        /// </summary>
        public void SetHighlight(bool value, bool skipTween = false, bool changeScale = true)
        {
            if (value == isHighlighted)
            {
                return;
            }

            isHighlighted = value;

            if (!value)
            {
                if (skipTween)
                {
                    if (image != null || rawImage != null)
                    {
                        imageTweenColor.FastForwardIn();
                        if (changeScale && imageTweenScale != null)
                        {
                            imageTweenScale.FastForwardIn();
                        }
                    }

                    if (spineObject != null || spineMultiObject != null)
                    {
                        spineObjectTweenColor.FastForwardIn();
                        if (changeScale == true)
                        {
                            spineObjectTweenScale.FastForwardIn();
                        }
                    }
                }
                else
                {
                    if (image != null || rawImage != null)
                    {
                        imageTweenColor.StartIn();
                        if (changeScale && imageTweenScale != null)
                        {
                            imageTweenScale.StartIn();
                        }
                    }

                    if (spineObject != null || spineMultiObject != null)
                    {
                        spineObjectTweenColor.StartIn();
                        if (changeScale == true)
                        {
                            spineObjectTweenScale.StartIn();
                        }
                    }
                }
            }
            else
            {
                if (skipTween)
                {
                    if (image != null || rawImage != null)
                    {
                        imageTweenColor.Reset();
                        if (changeScale && imageTweenScale != null)
                        {
                            imageTweenScale.Reset();
                        }
                    }

                    if (spineObject != null || spineMultiObject != null)
                    {
                        spineObjectTweenColor.Reset();
                        if (changeScale == true)
                        {
                            spineObjectTweenScale.Reset();
                        }
                    }
                }
                else
                {
                    if (image != null || rawImage != null)
                    {
                        imageTweenColor.StartOut();
                        if (changeScale && imageTweenScale != null)
                        {
                            imageTweenScale.StartOut();
                        }
                    }

                    if (spineObject != null || spineMultiObject != null)
                    {
                        spineObjectTweenColor.StartOut();
                        if (changeScale == true)
                        {
                            spineObjectTweenScale.StartOut();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the color tweens Out, the same direction as SetHighlight(true), so the zoomed
        /// character shows its highlighted color; isHighlighted is not changed.
        /// </summary>
        public void ZoomIn()
        {
            zoomCharacterTween.StartIn();

            if (imageTweenColor != null)
            {
                imageTweenColor.StartOut();
            }

            if (spineObjectTweenColor != null)
            {
                spineObjectTweenColor.StartOut();
            }
        }

        /// <summary>
        /// The reverse of ZoomIn: the zoom tween runs Out and the color tweens run In, which is the
        /// dimmed color.
        /// </summary>
        public void ZoomOut()
        {
            zoomCharacterTween.StartOut();

            if (imageTweenColor)
            {
                imageTweenColor.StartIn();
            }

            if (spineObjectTweenColor != null)
            {
                spineObjectTweenColor.StartIn();
            }
        }

        /// <summary>
        /// Stores the flag, then sets _StencilComp on each canvas renderer material of the
        /// multi-object Spine graphic: 2 when masked and 255 when not. If the graphic has no
        /// renderers yet, the call repeats itself after 0.01 seconds. A single Spine graphic or an
        /// image is left unchanged.
        /// </summary>
        public void SetAsMasked(bool value)
        {
            isMasked = value;

            if (spineMultiObject != null)
            {
                if (spineMultiObject.canvasRenderers.Count > 0)
                {
                    foreach (var canvasRenderer in spineMultiObject.canvasRenderers)
                    {
                        if (canvasRenderer != null && canvasRenderer.GetMaterial() != null)
                        {
                            canvasRenderer.GetMaterial().SetFloat("_StencilComp", value ? 2f : 255f);
                        }
                    }

                    // Renderers now exist, so any retry that is still pending is cancelled.
                    if (delayedCall != null)
                    {
                        delayedCall.Abort(delayedCallToken);
                        delayedCall = null;
                    }
                }
                else
                {
                    delayedCall = GarraVel.Delayed.Call(0.01f, delegate()
                    {
                        // Unity's bool check on this is false once the component is destroyed, so
                        // a retry that arrives after destruction does nothing.
                        if (this)
                        {
                            SetAsMasked(value);
                        }
                    }, null);

                    delayedCallToken = delayedCall.token;
                }
            }
        }

        /// <summary>
        /// Applies the stored mask flag again whenever the renderer count changes to a non-zero
        /// value, so renderers the Spine object adds later also get the stencil value. Example: the
        /// count goes from 0 to 3, SetAsMasked runs and 3 is stored; it runs again only when the
        /// count moves off 3.
        /// </summary>
        void Update()
        {
            if (spineMultiObject != null && spineMultiObject.canvasRenderers.Count != canvasRendererCount)
            {
                if (spineMultiObject.canvasRenderers.Count > 0)
                {
                    SetAsMasked(isMasked);
                    canvasRendererCount = spineMultiObject.canvasRenderers.Count;
                }
            }
        }

        /// <summary>
        /// First snaps the character to the dimmed look, then plays the fade In. The image fade
        /// tween takes priority over the Spine one; with neither assigned, nothing fades and
        /// onFadeComplete never fires. Calling Reset before StartIn makes the fade replay from its
        /// start.
        /// </summary>
        public void FadeIn(bool skipAnimation)
        {
            SetHighlight(false, true);

            if (imageTweenFade != null)
            {
                imageTweenFade.onComplete = OnFadeComplete;

                if (skipAnimation == true)
                {
                    imageTweenFade.FastForwardIn(true);
                }
                else
                {
                    imageTweenFade.Reset();
                    imageTweenFade.StartIn();
                }
            }
            else if (spineObjectTweenFade != null)
            {
                spineObjectTweenFade.onComplete = OnFadeComplete;

                if (skipAnimation == true)
                {
                    spineObjectTweenFade.FastForwardIn(true);
                }
                else
                {
                    spineObjectTweenFade.Reset();
                    spineObjectTweenFade.StartIn();
                }
            }
        }

        /// <summary>
        /// A highlighted character is dimmed first, with animation. The color tween's completion
        /// callback clears itself and calls FadeOut again; that second call sees isHighlighted as
        /// false and plays the fade Out. skipAnimation affects only this second step.
        /// </summary>
        public void FadeOut(bool skipAnimation)
        {
            if (isHighlighted)
            {
                if (imageTweenColor != null)
                {
                    imageTweenColor.onComplete = delegate()
                    {
                        imageTweenColor.onComplete = null;
                        FadeOut(skipAnimation);
                    };
                }
                else
                {
                    spineObjectTweenColor.onComplete = delegate()
                    {
                        spineObjectTweenColor.onComplete = null;
                        FadeOut(skipAnimation);
                    };
                }

                SetHighlight(false, false);
                return;
            }

            if (imageTweenFade != null)
            {
                imageTweenFade.onComplete = OnFadeComplete;

                if (skipAnimation)
                {
                    imageTweenFade.FastForwardOut(true);
                }
                else
                {
                    imageTweenFade.StartOut();
                }
            }
            else if (spineObjectTweenFade != null)
            {
                spineObjectTweenFade.onComplete = OnFadeComplete;

                if (skipAnimation)
                {
                    spineObjectTweenFade.FastForwardOut(true);
                }
                else
                {
                    spineObjectTweenFade.StartOut();
                }
            }
        }

        /// <summary>
        /// Sets endScale of both scale tweens to the inactive scale for the size: CHILD and any
        /// unlisted size use 1, NORMAL uses inactiveNormalScale, and MAX_HEIGHT uses
        /// inactiveMaxHeightScale. With the defaults, NORMAL gives Vector3.one * 0.97 = (0.97,
        /// 0.97, 0.97).
        /// </summary>
        public void SetCharacterSize(CharacterSize size)
        {
            this.size = size;
            float scaleValue = 1.0f;
            switch (size)
            {
                case CharacterSize.CHILD:
                    scaleValue = 1.0f;
                    break;
                case CharacterSize.NORMAL:
                    scaleValue = inactiveNormalScale;
                    break;
                case CharacterSize.MAX_HEIGHT:
                    scaleValue = inactiveMaxHeightScale;
                    break;
            }

            if (imageTweenScale != null)
            {
                imageTweenScale.endScale = Vector3.one * scaleValue;
            }

            if (spineObjectTweenScale != null)
            {
                spineObjectTweenScale.endScale = Vector3.one * scaleValue;
            }
        }

        void OnFadeComplete()
        {
            if (onFadeComplete != null)
            {
                onFadeComplete(this);
            }
        }

        /// <summary>
        /// The index is clamped first, so a value out of range picks the first or last clip; the
        /// clip plays once on track 0.
        /// </summary>
        void PlayTestAnimation()
        {
            currentTestAnimation = Mathf.Clamp(currentTestAnimation, 0, testAnimations.Count - 1);
            spineMultiObject.AnimationState.SetAnimation(0, testAnimations[currentTestAnimation], false);
        }

        /// <summary>
        /// Replaces the Spine tracks with empty animations using a mix time of 0, clears the
        /// graphics, and cancels any pending SetAsMasked retry.
        /// </summary>
        public void Clean()
        {
            if (spineObject != null)
            {
                if (spineObject.AnimationState != null)
                {
                    spineObject.AnimationState.SetEmptyAnimations(0);
                }

                spineObject.Clear();
            }

            if (spineMultiObject != null)
            {
                if (spineMultiObject.AnimationState != null)
                {
                    spineMultiObject.AnimationState.SetEmptyAnimations(0);
                }

                spineMultiObject.Clear();
            }

            if (delayedCall != null)
            {
                delayedCall.Abort(delayedCallToken);
            }
        }
    }
}
