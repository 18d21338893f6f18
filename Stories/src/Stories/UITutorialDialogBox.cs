using System;
using GarraVel;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    /// <summary>
    /// Tutorial speech box with a close and a skip button. The header shows the tutorial title and
    /// the premium look marks tutorials about premium choices.
    /// </summary>
    public class UITutorialDialogBox : UITypingDialogBox
    {
        public Action onCloseRequest;
        public Action onSkipRequest;

        public Text headerText;
        public GameObject premiumDecoration;

        public void SetPremium(bool isPremium)
        {
            premiumDecoration.SetActive(isPremium);
        }

        public override void SetSpeakerName(string locKey)
        {
            headerText.text = locKey;
        }

        /// <summary>
        /// Close button.
        /// </summary>
        public void OnClose()
        {
            DataUtils.SafeCall(onCloseRequest);
        }

        /// <summary>
        /// Skip button.
        /// </summary>
        public void OnSkip()
        {
            DataUtils.SafeCall(onSkipRequest);
        }
    }
}
