/*
 * Drives one slot of the item choice screen. Init places a fresh copy of the item icon, SetPremium
 * shows the price badge and switches the buy and bought element sets by cost, and Pressed forwards
 * a tap to onPressed. When the owner calls Selected, a free item raises onSelected at once. A paid
 * item fires the animator trigger, and Update counts elapsed time until pressTime before raising
 * onSelected. Show, Hide, IsAnimating and Skip all act on the single scale tween.
 */
using GarraVel;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Stories
{
    public class UIItemChooseDialogBoxOption : MonoBehaviour
    {
        public System.Action onSelected;
        public System.Action <UIItemChooseDialogBoxOption> onPressed;

        public Transform iconContainer;
        public GameObject premiumSection;
        public Text premiumCost;
        public TweenScale tween;

        public GameObject[] boughtElements;
        public GameObject[] buyElements;

        public Animator premiumAnimator;
        public ParticleSystem premiumParticles;
        public string choiceAction;
        public RectTransform tokenAnchorContainer;
        

        protected GameObject currentIcon;
        /// <summary>
        /// True while a paid selection waits out pressTime; it blocks repeated Selected calls and
        /// is cleared by Init or when the wait ends.
        /// </summary>
        protected bool isPressed;
        protected float pressTime;
        protected float currentPressTime;
        protected float costValue;

        public void Init(GameObject icon)
        {
            if (currentIcon != null)
            {
                Destroy(currentIcon);
            }
            // A null icon leaves the slot empty instead of instantiating anything.
            currentIcon = icon != null ? Instantiate(icon, iconContainer) : null;

            isPressed = false;
        }

        public void SetPremium(bool isPremium, float cost = 0, float pressTime = 0)
        {
            premiumSection.SetActive(isPremium);
            premiumCost.text = cost.ToString();
            costValue = cost;

            this.pressTime = pressTime;

            // With cost above zero the buy elements show and the bought elements hide; with cost
            // zero the reverse happens.
            GameObject [] toHide = cost > 0 ? boughtElements : buyElements;
            GameObject [] toShow = cost != 0 ? buyElements : boughtElements;

            foreach (var element in toHide)
            {
                element.SetActive(false);
            }

            foreach (var element in toShow)
            {
                element.SetActive(true);
            }
        }

        public void PlayParticleAnimation()
        {
            premiumParticles.Play();
        }

        public void Pressed()
        {
            DataUtils.SafeCall(onPressed, this);
        }

        public void Selected()
        {
            if (isPressed)
            {
                return;
            }

            if (costValue > 0)
            {
                premiumAnimator.SetTrigger("ItemSelected");
                currentPressTime = 0f;
                isPressed = true;
            }
            else
            {
                DataUtils.SafeCall(onSelected);
            }
        }

        private void Update()
        {
            if (isPressed)
            {
                // For example, with pressTime 0.5 at 60 frames per second, onSelected fires around
                // the 30th frame after Selected.
                currentPressTime += Time.deltaTime;

                if (currentPressTime >= pressTime)
                {
                    // The flag is cleared before invoking, so onSelected runs only once per
                    // selection.
                    isPressed = false;

                    if (onSelected != null)
                    {
                        onSelected();
                    }
                }
            }
        }

        public void Show()
        {
            tween.Reset();
            tween.StartIn();

        }

        public void Hide()
        {
            // Jumping to the shown state first makes the out tween start from full size, even if
            // the in tween was still running.
            tween.FastForwardIn(false);
            tween.StartOut();
        }

        public bool IsAnimating()
        {
            return tween.isPlaying;
        }

        public void Skip()
        {
            tween.Stop(true, false);
        }
    }
}
