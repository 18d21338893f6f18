/*
 * Shows an error text with retry and cancel. Retry hands this popup to onRetry without closing it,
 * so the callback decides what happens next; cancel closes with the popup-close sound.
 */
using UnityEngine;
using UnityEngine.UI;
using GarraVel;

namespace Stories
{
    public class ConnectionErrorPopup : StoriesBasePopup
    {
        public Text errorMessage;

        public System.Action<Popup> onRetry;

        public void Init(string errorText)
        {
            errorMessage.text = errorText;
        }

        public void OnRetry()
        {
            if (onRetry != null)
            {
                onRetry(this);
            }
        }

        public void OnCancel()
        {
            Close(StoriesSounds.POPUP_CLOSE);
        }
    }
}
