/*
 * Places one story character in a stage slot and animates how it enters and leaves. SetCharacter
 * chooses between two prepared UICharacter children, a placeholder for an unknown speaker and a
 * render-texture one for a known character. It must run before Show or FadeIn, because those act
 * on the chosen child. Show and Hide move the slot with tweenPosition, or with the spread tweens
 * when the slot is spread aside; FadeIn and FadeOut fade the character in place. isShown and
 * isSpread decide which path each call takes, and the exits deactivate and drop the character
 * before raising onHideComplete.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Stories
{
    public class UICharacterContainer : MonoBehaviour
    {
        public UICharacter unknwonCharacter;
        public UICharacter renderTextureCharacter;
        
        public Action<UICharacterContainer> onShowComplete;
        public Action<UICharacterContainer> onHideComplete;
        public Action<UICharacterContainer> onSpreadComplete;
        public TweenPosition tweenPosition;

        public TweenPosition spreadTween;
        public TweenPosition hideFromSpreadTween;

        protected bool isShown;
        protected bool isSpread;
        /// <summary>
        /// Either the GameObject passed to SetCharacter or the placeholder's object; mood lookups
        /// run on it, and it becomes null after an exit.
        /// </summary>
        public GameObject currentCharacter {get; protected set;}
        /// <summary>
        /// The child that is actually animated, either the placeholder or renderTextureCharacter.
        /// </summary>
        public UICharacter currentUICharacter {get; protected set;}
        public bool isExiting {get; protected set;}
        /// <summary>
        /// Non-null while a DoCustomAnimation move runs; the final step of the move clears it.
        /// </summary>
        protected GarraVel.ActionInterval moveAction = null;

        public Image maskingEffect;

        protected bool useLateUpdateCorrection = true;

        /// <summary>
        /// Set from code; it decides whether the placeholder is anchored to the bottom-left or the
        /// bottom-right corner.
        /// </summary>
        [HideInInspector]
        public bool isLeftSide;

        /// <summary>
        /// Both children are initialised and hidden here, so SetCharacter only needs to toggle
        /// them; currentUICharacter stays unset until SetCharacter runs.
        /// </summary>
        protected virtual void Awake()
        {
            currentCharacter = unknwonCharacter.gameObject;
            unknwonCharacter.Init();
            unknwonCharacter.gameObject.SetActive(false);

            renderTextureCharacter.Init();
            renderTextureCharacter.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Mood.UNDEFINED when the current object has no UIBitmapCharacter.
        /// </summary>
        public virtual Mood GetCurrentMood()
        {
            return (currentCharacter.GetComponent<UIBitmapCharacter>() != null) ? currentCharacter.GetComponent<UIBitmapCharacter>().currentMood : Mood.UNDEFINED ;
        }

        public virtual bool GetCurrentAngleMood()
        {
            return (currentCharacter.GetComponent<UIBitmapCharacter>() != null) && currentCharacter.GetComponent<UIBitmapCharacter>().currentAngleMood;
        }

        /// <summary>
        /// Checks only the slot tween and custom moves; spread and fade tweens are not counted.
        /// </summary>
        public virtual bool IsAnimating()
        {
            return tweenPosition.isPlaying || moveAction != null;
        }

        /// <summary>
        /// Finishes any move that is still running, then moves the character's anchored position to
        /// position, clears moveAction and calls callback. The duration is the absolute current
        /// anchored x divided by speed, so it depends on the distance from x = 0 and not on the
        /// distance to the target. Example: x = -300 and speed = 600 give 0.5 seconds.
        /// </summary>
        public void DoCustomAnimation(Vector2 position, float speed, GarraVel.Call.Delegate callback, bool updateIsShown = false, bool isShownValue = false)
        {
            if (moveAction != null)
            {
                FinishCustomAction();
            }

            if (updateIsShown == true)
            {
                isShown = isShownValue;
            }

            moveAction = GarraVel.Sequence.Get(GarraVel.MoveAnchoredPositionTo.Get(position, Math.Abs(((RectTransform)currentUICharacter.transform).anchoredPosition.x / speed)), GarraVel.Call.Get(delegate ()
            {
                moveAction = null;
                callback();
            }));
            
            moveAction.Start(currentUICharacter.gameObject);
        }
        
        /// <summary>
        /// Updates the running sequence by 1.0, then drops the reference; callers check moveAction
        /// for null first.
        /// </summary>
        protected void FinishCustomAction()
        {
            moveAction.Update(1.0f);
            moveAction = null;
        }

        /// <summary>
        /// Jumps the slot tween to the end of the direction it is currently running; any other
        /// state is left as it is.
        /// </summary>
        public virtual void ForceFinishAnimation()
        {
            if (moveAction != null)
            {
                FinishCustomAction();
            }

            if (tweenPosition.currentState == TweenBase.TweenState.IN)
            {
                tweenPosition.FastForwardIn(true);
            }
            else if (tweenPosition.currentState == TweenBase.TweenState.OUT)
            {
                tweenPosition.FastForwardOut(true);
            }
        }
        
        /// <summary>
        /// A null character selects the placeholder: it is shown, reparented to this slot at scale
        /// 1 and anchored to the bottom corner on this slot's side. Otherwise the render-texture
        /// child is sized and its raw image is placed at offset; with isMiddle, only offset.y is
        /// applied. In that case currentCharacter becomes the object that was passed in.
        /// </summary>
        public virtual void SetCharacter(GameObject character, CharacterSize size, bool flip, Vector2 offset, bool isMiddle = false)
        {
            if (currentCharacter == unknwonCharacter)
            {
                currentCharacter.gameObject.SetActive(false);
            }

            if (character == null) // Unknown
            {
                currentUICharacter = unknwonCharacter;

                character = unknwonCharacter.gameObject;
                flip = false;
                unknwonCharacter.gameObject.SetActive(true);
                renderTextureCharacter.gameObject.SetActive(false);
                character.transform.parent = transform;
                character.transform.localScale = Vector3.one;
                RectTransform rt = character.transform as RectTransform;
                if (isLeftSide == true)
                {
                    rt.anchorMin = Vector2.zero;
                    rt.anchorMax = Vector2.zero;
                }
                else
                {
                    rt.anchorMin = new Vector2(1f, 0f);
                    rt.anchorMax = new Vector2(1f, 0f);
                }
                    
                rt.anchoredPosition = Vector2.zero;
            }
            else
            {
                currentUICharacter = renderTextureCharacter;
                currentUICharacter.SetCharacterSize(size);
                unknwonCharacter.gameObject.SetActive(false);
                renderTextureCharacter.gameObject.SetActive(true);
                (renderTextureCharacter.rawImage.transform as RectTransform).anchoredPosition = isMiddle ? new Vector2((renderTextureCharacter.rawImage.transform as RectTransform).anchoredPosition.x, offset.y) : offset;
            }
            
            currentCharacter = character;
        }
        
        public virtual void SetCharacterMood(Mood mood, bool angleMood = false)
        {
            if (mood == Mood.UNDEFINED)
            {
                return;
            }

            UIBitmapCharacter bitmapCharacter = currentCharacter.GetComponent<UIBitmapCharacter>();
            if (bitmapCharacter != null)
            {
                bitmapCharacter.SetMood(mood, angleMood, false);
            }
        }

        /// <summary>
        /// Writes currentMood directly, without SetMood and without the UNDEFINED guard; Hide and
        /// FadeOut use it to clear the mood.
        /// </summary>
        protected void ForeCharacterMood(Mood mood)
        {
            UIBitmapCharacter bitmapCharacter = currentCharacter.GetComponent<UIBitmapCharacter>();
            if (bitmapCharacter != null)
            {
                bitmapCharacter.currentMood = mood;
            }
        }

        /// <summary>
        /// Sets NORMAL at once; the requested mood is applied only when the motion finishes, just
        /// before onShowComplete. From an unspread slot, the character is made visible instantly.
        /// The slot tween is then snapped to Out and played In, or, with toSpread, the
        /// hide-from-spread tween is snapped to In and played Out. From a spread slot, spreadTween
        /// plays Out instead. Every path dims the character instantly.
        /// </summary>
        public virtual void Show(Mood mood, bool toSpread = false)
        {
            isShown = true;

            SetCharacterMood(Mood.NORMAL, false);

            if (isSpread == false)
            {
                currentUICharacter.onFadeComplete = null;
                currentUICharacter.FadeIn(true);

                if (toSpread == false)
                {
                    tweenPosition.FastForwardOut(false);
                    tweenPosition.StartIn();
                    tweenPosition.onComplete = delegate()
                    {
                        SetCharacterMood(mood, false);

                        if (onShowComplete != null)
                        {
                            onShowComplete(this);
                        }
                    };
                }
                else
                {
                    isSpread = true;

                    hideFromSpreadTween.FastForwardIn(false);
                    hideFromSpreadTween.StartOut();
                    hideFromSpreadTween.onComplete = delegate()
                    {
                        SetCharacterMood(mood, false);

                        if (onShowComplete != null)
                        {
                            onShowComplete(this);
                        }
                    };
                }

                SetHighlight(false, true);
            }
            else
            {
                spreadTween.StartOut();
                spreadTween.onComplete = delegate()
                {
                    SetCharacterMood(mood, false);

                    if (onShowComplete != null)
                    {
                        onShowComplete(this);
                    }
                };

                SetHighlight(false, true);
                isSpread = false;
            }
        }

        /// <summary>
        /// Works only when the character is shown. isExiting stays true until the exit tween ends;
        /// its callback deactivates and clears currentCharacter, so SetCharacter must run before
        /// the next Show. isSpread is cleared at once.
        /// </summary>
        public virtual void Hide(bool skipAnimation = false)
        {
            if (isShown == false)
            {
                return;
            }

            isShown = false;
            isExiting = true;

            ForeCharacterMood(Mood.UNDEFINED);

            if (isSpread == false)
            {
                currentUICharacter.onFadeComplete = null;
                // Forces the character fully visible, so that it slides out visible even if a fade
                // had hidden it.
                currentUICharacter.FadeIn(true);

                tweenPosition.onComplete = delegate()
                {
                    if (currentCharacter != null)
                    {
                        currentCharacter.gameObject.SetActive(false);
                        currentCharacter = null;
                    }

                    isExiting = false;

                    if (onHideComplete != null)
                    {
                        onHideComplete(this);
                    }
                };

                if (skipAnimation == true)
                {
                    tweenPosition.FastForwardOut(true);
                }
                else
                {
                    // Snapping to the In end first makes the Out motion start from the on-stage
                    // position.
                    tweenPosition.FastForwardIn(false);
                    tweenPosition.StartOut();
                }
            }
            else
            {
                hideFromSpreadTween.onComplete = delegate()
                {
                    if (currentCharacter != null)
                    {
                        currentCharacter.gameObject.SetActive(false);
                        currentCharacter = null;
                    }

                    isExiting = false;

                    if (onHideComplete != null)
                    {
                        onHideComplete(this);
                    }
                };

                if (skipAnimation == true)
                {
                    hideFromSpreadTween.FastForwardIn(true);
                }
                else
                {
                    hideFromSpreadTween.StartIn();
                }
                
                isSpread = false;
            }
        }

        /// <summary>
        /// Leaves in place: the character dims and then fades through UICharacter.FadeOut. Unlike
        /// Hide, this does not set isExiting and does not change isSpread.
        /// </summary>
        public virtual void FadeOut(bool skipAnimation = false)
        {
            if (isShown == false)
            {
                return;
            }

            isShown = false;

            ForeCharacterMood(Mood.UNDEFINED);

            currentUICharacter.onFadeComplete = delegate(UICharacter c)
            {
                if (currentCharacter != null)
                {
                    currentCharacter.gameObject.SetActive(false);
                    currentCharacter = null;
                }

                if (onHideComplete != null)
                {
                    onHideComplete(this);
                }
            };

            currentUICharacter.FadeOut(skipAnimation);
        }

        /// <summary>
        /// Snaps the slot tween to its In end, so the slot is already on stage, then plays the
        /// fade; the requested mood and onShowComplete follow when the fade completes.
        /// </summary>
        public virtual void FadeIn(Mood mood)
        {
            if (isShown == true)
            {
                return;
            }

            SetCharacterMood(Mood.NORMAL, false);
            isShown = true;

            currentUICharacter.onFadeComplete = delegate (UICharacter c)
            {
                SetCharacterMood(mood, false);

                if (onShowComplete != null)
                {
                    onShowComplete(this);
                }
            };

            tweenPosition.FastForwardIn(false);
            currentUICharacter.FadeIn(false);
        }
        
        /// <summary>
        /// isSpread is set before the tween ends, so a Show or Hide called during the motion
        /// already takes the spread path.
        /// </summary>
        public virtual void Spread()
        {
            if (isShown == false)
            {
                return;
            }

            spreadTween.onComplete = delegate()
            {
                if (onSpreadComplete != null)
                {
                    onSpreadComplete(this);
                }
            };

            spreadTween.StartIn();
            isSpread = true;
        }

        /// <summary>
        /// Skipped when no character is set, for example after an exit; the scale always changes
        /// along with the color here.
        /// </summary>
        public virtual void SetHighlight(bool value, bool skipTween = false)
        {
            if (currentCharacter != null)
            {
                currentUICharacter.SetHighlight(value, skipTween);
            }
        }

        /// <summary>
        /// Runs after every Update of the frame, so the slot follows wherever the position tween
        /// moved its object; it can be switched off with SetUseLateUpdateCorrection.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (useLateUpdateCorrection == true)
            {
                transform.position = tweenPosition.transform.position;
            }
        }

        public void SetMasked(bool value)
        {	    
        }

        public virtual bool GetUseLateUpdateCorrection()
        {
            return useLateUpdateCorrection;
        }

        public virtual void SetUseLateUpdateCorrection(bool value)
        {
            useLateUpdateCorrection = value;
        }

        public virtual bool IsShown()
        {
            return isShown;
        }

        public virtual bool IsSpread()
        {
            return isSpread;
        }

        public virtual TweenPosition GetTweenPosition()
        {
            return tweenPosition;
        }
    }
}
