using System;
using GarraVel;
using GarraVel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    /// <summary>
    /// The standard box for player, NPC, narrator and establishing-shot lines: the line is typed out
    /// once the box has appeared. A box animation can take the place of the text.
    /// </summary>
    public class UISimpleDialogBox : UIDialogBoxBase, IUIFrameBox
    {
        /// <summary>
        /// Raised when the line is fully typed, or when a box animation shown instead has ended.
        /// </summary>
        public Action onTextAnimationComplete;

        public Text speakerName;
        public TextTypewriteEffect boxText;
        public ContentSizeController bgSizeController;
        public TweenBase showAnimation;
        public GameObject header;
        public RectTransform animationContainer;
        public GameObject frameCharacterContainer;
        public RectTransform framedCharacterView;

        protected Vector2 framedContainerInitPosition;
        protected IBoxAnimation boxAnimation;
        protected bool boxAnimationDone;

        public override void Init(float textCharsPerSecond)
        {
            base.Init(textCharsPerSecond);

            if (framedCharacterView != null)
            {
                framedContainerInitPosition = framedCharacterView.anchoredPosition;
            }

            if (boxText != null)
            {
                boxText.charsPerSecond = textCharsPerSecond;
                boxText.onComplete -= OnTextComplete;
                boxText.onComplete += OnTextComplete;
            }
        }

        public override void SetCharactersPerSecond(float charactersPerSecond)
        {
            base.SetCharactersPerSecond(charactersPerSecond);
            if (boxText != null)
            {
                boxText.charsPerSecond = textCharsPerSecond;
            }
        }

        public override void SetSpeakerName(string locKey)
        {
            if (speakerName != null)
            {
                speakerName.text = locKey;
            }
        }

        /// <summary>
        /// While the show tween runs, typing waits for it to end; otherwise it starts at once.
        /// </summary>
        public override void SetText(string text)
        {
            ClearBoxAnimation();

            if (boxText != null)
            {
                boxText.SetText(text, !IsShowTweenPlaying());
            }
            if (bgSizeController != null)
            {
                bgSizeController.ForceUpdate();
            }
        }

        /// <summary>
        /// Shows the animation in place of the text; it counts as the text animation.
        /// </summary>
        public void ShowAnimation(GameObject animationPrefab)
        {
            ClearBoxAnimation();

            if (boxText != null)
            {
                boxText.SetText(string.Empty, false);
            }

            Transform parent = animationContainer != null ? animationContainer : transform;
            GameObject instance = Instantiate(animationPrefab, parent);
            boxAnimation = instance.GetComponent<IBoxAnimation>();
            if (boxAnimation == null)
            {
                Debug.LogError("Box animation " + animationPrefab.name + " has no IBoxAnimation component");
                Destroy(instance);
                OnBoxAnimationComplete();
                return;
            }

            boxAnimation.onComplete = OnBoxAnimationComplete;
            boxAnimation.Play();
        }

        public override void Show(bool useLongAnimation)
        {
            gameObject.SetActive(true);

            if (useLongAnimation && showAnimation != null)
            {
                showAnimation.Reset();
                showAnimation.StartIn();
                showAnimation.onComplete = () =>
                {
                    if (boxText != null && boxAnimation == null)
                    {
                        boxText.StartAnimate();
                    }
                    onShowComplete?.Invoke(this);
                };
            }
            else
            {
                onShowComplete?.Invoke(this);
            }
        }

        public override void Hide()
        {
            base.Hide();
            ClearBoxAnimation();
            gameObject.SetActive(false);
        }

        public override void ShowHeader(bool value)
        {
            if (header != null)
            {
                header.SetActive(value);
            }
        }

        public override bool IsAnimating()
        {
            return (boxText != null && boxText.isAnimating) || IsShowTweenPlaying() ||
                   (boxAnimation != null && !boxAnimationDone && boxAnimation.IsAnimating());
        }

        /// <summary>
        /// One stage per call: the show tween first, then a box animation, then the typing.
        /// </summary>
        public override void SkipAnimations()
        {
            if (IsShowTweenPlaying())
            {
                showAnimation.FastForwardIn(true);
            }
            else if (boxAnimation != null && !boxAnimationDone)
            {
                OnBoxAnimationComplete();
            }
            else if (boxText != null)
            {
                boxText.ForceFinish();
            }
        }

        public void SetFramedCharacter(bool isFramed)
        {
            if (frameCharacterContainer != null)
            {
                frameCharacterContainer.SetActive(isFramed);
            }
        }

        /// <summary>
        /// The offset is given in unscaled units and scaled by the framed view's own scale.
        /// </summary>
        public void SetFramedCharacter(bool isFramed, Vector2 offset)
        {
            SetFramedCharacter(isFramed);
            if (framedCharacterView != null)
            {
                Vector3 scale = framedCharacterView.localScale;
                framedCharacterView.anchoredPosition = new Vector2(framedContainerInitPosition.x + offset.x * scale.x,
                    framedContainerInitPosition.y + offset.y * scale.y);
            }
        }

        protected bool IsShowTweenPlaying()
        {
            return showAnimation != null && showAnimation.isPlaying;
        }

        void OnTextComplete()
        {
            DataUtils.SafeCall(onTextAnimationComplete);
        }

        void OnBoxAnimationComplete()
        {
            if (boxAnimationDone)
            {
                return;
            }
            boxAnimationDone = true;
            DataUtils.SafeCall(onTextAnimationComplete);
        }

        protected void ClearBoxAnimation()
        {
            if (boxAnimation != null)
            {
                Destroy(boxAnimation.gameObject);
                boxAnimation = null;
            }
            boxAnimationDone = false;
        }
    }
}
