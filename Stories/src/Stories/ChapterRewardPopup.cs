/*
 * Reward popup with an optional ad button and a diamond icon that callers can hide. The ad button
 * only raises onAdWatch, so what the ad grants is up to the caller.
 */
using System;
using UnityEngine;

namespace Stories
{
    public class ChapterRewardPopup : StoriesBasePopup
    {
        public GameObject diamond;
        public GameObject adButton;
        public RectTransform claimButton;
        
        public Action onAdWatch;

        public void Init(int rewardAmount, bool adsAvailable)
        {
            if (!adsAvailable)
            {
                adButton.SetActive(false);

                // With the ad button hidden, both anchors move to the bottom centre and x is
                // zeroed, which centres the claim button while keeping its vertical offset.
                claimButton.anchorMin = new Vector2(0.5f, 0f);
                claimButton.anchorMax = new Vector2(0.5f, 0f);
                claimButton.anchoredPosition = new Vector2(0, claimButton.anchoredPosition.y);
            }
        }

        public void HideDiamond()
        {
            diamond.gameObject.SetActive(false);
        }

        public void OnAddButtonClick()
        {
            if (onAdWatch != null) onAdWatch();
        }
    }
}
