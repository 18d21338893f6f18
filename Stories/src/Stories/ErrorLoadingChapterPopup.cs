/*
 * Displays the chapter-loading error text passed to Init; its only action, cancel, closes with the
 * popup-close sound.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    public class ErrorLoadingChapterPopup : StoriesBasePopup
    {
        public Text errorMessage;

        public void Init(string errorText)
        {
            errorMessage.text = errorText;
        }

        public void OnCancel()
        {
            Close(StoriesSounds.POPUP_CLOSE);
        }
    }
}
