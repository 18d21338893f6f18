/*
 * Asks the player to type a name and hands it on once it passes validation. Show runs the optional
 * entrance tween before typing out the message. The input field is sentence-cased as characters
 * change. OnEditEnd checks the result and either raises onNameChosen or shows a warning that hides
 * itself after three seconds. A pending warning timer is aborted when a new edit ends or the
 * object is destroyed.
 */
using System;
using GarraVel;
using UnityEngine;
using UnityEngine.UI;
using Sequence = GarraVel.Sequence;

namespace Stories
{
    public class UICustomizeNameBox : UIDialogBoxBase
    {
        public Action<string> onNameChosen;

        public TextTypewriteEffect messageText;

        public SubmitInputField inputField;

        public TweenBase showAnimation;

        public GameObject warningMessage;

        protected Sequence sequence;
        /// <summary>
        /// Token returned with the Delayed.Call sequence, needed to abort that specific sequence.
        /// </summary>
        protected ulong sequenceToken;

        public override void Init(float textCharsPerSecond)
        {
            base.Init(textCharsPerSecond);
            if (messageText != null)
            {
                messageText.charsPerSecond = textCharsPerSecond;
            }

            if (warningMessage != null)
            {
                warningMessage.SetActive(false);
            }
        }

        public override void SetText(string text)
        {
            if (messageText != null)
            {
                messageText.SetText(text, false);
            }
        }

        public override void SetSpeakerName(string locKey)
        {
        }

        public void SetDefaultName(string defaultName)
        {
            inputField.text = defaultName;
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
                    // With the long animation, typing waits for the entrance tween to complete.
                    messageText.StartAnimate();
                    onShowComplete?.Invoke(this);
                };
            }
            else
            {
                messageText.StartAnimate();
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
            return messageText.isAnimating;
        }

        public override void SkipAnimations()
        {
            messageText.ForceFinish();
        }

        public void OnCharChanged()
        {
            // Returns early on empty text; otherwise every change rewrites the field in sentence
            // case.
            if (inputField.text.Length == 0)
            {
                return;
            }

            inputField.text = inputField.text.ToSentenceCase();
        }

        public void OnEditEnd()
        {
            // Nothing happens without text or a listener, so no warning is shown for an empty
            // field.
            if (inputField.text.Length > 0 && onNameChosen != null)
            {
                warningMessage.gameObject.SetActive(false);
                // A previous warning's hide timer is cancelled so it cannot hide a warning raised
                // by this edit.
                if (sequence != null)
                {
                    sequence.Abort(sequenceToken);
                    sequence = null;
                }

                var text = inputField.text;
                bool isValid = text.Length > 0;
                if (isValid)
                {
                    // Only ASCII letters and digits pass, so a space, accent or punctuation mark
                    // fails; e.g. "Ana Maria" is rejected while "AnaMaria2" is accepted.
                    for (var i = 0; i < inputField.text.Length; i++)
                    {
                        if ((inputField.text[i] >= '0' && inputField.text[i] <= '9') ||
                            (inputField.text[i] >= 'A' && inputField.text[i] <= 'Z') ||
                            (inputField.text[i] >= 'a' && inputField.text[i] <= 'z'))
                        {
                            continue;
                        }

                        isValid = false;
                        break;
                    }
                }

                if (isValid)
                {
                    onNameChosen?.Invoke(inputField.text);
                }
                else
                {
                    warningMessage.gameObject.SetActive(true);
                    // The warning hides after 3 seconds, and the callback clears sequence itself,
                    // so later aborts skip a finished timer.
                    sequence = Delayed.Call(3f, () =>
                    {
                        warningMessage.SetActive(false);
                        sequence = null;
                    }, null);
                    sequenceToken = sequence.token;
                }
            }
        }

        private void OnDestroy()
        {
            // Aborting here stops the delayed callback from touching this box after it is
            // destroyed.
            if (sequence != null)
            {
                sequence.Abort(sequenceToken);
                sequence = null;
            }
        }

        public override void ShowHeader(bool value)
        {
            
        }
    }
}
