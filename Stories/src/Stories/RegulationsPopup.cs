/*
 * Offers legal links. Terms of use and privacy policy open fixed web pages through
 * Application.OpenURL, and privacy settings call Spil.Instance.ShowPrivacyPolicySettings. None of
 * these close the popup; only cancel does.
 */
using UnityEngine;
using UnityEngine.UI;
using GarraVel;
using SpilGames.Unity;

namespace Stories
{
    public class RegulationsPopup : StoriesBasePopup
    {
        private IEventDispatcher eventDispatcher;

        public void Init(IEventDispatcher eventDispatcher)
        {
            this.eventDispatcher = eventDispatcher;
        }

        public void OnTermsOfUse()
        {
            Application.OpenURL("http://www.publisher.example/terms-of-use/");
        }

        public void OnPrivacyPolicy()
        {
            Application.OpenURL("http://www.publisher.example/mobile-apps-privacy-policy/");
        }

        public void OnPrivacySettings()
        {
            Spil.Instance.ShowPrivacyPolicySettings();
        }

        public void OnCancel()
        {
            Close(StoriesSounds.POPUP_CLOSE);
        }
    }
}
