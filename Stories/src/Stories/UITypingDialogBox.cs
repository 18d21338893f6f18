using GarraVel;
using UnityEngine;

namespace Stories
{
    /// <summary>
    /// Base of the boxes whose line is typed out once their show tween has ended: the line boxes
    /// (UISimpleDialogBox) and the tutorial box.
    /// </summary>
    public abstract class UITypingDialogBox : UIDialogBoxBase
    {
        public TextTypewriteEffect boxText;
        public TweenBase showAnimation;
        public GameObject header;

        public override void Init(float textCharsPerSecond)
        {
            base.Init(textCharsPerSecond);
            boxText.charsPerSecond = textCharsPerSecond;
        }

        public override void SetCharactersPerSecond(float charactersPerSecond)
        {
            base.SetCharactersPerSecond(charactersPerSecond);
            boxText.charsPerSecond = textCharsPerSecond;
        }

        /// <summary>
        /// While the show tween runs, typing waits for it to end; otherwise it starts at once.
        /// </summary>
        public override void SetText(string text)
        {
            boxText.SetText(text, !IsShowTweenPlaying());
        }

        public override void Show(bool useLongAnimation)
        {
            gameObject.SetActive(true);

            if (useLongAnimation)
            {
                showAnimation.Reset();
                showAnimation.StartIn();
                showAnimation.onComplete = () =>
                {
                    StartTyping();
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
            gameObject.SetActive(false);
        }

        public override void ShowHeader(bool value)
        {
            header.SetActive(value);
        }

        public override bool IsAnimating()
        {
            return boxText.isAnimating || IsShowTweenPlaying();
        }

        /// <summary>
        /// One stage per call: the show tween first, then the typing.
        /// </summary>
        public override void SkipAnimations()
        {
            if (IsShowTweenPlaying())
            {
                showAnimation.FastForwardIn(true);
            }
            else
            {
                boxText.ForceFinish();
            }
        }

        /// <summary>
        /// Runs when the show tween has ended.
        /// </summary>
        protected virtual void StartTyping()
        {
            boxText.StartAnimate();
        }

        protected bool IsShowTweenPlaying()
        {
            return showAnimation.isPlaying;
        }
    }
}
