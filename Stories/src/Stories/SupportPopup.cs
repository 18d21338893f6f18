/*
 * A support popup that copies the player's user ID or device ID to the clipboard and opens a
 * support e-mail draft to the configured address.
 */
using GarraVel;
using GarraVel.UI;
using UnityEngine;

namespace Stories
{
    public class SupportPopup : StoriesBasePopup
    {
        private IEventDispatcher eventDispatcher;
		private GameConfig gameConfig;

		public void Init(IEventDispatcher eventDispatcher, GameConfig gameConfig)
        {
			this.eventDispatcher = eventDispatcher;
			this.gameConfig = gameConfig;
        }

        public void OnUserIDCopy()
        {
            UniPasteBoard.SetClipBoardString(SpilGames.Unity.Spil.Instance.GetSpilUserId());
        }

        public void OnDeviceIDCopy()
        {
            UniPasteBoard.SetClipBoardString(SpilGames.Unity.Spil.Instance.GetDeviceId());
        }
        public void OnSendTicket()
        {
            // The subject is already URL-encoded, with %20 standing for a space, as a mailto link
            // requires.
            Application.OpenURL("mailto:" + gameConfig.SUPPORT_MAIL + "?subject=Story%20Beats");
        }
        /// <summary>
        /// When clicking the ok button
        /// </summary>
        public void OnCancel()
	    {
            Close(StoriesSounds.POPUP_CLOSE);
        }
    }
}
