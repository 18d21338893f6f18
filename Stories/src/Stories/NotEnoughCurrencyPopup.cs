/*
 * Tells the player they lack diamonds or tickets. When the IAPManager is initialized it offers one
 * fixed package for that currency; otherwise it shows a not-available notice and hides the slot
 * and shop button. Init listens for "IAP_TRANSACTION_SUCCESS". On success the popup shows the old
 * amount plus the package's first item value and then closes. Cancel, success and go-to-shop each
 * unregister the listener, but only cancel and success close the popup.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using GarraVel;
using Stories.Store;
using BranoVex.Unity;

namespace Stories
{
    public class NotEnoughCurrencyPopup : StoriesBasePopup
    {
        /// <summary>
        /// Any value other than DIAMONDS takes the ticket branch in Init.
        /// </summary>
        public enum PackageType
        {
            DIAMONDS,
            TICKETS
        }

        public System.Action onGoToShop;
        public Text popupHeader;
        public Text currentValueText;
        public UIIAPSlot iapSlot;

        public Sprite diamondGraphic;
        public Sprite ticketGraphic;

        public GameObject shopNotAvailableText;
        public GameObject shopButton;
        public GameObject ticketIcon;
        public GameObject diamondIcon;
        
        private IEventDispatcher eventDispatcher;
        /// <summary>
        /// Set only when the IAPManager was initialized; the success handler reads its first item's
        /// value.
        /// </summary>
        private IAPPackage package;
        private int currentAmount;

        public void Init(int amountOfCurrency, PackageType type, IAPManager iapManager, IEventDispatcher eventDispatcher)
        {
            this.eventDispatcher = eventDispatcher;

            // The shop branch picks a package by fixed product id, sets the header, and gives the
            // slot the matching sprite. The fallback branch only toggles visibility, so the header
            // keeps its authored text.
            if (iapManager.initialized)
            {
                if (type == PackageType.DIAMONDS)
                {
                    package = iapManager.GetIAPPackage("com.spilgames.story.beats.handful.of.diamonds");
                    diamondIcon.SetActive(true);

                    popupHeader.text = Zallezo.GetString(LocalizationKeys.NOT_ENOUGH_DIAMONDS_POPUP_TITLE.ToString(), LocalizationKeys.NOT_ENOUGH_DIAMONDS_POPUP_TITLE.ToString());
                    iapSlot.Init(package, diamondGraphic);
                }
                else
                {
                    package = iapManager.GetIAPPackage("com.spilgames.story.beats.handful.of.tickets");
                    ticketIcon.SetActive(true);

                    popupHeader.text = Zallezo.GetString(LocalizationKeys.NOT_ENOUGH_TICKET_POPUP_TITLE.ToString(), LocalizationKeys.NOT_ENOUGH_TICKET_POPUP_TITLE.ToString());
                    iapSlot.Init(package, ticketGraphic);
                }
            }
            else
            {
                shopNotAvailableText.SetActive(true);
                iapSlot.gameObject.SetActive(false);
                shopButton.SetActive(false);

                if (type == PackageType.DIAMONDS)
                {
                    diamondIcon.SetActive(true);
                }
                else
                {
                    ticketIcon.SetActive(true);
                }
            }

            this.currentAmount = amountOfCurrency;

            this.currentValueText.text = "x" + amountOfCurrency;
            
            //Register to new diamond amount event
            this.eventDispatcher.Register("IAP_TRANSACTION_SUCCESS", OnPackageSuccess);
        }

        private void OnPackageSuccess(GarraVel.Event obj)
        {
            // For example, 40 held plus an item value of 100 shows "x140". Convert.ToInt32
            // converts the value according to its runtime type.
            this.currentValueText.text = "x" + (this.currentAmount + Convert.ToInt32(package.slotPackage.Items[0].Value));
            OnCancel();
        }

        public void OnCancel()
        {
            this.eventDispatcher.Unregister("IAP_TRANSACTION_SUCCESS", OnPackageSuccess);

            Close(StoriesSounds.POPUP_CLOSE);
        }

        /// <summary>
        /// Hands the purchase to the slot as if it had been tapped, so the buy flow belongs to the
        /// slot.
        /// </summary>
        public void OnBuyButtonClick()
        {
            iapSlot.OnPointerClick();
        }

        public void OnGoToShop()
        {
            this.eventDispatcher.Unregister("IAP_TRANSACTION_SUCCESS", OnPackageSuccess);

            if (onGoToShop != null) onGoToShop();
        }
    }
}
