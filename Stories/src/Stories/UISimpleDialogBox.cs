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
    public class UISimpleDialogBox : UITypingDialogBox, IUIFrameBox
    {
        /// <summary>
        /// Raised when the line is fully typed, or when a box animation shown instead has ended.
        /// </summary>
        public Action onTextAnimationComplete;

        public Text speakerName;
        public ContentSizeController bgSizeController;
        public RectTransform animationContainer;
        public GameObject frameCharacterContainer;
        public RectTransform framedCharacterView;

        protected Vector2 framedContainerInitPosition;
        protected IBoxAnimation boxAnimation;
        protected bool boxAnimationDone;

        public override void Init(float textCharsPerSecond)
        {
            base.Init(textCharsPerSecond);

            framedContainerInitPosition = framedCharacterView.anchoredPosition;
            boxText.onComplete -= OnTextComplete;
            boxText.onComplete += OnTextComplete;
        }

        public override void SetSpeakerName(string locKey)
        {
            speakerName.text = locKey;
        }

        public override void SetText(string text)
        {
            ClearBoxAnimation();

            base.SetText(text);
            bgSizeController.ForceUpdate();
        }

        /// <summary>
        /// Shows the animation in place of the text; it counts as the text animation.
        /// </summary>
        public void ShowAnimation(GameObject animationPrefab)
        {
            ClearBoxAnimation();

            boxText.SetText(string.Empty, false);

            GameObject instance = Instantiate(animationPrefab, animationContainer);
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

        /// <summary>
        /// A box animation shown in place of the text is not followed by typing.
        /// </summary>
        protected override void StartTyping()
        {
            if (boxAnimation == null)
            {
                base.StartTyping();
            }
        }

        public override void Hide()
        {
            ClearBoxAnimation();
            base.Hide();
        }

        public override bool IsAnimating()
        {
            return base.IsAnimating() ||
                   (boxAnimation != null && !boxAnimationDone && boxAnimation.IsAnimating());
        }

        /// <summary>
        /// One stage per call: the show tween first, then a box animation, then the typing.
        /// </summary>
        public override void SkipAnimations()
        {
            if (!IsShowTweenPlaying() && boxAnimation != null && !boxAnimationDone)
            {
                OnBoxAnimationComplete();
            }
            else
            {
                base.SkipAnimations();
            }
        }

        public void SetFramedCharacter(bool isFramed)
        {
            frameCharacterContainer.SetActive(isFramed);
        }

        /// <summary>
        /// The offset is given in unscaled units and scaled by the framed view's own scale.
        /// </summary>
        public void SetFramedCharacter(bool isFramed, Vector2 offset)
        {
            SetFramedCharacter(isFramed);
            Vector3 scale = framedCharacterView.localScale;
            framedCharacterView.anchoredPosition = new Vector2(framedContainerInitPosition.x + offset.x * scale.x,
                framedContainerInitPosition.y + offset.y * scale.y);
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
