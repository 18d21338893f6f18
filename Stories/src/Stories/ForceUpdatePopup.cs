/*
 * Update prompt whose download button only raises onDownloadButtonPressed; nothing in this class
 * closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    public class ForceUpdatePopup : StoriesBasePopup
    {
        public System.Action onDownloadButtonPressed;

        public void OnDownloadButton()
        {
            if (onDownloadButtonPressed != null) onDownloadButtonPressed();
        }
    }
}
