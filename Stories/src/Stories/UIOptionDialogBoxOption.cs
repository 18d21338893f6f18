/*
 * Base choice button: Init sets its label, OnPressStart raises onPressed, StartPressAnimation
 * marks it pressed and either triggers the Selected animation or clicks at once, and OnClick
 * raises onClick. With an animator, the click waits for OnAnimationEnd. SetDim and Clean serve the
 * dialog's dimming and teardown.
 */
using GarraVel;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    public class UIOptionDialogBoxOption : MonoBehaviour
    {
        public Action<UIOptionDialogBoxOption> onClick;
        public Action<UIOptionDialogBoxOption> onPressed; 
        public Animator animator;
        public Text text;
        public TweenOutline quizEffect;
        /// <summary>
        /// Key that SelectDefaultOption compares with an option's choiceAction.
        /// </summary>
        public string choiceAction;
        
        protected Outline outline;
        public RectTransform tokenAnchorContainer;

        /// <summary>
        /// Press timing: StartPressAnimation sets isPressed and resets currentPressTime, and the
        /// premium subclass's Update counts against pressTime.
        /// </summary>
        protected bool isPressed = false;
        protected float pressTime = 0;
        protected float currentPressTime = 0.0f;

        public void Init(string text)
        {
            if (this.text != null)
            {
                this.text.text = text;
            }
            if (quizEffect != null)
            {
                outline = quizEffect.GetComponent<Outline>();
                // The quiz outline starts switched off.
                outline.enabled = false;
            }
        }

        public void StartQuizEffect()
        {
        }

        public virtual void StartPressAnimation()
        {
            isPressed = true;
            this.currentPressTime = 0;
            if (animator != null)
            {
                animator.SetTrigger("Selected");
            }
            else
            {
                OnClick();
            }
        }

        public virtual void OnClick()
        {
            onClick?.Invoke(this);
        }

        public void OnPressStart()
        {
            onPressed?.Invoke(this);
        }

        protected void OnAnimationEnd()
        {
            OnClick();
        }

        public void SetDim(bool isDim)
        {
            var graphics = GetComponentsInChildren<Graphic>();
            foreach (var graph in graphics)
            {
                // Dimming fades over half a second, while undimming snaps back at once.
                graph.CrossFadeColor(!isDim ? Color.white : Color.gray, !isDim ? 0: 0.5f, false, false);
            }
        }

        public void Clean()
        {
            // Clears onClick only; onPressed handlers stay attached.
            onClick = null;
            if (outline != null)
            {
                outline.enabled = false;
            }
            if (quizEffect != null && quizEffect.isPlaying)
            {
                quizEffect.Reset();
            }
        }
    }
}
