/*
 * Extends the character token slot with a grayscale look for disabled characters, a coming soon
 * marker and a collected-over-total label. Init adjusts the material on the passed icon before
 * base Init clones it, so the displayed copy carries that material.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using BranoVex.Unity;

namespace Stories
{
    public class UIChapterTokensSlot : UICharacterTokensSlot
    {
        public Text totalTokensText;
        public GameObject lockIcon;
        public Material grayScaleMaterial;
        public GameObject commingSoon;

        public override void Init(GameObject icon, string characterName, int collectedTokens, int totalTokens, int sessionTokens, bool isDisabled = false, bool isUnknown = false, bool willAnimate = false, bool showCommingSoon = false)
        {
            //check if we have a token character character or not
            var chartokenImage = icon != null ? icon.GetComponent<UICharacterTokenImage>() : null;
            Image icon_img = null;

            // When the icon has a UICharacterTokenImage, its unlockedImage is the one tinted;
            // otherwise the icon's own Image is tinted.
            if (chartokenImage != null)
            {
                //Stand alone character showed unlocked
                icon_img = chartokenImage.unlockedImage.GetComponent<Image>();
            }
            else if (icon != null)
            {
                //Stand alone character showed locked
                icon_img = icon.GetComponent<Image>();
            }

            if (isDisabled)
            {
                if (icon_img != null)
                {
                    icon_img.material = grayScaleMaterial;
                }
            }
            else
            {
                if (icon_img != null)
                {
                    // Clearing the material on enabled icons undoes a grayscale set by an earlier
                    // call with the same icon.
                    icon_img.material = null;
                }
            }

            if (commingSoon != null)
            {
                // Coming soon is shown only for a disabled character that is not unknown.
                commingSoon.SetActive(showCommingSoon && isDisabled && !isUnknown);
            }

            base.Init(icon, characterName, collectedTokens, totalTokens, sessionTokens, isDisabled, isUnknown, willAnimate, showCommingSoon);

            // Filled after base Init from the collected and total counts; session tokens play no
            // part in this label.
            if (totalTokensText != null)
            {
                totalTokensText.text = Zallezo.GetString(LocalizationKeys.CHAPTERVIEWER_TOKENS_TOTAL.ToString(),
                        LocalizationKeys.CHAPTERVIEWER_TOKENS_TOTAL.ToString(), collectedTokens.ToString(), totalTokens.ToString());
            }
        }

        public void SetLocked(bool value)
        {
            lockIcon.gameObject.SetActive(value);
        }
    }
}
