/*
 * A popup prompting the player to watch a video ad. Init fills its localized texts and stores the
 * callback, and the watch button runs that callback, if one is set, before closing the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BranoVex.Unity;

namespace Stories
{
    public class VideoAdsPopup : StoriesBasePopup
    {
        public Text headerText;
        public Text descriptionText;
        public Text buttonText;

        public Action onAdsWatch;

        public void Init(Action onAdsWatch)
        {
            headerText.text = Zallezo.GetString(LocalizationKeys.VIDEO_AD_POPUP_TITLE.ToString(), LocalizationKeys.VIDEO_AD_POPUP_TITLE.ToString());
            descriptionText.text = Zallezo.GetString(LocalizationKeys.VIDEO_AD_POPUP_DESCRIPTION.ToString(), LocalizationKeys.VIDEO_AD_POPUP_DESCRIPTION.ToString());
            buttonText.text = Zallezo.GetString(LocalizationKeys.VIDEO_AD_POPUP_BUTTON.ToString(), LocalizationKeys.VIDEO_AD_POPUP_BUTTON.ToString());

            this.onAdsWatch = onAdsWatch;
        }

        public void OnWatchButtonClick()
        {
            if(onAdsWatch != null)
            {
                // Runs before Close, so the callback executes while the popup is still open.
                onAdsWatch();
            }

            Close(StoriesSounds.POPUP_CLOSE);
        }
    }
}
