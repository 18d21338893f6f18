/*
 * Opens a mail link to the configured SEND_BOOK_MAIL with a fixed URL-encoded subject, then
 * closes. Init must supply the GameConfig first.
 */
using UnityEngine;
using UnityEngine.UI;
using GarraVel;

namespace Stories
{
    public class SendYourStoryPopup : StoriesBasePopup
    {
        private GameConfig gameConfig;

        public void Init(GameConfig gameConfig)
        {
            this.gameConfig = gameConfig;
            
        }

        public void OnEmail()
        {
            Application.OpenURL("mailto:" + gameConfig.SEND_BOOK_MAIL + "?subject=Story%20Beats%20Idea");
            Close(StoriesSounds.POPUP_CLOSE);
        }
    }
}
