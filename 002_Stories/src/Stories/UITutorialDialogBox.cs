using System;
using GarraVel;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    /// <summary>
    /// Tutorial speech box with a close and a skip button. The header shows the tutorial title and
    /// the premium look marks tutorials about premium choices.
    /// </summary>
    public class UITutorialDialogBox : UIDialogBoxBase
    {
        public Action onCloseRequest;
        public Action onSkipRequest;

        public Text headerText;
        public GameObject header;
        public TextTypewriteEffect boxText;
        public TweenBase showAnimation;
        public GameObject premiumDecoration;

        public override void Init(float textCharsPerSecond)
        {
            base.Init(textCharsPerSecond);
            if (boxText != null)
            {
                boxText.charsPerSecond = textCharsPerSecond;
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

        public void SetPremium(bool isPremium)
        {
            if (premiumDecoration != null)
            {
                premiumDecoration.SetActive(isPremium);
            }
        }

        public override void SetSpeakerName(string locKey)
        {
            if (headerText != null)
            {
                headerText.text = locKey;
            }
        }

        public override void ShowHeader(bool value)
        {
            if (header != null)
            {
                header.SetActive(value);
            }
        }

        /// <summary>
        /// While the show tween runs, typing waits for it to end; otherwise it starts at once.
        /// </summary>
        public override void SetText(string text)
        {
            if (boxText != null)
            {
                boxText.SetText(text, !IsShowTweenPlaying());
            }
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
                    if (boxText != null)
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
            gameObject.SetActive(false);
        }

        public override bool IsAnimating()
        {
            return (boxText != null && boxText.isAnimating) || IsShowTweenPlaying();
        }

        public override void SkipAnimations()
        {
            if (IsShowTweenPlaying())
            {
                showAnimation.FastForwardIn(true);
            }
            else if (boxText != null)
            {
                boxText.ForceFinish();
            }
        }

        /// <summary>
        /// Close button.
        /// </summary>
        public void OnClose()
        {
            DataUtils.SafeCall(onCloseRequest);
        }

        /// <summary>
        /// Skip button.
        /// </summary>
        public void OnSkip()
        {
            DataUtils.SafeCall(onSkipRequest);
        }

        protected bool IsShowTweenPlaying()
        {
            return showAnimation != null && showAnimation.isPlaying;
        }
    }
}
