/*
 * Asks before downloading bundles and shows the size with two decimals; for example, 12.5 is shown
 * as "12.50 MB". Both the download button and Close invoke onDownload, then clear it so a later
 * call does not invoke it again, then close with the popup-close sound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    public class DownloadBundlesPopup : StoriesBasePopup
    {
        public Action onDownload;
        public Action<GarraVel.Popup> onCanceled;
        
        [SerializeField] private Text amountText;

        public void Init(float amountToDownload)
        {
            amountText.text = amountToDownload.ToString("0.00") + " MB";
        }

        public void OnDownloadButton()
        {
            if (onDownload != null)
                onDownload();

            onDownload = null;

            Close(StoriesSounds.POPUP_CLOSE);
        }

        public override void Close()
        {
            if (onDownload != null)
                onDownload();

            onDownload = null;
            
            Close(StoriesSounds.POPUP_CLOSE);
        }
    }
}
