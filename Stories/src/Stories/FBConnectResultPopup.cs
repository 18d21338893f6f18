/*
 * Shows a result with a title, description and button label set in Init. On an iPhone player the
 * button object is hidden, though its label is still written. Confirming raises OnClose before
 * closing with the popup-close sound.
 */
using UnityEngine;
using UnityEngine.UI;
using GarraVel;
using System;

namespace Stories
{
    public class FBConnectResultPopup : StoriesBasePopup
    {
        public Action OnClose;

        [SerializeField]
        protected Text errorTitle;
        [SerializeField]
        protected Text errorDescription;
        [SerializeField]
        protected Text buttonText;
        [SerializeField]
        protected GameObject buttonGO;

        private IEventDispatcher eventDispatcher;

        public void Init(string errorID, string description, string button, IEventDispatcher eventDispatcher, RuntimePlatform runtimePlatform)
        {
            this.errorTitle.text = errorID;
            this.errorDescription.text = description;

            if (runtimePlatform == RuntimePlatform.IPhonePlayer)
                buttonGO.SetActive(false);

            this.buttonText.text = button;
        }

        public void OnConfirm()
        {
            if (OnClose != null) OnClose();
            Close(StoriesSounds.POPUP_CLOSE);
        }
    }
}
