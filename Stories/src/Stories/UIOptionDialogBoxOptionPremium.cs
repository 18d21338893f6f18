/*
 * Premium choice button that shows a price with a diamond, or the bought backgrounds when the cost
 * is 0. A paid press triggers the Selected animation and starts a timer in Update that clicks once
 * pressTime, taken from Init, has passed. A free press triggers SelectedBought and waits for
 * OnAnimationEnd. Without an animator, a press clicks at once.
 */
using UnityEngine;
using UnityEngine.UI;
using GarraVel;

namespace Stories
{
    public class UIOptionDialogBoxOptionPremium : UIOptionDialogBoxOption
    {
        public Text cost;
        public GameObject diamond;

        public GameObject[] buyBgs;
        public GameObject[] boughtBgs;

        public ParticleSystem premiumParticles;

        protected int costValue;

        public void Init(string text, int cost, float pressTime)
        {
            this.Init(text);
            this.pressTime = pressTime;

            this.costValue = cost;

            // A positive cost shows the price, the diamond and the buy backgrounds; zero hides the
            // diamond and shows the bought backgrounds.
            if (cost > 0)
            {
                this.cost.text = cost.ToString();
                diamond.SetActive(true);
            }
            else
            {            
                this.cost.text = string.Empty;
                diamond.SetActive(false);
            }

            foreach (var bg in buyBgs)
            {
                bg.SetActive(cost > 0);
            }

            foreach (var bg in boughtBgs)
            {
                bg.SetActive(cost == 0);
            }
        }

        /// <summary>
        /// Hides the base method, so it runs only through a reference typed as this class.
        /// </summary>
        new public void OnPressStart()
        {
            if (onPressed != null)
            {
                onPressed(this);
            }
        }

        public override void StartPressAnimation()
        {
            this.currentPressTime = 0;
            if (this.animator != null)
            {
                if (this.costValue > 0)
                {
                    this.isPressed = true;
                    this.animator.SetTrigger("Selected");
                }
                else
                {
                    this.animator.SetTrigger("SelectedBought");
                }
            }
            else
            {
                this.OnClick();
            }
        }

        public void PlayParticleAnimation()
        {
            this.premiumParticles.Play();
        }

        void Update()
        {
            if(isPressed)
            {
                currentPressTime += Time.deltaTime;
                // With pressTime 0.5 at 60 frames per second the click comes after about 30
                // frames; isPressed is cleared first, so it fires once.
                if (currentPressTime >= pressTime)
                {
                    isPressed = false;
                    this.OnClick();
                }
            }

        }
    }
}
