/*
 * Lets the player choose how to restart. Every button funnels into Close(CloseAction), which
 * records the choice in closeAction before the base close, so whoever handles the closed popup
 * reads closeAction to decide what to do. Back records NONE.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    internal class RestartProgressPopup : StoriesBasePopup
    {
        public Button restartChapterButton;
        public Button restartBookmarkButton;
        public Image restartChapterButtonImage;
        public Image restartBookmarkButtonImagae;
        public Image restartBookmarkImagae;

        public Material greyoutAlphaMaterial;
        public Material greyoutMaterial;

        public enum CloseAction
        {
            NONE,
            RESTART_CHAPTER,
            RESTART_BOOK,
            RESTART_FROM_BOOKMARK,
        }

        /// <summary>
        /// NONE, the enum's default, until a button is pressed.
        /// </summary>
        public CloseAction closeAction { get; private set; }

        public void Init(bool canRestartChapter, bool canRestartFromBookmark)
        {
            restartChapterButton.interactable = canRestartChapter;
            restartBookmarkButton.interactable = canRestartFromBookmark;

            // Disabled options get a grey material on their button image, and the bookmark option
            // also on its icon. Setting null makes the image use its default material again.
            restartChapterButtonImage.material = canRestartChapter ? null : greyoutAlphaMaterial;
            restartBookmarkButtonImagae.material = canRestartFromBookmark ? null : greyoutAlphaMaterial;
            restartBookmarkImagae.material = canRestartFromBookmark ? null : greyoutMaterial;
        }

        public void OnBack()
        {
            Close(CloseAction.NONE);
        }

        public void OnRestartChapter()
        {
            Close(CloseAction.RESTART_CHAPTER);
        }

        public void OnRestartBook()
        {
            Close(CloseAction.RESTART_BOOK);
        }

        public void OnRestartFromBookmark()
        {
            Close(CloseAction.RESTART_FROM_BOOKMARK);
        }

        public void Close(CloseAction action)
        {
            closeAction = action;

            base.Close(StoriesSounds.POPUP_CLOSE);
        }
    }
}
