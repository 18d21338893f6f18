/*
 * Shows one character's portrait and a row of token pips marking how many of the chapter's tokens
 * exist and how many are collected. It can also replay, one after another, the pips collected in
 * the current session. Init clones the given icon into iconContainer, sets pip visibility and,
 * when animating, queues the scale tweens of the session pips. StartAnimation then plays the queue
 * in order and calls onComplete once it is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using BranoVex.Unity;
using System.Collections.Generic;

namespace Stories
{
    public class UICharacterTokensSlot : MonoBehaviour
    {
        /// <summary>
        /// Called when the queued pip animations are done; UIChapterOverview uses it to move to the
        /// next slot.
        /// </summary>
        public System.Action onComplete;

        public Transform iconContainer;

        public GameObject unkwonImage;

        public GameObject[] tokenIcons;
        public GameObject[] tokenIconClaimed;

        public Text characterName;

        public GameObject lockedShadow;

        /// <summary>
        /// Clone of the icon passed to Init. It is destroyed on the next Init so only one portrait
        /// sits in the container.
        /// </summary>
        protected GameObject iconInstance;

        protected int totalTokens;
        protected int sessionTokens;

        /// <summary>
        /// Pip tweens still to play, filled by Init and consumed by StartNextAnimation.
        /// </summary>
        protected List<TweenScale> tweenAnimations = new List<TweenScale>();

        /// <summary>
        /// isUnknwon hides all pips and turns on the locked shadow, while a null icon shows the
        /// generic unknown image instead.
        /// </summary>
        public virtual void Init(GameObject icon, string characterName, int collectedTokens, int totalTokens, int sessionTokens, bool isDisabled = false, bool isUnknwon = false, bool willAnimate = false, bool showCommingSoon = false)
        {
            if (iconInstance != null)
            {
                Destroy(iconInstance);
            }

            // set the icon fixed
            if (icon != null)
            {
                
                iconInstance = Instantiate(icon, iconContainer);

                //Unknown character image and unlocked character image are integrated in the UICharacterTokenImage
                // We need to hide unknow image in this case
                // We have the possibility to have only the unlocked image or the standalone image
                unkwonImage.gameObject.SetActive(false);

                // Set the locked shadow in the UICharacterTokenImage
                var newChartokenImage = iconInstance.GetComponent<UICharacterTokenImage>();
                if (newChartokenImage != null)
                {
                    newChartokenImage.SetLocked(isUnknwon);
                }

                // Set the locked shadow in the lockedShadow, It will exists when we have the unlocked image standalone
                if(lockedShadow != null)
                {
                    lockedShadow.SetActive(isUnknwon);
                }
            }
            else
            {
                unkwonImage.gameObject.SetActive(true);
                if (lockedShadow != null)
                {
                    lockedShadow.SetActive(false);
                }
            }

            this.characterName.text = characterName;

            tweenAnimations.Clear();

            // tokenIconClaimed needs at least as many entries as tokenIcons. Without animation,
            // pips below collectedTokens are claimed. When animating, pips below collectedTokens
            // minus sessionTokens start claimed and the rest up to collectedTokens are queued.
            // Example: total 4, collected 3 and session 2 show four pips, with pip 0 claimed, pips
            // 1 and 2 queued and pip 3 left empty.
            for (int i = 0; i < tokenIcons.Length; i++)
            {
                tokenIcons[i].SetActive((isUnknwon == false && i < totalTokens));

                if (willAnimate == false)
                {
                    tokenIconClaimed[i].SetActive((isUnknwon == false && i < collectedTokens));
                }
                else
                {
                    // reset it from another animation
                    TweenScale tween = tokenIconClaimed[i].GetComponent<TweenScale>();
                    if (tween != null)
                    {
                        tween.Reset();
                    }

                    tokenIconClaimed[i].SetActive((isUnknwon == false && i < (collectedTokens - sessionTokens)));
                    if (isUnknwon == false && i >= (collectedTokens - sessionTokens) && i < collectedTokens)
                    {
                        if (tween != null)
                        {
                            tweenAnimations.Add(tween);
                        }
                    }
                }
            }
        }

        public void StartAnimation()
        {
            StartNextAnimation();
        }

        /// <summary>
        /// Each queued pip is activated, since Init left it hidden, then played with its completion
        /// calling back here. An empty queue calls onComplete at once, so a slot with nothing new
        /// still lets the overview move on.
        /// </summary>
        protected void StartNextAnimation()
        {
            if (tweenAnimations.Count == 0)
            {
                if (onComplete != null) { onComplete(); }
            }
            else
            {
                var tween = tweenAnimations.PopFirst();
                tween.gameObject.SetActive(true);
                tween.onComplete = StartNextAnimation;

                tween.StartIn();
            }
        }

    }
}
