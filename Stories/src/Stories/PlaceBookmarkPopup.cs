/*
 * Shows the bookmark count and either a place button or, in buying mode, a buy button with a price
 * and currency panel. Placing raises onPlaceBookmark and closes; buying only raises onBookmarkBuy
 * and leaves the popup open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GarraVel;

namespace Stories
{
    public class PlaceBookmarkPopup : StoriesBasePopup
    {

        public Action onPlaceBookmark;
        public Action onBookmarkBuy;

        public GameObject placeButton;
        public GameObject buyButton;
        public GameObject currencyPanel;

        public Text bookmarkCount;
        public Text bookMarkPrice;
        public Text currencyText;

        private IEventDispatcher eventDispatcher;

        public void Init(int bookmarkCount, bool buying, int bookMarkPrice, int currencyAmount, IEventDispatcher eventDispatcher)
        {
            this.bookmarkCount.text = "x" + bookmarkCount;
            this.bookMarkPrice.text = bookMarkPrice.ToString();
            this.eventDispatcher = eventDispatcher;
            placeButton.SetActive(!buying);
            buyButton.SetActive(buying);
            currencyPanel.SetActive(buying);
            // The currency text is set in both modes, although its panel is visible only when
            // buying.
            currencyText.text = currencyAmount.ToString();
        }

        public void OnPlaceBookmark()
        {
            if (onPlaceBookmark != null) onPlaceBookmark();
            Close(StoriesSounds.POPUP_CLOSE);
        }

        public void OnBuyBookmark()
        {
            if (onBookmarkBuy != null) onBookmarkBuy();
        }

        /// <summary>
        /// Ignores close requests unless this popup is the manager's current popup, so while
        /// another popup is on top, a close aimed at this one does nothing.
        /// </summary>
        public override void Close()
        {
            if (popupManager.CurrentPopup != this)
            {
                return;
            }
            Close(StoriesSounds.POPUP_CLOSE);
        }

    }
}
