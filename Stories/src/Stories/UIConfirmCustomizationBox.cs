/*
 * Shows a fixed localized confirmation question after a customization and reports the player's
 * answer. Show activates the box and sets the message without starting it. It then runs the long
 * or quick entrance tween, and only after that starts typing and raises onShowComplete. OnConfirm
 * and OnCancel pass true or false to onConfirmationResult. Speaker, header and text setters are
 * ignored because the message is fixed.
 */
using System;
using GarraVel;
using UnityEngine;

namespace Stories
{
    public class UIConfirmCustomizationBox : UIDialogBoxBase
    {
        public Action<bool> onConfirmationResult;
        
        public TextTypewriteEffect boxText;
        public TweenBase showAnimation;
        public TweenBase quickShowAnimation;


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
            // The base call has just stored the new speed in textCharsPerSecond, so the typewriter
            // takes the updated value.
            boxText.charsPerSecond = textCharsPerSecond;
        }

        public override void Hide()
        {
            base.Hide();
            gameObject.SetActive(false);

        }

        public override bool IsAnimating()
        {
            return boxText.isAnimating;
        }

        public void OnConfirm()
        {
            onConfirmationResult?.Invoke(true);
        }

        public void OnCancel()
        {
            onConfirmationResult?.Invoke(false);
        }

        public override void SetSpeakerName(string locKey)
        {
        }

        public override void ShowHeader(bool value)
        {
        }

        public override void SetText(string text)
        {
        }


        public override void Show(bool useLongAnimation)
        {
            gameObject.SetActive(true);
            boxText.SetText(BranoVex.Unity.Zallezo.GetString("GAMEPLAY_CUSTOMIZATION_CONFIRM_MESSAGE", "Are you happy with how you look?"), false);
            if (useLongAnimation)
            {
                showAnimation.Reset();
                showAnimation.StartIn();
                // Typing starts only when the entrance tween completes, so the text does not
                // appear before the box has arrived.
                showAnimation.onComplete = () =>
                {
                    boxText.StartAnimate();
                    onShowComplete?.Invoke(this);
                };
            }
            else
            {
                quickShowAnimation.Reset();
                quickShowAnimation.StartIn();
                quickShowAnimation.onComplete = () =>
                {
                    boxText.StartAnimate();
                    onShowComplete?.Invoke(this);
                };
            }
        }

        public override void SkipAnimations()
        {
            // Only the typewriter is finished; an entrance tween that is still running is left as
            // is.
            boxText.ForceFinish();
        }
    }
}
