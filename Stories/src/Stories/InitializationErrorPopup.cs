/*
 * Shows an initialization error and logs it with its stack trace on the following line. Retry
 * passes this popup to onRetry and leaves closing to it; cancel closes with the popup-close sound.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    public class InitializationErrorPopup : StoriesBasePopup
    {
        public Text errorMessage;

        public System.Action<GarraVel.Popup> onRetry;

        public void Init(string errorText, string stackTrace)
        {
            errorMessage.text = errorText;
            Debug.LogError(errorText + "\n" + stackTrace);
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
