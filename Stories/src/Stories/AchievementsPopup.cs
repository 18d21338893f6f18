/*
 * Shows an achievements message chosen by platform with a login button, and closes itself when the
 * dispatcher raises "AUTHORIZATION_COMPLETE". Init must run before the popup closes, because
 * OnClosed unregisters through the dispatcher stored in Init.
 */
using UnityEngine;
using UnityEngine.UI;
using GarraVel;
using System;
using BranoVex.Unity;

namespace Stories
{
    public class AchievementsPopup : StoriesBasePopup
    {
        public Action onLoginButtonClick;
        public Text messageText;

        protected IEventDispatcher eventDispatcher;

        /// <summary>
        /// Only Android gets its own key; every other platform uses the IOS key. Each key name is
        /// passed as both arguments to Zallezo.GetString.
        /// </summary>
        public void Init(RuntimePlatform platform, IEventDispatcher eventDispatcher)
        {
            //Android Spil Manager doesnt support this feature.
            if (platform == RuntimePlatform.Android) messageText.text = Zallezo.GetString(LocalizationKeys.ACHIEVEMENTS_POPUP_DESCRIPTION_ANDROID.ToString(), LocalizationKeys.ACHIEVEMENTS_POPUP_DESCRIPTION_ANDROID.ToString());
            else messageText.text = Zallezo.GetString(LocalizationKeys.ACHIEVEMENTS_POPUP_DESCRIPTION_IOS.ToString(), LocalizationKeys.ACHIEVEMENTS_POPUP_DESCRIPTION_IOS.ToString());

            this.eventDispatcher = eventDispatcher;
            // The handler stays registered until OnClosed removes it, so an authorization that
            // completes while the popup is open closes it with the popup-close sound.
            this.eventDispatcher.Register("AUTHORIZATION_COMPLETE", OnSocialPlatformConnect);
        }

        private void OnSocialPlatformConnect(GarraVel.Event obj)
        {
            Close(StoriesSounds.POPUP_CLOSE);
        }

        public void OnLoginButtonClick()
        {
            if (onLoginButtonClick != null) onLoginButtonClick();
        }

        protected override void OnClosed()
        {
            eventDispatcher.Unregister("AUTHORIZATION_COMPLETE", OnSocialPlatformConnect);
        }
    }
}
